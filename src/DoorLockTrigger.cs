/*
 * Locks or unlocks a set of culling doors when the player walks into this trigger, depending on
 * which player-data keys are already set, and can follow a lock with a delayed earthquake and
 * sparks. Keys built from this object's GUID record that the player entered and that the
 * earthquake already ran, so Start reapplies the door state on load without repeating the tremor.
 * Awake must run before Start or OnTriggerEnter, because both read the manager, the player
 * collider and the keys that Awake caches.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class DoorLockTrigger : MonoBehaviour
{
	[TooltipAttribute("If an earthquake is needed to lock the door")]
	public Earthquake Tremor;

	[TooltipAttribute("The time it takes until the Earthquake happens")]
	public float SecsUntilTremor;

	[TooltipAttribute("For visual effects, triggered when door locks")]
	public ElectricalSpark Sparks;

	[TooltipAttribute("The door that needs to be locked")]
	public CullingDoorHandler[] LockDoors;

	[TooltipAttribute("If a PrerequisitePDK is required for this to become active")]
	public string PrerequisitePDK;

	[TooltipAttribute("Locks all doors when this PDK happens")]
	public string LockPDK;

	[TooltipAttribute("Unlocks all doors when this PDK happens")]
	public string UnlockPDK;

	private Transform _transform;

	private EscapeMenu escapeMenu;

	private GameDataManager gameDataManager;

	private Collider playerCollider;

	private bool playerEnteredCollider;

	private string playerEnteredColliderPDK;

	private string triggeredPDK;

	private GameDataSerializable gameDataSerializable;

	public DoorLockTrigger()
	{
		SecsUntilTremor = 0.5f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		Transform playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCollider = (Collider)playerTransform.GetComponent(typeof(Collider));
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		// Building the keys from the GUID keeps each trigger's saved flags apart from other
		// triggers.
		triggeredPDK = RuntimeServices.op_Addition(gameDataSerializable.GUID, "_triggered");
		playerEnteredColliderPDK = RuntimeServices.op_Addition(gameDataSerializable.GUID, "_entered_collider");
	}

	public virtual void Start()
	{
		// Keeps raycasts from hitting this trigger volume.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		// If the player entered before this load, the door state is reapplied at once instead of
		// waiting for a new entry.
		playerEnteredCollider = gameDataManager.HasPlayerDataValue(playerEnteredColliderPDK);
		if (playerEnteredCollider)
		{
			HandleDoorLocks();
		}
	}

	public virtual void DoLockDoors()
	{
		UnityEngine.Object[] lockDoors = LockDoors;
		int i = 0;
		int length = lockDoors.Length;
		checked
		{
			for (; i < length; i++)
			{
				CullingDoorHandler cullingDoorHandler = (CullingDoorHandler)lockDoors[i];
				cullingDoorHandler.LockDoor = true;
			}
		}
	}

	public virtual void DoUnlockDoors()
	{
		UnityEngine.Object[] lockDoors = LockDoors;
		int i = 0;
		int length = lockDoors.Length;
		checked
		{
			for (; i < length; i++)
			{
				CullingDoorHandler cullingDoorHandler = (CullingDoorHandler)lockDoors[i];
				cullingDoorHandler.LockDoor = false;
			}
		}
	}

	/// <summary>
	/// When a prerequisite key is set, nothing happens until that key is present. Unlock wins over
	/// lock when both keys are present, and if neither is present the doors stay as they are.
	/// </summary>
	public virtual void HandleDoorLocks()
	{
		if (!string.IsNullOrEmpty(PrerequisitePDK))
		{
			if (gameDataManager.HasPlayerDataValue(PrerequisitePDK))
			{
				if (!string.IsNullOrEmpty(UnlockPDK) && gameDataManager.HasPlayerDataValue(UnlockPDK))
				{
					DoUnlockDoors();
				}
				else if (gameDataManager.HasPlayerDataValue(LockPDK))
				{
					DoLockDoors();
					if ((bool)Tremor && !gameDataManager.HasPlayerDataValue(triggeredPDK))
					{
						StartCoroutine(WaitForEarthquake(SecsUntilTremor));
						// Marking the key at once stops later entries or reloads from starting the
						// tremor again, even before it fires.
						gameDataManager.SetPlayerData(triggeredPDK, true);
					}
				}
			}
		}
		else if (!string.IsNullOrEmpty(UnlockPDK) && gameDataManager.HasPlayerDataValue(UnlockPDK))
		{
			DoUnlockDoors();
		}
		else if (gameDataManager.HasPlayerDataValue(LockPDK))
		{
			DoLockDoors();
			if ((bool)Tremor && !gameDataManager.HasPlayerDataValue(triggeredPDK))
			{
				StartCoroutine(WaitForEarthquake(SecsUntilTremor));
				gameDataManager.SetPlayerData(triggeredPDK, true);
			}
		}
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (playerCollider == col)
		{
			HandleDoorLocks();
			playerEnteredCollider = true;
			// Saved so that Start reapplies the door state after a reload.
			gameDataManager.SetPlayerData(playerEnteredColliderPDK, playerEnteredCollider);
		}
	}

	public virtual IEnumerator WaitForEarthquake(float wait)
	{
		yield return new WaitForSeconds(wait);
		StartCoroutine(Tremor.Tremor(true));
		// Sparks are optional and start only after the tremor has begun.
		if ((bool)Sparks)
		{
			StartCoroutine(Sparks.Activate());
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "DoorLockTrigger.png", true);
	}

	public virtual void Main()
	{
	}
}
