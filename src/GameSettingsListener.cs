/*
 * Declares one callback that receives a changed game setting as a key and a string value.
 */
using UnityEngine;

public interface GameSettingsListener {
	void HandleGameSettingsChange(string key, string val);
}
