/*
 * On activation, stores true under EventName only if that key is absent, so an existing value is
 * never overwritten.
 */
using System.Collections;
using UnityEngine;

public class PlayerInteractionEvent : MonoBehaviour
{
	private GameDataManager gameDataManager;
	[Tooltip("Set the PDK event name on Activate once. Duplicate of the Activate.js component.")]
	public string EventName;

	public virtual void Awake()
	{
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual IEnumerator Activate()
	{
		if (!gameDataManager.HasPlayerDataKey(EventName)) {
			gameDataManager.SetPlayerData(EventName, true);
		}
		yield return null;
	}
}
