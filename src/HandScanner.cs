/*
 * Runs a scan when an object is put into the scanner's interaction trigger. A listener created in
 * the constructor is registered with the child trigger in Start, and its callbacks call
 * HandleHandScanner or DeactivateScanner. A scan lights the status light, slides its transform to
 * the EndPos child and back, then hands the placed object's rigidbody to physics. The activated
 * flag comes from GameDataManager, and scanning is blocked while it is set.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class HandScanner : MonoBehaviour
{
	private Transform _transform;

	private Collider _slotArea;

	private GameDataManager gameDataManager;

	private DoorStatusLight statusLight;

	private Transform endPos;

	private ObjectInteractionTrigger objectInteractionTriggerObj;

	private bool activated;

	private HandScrannerObjectInteractionTriggerListener handScannerListener;

	public HandScanner()
	{
		handScannerListener = new HandScrannerObjectInteractionTriggerListener();
	}

	public virtual void Awake()
	{
		_transform = transform;
		_slotArea = (Collider)_transform.GetComponent(typeof(Collider));
		gameDataManager = GameDataManager.GetInstance();
		activated = gameDataManager.GetData(_transform.gameObject, false);
		// Both child lookups are by exact name; if this child is missing, Find returns null and
		// Awake throws here.
		objectInteractionTriggerObj = (ObjectInteractionTrigger)_transform.Find("ObjectInteractionTriggerLabHandScanner").GetComponent(typeof(ObjectInteractionTrigger));
		statusLight = (DoorStatusLight)_transform.GetComponentInChildren(typeof(DoorStatusLight));
		statusLight.SetInactive();
		endPos = _transform.Find("EndPos");
	}

	public virtual ObjectInteractionTrigger GetObjectInteractionTrigger()
	{
		return objectInteractionTriggerObj;
	}

	public virtual void HandleHandScanner(Transform cTransform)
	{
		Debug.Log("HandleHandScanner called");
		// The bool test uses Unity's object check, so the status light found in Awake must still
		// exist.
		if (!activated && (bool)statusLight)
		{
			StartCoroutine(_activateScanner(cTransform));
		}
	}

	private IEnumerator _activateScanner(Transform cTransform)
	{
		statusLight.SetActive();
		yield return StartCoroutine(Scan(statusLight.transform, endPos, cTransform));
	}

	public virtual void DeactivateScanner()
	{
		statusLight.SetInactive();
	}

	public virtual void Start()
	{
		handScannerListener.handscanner = this;
		objectInteractionTriggerObj.SetObjectInteractionTriggerListener(handScannerListener);
	}

	/// <summary>
	/// Uses the endPos parameter; _activateScanner passes the field of the same name.
	/// </summary>
	public virtual IEnumerator Scan(Transform t, Transform endPos, Transform cTransform)
	{
		Vector3 startPos = t.localPosition;
		float duration = 0.8f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Applies a quintic smootherstep, then SmoothStep again; at 0.4 s both give 0.5. Lerp
			// starts from the current position, so each frame closes that fraction of the
			// remaining gap. On the last frame, timeDiff ≥ 0.8 makes amount ≥ 1, SmoothStep clamps
			// it to 1, and the light lands exactly on endPos.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			t.localPosition = Vector3.Lerp(t.localPosition, endPos.localPosition, Mathf.SmoothStep(0f, 1f, amount));
			yield return null;
		}

		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			// The return leg uses plain SmoothStep over another 0.8 s and ends exactly at the
			// position captured before the outbound leg.
			t.localPosition = Vector3.Lerp(t.localPosition, startPos, Mathf.SmoothStep(0f, 1f, amount));
			yield return null;
		}

		// After both legs, a placed object with a Rigidbody becomes non-kinematic and falls under
		// gravity.
		Rigidbody rb = (Rigidbody)cTransform.GetComponent(typeof(Rigidbody));
		if ((bool)rb)
		{
			rb.isKinematic = false;
			rb.useGravity = true;
		}
	}
}
