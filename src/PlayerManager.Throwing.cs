/*
 * Drives what the player does with the object currently held as the examine object: the on-screen
 * reticules, firing or swinging equipped items, throwing or dropping held items, and moving the
 * camera onto and off a computer terminal. Release is a fixed chain: ThrowExamineObject calls
 * ReleaseExamineObject, which calls PrepareReleaseExamineObject, and that starts the
 * HandleTossExamineObject coroutine before ResetExamineObject runs. FixedUpdate keeps pushing a
 * held, non-kinematic body with examineObjectHoldForce times altCorrectionForce, and
 * FireFromExamineObject zeroes altCorrectionForce. SetLayerRecursively records each object's
 * first-seen layer in objectLayers so RestoreLayerRecursively can put it back later.
 * SetLastCombatStartTime feeds the timestamps that IsEngagedInCombat counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;

public partial class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Runs once per update with the frame's deltaTime and eases two HUD images toward targets
	/// chosen from the current state. The outer reticule shows only while the held object is an
	/// item and no blocking state applies. The inner reticule's target comes from the soft lock,
	/// the auto-assist marker or its defaults, and the examine camera, quick inventory or free roam
	/// then override its colour. Colours use Lerp with deltaTime*10: at 60 fps that is about 0.167,
	/// so a sixth of the remaining gap closes each frame.
	/// </summary>
	public virtual void HandleReticules(float deltaTime)
	{
		// Stays false when no item is held, so the inner reticule below falls back to auto-assist
		// or its default position.
		bool softLocked = false;
		if (HasExamineObject() && GetExamineObject().IsItem())
		{
			bool showReticule = true;
			// Any one of these conditions hides the outer reticule: robot audio playing, UI key
			// input disabled, the bypass flag, the examine camera, the quick inventory, a level
			// that is not playable, or free roam.
			if (playerInteractiveRobot.IsPlayingAudioClip() || DisabledPlayerUIKeyInput() || bypassReticules || IsShowingExamineCamera() || IsQuickInventoryMenuOpen() || !GameDataManager.IsLevelPlayable() || IsFreeRoam())
			{
				showReticule = false;
			}
			UIUtility.SetEnabled(Reticule, showReticule);
			if (Reticule.enabled)
			{
				// A soft lock grows the reticule by ReticuleNoSoftLockScaleModifier and moves it
				// onto softLockText. If the locked target's health has a recorded damage type, the
				// reticule switches to the damage colour and grows by another 25%.
				softLocked = HasSoftLockTarget();
				if (softLocked)
				{
					targetReticuleSize = defaultReticuleLocalScale * ReticuleNoSoftLockScaleModifier;
					if (softLockKeyOption.GetHealth().GetLastHealthDamageType() != HealthDamageType.None)
					{
						targetReticuleColor = ReticuleSoftLockDamageColor;
						targetReticuleSize *= 1.25f;
					}
					else
					{
						targetReticuleColor = ReticuleSoftLockColor;
					}
					targetReticuleAnchorPosition = softLockText.anchoredPosition;
				}
				else
				{
					targetReticuleSize = defaultReticuleLocalScale;
					targetReticuleColor = ReticuleSoftNoLockColor;
					targetReticuleAnchorPosition = defaultReticuleAnchorPosition;
				}
				Reticule.color = Color.Lerp(Reticule.color, targetReticuleColor, deltaTime * 10f);
				// This SmoothDamp overload passes no deltaTime and so uses the engine's frame
				// time, while the anchor smoothing below passes deltaTime explicitly. Each
				// smoothing call keeps its velocity in a separate ref field, which must persist
				// between frames.
				reticuleRectTransform.localScale = Vector3.SmoothDamp(reticuleRectTransform.localScale, targetReticuleSize, ref reticuleModifier, 0.1f);
				reticuleRectTransform.anchoredPosition = Vector2.SmoothDamp(reticuleRectTransform.anchoredPosition, targetReticuleAnchorPosition, ref reticuleRectTransformModifier, 0.1f, float.PositiveInfinity, deltaTime);
				// The soft-lock panel is pinned to the reticule's smoothed position, so both move
				// together.
				softLockPanelRectTransform.anchoredPosition = reticuleRectTransform.anchoredPosition;
				if (IsFiring())
				{
					// The reticule spins only while the held tool is in use or the shooter is
					// firing, as reported by IsFiring. ReticuleRotationSpeed is in degrees per
					// second about the screen axis.
					reticuleRectTransform.Rotate(Vector3.forward * deltaTime * ReticuleRotationSpeed);
				}
			}
		}
		else
		{
			UIUtility.SetEnabled(Reticule, false);
		}
		if (softLocked)
		{
			// In the soft-lock case only the position target changes, so the inner reticule keeps
			// the scale target left from earlier frames.
			innerReticuleTarget = targetReticuleAnchorPosition;
		}
		else if (autoAssistText.gameObject.activeInHierarchy)
		{
			if (autoAssistText.gameObject.activeInHierarchy)
			{
				// While the auto-assist marker is active, the inner reticule shrinks to 70% of its
				// default scale and moves to autoAssistScreenPosition.
				targetInnerReticuleLocalScale = defaultInnerReticuleLocalScale * 0.7f;
			}
			else
			{
				targetInnerReticuleLocalScale = defaultInnerReticuleLocalScale;
			}
			innerReticuleTarget = autoAssistScreenPosition;
			UIUtility.SetEnabled(InnerReticule, true);
		}
		else
		{
			targetInnerReticuleLocalScale = defaultInnerReticuleLocalScale;
			innerReticuleTarget = defaultInnerReticuleAnchoredPosition;
			UIUtility.SetEnabled(InnerReticule, true);
		}
		if (IsShowingExamineCamera())
		{
			// The examine camera overrides both colour and scale regardless of the branch chosen
			// above.
			reticuleInnerTargetColor = InnerReticuleExamineColor;
			targetInnerReticuleLocalScale = defaultInnerReticuleLocalScale * InnerReticuleExamineLocalScaleModifier;
		}
		else if (IsQuickInventoryMenuOpen() || IsFreeRoam())
		{
			// Only alpha is zeroed here, so the reticule fades out through the Lerp while keeping
			// whatever RGB it last targeted.
			reticuleInnerTargetColor.a = 0f;
		}
		else
		{
			// The default inner colour is white at 75% opacity.
			reticuleInnerTargetColor = Color.white;
			reticuleInnerTargetColor.a = 0.75f;
		}
		InnerReticule.color = Color.Lerp(InnerReticule.color, reticuleInnerTargetColor, deltaTime * 10f);
		innerReticuleRectTransform.anchoredPosition = Vector2.SmoothDamp(innerReticuleRectTransform.anchoredPosition, innerReticuleTarget, ref innerReticuleRectTransformModifier, 0.1f, float.PositiveInfinity, deltaTime);
		innerReticuleRectTransform.localScale = Vector3.SmoothDamp(innerReticuleRectTransform.localScale, targetInnerReticuleLocalScale, ref innerReticuleLocalScaleModifier, 0.1f);
	}

	/// <summary>
	/// Reports true while an equipped tool is in use or a shooter is firing. Any other held object,
	/// or none, gives false.
	/// </summary>
	public virtual bool IsFiring()
	{
		if (HasExamineObject() && GetExamineObject().IsItem())
		{
			if (GetExamineObject().IsItemTool())
			{
				return GetExamineObject().GetItemTool().InUse();
			}
			if (GetExamineObject().IsItemShooter())
			{
				return GetExamineObject().GetItemShooter().IsFiring();
			}
		}
		return false;
	}

	public virtual bool IsReadyToThrow()
	{
		return isReadyToThrow;
	}

	public virtual bool IsBusyFocussingOnTerminal()
	{
		return isBusyFocussing;
	}

	public virtual bool IsFocussedOnTerminal()
	{
		return isFocussedOnTerminal;
	}

	/// <summary>
	/// Maps the stored field-of-view setting onto one of four supported values and falls back to 85
	/// for anything else. For example, "95" gives 95f, while "90" or a missing setting gives 85f.
	/// FocusOnTerminal relies on this closed set because it looks up a child transform named after
	/// the value.
	/// </summary>
	public virtual float GetSettingsFieldOfView()
	{
		string gameSettings = gameDataManager.GetGameSettings("settings_field_of_view", "85");
		float result = 85f;
		string text = gameSettings;
		result = ((text == "75") ? 75f : ((!(text == "85")) ? ((!(text == "95")) ? ((!(text == "105")) ? 85f : 105f) : 95f) : 85f));
		return result;
	}

	public virtual Transform GetComputerInterfaceTerminal()
	{
		return computerInterfaceTerminal;
	}

	/// <summary>
	/// Uses the default 0.45-second camera move.
	/// </summary>
	public virtual IEnumerator FocusOnTerminal(Transform targetTransform, InventoryItem inventoryItem)
	{
		yield return StartCoroutine(FocusOnTerminal(targetTransform, inventoryItem, 0.45f));
	}

	/// <summary>
	/// Coroutine that inventories any equipped item and remembers it for UnfocusOnTerminal to
	/// reload. It then waits until the player is standing still, freezes input, hides the UI and
	/// eases the camera rig onto a preset pose under the terminal's "FOVCameraPositions" child.
	/// isBusyFocussing guards against overlapping focus and unfocus runs, and isFocussedOnTerminal
	/// becomes true only after the move completes.
	/// </summary>
	public virtual IEnumerator FocusOnTerminal(Transform targetTransform, InventoryItem inventoryItem, float duration)
	{
		Debug.Log("PlayerManager: focussing on terminal...");
		// This happens before the busy and FOVCameraPositions checks, so the held item is stored
		// and the terminal is recorded even when the method exits early.
		if (HasExamineObject() && GetExamineObject().IsItemEquipped())
		{
			SetLastHeldExamineObject(GetExamineObject());
			InventoryExamineObject();
		}
		computerInterfaceTerminal = targetTransform;
		Transform fovPositions = targetTransform.Find("FOVCameraPositions");
		if ((bool)fovPositions)
		{
			if (isBusyFocussing)
			{
				yield break;
			}
			isBusyFocussing = true;
			// Each wait loop blocks until that movement state ends, so the camera move never
			// starts mid-jump, crouched or moving.
			while (physicsFPSWalker.IsJumping())
			{
				yield return null;
			}
			if (physicsFPSWalker.IsCrouching() || physicsFPSWalker.IsProne())
			{
				yield return StartCoroutine(physicsFPSWalker.StandUp());
			}
			while (physicsFPSWalker.IsCrouching())
			{
				yield return null;
			}
			while (physicsFPSWalker.IsWalking())
			{
				yield return null;
			}
			while (physicsFPSWalker.IsRunning())
			{
				yield return null;
			}
			FreezeMouse();
			FreezeKeyboard();
			playerUI.Hide();
			yield return StartCoroutine(headbobber.ResetToStartPosition());
			if ((bool)inventoryItem)
			{
				ShowExamineCamera(targetTransform, inventoryItem);
			}
			// The pose before focusing is saved so UnfocusOnTerminal can ease back to it. The neck
			// rotation is saved as a local rotation and restored the same way.
			preFocusCameraRotation = _cameraTransform.localRotation;
			preFocusNeckPosition = _cameraTransform.parent.position;
			preFocusNeckRotation = _cameraTransform.parent.localRotation;
			int fovS = Mathf.RoundToInt(GetSettingsFieldOfView());
			// The pose is picked by name from the FOV setting. For example, a setting of 95 looks
			// up the child "95FOV".
			Transform targetFOV = fovPositions.Find(RuntimeServices.op_Addition(fovS, "FOV"));
			Vector3 targetPosition = targetFOV.position;
			int screenWidth = Screen.width;
			int screenHeight = Screen.height;
			int[] aspectRatio = InputDetection.GetValidAspectRatio(screenWidth, screenHeight);
			// When the second element of the aspect ratio is 10, the camera target is pulled 0.3
			// units back along that pose's forward axis.
			if (aspectRatio[1] == 10)
			{
				targetPosition += targetFOV.forward * -0.3f;
			}
			Quaternion targetRotation = targetFOV.rotation;
			float startTime = Time.time;
			// timeDiff starts at 0, so the loop always runs at least once, even when duration is
			// zero or negative.
			float timeDiff = Time.time - startTime;
			float amount = 0f;
			Vector3 startPos = _cameraTransform.parent.position;
			Vector3 endPos = targetPosition;
			Quaternion startRot = _cameraTransform.parent.rotation;
			Quaternion endRot = targetRotation;
			Quaternion startCamRot = _cameraTransform.localRotation;
			Quaternion endCamRot = Quaternion.Euler(Vector3.zero);
			while (timeDiff < duration)
			{
				timeDiff = Time.time - startTime;
				amount = timeDiff / duration;
				// Applies the smootherstep curve 6t^5 - 15t^4 + 10t^3, which starts and ends with
				// zero speed; t=0.5 gives 0.5. On the last frame t can go past 1 (1.1 gives about
				// 1.012), but Vector3.Lerp and Quaternion.Lerp clamp to 1, so the rig lands
				// exactly on the target pose.
				amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
				_cameraTransform.parent.position = Vector3.Lerp(startPos, endPos, amount);
				_cameraTransform.parent.rotation = Quaternion.Lerp(startRot, endRot, amount);
				// The camera's own local rotation eases to identity, so the view aligns fully with
				// the preset neck pose.
				_cameraTransform.localRotation = Quaternion.Lerp(startCamRot, endCamRot, amount);
				yield return null;
			}
			isBusyFocussing = false;
			isFocussedOnTerminal = true;
		}
	}

	public virtual IEnumerator UnfocusOnTerminal()
	{
		yield return StartCoroutine(UnfocusOnTerminal(0.5f));
	}

	/// <summary>
	/// Reverses FocusOnTerminal: eases the rig back to the saved pre-focus pose with the same
	/// smootherstep curve, then restores input and the stored item. It returns at once while
	/// another focus or unfocus is running.
	/// </summary>
	public virtual IEnumerator UnfocusOnTerminal(float duration)
	{
		if (isBusyFocussing)
		{
			yield break;
		}
		isBusyFocussing = true;
		HideExamineCamera();
		Vector3 start = _cameraTransform.parent.position;
		Quaternion startRot = _cameraTransform.parent.localRotation;
		Quaternion startCamRot = _cameraTransform.localRotation;
		Quaternion endCamRot = preFocusCameraRotation;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_cameraTransform.parent.position = Vector3.Lerp(start, preFocusNeckPosition, amount);
			_cameraTransform.parent.localRotation = Quaternion.Lerp(startRot, preFocusNeckRotation, amount);
			_cameraTransform.localRotation = Quaternion.Lerp(startCamRot, endCamRot, amount);
			yield return null;
		}
		// The short pause after the move finishes delays the return of input.
		yield return new WaitForSeconds(0.1f);
		UnfreezeKeyboard();
		UnfreezeMouse();
		// Reloads the tool or shooter stored by SetLastHeldExamineObject during focus. The busy
		// flag stays set until that reload finishes.
		yield return StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
		playerUI.SetComputerInterfaceExamineListener((ComputerInterface)null);
		isBusyFocussing = false;
		isFocussedOnTerminal = false;
	}

	/// <summary>
	/// Returns a camera-relative offset vector, not a world position. A focus object shifts it
	/// sideways by OffCenterModifier, and an object with RigidbodyAudio scales the forward vector
	/// by ExamineDistanceModifier. Anything else uses the plain camera forward.
	/// </summary>
	public virtual Vector3 GetExamineObjectForwardPosition()
	{
		if (HasExamineObject())
		{
			if (examineObject.IsExamineFocusObject())
			{
				return _cameraTransform.forward + _cameraTransform.right * examineObject.GetExamineFocusObject().OffCenterModifier;
			}
			if ((bool)examineObject.GetRigidbodyAudio())
			{
				return _cameraTransform.forward * examineObject.GetRigidbodyAudio().ExamineDistanceModifier;
			}
		}
		return _cameraTransform.forward;
	}

	public virtual void FixedUpdate()
	{
		// The hold force is applied only to a free, non-kinematic held body that is not equipped
		// and not part of an equip, load or inventory transition. Setting altCorrectionForce to 0
		// cancels it.
		if (examineObject != null && examineObject.HasRigidbody() && !examineObject.GetRigidbody().isKinematic && !examineObject.IsItemEquipped() && !isLoadingLastInventoryItemToolOrShooter && !isEquippingItem && !isInventoryingObject)
		{
			examineObject.GetRigidbody().AddForce(examineObjectHoldForce * altCorrectionForce);
		}
	}

	/// <summary>
	/// Releases the held object and launches it from the camera direction, then costs 3 stamina and
	/// logs a throw event. Force is scaled by item weight: weight 2 gives 1.5-0.3=1.2, clamped to
	/// 1.1; weight 5 gives 0.75; weight 8 gives 0.3, clamped to 0.5. A Throwable RigidbodyAudio
	/// uses ThrowPowerModifier times the fire counter clamped to 1-2.5; any other object uses
	/// DropForce*1.1.
	/// </summary>
	public virtual void ThrowExamineObject()
	{
		if (examineObject != null && !isEquippingItem)
		{
			// The transform, rigidbody, centre of mass and audio component are captured before
			// release, because ReleaseExamineObject ends with ResetExamineObject and later steps
			// must still reach this object.
			Transform extransform = examineObject.GetTransform();
			if ((bool)extransform)
			{
				Rigidbody exrigidbody = (Rigidbody)extransform.GetComponent(typeof(Rigidbody));
				CenterOfMass excenterOfMass = (CenterOfMass)extransform.GetComponent(typeof(CenterOfMass));
				float throwModifier = 1f;
				if ((bool)examineObject.GetInventoryItem())
				{
					throwModifier = Mathf.Clamp(1.5f - examineObject.GetInventoryItem().GetWeight() * 0.15f, 0.5f, 1.1f);
					if ((bool)examineObject.GetInventoryItem() && examineObject.GetInventoryItem().IsOtherTablet())
					{
						ComputerInterface computerInterface = examineObject.GetComputerInterface();
						if ((bool)computerInterface)
						{
							StartCoroutine(computerInterface.LogOut(true));
						}
					}
				}
				RigidbodyAudio exaudio = null;
				if (examineObject != null && (bool)examineObject.GetRigidbodyAudio())
				{
					exaudio = examineObject.GetRigidbodyAudio();
				}
				// The release starts HandleTossExamineObject, which zeroes velocity and then, one
				// frame later, adds a drop impulse on top of the throw force applied below.
				ReleaseExamineObject(true);
				if ((bool)exrigidbody && exrigidbody.isKinematic)
				{
					exrigidbody.isKinematic = false;
				}
				if ((bool)exrigidbody && !exrigidbody.isKinematic)
				{
					EnemyCritterOnNavMesh enemyNav = (EnemyCritterOnNavMesh)extransform.GetComponent(typeof(EnemyCritterOnNavMesh));
					if ((bool)enemyNav)
					{
						exrigidbody.maxAngularVelocity = 1f;
					}
					// Velocity is zeroed so any motion left from the hold force does not add to
					// the throw.
					exrigidbody.velocity = Vector3.zero;
					float mouseFireModifier = mouseFireCounter;
					mouseFireModifier = ((!((bool)exaudio && exaudio.Throwable)) ? (DropForce * 1.1f) : (ThrowPowerModifier * Mathf.Clamp(mouseFireCounter, 1f, 2.5f)));
					Vector3 dropForce = (_cameraTransform.forward + _cameraTransform.right * ThrowHorizontalAdjustmentForce) * mouseFireModifier * throwModifier;
					bool throwTorque = true;
					if ((bool)exaudio && exaudio.Throwable)
					{
						exaudio.PrepareThrow();
						dropForce *= exaudio.ThrowForceModifier;
						if (!exaudio.ThrowWithTorque)
						{
							throwTorque = false;
						}
					}
					exrigidbody.AddForce(dropForce);
					float torqueModifier;
					if (throwTorque)
					{
						torqueModifier = default(float);
						// The torque magnitude falls between 0.3 and 1 with a random sign. A
						// second coin flip chooses spin about the camera's right axis or its up
						// axis.
						torqueModifier = ((!(UnityEngine.Random.value <= 0.5f)) ? UnityEngine.Random.Range(-0.3f, -1f) : UnityEngine.Random.Range(0.3f, 1f));
						if (!(UnityEngine.Random.value <= 0.5f))
						{
							exrigidbody.AddTorque(_cameraTransform.right * torqueModifier * throwModifier * TorqueThrowModifier, ForceMode.Impulse);
						}
						else
						{
							exrigidbody.AddTorque(_cameraTransform.up * torqueModifier * throwModifier * TorqueThrowModifier, ForceMode.Impulse);
						}
					}
					if ((bool)exaudio && exaudio.Throwable)
					{
						StartCoroutine(HandleThrowBreath());
						playerAudio.PlayArmThrow();
					}
					HealthModification m = default(HealthModification);
					HealthModification healthModification = m;
					healthModification.stamina = -3f;
					playerAttributes.ApplyHealthModification(healthModification, true);
					if ((bool)excenterOfMass)
					{
						excenterOfMass.ResetCenterOfMass();
					}
					if (examineObject != null && (bool)examineObject.GetRigidbodyAudio())
					{
						examineObject.GetRigidbodyAudio().HandleThrow(true);
					}
					playerHelmet.ReleaseHelmetInstructions();
					playerHistory.LogPlayerEvent(PlayerEvent.ThrowObject);
				}
			}
			isReadyToThrow = false;
		}
	}

	public virtual IEnumerator HandleThrowBreath()
	{
		yield return new WaitForSeconds(0.2f);
		playerVocalAudio.SetThrowBreath();
	}

	public virtual IEnumerator ShowPowerLossMessagee()
	{
		isShowingPowerLossMessage = true;
		ConsoleText ct = new ConsoleText("Need to find a recharger station to get this working again...", "item_shooter_find_recharger", ConsoleTextSound.None);
		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5f));
		isShowingPowerLossMessage = false;
	}

	public virtual void FireFromExamineObject()
	{
		// Zeroing the correction force stops FixedUpdate's hold push while the player fires.
		altCorrectionForce = 0f;
		// An equipped shooter fires if it has ammo, and otherwise shows the recharge message once
		// at a time. An equipped tool swings if it can, using the ground layer mask for hits and
		// costing 2 stamina. Any other held object is readied for throwing and a drop prompt
		// appears in the helmet.
		if (examineObject != null && !isEquippingItem)
		{
			if (examineObject.IsItemShooter() && examineObject.IsItemEquipped())
			{
				if (examineObject.GetItemShooter().HasAmmo())
				{
					examineObject.GetItemShooter().StartFiring();
				}
				else if (!isShowingPowerLossMessage)
				{
					StartCoroutine(ShowPowerLossMessagee());
				}
			}
			else if (examineObject.IsItemTool() && examineObject.IsItemEquipped())
			{
				if (examineObject.GetItemTool().CanUse())
				{
					float itemToolSwingDistanceModifier = ItemToolSwingDistanceModifier;
					examineObject.GetItemTool().SetItemToolSwingDistanceModifier(itemToolSwingDistanceModifier);
					examineObject.GetItemTool().SetHitLayerMask(physicsFPSWalker.GroundedLayerMask);
					StartCoroutine(examineObject.GetItemTool().Use());
					playerAudio.PlayArmThrow();
					HealthModification m = default(HealthModification);
					HealthModification healthModification = m;
					healthModification.stamina = -2f;
					playerAttributes.ApplyHealthModification(healthModification, true);
				}
			}
			else
			{
				isReadyToThrow = true;
				HideExamineCamera();
				StringBuilder sb = new StringBuilder();
				// The prompt text is the description of input index 9 followed by " Drop Item".
				sb.Append(InputHandler.GetInputTypeDescription(9));
				sb.Append(" Drop Item");
				StartCoroutine(ShowHelmetInstructions(sb.ToString(), 5f, 60));
			}
		}
	}

	public virtual bool IsSwingingItemTool()
	{
		return examineObject != null && examineObject.IsItemTool() && examineObject.IsItemEquipped() && examineObject.GetItemTool().InUse();
	}

	public virtual bool HasExamineObject()
	{
		return !RuntimeServices.EqualityOperator(examineObject, null);
	}

	/// <summary>
	/// Returns false, and changes nothing else, when the object's inventory item is in the
	/// inventory and removing it fails. Otherwise it restores physics, audio and layers, notifies
	/// the object through exactly one of four paths, clears the UI and resets the held reference.
	/// The generic "Released" message goes out only when sendReleasedEvent is true and none of the
	/// specific handlers matched.
	/// </summary>
	public virtual bool ReleaseExamineObject(bool sendReleasedEvent)
	{
		Debug.Log(RuntimeServices.op_Addition("PlayerManager: releasing examine object ", examineObject));
		bool releaseStatus = true;
		playerHelmet.ReleaseHelmetInstructions();
		if (examineObject != null && (bool)examineObject.GetInventoryItem() && playerInventory.Contains(examineObject.GetInventoryItem()) && !playerInventory.RemoveItem(examineObject.GetInventoryItem()))
		{
			releaseStatus = false;
		}
		if (releaseStatus)
		{
			// Must run before ResetExamineObject, because it reads examineObject and starts the
			// toss coroutine using its rigidbody.
			PrepareReleaseExamineObject();
			if (examineObject != null && !isEquippingItem)
			{
				SecurityBot sb = (SecurityBot)((Component)examineObject.GetTransform()).GetComponent(typeof(SecurityBot));
				if ((bool)sb)
				{
					sb.Released();
				}
				else if (examineObject.IsAntiGravityRigidbody())
				{
					examineObject.GetAntiGravityRigidbody().Released();
				}
				else if (examineObject.IsComputerInterface())
				{
					examineObject.GetComputerInterface().SetPerson((Person)null);
					if (!examineObject.GetComputerInterface().IsLoggingOut())
					{
						StartCoroutine(examineObject.GetComputerInterface().LogOut(false));
					}
				}
				else if (sendReleasedEvent)
				{
					((Component)examineObject.GetTransform()).SendMessage("Released", SendMessageOptions.DontRequireReceiver);
				}
				// Unlike the notification chain above, these notifications run independently of it
				// and of each other.
				if ((bool)examineObject.GetRigidbodyAudio())
				{
					examineObject.GetRigidbodyAudio().Released();
				}
				if (examineObject.IsFloatingOrb())
				{
					examineObject.GetFloatingOrb().Released();
				}
				if (examineObject.IsExplosive())
				{
					((Component)examineObject.GetTransform()).SendMessage("Released", SendMessageOptions.DontRequireReceiver);
				}
				// An OpenVolumeContainer anywhere in the object's children is also told about the
				// release.
				OpenVolumeContainer opencontainer = (OpenVolumeContainer)((Component)examineObject.GetTransform()).GetComponentInChildren(typeof(OpenVolumeContainer));
				if ((bool)opencontainer)
				{
					opencontainer.Released();
				}
			}
			playerUI.SetTextColorLight();
			HideExamineCamera();
			ResetExamineObject();
		}
		return releaseStatus;
	}

	/// <summary>
	/// Undoes the holding setup. It puts the object back on its default layer, unfilters its audio
	/// sources, stops any shooter, resets the mouse modifier to 1, restores the rigidbody's default
	/// drag, constraints and gravity, starts the toss, and re-enables collisions with the player.
	/// </summary>
	public virtual void PrepareReleaseExamineObject()
	{
		if (examineObject != null && !isEquippingItem)
		{
			if ((bool)examineObject.GetRigidbodyAudio())
			{
				RestoreLayerRecursively(examineObject.GetTransform(), examineObject.GetRigidbodyAudio().GetDefaultLayer());
			}
			List<AudioSource> audiosources = new List<AudioSource>();
			// A helmet item always has all its sources unfiltered. For other items, sources are
			// unfiltered only when the player wears no helmet or the helmet is open.
			if ((bool)examineObject.GetInventoryItem() && examineObject.GetInventoryItem().GetItemType() == ItemType.Helmet)
			{
				List<AudioSource> otheraudiosources = examineObject.GetAudioSources();
				if (otheraudiosources != null && otheraudiosources.Count > 0)
				{
					IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(otheraudiosources);
					while (enumerator.MoveNext())
					{
						object o = enumerator.Current;
						if (!(o is AudioSource))
						{
							o = RuntimeServices.Coerce(o, typeof(AudioSource));
						}
						AudioSource audiosource = (AudioSource)o;
						audiosources.Add(audiosource);
						UnityRuntimeServices.Update(enumerator, audiosource);
					}
				}
			}
			else
			{
				List<AudioSource> otheraudiosources2 = examineObject.GetAudioSources();
				if (otheraudiosources2 != null && otheraudiosources2.Count > 0)
				{
					IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(otheraudiosources2);
					while (enumerator2.MoveNext())
					{
						object p = enumerator2.Current;
						if (!(p is AudioSource))
						{
							p = RuntimeServices.Coerce(p, typeof(AudioSource));
						}
						AudioSource audiosource2 = (AudioSource)p;
						if (playerHelmet.HasHelmet())
						{
							if (playerHelmet.IsOpen())
							{
								audiosources.Add(audiosource2);
								UnityRuntimeServices.Update(enumerator2, audiosource2);
							}
						}
						else
						{
							audiosources.Add(audiosource2);
							UnityRuntimeServices.Update(enumerator2, audiosource2);
						}
					}
				}
			}
			audioManager.UnfilterAudioSources(audiosources);
			if (examineObject.IsItemShooter())
			{
				examineObject.GetItemShooter().StopFiring();
			}
			cameraMouseController.SetPlayerManagerModifier(1f);
			if ((bool)examineObject.GetRigidbody())
			{
				examineObject.GetRigidbody().freezeRotation = false;
				examineObject.GetRigidbody().drag = examineObject.GetDefaultRigidbodyDrag();
				examineObject.GetRigidbody().constraints = examineObject.GetDefaultRigidbodyConstraints();
				examineObject.GetRigidbody().useGravity = true;
				examineObject.GetRigidbody().isKinematic = false;
				float rigidbodySqrMagnitude = 2.1f;
				rigidbodySqrMagnitude = (((bool)examineObject.GetCollider()) ? examineObject.GetCollider().bounds.size.sqrMagnitude : examineObject.GetRenderer().bounds.size.sqrMagnitude);
				float multiplier = 0.1f;
				multiplier = ((!(rigidbodySqrMagnitude <= 10f)) ? 0.07f : ((!(rigidbodySqrMagnitude <= 2f)) ? 0.1f : 0.2f));
				// isHandlingTossExamineObject keeps a second toss from starting while one is still
				// waiting for its next frame.
				if (!examineObject.GetRigidbody().isKinematic && !isHandlingTossExamineObject)
				{
					StartCoroutine(HandleTossExamineObject());
				}
			}
			// The collision audio is unmuted half a second later, after the toss.
			StartCoroutine(WaitUnmuteExamineObjectAudio(examineObject.GetRigidbodyAudio()));
			HandleExamineObjectColliders(((Component)examineObject.GetTransform()).gameObject, false);
		}
	}

	/// <summary>
	/// Zeroes the body's motion and waits one frame before adding a forward-and-up impulse of
	/// DropForce and half of DropForce. The rigidbody and transform are captured before the yield,
	/// so the impulse still reaches this body after examineObject has been reset.
	/// </summary>
	public virtual IEnumerator HandleTossExamineObject()
	{
		isHandlingTossExamineObject = true;
		Rigidbody exrigidbody = examineObject.GetRigidbody();
		Transform extransform = examineObject.GetTransform();
		exrigidbody.velocity = Vector3.zero;
		exrigidbody.angularVelocity = Vector3.zero;
		yield return null;
		Vector3 dropForce = _cameraTransform.forward * DropForce + _cameraTransform.up * DropForce * 0.5f;
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("PlayerManager: dropping examine object at ", extransform.position), " with force "), dropForce));
		exrigidbody.AddForce(dropForce, ForceMode.Impulse);
		isHandlingTossExamineObject = false;
	}

	public virtual IEnumerator WaitUnmuteExamineObjectAudio(RigidbodyAudio ra)
	{
		yield return new WaitForSeconds(0.5f);
		if ((bool)ra)
		{
			ra.UnmuteCollisionAudio();
		}
	}

	/// <summary>
	/// Moves the object and all its descendants to layer l, except objects whose current layer is
	/// in UnchangeLayerMasks. Each object's original layer is recorded only the first time it is
	/// seen, so repeated calls never overwrite the original with an equipped layer.
	/// </summary>
	public virtual void SetLayerRecursively(Transform t, int l)
	{
		if ((bool)t)
		{
			GameObject go = ((Component)t).gameObject;
			if (!objectLayers.ContainsKey(go))
			{
				objectLayers.Add(go, go.layer);
			}
			// layer & 0x1F keeps the shift between 0 and 31 for the 32-bit mask. For example,
			// layer 8 tests bit 1<<8.
			if ((UnchangeLayerMasks.value & (1 << (go.layer & 0x1F))) == 0)
			{
				go.layer = l;
			}
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(t);
			while (enumerator.MoveNext())
			{
				object o = enumerator.Current;
				if (!(o is Transform))
				{
					o = RuntimeServices.Coerce(o, typeof(Transform));
				}
				Transform child = (Transform)o;
				SetLayerRecursively(child, l);
				UnityRuntimeServices.Update(enumerator, child);
			}
		}
	}

	/// <summary>
	/// Returns true only when at least two combatants started combat within the last 15 seconds.
	/// For example, start times 3, 20 and 10 seconds ago count 2, which gives true. The loop stops
	/// as soon as the count passes 1.
	/// </summary>
	public virtual bool IsEngagedInCombat()
	{
		int combatCount = 0;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(lastCombatStartTimes.Keys);
		while (enumerator.MoveNext())
		{
			object o = enumerator.Current;
			if (!(o is string))
			{
				o = RuntimeServices.Coerce(o, typeof(string));
			}
			string guid = (string)o;
			float t = lastCombatStartTimes[guid];
			UnityRuntimeServices.Update(enumerator, guid);
			if (!(Time.time - t >= 15f))
			{
				combatCount++;
			}
			if (combatCount > 1)
			{
				break;
			}
		}
		return combatCount > 1;
	}

	/// <summary>
	/// Inserts or refreshes the combatant's start time, so each guid holds at most one entry.
	/// </summary>
	public virtual void SetLastCombatStartTime(string guid)
	{
		if (lastCombatStartTimes.ContainsKey(guid))
		{
			lastCombatStartTimes[guid] = Time.time;
		}
		else
		{
			lastCombatStartTimes.Add(guid, Time.time);
		}
	}

	/// <summary>
	/// Forces the layer on the whole hierarchy and ignores the layers recorded in objectLayers.
	/// </summary>
	public virtual void RestoreLayerRecursively(Transform t, int forceLayer)
	{
		if ((bool)t)
		{
			GameObject go = ((Component)t).gameObject;
			((Component)t).gameObject.layer = forceLayer;
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(t);
			while (enumerator.MoveNext())
			{
				object o = enumerator.Current;
				if (!(o is Transform))
				{
					o = RuntimeServices.Coerce(o, typeof(Transform));
				}
				Transform child = (Transform)o;
				RestoreLayerRecursively(child, forceLayer);
				UnityRuntimeServices.Update(enumerator, child);
			}
		}
	}

	/// <summary>
	/// Restores each object's recorded layer. Objects never passed through SetLayerRecursively keep
	/// their current layer, and recorded entries are left in objectLayers.
	/// </summary>
	public virtual void RestoreLayerRecursively(Transform t)
	{
		if ((bool)t)
		{
			GameObject go = ((Component)t).gameObject;
			if (objectLayers.ContainsKey(go))
			{
				((Component)t).gameObject.layer = (int)objectLayers[go];
			}
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(t);
			while (enumerator.MoveNext())
			{
				object o = enumerator.Current;
				if (!(o is Transform))
				{
					o = RuntimeServices.Coerce(o, typeof(Transform));
				}
				Transform child = (Transform)o;
				RestoreLayerRecursively(child);
				UnityRuntimeServices.Update(enumerator, child);
			}
		}
	}

	/// <summary>
	/// Marks the shooter as inventoried, moves it to the equipped layer while recording its
	/// original layers, turns its colliders off and starts its own collision handling.
	/// EnableItemTool does the same for a tool.
	/// </summary>
	public virtual void EnableItemShooter(ExamineObject eo)
	{
		eo.SetItemInventoried(true);
		SetLayerRecursively(eo.GetTransform(), equippedLayer);
		eo.GetItemShooter().HandleColliders(false);
		eo.GetItemShooter().StartHandlingCollision();
	}

	public virtual void EnableItemTool(ExamineObject eo)
	{
		eo.SetItemInventoried(true);
		SetLayerRecursively(eo.GetTransform(), equippedLayer);
		eo.GetItemTool().HandleColliders(false);
		eo.GetItemTool().StartHandlingCollision();
	}

	/// <summary>
	/// Sets whether the player's colliders ignore the object's colliders; true means they ignore
	/// each other. If the object carries IdentifyParent, the parent's GameObject is used instead.
	/// </summary>
	public virtual void HandleExamineObjectColliders(GameObject obj, bool doNotCollide)
	{
		IdentifyParent parent = (IdentifyParent)obj.GetComponent(typeof(IdentifyParent));
		if ((bool)parent)
		{
			obj = ((Component)parent.Parent).gameObject;
		}
		Component[] colliders = obj.GetComponents(typeof(Collider));
		for (int colliderIndex = 0; colliderIndex < colliders.Length; colliderIndex++)
		{
			Collider[] players = playerColliders;
			for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
			{
				bool wasDisabled = false;
				// A disabled player collider is briefly enabled so the enabled check below passes,
				// then disabled again afterwards.
				if (!players[playerIndex].enabled)
				{
					wasDisabled = true;
					players[playerIndex].enabled = true;
				}
				if (players[playerIndex].enabled && ((Collider)colliders[colliderIndex]).enabled)
				{
					Physics.IgnoreCollision(players[playerIndex], (Collider)colliders[colliderIndex], doNotCollide);
				}
				if (wasDisabled)
				{
					players[playerIndex].enabled = false;
				}
			}
		}
		// GetComponentsInChildren also returns the root's own colliders, so they receive the same
		// setting a second time.
		Collider[] childColliders = obj.GetComponentsInChildren<Collider>();
		if (childColliders == null || childColliders.Length <= 0)
		{
			return;
		}
		for (int childIndex = 0; childIndex < childColliders.Length; childIndex++)
		{
			Collider[] players = playerColliders;
			for (int playerIndex = 0; playerIndex < players.Length; playerIndex++)
			{
				bool wasDisabled = false;
				if (!players[playerIndex].enabled)
				{
					players[playerIndex].enabled = true;
					wasDisabled = true;
				}
				if (childColliders[childIndex].enabled && players[playerIndex].enabled)
				{
					Physics.IgnoreCollision(players[playerIndex], childColliders[childIndex], doNotCollide);
				}
				if (wasDisabled)
				{
					players[playerIndex].enabled = false;
				}
			}
		}
	}
}
