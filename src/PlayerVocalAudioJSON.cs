/*
 * Routes loaded JSON to PlayerVocalAudio, with the two names from GetJSONFilenames picking the
 * loader in HandleLoadJSON. Only the character dialogue file marks this listener initialized;
 * loading the subtitles file leaves IsInitialized unchanged.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class PlayerVocalAudioJSON : JSONListener {
	public PlayerVocalAudio playerVocalAudio;
	private bool init;
	

	
	public virtual void HandleLoadJSON(JSONFilename jsonFilename, JSONNode jsonNode){
		if (jsonFilename == JSONFilename.SebastianCharacterDialogue) {
			playerVocalAudio.LoadFromJSON(jsonNode);
			init = true;
		}
		
		else if (jsonFilename == JSONFilename.RoboticVoiceSubtitles){
			playerVocalAudio.LoadSebastianDialogueFromJSON(jsonNode);
		}
			
	}
	
	public virtual void Reset(){
		playerVocalAudio.ResetJSON();
	}
	
	
	public virtual bool IsInitialized(){
		return init;
	}
	
	public virtual JSONFilename[] GetJSONFilenames(){
		return new JSONFilename[] {JSONFilename.SebastianCharacterDialogue, JSONFilename.RoboticVoiceSubtitles};
	}
}
