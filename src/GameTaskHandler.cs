/*
 * Stores localized statements by key, loaded from the statements of the DreamNewsBot node in the
 * current JSONManager language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using SimpleJSON;
using Random = UnityEngine.Random;
[Serializable]
public class GameTaskHandler
{
	private Dictionary<string, string> statements = default(Dictionary<string, string>);
	public GameTaskHandler()
	{
		statements = new Dictionary<string, string>();
	}

	public virtual void LoadFromJSON(JSONNode jsonData)
	{
		JSONNode jNode = jsonData["DreamNewsBot"]["statements"];
		foreach (string key in jNode.Keys)
		{
			string val = jNode[key][JSONManager.language].Value;
			// Dictionary.Add throws on a duplicate key, so a second load without ResetJSON fails.
			statements.Add(key, val);
		}
	}

	public virtual void ResetJSON()
	{
		statements.Clear();
	}

	public virtual string GetStatement(string key)
	{
		// The indexer throws KeyNotFoundException for an unknown key.
		return statements[key];
	}
}
