using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MonitorObjectsZone : MonoBehaviour {
	[Tooltip ("Unique list of names of the prefabs/objects - this will automatically strip off the (Clone) text if necessary")]
	public string[] ObjectNames;
	[Tooltip ("If this is provided, then when all ObjectNames are removed this pdk is fired.")]
	public string SetPDKOnEmpty;
	[Tooltip ("If this is provided then when all ObjectNames are in the collider bounds, this pdk is fired")]
	public string SetPDKOnFull;
	[Tooltip ("Say something once all items are removed")]
	public PlayerVocalAudioType OnEmptyVocalAudio;

	Transform _transform;
	GameDataManager gameDataManager;

	PlayerInventory playerInventory;
	PlayerVocalAudio playerVocalAudio;
	
	List<Transform> _inBoundsObjects = new List<Transform>();

	public virtual void Awake () {
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		
		var pt = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		var playerManager = pt.GetComponent<PlayerManager>();
		playerInventory = playerManager.GetPlayerInventory();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		
		if (ObjectNames == null || ObjectNames.Length == 0)
			throw new UnityException("At least one ObjectNames must be specified");
		
		// Exactly one of the two keys must be set, checked at Awake so a misconfigured zone fails
		// on load.
		if (!string.IsNullOrEmpty(SetPDKOnFull) && !string.IsNullOrEmpty(SetPDKOnEmpty))
			throw new UnityException("Both SetPDKOnFull and SetPDKOnEmpty cannot exist, only one or the other");
		
		if (string.IsNullOrEmpty(SetPDKOnFull) && string.IsNullOrEmpty(SetPDKOnEmpty))
			throw new UnityException("Either SetPDKOnFull or SetPDKOnEmpty has to be specified");
	}
	
	public virtual List<Transform> GetCurrentInBoundsObjects() {
		return _inBoundsObjects;
	}
	
	float counter = 0;
	public virtual void Update () {
		// Checked every 1.5 s rather than every frame.
		if (counter > 1.5f) {
			
			counter = 0;
			
			DebugLogging.Log("MonitorObjectsZone: current in bounds object count " + _inBoundsObjects.Count);
			
			
			_inBoundsObjects.RemoveAll(t => t == null);
			
			// Check if the number of items in the bounds match what we are looking for
			int objectsFound = 0;
			List<Transform> matchedObjects = new List<Transform>();
			foreach (string oName in ObjectNames.OrderByDescending(n => n.Length)) {
				foreach (Transform ibObject in _inBoundsObjects) {
					// Prefix matching lets "(Clone)" names match; each name and each object is
					// counted at most once, so the count reaches ObjectNames.Length only when every
					// name has an object of its own. Longer names choose first, since an object
					// that matches a name also matches that name's prefixes.
					if (!matchedObjects.Contains(ibObject) && ibObject.name.StartsWith(oName)) {
						matchedObjects.Add(ibObject);
						objectsFound ++;
						break;
					}
				}
			}
			
			if (objectsFound >= ObjectNames.Length) {
				if (!string.IsNullOrEmpty(SetPDKOnFull)) {
					// Set once; if the key already exists nothing happens, so the vocal line also
					// plays only once.
					if (!gameDataManager.HasPlayerDataValue(SetPDKOnFull))
						gameDataManager.SetPlayerData(SetPDKOnFull, true);
				}
			} else if (objectsFound == 0) {
				if (!string.IsNullOrEmpty(SetPDKOnEmpty)) {
					if (!gameDataManager.HasPlayerDataValue(SetPDKOnEmpty)) {
						gameDataManager.SetPlayerData(SetPDKOnEmpty, true);

						playerVocalAudio.PlayVocalAudioType(OnEmptyVocalAudio);
					}
				}
			}
		}
		
		counter += Time.deltaTime;
	}

	public virtual void OnTriggerEnter(Collider col) {
		// Objects are tracked by Transform; a destroyed object with no OnTriggerExit is
		// pruned from the list in Update.
		if (!col.CompareTag("Player") && !_inBoundsObjects.Contains(col.transform))
			_inBoundsObjects.Add(col.transform);
	}
	
	public virtual void OnTriggerExit(Collider col) {
		if (!col.CompareTag("Player") && _inBoundsObjects.Contains(col.transform))
			_inBoundsObjects.Remove(col.transform);
	}
	
	public virtual void OnDrawGizmos () {
	   	Gizmos.DrawIcon (transform.position, "MonitorObjectsZone.png", true);
	}
}
