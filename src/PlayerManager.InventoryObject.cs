/*
 * Moves a picked-up item into the player's inventory with a short eased tween and then hides it. A
 * separate coroutine waits out the spawn period before releasing the mouse. isInventoryingObject
 * stays true for the whole tween, so other code can tell an item is in flight.
 */
using System.Collections;
using UnityEngine;

public partial class PlayerManager : MonoBehaviour
{
	public virtual IEnumerator InventoryObject(InventoryItem item)
	{
		isInventoryingObject = true;
		HideExamineCamera();
		Transform itemTransform = item.GetTransform();
		Rigidbody itemRigidbody = item.GetRigidbody();
		if (itemRigidbody)
		{
			// Kinematic for the tween so physics does not fight the per-frame position writes; it
			// is restored once the loop ends.
			itemRigidbody.isKinematic = true;
		}
		playerHelmet.ReleaseHelmetInstructions();
		float duration = 0.45f;
		float startTime = Time.time;
		float elapsed = Time.time - startTime;
		float t = 0f;
		Vector3 startPosition = itemTransform.position;
		Vector3 targetPosition = GetInventoryItemPosition();
		Quaternion startRotation = itemTransform.localRotation;
		Quaternion targetRotation = _transform.localRotation;
		while (elapsed < duration)
		{
			elapsed = Time.time - startTime;
			t = elapsed / duration;
			// Smootherstep easing, for example elapsed 0.225 gives t 0.5, which stays 0.5. Past
			// the duration t can exceed 1, but Lerp clamps it.
			t = t * t * t * (t * (6f * t - 15f) + 10f);
			// The target is recomputed every frame so the item follows a moving player.
			targetPosition = GetInventoryItemPosition();
			itemTransform.position = Vector3.Lerp(startPosition, targetPosition, t);
			// Equipping cuts the tween short before the rotation step, but the cleanup below still
			// runs and hides the item.
			if (isEquippingItem)
			{
				break;
			}
			itemTransform.localRotation = Quaternion.Lerp(startRotation, targetRotation, t);
			yield return null;
		}
		if (itemRigidbody)
		{
			itemRigidbody.isKinematic = false;
		}
		ResetExamineObject();
		Debug.Log("PlayerManager: do inventory object");
		itemTransform.gameObject.SetActive(false);
		isInventoryingObject = false;
	}

	public virtual IEnumerator FreezeForSpawn()
	{
		// The mouse stays frozen unless an examine view or terminal focus is active after the 3
		// second wait; the spawn flag is set either way.
		yield return new WaitForSeconds(3f);
		if (!IsShowingExamineCamera() && !IsBusyFocussingOnTerminal() && !IsFocussedOnTerminal())
		{
			UnfreezeMouse();
		}
		initailizedFromSpawn = true;
	}
}
