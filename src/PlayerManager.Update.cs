/*
 * Runs the player's per-frame logic. Update stops early when input is not allowed. Otherwise it
 * updates cursor lock, raycasts and key handling, then the HUD helpers, then steers any held
 * examine object toward a target point, and last it copies keyboard and mouse controllability into
 * the walker and the camera controller. Several helpers keep their own counters built from
 * deltaTime and refresh only when those pass a threshold, so their HUD elements change at
 * intervals rather than every frame. The freeze flags and holdMouseControls are only read at the
 * end of Update, so they take effect through that final sync.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Rewired;

public partial class PlayerManager : MonoBehaviour
{

	/// <summary>
	/// Builds two rich-text blocks and shows the help panel first. The left block lists bindings:
	/// each line is a binding description from InputHandler followed by a label, and the list
	/// branches on keyboard versus controller. The right block lists the helmet notes the player
	/// has already unlocked.
	/// </summary>
	public virtual void UpdateHelpControlText()
	{
		if (!helpInformationPanel.gameObject.activeInHierarchy)
		{
			helpInformationPanel.gameObject.SetActive(true) ;
		}

		var text = new StringBuilder();
		text.Append("<u><size=125%>Controls</size></u>\n");
		text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Fire));
		text.Append(" Use Equipped Weapon | Throw\n");
		// Keyboard and controller lay out target assist differently: on keyboard, holding Evade
		// disables it, while on a controller, holding AltFire enables it and Evade only runs.
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Evade));
			text.Append(" Run | Disable Target Assist (Hold)\n");
		}
		else
		{
			text.Append(InputHandler.GetInputTypeDescription(FirstPersonKeyInputAction.AltFire));
			text.Append(" Enable Target Assist (Hold)\n");
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Evade));
			text.Append(" Run\n");
		}
		text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Slide));
		text.Append(" Crouch | Prone (Hold)\n");
		text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Jump));
		text.Append(" Jump\n");
		text.Append(InputHandler.GetInputTypeDescription(FirstPersonKeyInputAction.Examine));
		text.Append(" Examine | Interact\n");
		text.Append(InputHandler.GetInputTypeDescription(PlayerKeyInputAction.QuickMenu));
		text.Append(" Quick Menu\n");
		text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.QuickUseTrinket));
		text.Append(" Throw Device (Set In Quick Menu)\n");
		text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Inspect));
		text.Append(" Investigate | Objectives\n");
		text.Append(InputHandler.GetInputTypeDescription(PlayerKeyInputAction.ExitMenu));
		text.Append(" Exit Menu\n\n");

		// On a controller, each of the three menu lines shows the same Inspect and QuickUseTrinket
		// pair, with the two descriptions appended directly after each other and no separator.
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.InventoryMenu));
			text.Append(" Inventory Menu\n");
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.HealthMenu));
			text.Append(" Health Menu\n");
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.MediaMenu));
			text.Append(" Media Gallery Menu\n");
		}
		else
		{
			text.Append(InputHandler.GetInputTypeDescription(FirstPersonKeyInputAction.QuickMenu));
			text.Append(" Menu\n");
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Inspect));
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.QuickUseTrinket));
			text.Append(" Inventory Menu\n");
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Inspect));
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.QuickUseTrinket));
			text.Append(" Health Menu\n");
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.Inspect));
			text.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.QuickUseTrinket));
			text.Append(" Media Gallery Menu\n");
		}
		
		helpLeftHandInformation.text = text.ToString();


		var text2 = new StringBuilder();
		text2.Append("<u><size=125%>Notes</size></u>\n<size=70%>");

		// Notes appear in this array order. A note is listed only when player data holds a value
		// under its GUID, so with nothing unlocked the block shows just the heading and an empty
		// size span.
		ConsoleText[] notes = {
			PlayerHelmet.ResolveExplainConsoleText,
			PlayerHelmet.ResolveDossierConsoleText,
			PlayerHelmet.RadiationExplainConsoleText,
			PlayerHelmet.ThrowMechanicConsoleText,
			PlayerHelmet.QuickHealMechanicConsoleText
		};
		
		foreach (var ui in notes)
		{
			if (gameDataManager.HasPlayerDataValue(ui.GetGUID()))
			{
				text2.Append("* ");
				text2.Append(ui.GetText());
				text2.Append("\n");
			}
		}
		

		// Closes the 70% size tag opened with the heading, whatever the number of notes appended.
		text2.Append("</size>");
		helpRightHandInformation.text = text2.ToString();

	}


	/// <summary>
	/// These flags do nothing on their own; Update reads them through the controllable checks and
	/// then enables or disables the walker and the mouse controller.
	/// </summary>
	public virtual void FreezeKeyboard() => doFreezeKeyboard = true;

	public virtual void UnfreezeKeyboard() => doFreezeKeyboard = false;

	/// <summary>
	/// Keyboard control needs all three conditions: no examine camera, no terminal focus in
	/// progress, and no freeze.
	/// </summary>
	public virtual bool IsKeyboardControllable() => (!IsShowingExamineCamera() && !IsBusyFocussingOnTerminal() && !doFreezeKeyboard) ? true : false;

	public virtual void FreezeMouse() => doFreezeMouse = true;

	public virtual void UnfreezeMouse() => doFreezeMouse = false;

	/// <summary>
	/// The ternary binds last, so this is (not frozen OR menu active): an open menu keeps the mouse
	/// usable even while it is frozen.
	/// </summary>
	public virtual bool IsMouseControllable() => !doFreezeMouse || menuUIHandler.IsMenuActive() ? true : false;

	public virtual bool IsMenuVisible() => menuUIHandler.IsMenuActive() ? true : false;

	public virtual bool IsListeningToRobot() => playerInteractiveRobot.IsPlayingAudioClip();

	public virtual bool IsFlashingFavThrowLabels() => isFlashingFavThrowLabels;

	/// <summary>
	/// Pulses favThrowText and favThrowLabelText twice between favThrowText's current color and
	/// white, with four 0.2 s legs for about 0.8 s in total. Each label fade is started without
	/// waiting and each text fade is awaited, so the two run side by side and the next leg starts
	/// when the text fade ends. The flag stays true for the whole pulse so callers can see one is
	/// running.
	/// </summary>
	public virtual IEnumerator FlashFavThrowLabels()
	{
		isFlashingFavThrowLabels = true;

		Color startColor = favThrowText.color;
		Color endColor = Color.white;

		StartCoroutine(
			UIUtility.ChangeColor(favThrowLabelText, startColor, endColor, 0.2f)
			);

		yield return StartCoroutine(
			UIUtility.ChangeColor(favThrowText, startColor, endColor, 0.2f)
			);

		StartCoroutine(
			UIUtility.ChangeColor(favThrowLabelText, endColor, startColor, 0.2f)
			);

		yield return StartCoroutine(
			UIUtility.ChangeColor(favThrowText, endColor, startColor, 0.2f)
			);

		StartCoroutine(
			UIUtility.ChangeColor(favThrowLabelText, startColor, endColor, 0.2f)
			);

		yield return StartCoroutine(
			UIUtility.ChangeColor(favThrowText, startColor, endColor, 0.2f)
			);

		StartCoroutine(
			UIUtility.ChangeColor(favThrowLabelText, endColor, startColor, 0.2f)
			);

		yield return StartCoroutine(
			UIUtility.ChangeColor(favThrowText, endColor, startColor, 0.2f)
			);

		isFlashingFavThrowLabels = false;

	}


	/// <summary>
	/// Refreshes the favourite-throw HUD only once the counter passes 2 seconds, then resets it.
	/// Starting from 0, the first refresh comes after more than 2 s of accumulated deltaTime. An
	/// empty or null favourite name hides the icon, count and label.
	/// </summary>
	public virtual void HandleFavThrowCounter(float deltaTime)
	{


		if (favThrowCounter > 2)
		{

			favThrowCounter = 0;

			if (!string.IsNullOrEmpty(playerInventory.GetFavThrowableName()))
			{
				UIUtility.SetEnabled(favThrowIcon, true);
				UIUtility.SetEnabled(favThrowText, true);
				UIUtility.SetEnabled(favThrowLabelText, true);
				favThrowLabelText.text = playerInventory.GetFavThrowableName();

				var textBuilder = new StringBuilder();
				textBuilder.Append("<size=150%>");
				textBuilder.Append(InputHandler.GetInputTypeDescription(InventoryKeyInputAction.QuickUseTrinket).ToString());
				textBuilder.Append("</size>");

				favThrowIcon.text = textBuilder.ToString();

				// The count is drawn as bars: 3 matching items become "|||", and a count of 0
				// leaves the text empty.
				int count = playerInventory.GetSimilarItemCountByMenuName(playerInventory.GetFavThrowableName());

				var textBuilder2 = new StringBuilder();
				for (int i = 0; i < count; i++)
				{
					textBuilder2.Append("|");
				}
				favThrowText.text = textBuilder2.ToString();


			}
			else
			{
				UIUtility.SetEnabled(favThrowIcon, false);
				UIUtility.SetEnabled(favThrowText, false);
				UIUtility.SetEnabled(favThrowLabelText, false);
			}
		}

		favThrowCounter += deltaTime;

	}

	/// <summary>
	/// Contains is a linear scan, so each critter is added at most once and repeated registration
	/// is harmless.
	/// </summary>
	public virtual void RegisterEnemyCritterOnNavMesh(EnemyCritterOnNavMesh critter)
	{
		
		if (!enemies.Contains(critter))
		{
			enemies.Add(critter);
		}

	}


	/// <summary>
	/// Every 1.5 s it takes the highest detection state across registered enemies and maps it to a
	/// target color. Every frame the indicator's color eases toward that target. The comparison
	/// uses the enum's ordering, so a greater value must mean a more alerted state.
	/// </summary>
	public virtual void HandleCombatStatus(float deltaTime)
	{


		if (combatStatusCounter > 1.5f)
		{

			combatStatusCounter = 0;

			if (!IsPlayerInMenu()) 
			{

				UIUtility.SetEnabled(combatStatus, true);


				// current detection level
				PlayerDetectionState state = PlayerDetectionState.Hidden;

				foreach (EnemyCritterOnNavMesh critter in enemies)
				{

					// if sky droid, be sure the turret exists (may just be a flying device)
					if (critter.IsSkyDroid)
					{

						// A sky droid raises the status only if it has a turret and that turret's
						// DoAttackByPDK is true; droids without a turret are ignored.
						if (critter.HasTurret() && critter.Turret.DoAttackByPDK())
						{
							if (critter.GetPlayerDetectionState() > state)
							{
								state = critter.GetPlayerDetectionState();
							}
						}

					}
					


					// this is the normal enemy pdk state retrieval
					else
					{
						if (critter.GetPlayerDetectionState() > state)
						{
							state = critter.GetPlayerDetectionState();
						}
					}
				}

				// Color32 turns alpha 1 into 1/255, which is then overwritten. Hidden keeps orange
				// at alpha 0, so the indicator fades out while staying enabled; Caution is orange
				// at 0.5 and Danger is red at 0.5. A state not listed here keeps the previous
				// target.
				switch (state)
				{
					case PlayerDetectionState.Hidden:
						targetCombatStatusColor = new Color32(255, 165, 0, 1);
						targetCombatStatusColor.a = 0;
						break;
					case PlayerDetectionState.Caution:
						targetCombatStatusColor = new Color32(255, 165, 0, 1);
						targetCombatStatusColor.a = 0.5f;
						break;
					case PlayerDetectionState.Danger:
						targetCombatStatusColor = Color.red;
						targetCombatStatusColor.a = 0.5f;
						break;
				}
			}
			else
			{
				UIUtility.SetEnabled(combatStatus, false);
			}
		}

		// This check runs every frame, not only on the 1.5 s refresh, so opening a menu hides the
		// indicator at once.
		if (IsPlayerInMenu())
		{
			UIUtility.SetEnabled(combatStatus, false);
		}

		if (combatStatus.enabled)
		{
			// The factor is deltaTime * 10: at 60 fps that is about 0.167, so roughly a sixth of
			// the remaining gap closes each frame. At deltaTime 0.1 or more it clamps to 1 and
			// snaps to the target.
			combatStatus.color = Color.Lerp(
				combatStatus.color,
				targetCombatStatusColor,
				deltaTime* 10
			);

		}

		combatStatusCounter += deltaTime;

	}

	/// <summary>
	/// The quick inventory is hidden before the main menu is closed, and each call happens only if
	/// that menu is currently open.
	/// </summary>
	public virtual void DisableMenus()
	{

		if (IsQuickInventoryMenuOpen())
		{
			quickInventoryMenu.Hide();
		}

		if (menuUIHandler.IsMenuActive())
		{
			menuUIHandler.CloseMenu();
		}

	}


	public virtual bool IsFreeRoam() => freeRoam;

	public virtual void Update()
	{

		// Toggles free roam. Turning it on hides all three HUDs and passes a zero vector to the
		// walker; turning it off restores nothing here.
		if (IsEditor && Input.GetKeyDown(KeyCode.RightShift))
		{

			freeRoam = !freeRoam;
			if (freeRoam)
			{
				playerAttributes.HideHUD();
				playerUI.HideHUD();

				playerHelmet.HideHUD();

				physicsFPSWalker.UpdatePlayerAndGravity(new Vector3(0, 0, 0));
			}

		}

		// The early return skips everything below, including every counter and the final
		// controllability sync, so timers pause and the walker and camera keep their last control
		// state.
		if (!allowInput)
		{
			if (playerUI.IsShowing())
			{
				playerUI.Hide();
			}

			return;
		}


		// L flips the lock on each press, but the cursor is hidden every frame whether locked or
		// not.
		if (Input.GetKeyDown(KeyCode.L))
		{
			cursorLocked = !cursorLocked;
		}


		if (cursorLocked)
		{
			Cursor.lockState = CursorLockMode.Locked;
		}
		else
		{
			Cursor.lockState = CursorLockMode.None;
		}

		Cursor.visible = false;
		
		if (IsFocussedOnTerminal() && replayer.GetButtonDown(FirstPersonKeyInputAction.ExitMenu))
		{
			StartCoroutine(UnfocusOnTerminal());
		}


		DoPhysicsRaycasts(Time.deltaTime);

		// The four key handlers run in this order only when player UI key input is not disabled
		// and UI actions are enabled.
		if (!disablePlayerUIKeyInput)
		{
            if (enableUIActions)
            {
                HandleKeyInputs(Time.deltaTime);
                HandleKeyOptions(Time.deltaTime);
                HandleCachedKeyOptions(Time.deltaTime);
                HandleCachedDistanceKeyOptions(Time.deltaTime);

            }
		}

		// The camera collider is off while the player is focused on a terminal or focusing on one.
		// The enabled checks avoid reassigning the same value each frame.
		if (IsFocussedOnTerminal() || IsBusyFocussingOnTerminal())
		{
			if (playerCameraCollider.enabled)
			{
				playerCameraCollider.enabled = false;
			}

		}
		else
		{
			if (!playerCameraCollider.enabled)
			{
				playerCameraCollider.enabled = true;
			}
		}

		HandleFieldOfView(Time.deltaTime);


		HandleAutoAssistExamineTarget(Time.deltaTime);
		HandleSoftLockTarget(Time.deltaTime);

		HandleCombatStatus(Time.deltaTime);



		HandleKeyOptionPlayerUI(Time.deltaTime);
		HandleHealthMeters(Time.deltaTime);
		HandleObjectIcons(Time.deltaTime);

        HandleReticules(Time.deltaTime);
        
        MonitorExamineCameraAndObject(Time.deltaTime);
        
        HandleFavThrowCounter(Time.deltaTime);

		// Shift+5 sets the helmet filter to 75% of its item's capacity, consumes 250 helmet power,
		// and draws 10 through UsePowerPerSecond from every inventory item that has a power
		// consumer.
		if (IsEditor && Input.GetKeyDown(KeyCode.Alpha5) && Input.GetKey(KeyCode.LeftShift))
		{
			if (playerHelmet)
			{
				if (playerHelmet.GetInventoryItem())
				{
					playerHelmet.SetFilterCapacity(playerHelmet.GetInventoryItem().HelmetFilterCapacity * 0.75f);
					playerHelmet.ConsumePower(250);
					foreach (InventoryItem item in playerInventory.GetInventoryItems())
					{
						if (item)
						{
							PowerConsumer consumer = item.GetPowerConsumer();
							if (consumer)
							{
								consumer.UsePowerPerSecond(10);
								consumer.UpdatePowerMeter();
							}
						}
					}
				}
			}
		}

		// The dust counter resets every 1.5 s even when there is no particle system, so output
		// resumes on the same cadence once one exists.
		if (dustParticleCounter >= 1.5f)
		{

			dustParticleCounter = 0;

			if (DustParticleSystem)
			{
				HandleDustParticleOutput();
			}

		}

		dustParticleCounter += Time.deltaTime;

		// Shift+6 switches between IncreaseSpeed(2000) and the default game-time speed.
		if (IsEditor && Input.GetKeyDown(KeyCode.Alpha6) && Input.GetKey(KeyCode.LeftShift))
		{
			doPassTime = !doPassTime;
			if (doPassTime)
			{
				gameTime.IncreaseSpeed(2000);
			}
			else
			{
				gameTime.SetDefaultSpeed();
			}
		}

		if (IsEditor && Input.GetKeyDown(KeyCode.Alpha7) && Input.GetKey(KeyCode.LeftShift))
		{

			person.AddLocalCurrency(300000);

			StartCoroutine(SpawnTestObjects());

		}

		// There are three ways to steer the held object: an inventoried shooter, an inventoried
		// tool, or any other held object. None of them runs while an item is being equipped.
		if (examineObject != null &&
			!isEquippingItem)
		{

			if (examineObject.IsItemShooter() &&
				examineObject.IsItemInventoried())
			{
				// Shooter steering starts only once the object is oriented. The world collider is
				// moved to the cullee's world collider first.
				if (examineObject.IsOriented())
				{

					if (examineObject.GetCullee().HasWorldCollider())
					{
						worldCollider.position = examineObject.GetCullee().GetWorldCollider().position;
					}

					// With a forward hit, the hold position is pulled back along the shooter's
					// forward axis by the hit-distance percentage times PreventCollisionModifier.
					// Each branch has its own SmoothDamp velocity, so switching between hit and
					// no-hit does not carry velocity across.
					if (examineObject.GetItemShooter().GetLastForwardRaycastHit().collider)
					{

						examineObject.GetTransform().localPosition = Vector3.SmoothDamp(
							examineObject.GetTransform().localPosition,
								// hold position plus offset i.e. the Object marker
							examineObjectHoldLocalPosition - examineObject.GetItemShooter().GetAbsoluteLocalForward() * examineObject.GetItemShooter().GetForwardHitDistancePercentage() * examineObject.GetItemShooter().PreventCollisionModifier + examineObject.GetItemShooter().GetTargetLocalPositionModification(),
							ref itemShooterDampHitModifier,
							ItemMovementModifierRate
						);
					}
					else
					{
						// different formula when shooter has NO hit
						examineObject.GetTransform().localPosition = Vector3.SmoothDamp(
							examineObject.GetItemShooter().GetTransform().localPosition,
								examineObjectHoldLocalPosition + examineObject.GetItemShooter().GetTargetLocalPositionModification(),
							ref itemShooterDampNoHitModifier,
							ItemMovementModifierRate
						);

					}
				}
			}
			else if (examineObject.IsItemTool() &&
				examineObject.IsItemInventoried())
			{
				if (examineObject.IsOriented())
				{
					if (examineObject.GetCullee().HasWorldCollider())
					{
						worldCollider.position = examineObject.GetCullee().GetWorldCollider().position;
					}

					// Tools work like shooters but use a fixed 0.3 retraction factor instead of
					// PreventCollisionModifier, and they use their own damp velocities.
					if (examineObject.GetItemTool().GetLastForwardRaycastHit().collider)
					{
						examineObject.GetTransform().localPosition = Vector3.SmoothDamp(
							examineObject.GetTransform().localPosition,
								// hold position plus offset i.e. the Object marker
							examineObjectHoldLocalPosition - examineObject.GetItemTool().GetAbsoluteLocalForward() * examineObject.GetItemTool().GetForwardHitDistancePercentage() * 0.3f + examineObject.GetItemTool().GetTargetLocalPositionModification(),
							ref itemToolDampHitModifier,
							ItemMovementModifierRate
							);
					}
					else
					{
						// different formula when tool has NO hit
						examineObject.GetTransform().localPosition = Vector3.SmoothDamp(
							examineObject.GetTransform().localPosition,
								examineObjectHoldLocalPosition + examineObject.GetItemTool().GetTargetLocalPositionModification(),
							ref itemToolDampNoHitModifier,
							ItemMovementModifierRate
						);

					}
				}
			}
			else
			{

				// The correction force is reset to its defaults each frame before this branch
				// chooses a target point.
				targetCorrectionForce = defaultCorrectionForce; // set default here, most of the time we want this...
				targetCorrectionForceModifier = CorrectionForceModifier; // set default to this...


				// Moving straight forward (horizontal 0, vertical > 0) targets examineFocus when
				// HasExamineObject is true and otherwise examineMoveRight. Any other movement, or
				// standing still, targets examineFocus.
				if (physicsFPSWalker.GetHorizontal() != 0 || physicsFPSWalker.GetVertical() != 0)
				{

					if (physicsFPSWalker.GetHorizontal() == 0 && physicsFPSWalker.GetVertical() > 0)
					{
						if (HasExamineObject())
						{
							targetPoint = examineFocus.transform.position;

						}
						else
						{
							targetPoint = examineMoveRight.transform.position;
						}
					}
					else
					{
						targetPoint = examineFocus.transform.position;
					}

					playerImageEffects.HandleMoving(examineObject);
				}
				else
				{

					targetPoint = examineFocus.transform.position;

					playerImageEffects.HandleStill(examineObject);
				}



				// Once the object is ready to throw and the fire counter passes 0.01, two cases
				// apply. Holding Stance, or holding an object whose rigidbody audio is not
				// Throwable, places the target 0.25 below and 0.2 right of the focus. Otherwise
				// the target is the throw marker.
				if (isReadyToThrow && mouseFireCounter > 0.01f)
				{
					if (replayer.GetButton(InventoryKeyInputAction.Stance) || (examineObject != null && examineObject.GetRigidbodyAudio() && !examineObject.GetRigidbodyAudio().Throwable))
					{
						targetPoint = examineFocus.transform.position + (-examineFocus.transform.up * 0.25f) + examineFocus.transform.right * 0.2f;

					}
					else
					{

						targetPoint = examineThrow.transform.position;
					}



				}
				else
				{



					// A focus object with FacePlayer, or a face-player tablet, turns toward the
					// camera by slerping with deltaTime each frame. This only happens while the
					// object is not oriented.
					bool doRotateObject = false;

					if (examineObject.IsExamineFocusObject() && examineObject.GetExamineFocusObject().FacePlayer)
					{
						doRotateObject = true;
					}

					if (examineObject.IsFacePlayerTablet())
					{
						doRotateObject = true;
					}


					if (doRotateObject)
					{
						Vector3 lookPos = _cameraTransform.position - examineObject.GetTransform().position;
						Quaternion lookRot = Quaternion.LookRotation(lookPos);

						if (!examineObject.IsOriented())
						{
							examineObject.GetTransform().rotation = Quaternion.Slerp(
							examineObject.GetTransform().rotation,
							lookRot,
							Time.deltaTime
							);
						}

					}

				}


				// adjust distance object floats from camera
				// based on the current field of view
				float adjPointDistance = pointDistance;

				// Example: pointDistance 1, focus modifier 1.2 and field-of-view modifier 0.9 give
				// 1.08. Non-focus objects use pointDistance unchanged, and both are then scaled by
				// inspectExamineObjectDistanceModifier.
				if (examineObject.IsExamineFocusObject())
				{
					adjPointDistance = pointDistance * examineObject.GetExamineFocusObject().ExamineFocusDistanceModifier * pointDistanceFieldOfViewMod;
				}

				targetPoint += GetExamineObjectForwardPosition() * adjPointDistance * inspectExamineObjectDistanceModifier;

				// SmoothStep eases altCorrectionForce toward the target, and the clamp keeps it
				// within 0 and targetCorrectionForce.
				altCorrectionForce = Mathf.Clamp(Mathf.SmoothStep(altCorrectionForce, targetCorrectionForce, Time.deltaTime * targetCorrectionForceModifier), 0, targetCorrectionForce);

			}



			// stop adjusting the distance (essentially stops looking for adjustments after a time)
			if (examineObject != null &&
				!isEquippingItem)
			{

				// This runs for all three branches, but only the free-held branch updates
				// targetPoint. For shooters and tools the hold force uses the last target point
				// set.
				examineObjectHoldForce = targetPoint - examineObject.GetTransform().position;

				// Every 0.1 s, an object close enough to its target has altCorrectionForce eased
				// toward 0 so it can settle.
				if (examineObjectHoldCounter > 0.1f)
				{

					if (IsCloseEnough(examineObject.GetTransform().position, targetPoint))
					{
						altCorrectionForce = Mathf.SmoothStep(altCorrectionForce, 0, Time.deltaTime * CorrectionForceModifier);
					}
					examineObjectHoldCounter = 0;
				}

				examineObjectHoldCounter += Time.deltaTime;


				// If the player's ground hit is one of the rigidbodies around an unequipped held
				// object, the object is released once and the loop stops.
				if (!examineObject.IsItemEquipped())
				{
					if (physicsFPSWalker.GetGroundRaycastHit().transform != null)
					{

						foreach (var rb in rigidbodiesAroundExamineObject)
						{
							if (physicsFPSWalker.GetGroundRaycastHit().transform != null)
							{
								if (physicsFPSWalker.GetGroundRaycastHit().transform == rb.transform)
								{
									ReleaseExamineObject(true);
									break;
								}
							}

						}
					}
				}

			}
		}

		// Right bracket toggles a full pause of both mouse and keyboard through the same freeze
		// flags used elsewhere.
		if (IsEditor && Input.GetKeyDown(KeyCode.RightBracket))
		{
			pausePlayer = !pausePlayer;
			if (pausePlayer)
			{
				FreezeMouse();
				FreezeKeyboard();
			}
			else
			{
				UnfreezeMouse();
				UnfreezeKeyboard();
			}
		}


		if (IsEditor && Input.GetKeyDown(KeyCode.Equals))
		{

			showFPS = !showFPS;

		}


		// This controller combo toggles the stats display without the IsEditor check: hold Fire
		// and AltFire, then press Jump.
		if (replayer.GetButton(InventoryKeyInputAction.Fire) && replayer.GetButton(FirstPersonKeyInputAction.AltFire) && replayer.GetButtonDown(InventoryKeyInputAction.Jump))
		{
			UnityEngine.Debug.Log("PlayerManager: showing fps using controller buttons");
			showFPS = !showFPS;
		}




		if (showFPS)
		{

			UIUtility.SetEnabled(FPSText, true);

			// The stats overlay is loaded from Resources and instantiated only the first time;
			// later toggles only activate or deactivate it.
			if (!graphyStats)
			{
				graphyStats = Instantiate(Resources.Load("GraphyStats") as GameObject);
				graphyStats.SetActive(true);
				UnityEngine.Debug.Log("PlayerManager: instantiating GraphyStats [" + graphyStats + "]");
			}
			else
			{
				graphyStats.SetActive(true);
			}



			// The debug text is rebuilt at most every 0.25 s; a negative counter also forces a
			// rebuild. Setting Length to 0 reuses the builder instead of allocating a new one.
			if (fpsCounter > 0.25f || fpsCounter < 0)
			{

				fpsCounter = 0;

				fpsStringBuilder.Length = 0;

				fpsStringBuilder.Append("fov = ");
				fpsStringBuilder.Append(playerGameCamera.fieldOfView.ToString("f1"));

				fpsStringBuilder.Append("\nvsync = ");
				fpsStringBuilder.Append(QualitySettings.vSyncCount.ToString());

				fpsStringBuilder.Append("target fps = ");
				fpsStringBuilder.Append(Application.targetFrameRate.ToString());



				fpsStringBuilder.Append("\n\nmouse settings: ");
				fpsStringBuilder.Append(cameraMouseController.GetSettingsSummary());

				fpsStringBuilder.Append("\nis player indoors = ");
				fpsStringBuilder.Append(playerHelmet.IsIndoors());

				fpsStringBuilder.Append("\nis level indoors = ");
				fpsStringBuilder.Append(playerHelmet.IsInIndoorLevel());

				fpsStringBuilder.Append("\nis hidden = ");
				fpsStringBuilder.Append(isHidden.ToString());

				fpsStringBuilder.Append("\nin combat = ");
				fpsStringBuilder.Append(IsEngagedInCombat().ToString());

				fpsStringBuilder.Append("\n\nplayer movement: \n");
				fpsStringBuilder.Append(physicsFPSWalker.GetDebugSummary());

				fpsStringBuilder.Append("\n\nplayer attributes: \n");
				fpsStringBuilder.Append(playerAttributes.GetDebugSummary());


				fpsStringBuilder.Append("\n\n---- pin entries ----\n");
				foreach (string pin in gameDataManager.GetKeyCodeManagerValues())
				{
					fpsStringBuilder.Append(pin);
					fpsStringBuilder.Append("\n");

				}


				FPSText.text

					= fpsStringBuilder.ToString();

			}
			fpsCounter += Time.deltaTime;
		}
		else
		{
			UIUtility.SetEnabled(FPSText, false);


			if (graphyStats)
			{

				graphyStats.SetActive(false);
			}

		}


		// The walker's controllability follows IsKeyboardControllable. SetControllable is called
		// only when the state actually changes.
		if (!IsKeyboardControllable())
		{
			if (physicsFPSWalker.IsControllable())
			{
				physicsFPSWalker.SetControllable(false);
			}
		}
		else
		{
			if (!physicsFPSWalker.IsControllable())
			{
				physicsFPSWalker.SetControllable(true);
			}
		}

		// When holdMouseControls is set, this sync is skipped, and the camera controller and
		// headbobber keep whatever control state they already had.
		if (!holdMouseControls)
		{
			if (!IsMouseControllable())
			{
				if (cameraMouseController.CanControl())
				{
					cameraMouseController.SetCanControl(false);
				}

				if (headbobber && headbobber.canControl)
				{
					headbobber.canControl = false;
				}
			}
			else
			{
				if (!cameraMouseController.CanControl())
				{
					cameraMouseController.SetCanControl(true);
				}

				if (headbobber && !headbobber.canControl)
				{
					headbobber.canControl = true;
				}
			}
		}

	}


	/// <summary>
	/// True while either the helmet's left console text is busy or the profile is showing a
	/// notification.
	/// </summary>
	public virtual bool IsShowingAcuityOrLeftConsoleText()
	{
		return playerHelmet.IsLeftConsoleTextBusy() || playerProfile.IsShowingNotification();
	}

	public virtual void SetHoldMouseControls(bool hold) => holdMouseControls = hold;


	/// <summary>
	/// Returns each key-code manager entry followed by a newline, which matches the pin section of
	/// the debug text.
	/// </summary>
	private string GetKeyCodeManagerValues()
	{
		var debugKeyCodes = new StringBuilder();
		foreach (string pin in gameDataManager.GetKeyCodeManagerValues())
		{
			debugKeyCodes.Append(pin);

			debugKeyCodes.Append("\n");
		}
		return debugKeyCodes.ToString();
	}

	/// <summary>
	/// Rotates the focus object's local rotation over one second, either toward its UprightRotation
	/// or, with FacePlayer, toward the camera. isRotatingObject stays set until the rotation stops.
	/// </summary>
	public virtual IEnumerator RotateUpright(ExamineFocusObject examineFocusObject)
	{

		isRotatingObject = true;

		float duration = 1f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		Quaternion startRot = examineFocusObject.GetTransform().localRotation;
		Quaternion endRot = Quaternion.Euler(examineFocusObject.UprightRotation);

		if (examineFocusObject.FacePlayer)
		{
			Vector3 lookPos = _cameraTransform.position - examineFocusObject.GetTransform().position;
			endRot = Quaternion.LookRotation(lookPos);
		}


		while (timeDiff < duration)
		{

			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// This is the smootherstep curve 6t^5 − 15t^4 + 10t^3. t = 0.25 gives about 0.104 and
			// t = 0.5 gives 0.5. On the final frame t can exceed 1, and Slerp clamps it.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

			// Starting to equip an item stops the rotation where it is and clears the rotating
			// flag.
			if (isEquippingItem)
			{
				break;
			}

			examineFocusObject.GetTransform().localRotation = Quaternion.Slerp(startRot, endRot, amount);

			yield return null;

		}


		isRotatingObject = false;
	}


    public virtual void ForceShowReticule( bool f) => doForceShowReticule = f;

    public virtual void SetBypassReticules( bool b) => bypassReticules = b;

}
