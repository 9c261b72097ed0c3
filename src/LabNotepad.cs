/*
 * Fills a note's TextMeshPro label from NoteTextPDK after half a second, replacing a {key}
 * placeholder with that key's player-data value.
 */
using UnityEngine;
using System;
using System.Collections;

using TMPro;

[Serializable]
public class LabNotepad : MonoBehaviour {
	public string NoteTextPDK;
	private Transform _transform;
	private GameDataManager gameDataManager;
	private TextMeshProUGUI textLabel;

	public void Awake()
	{
		_transform = transform;
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		textLabel = (TextMeshProUGUI)_transform.Find("Canvas/NoteTextLabel").GetComponent(typeof(TextMeshProUGUI));
		gameDataManager = GameDataManager.GetInstance();
	}

	public IEnumerator Start() 
	{
		yield return new WaitForSeconds(0.5f);

		if (!string.IsNullOrEmpty(NoteTextPDK)) {

			// Only the first brace pair is read, e.g. "Code: {door_pin}" gives start 7, end 15 and
			// key "door_pin"; Replace then swaps every "{door_pin}" for the stored value, or an
			// empty string if the key is absent.
			if (NoteTextPDK.Contains("{") && NoteTextPDK.Contains("}")) {
				int start = NoteTextPDK.IndexOf("{") + 1;
				int end = NoteTextPDK.IndexOf("}");
				string key = NoteTextPDK.Substring(start, end - start);

				DebugLogging.Log("LabNotePad: key " + key + ", start=" + start + ", end=" + end, DebugLevel.DEBUG);

				textLabel.text = NoteTextPDK.Replace("{" + key + "}", gameDataManager.GetPlayerData(key, string.Empty));
			} else {
				textLabel.text = NoteTextPDK;
			}
		}
	}
}
