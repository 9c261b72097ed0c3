/*
 * Forwards each game settings change, key and value unchanged, to
 * PlayerVocalAudio.HandleGameSettings.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerVocalsSettingsHandler : GameSettingsListener {
	public PlayerVocalAudio playerVocalAudio;

	
	public virtual void HandleGameSettingsChange(string key, string val){
		playerVocalAudio.HandleGameSettings(key, val);
	}
}
