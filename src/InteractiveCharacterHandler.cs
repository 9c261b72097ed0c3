/*
 * Keeps a dictionary of dialogue statements keyed by their JSON key, filled from the section named
 * by jsonKeyName. LoadFromJSON adds entries and ResetJSON empties them, so a reload needs a reset
 * first. Lookups go through HasGeoTagData and GetGeoTagData.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class InteractiveCharacterHandler
{
	private string jsonKeyName;
	private JSONManager jsonManager;
	private GameDataManager gameDataManager;

	private Dictionary<string, InteractiveCharacterData> dialogue;
	
	public InteractiveCharacterHandler(string keyName, JSONManager jsonM, GameDataManager gdm)
	{
		this.dialogue = new Dictionary<string, InteractiveCharacterData>();
		this.jsonKeyName = keyName;
		this.jsonManager = jsonM;
		this.gameDataManager = gdm;
	}

	public virtual bool HasGeoTagData (string key)
	{
		return ((this.dialogue.ContainsKey(key)));
	}

	public virtual InteractiveCharacterData GetGeoTagData (string key)
	{
		// The indexer throws KeyNotFoundException for an absent key, so check HasGeoTagData first.
		return (this.dialogue[key] as InteractiveCharacterData);
	}

	public virtual int GetTotalDialogueCount ()
	{
		return ((this.dialogue.Count));
	}

	public virtual void ResetJSON ()
	{
		this.dialogue.Clear();
	}

	public virtual void LoadFromJSON (JSONNode jsonData)
	{
		// Reads jsonData[jsonKeyName]["statements"]; each child key becomes one entry.
		JSONNode jSONNode = jsonData[this.jsonKeyName]["statements"] as JSONNode;
		if ((object)jSONNode != null)
		{
			System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(jSONNode.Keys);
			while (enumerator.MoveNext())
			{
				string item = (string)enumerator.Current;
				JSONNode jSONNode2 = jSONNode[item];
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, item);
				if ((object)jSONNode2 != null)
				{
					InteractiveCharacterData interactiveCharacterData = new InteractiveCharacterData();
					interactiveCharacterData.key = item;
					UnityScript.Lang.UnityRuntimeServices.Update(enumerator, item);
					// Only actor and text are taken from JSON; speech, subtitle and the flags keep
					// their defaults.
					interactiveCharacterData.actor = jSONNode2["actor"];
					interactiveCharacterData.text = jSONNode2["text"];
					// Dictionary.Add throws on a key already present, so loading the same data
					// twice without ResetJSON fails.
					this.dialogue.Add(item, interactiveCharacterData);
					UnityScript.Lang.UnityRuntimeServices.Update(enumerator, item);
				}
			}
		}
	}
}
