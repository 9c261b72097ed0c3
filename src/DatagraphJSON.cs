/*
 * Forwards the ObjectDescriptions JSON to its Datagraph and reports itself initialized once that
 * file has loaded. Other filenames are ignored, and GetJSONFilenames asks for only that one.
 */
using UnityEngine;
using SimpleJSON;
using System;

[Serializable]
public class DatagraphJSON : JSONListener {
		
	public Datagraph datagraph;
	private bool init;

	public virtual void HandleLoadJSON(JSONFilename jsonFilename, JSONNode jsonNode) {

		if(jsonFilename == JSONFilename.ObjectDescriptions) {
			datagraph.LoadFromJSON(jsonNode);
			init = true;
		}
	}

	public virtual void Reset() {
		// Clears the Datagraph's entries; init stays as it was.
		datagraph.ResetJSON();
	}

	public virtual bool IsInitialized() {
		return init;
	}

	/// Allow listener's to select which JSONLoadedListener.HandleLoadJSON events they want to received
	public virtual JSONFilename[] GetJSONFilenames() {
			return new JSONFilename[] { JSONFilename.ObjectDescriptions };
	}	
}
