/*
 * Keeps a rigidbody kinematic while its child PinEntry is locked and lets physics move it once
 * unlocked, with a one-time impulse on the first unlock. Awake caches components and builds a
 * player-data key from the GUID. Start applies the current lock state without any force. Update
 * then re-polls the pin about once a second and reparents the pin entry under this object only
 * while it is unlocked.
 */
using System;
using UnityEngine;

[Serializable]
public class PinEntryRigidbody : MonoBehaviour
{
	[Tooltip("A force to apply to this object once the pin is unlocked")]
	public Vector3 UnlockForce;

	private Transform _transform;

	private string didUnlockForcePDK;

	private bool didUnlockForce;

	private GameDataSerializable gameDataSerializable;

	private GameDataManager gameDataManager;

	private PinEntry pinEntry;

	private bool unlocked;

	private Rigidbody _rigidbody;

	private float counter;

	public PinEntryRigidbody()
	{
		UnlockForce = new Vector3(0.5f, 1f, 0.5f);
	}

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		pinEntry = (PinEntry)_transform.GetComponentInChildren(typeof(PinEntry));
		// Player-data key that records the impulse was applied, so the push is not repeated after
		// a reload.
		didUnlockForcePDK = gameDataSerializable.GUID + "_did_unlock";
	}

	public virtual void Start()
	{
		didUnlockForce = gameDataManager.HasPlayerDataValue(didUnlockForcePDK);
		unlocked = pinEntry.IsUnlocked();
		if (unlocked)
		{
			_rigidbody.isKinematic = false;
			pinEntry.GetTransform().parent = _transform;
		}
		else
		{
			pinEntry.GetTransform().parent = null;
			_rigidbody.isKinematic = true;
		}
	}

	public virtual void Update()
	{
		// Polls only after more than 1.028 s of accumulated frame time, then resets; at 60 fps
		// that is about 62 frames between checks.
		if (!(counter <= 1.028f))
		{
			unlocked = pinEntry.IsUnlocked();
			if (unlocked)
			{
				pinEntry.GetTransform().parent = _transform;
				_rigidbody.isKinematic = false;
				// Only the first unlock ever pushes the body; the flag is saved, so Start reads it
				// back as already done on later loads.
				if (!didUnlockForce)
				{
					_rigidbody.AddForce(UnlockForce, ForceMode.Impulse);
					didUnlockForce = true;
					gameDataManager.SetPlayerData(didUnlockForcePDK, didUnlockForce);
				}
			}
			else
			{
				pinEntry.GetTransform().parent = null;
				_rigidbody.isKinematic = true;
			}
			counter = 0f;
		}
		counter += Time.deltaTime;
	}
}
