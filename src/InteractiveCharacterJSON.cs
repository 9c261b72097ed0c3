/*
 * Connects the handler to JSON loading: it asks for the InteractiveCharacterDialogue file, passes
 * that file's data to the handler and then marks itself initialized.
 */
using UnityEngine;
using System;
using SimpleJSON;

[Serializable]
public class InteractiveCharacterJSON : JSONListener
{
	public InteractiveCharacterHandler interactiveCharacterHandler;
	private bool init;

	public virtual void HandleLoadJSON (JSONFilename jsonFilename, JSONNode jsonNode)
	{
		if (jsonFilename == JSONFilename.InteractiveCharacterDialogue)
		{
			this.interactiveCharacterHandler.LoadFromJSON(jsonNode);
			this.init = true;
		}
	}

	public virtual void Reset ()
	{
		// Empties the dialogue but leaves init unchanged.
		this.interactiveCharacterHandler.ResetJSON();
	}

	public virtual bool IsInitialized ()
	{
		return (this.init);
	}

	public virtual JSONFilename[] GetJSONFilenames ()
	{
		return ((new JSONFilename[1] {
			JSONFilename.InteractiveCharacterDialogue
		}));
	}
}
