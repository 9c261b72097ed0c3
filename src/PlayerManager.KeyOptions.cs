using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;
using System.Collections;
using Runtime = Boo.Lang.Runtime.RuntimeServices;
using Rewired;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using BooStringBuilder = System.Text.StringBuilder;

public partial class PlayerManager
{
	//--Additional clear.
	public virtual void ClearAroundExamineObject(Transform t)
	{
		var tc = t;
		// Squared distances are compared so no square root is taken. Only rigidbodies no farther
		// from the player than the examined object get pushed.
		var examineTargetDistanceSq = (_transform.position - tc.position).sqrMagnitude;
		rigidbodiesAroundExamineObject.Clear();
		// The sphere runs from the camera along its view, out to the key option reach. The result
		// count caps the loop, because clearHits may still hold stale entries past it.
		int length = Physics.SphereCastNonAlloc(inGamePlayerCamera.transform.position, ClearWayRaycastWidth, inGamePlayerCamera.transform.forward, clearHits, keyOptionObjDistance, (int) PickUpLayerMasks);
		for(var i = 0; i < length; ++i)
		{
			var cHit = clearHits[i];
			if (cHit.transform == tc)
				continue;
			var cRigidbody = (Rigidbody) cHit.transform.GetComponent(typeof(Rigidbody));
			if (!cRigidbody
				|| cRigidbody.isKinematic)
				continue;
			//Check relative distance now.
			var targetDistanceSq = (_transform.position - cHit.transform.position).sqrMagnitude;
			// Objects behind the examined one are left alone. Only those between the player and
			// it, or at the same distance, are cleared from the way.
			if (targetDistanceSq > examineTargetDistanceSq)
				continue;
			rigidbodiesAroundExamineObject.Add(cRigidbody);
			// The force is centred on the examined object, so nearby bodies are pushed outward
			// from it rather than away from the player.
			cRigidbody.AddExplosionForce(ClearWayPickObjForce, tc.position, ClearWayPickObjForceRadius);
		}
	}
	//--

	//--Additional Accessors
	public virtual bool IsShowingExamineCamera() { return isShowingExamine; }
	public virtual LayerMask GetExamineLayer() { return (LayerMask) examineLayer; }

	public virtual void SetExamineObject(Transform t)
	{
		// Only one examine object may be held at a time. The caller must clear the previous one
		// before setting another.
		if (examineObject != null)
			throw new UnityException("There is already an examineObject: "+examineObject);
		if (!t.gameObject.activeSelf)
			throw new UnityException("Transform for examineObject is not active: "+examineObject);
		var examineRigidbody = (Rigidbody) t.GetComponent(typeof(Rigidbody));
		// Velocity is zeroed on the hit transform before the parent swap below, so the part that
		// was actually struck stops moving.
		if (examineRigidbody)
			examineRigidbody.velocity = Vector3.zero;
		//Sometimes examine object limited to its parent Transform.
		var examineIdentifyParent = (IdentifyParent) t.GetComponent(typeof(IdentifyParent));
		// From here on t may be the parent. Every later lookup, such as the security bot and the
		// bounds, uses the parent.
		if (examineIdentifyParent)
			t = examineIdentifyParent.Parent;
		altCorrectionForce = 0;
		examineObject = new ExamineObject(t);
		
		// Colliders are handled before audio and size are read, while the new ExamineObject is
		// already assigned.
		HandleExamineObjectColliders(examineObject.GetGameObject(), true);
		
		//Set rigidbody audio, do this BEFORE player vocals.
		if (examineObject.GetRigidbodyAudio())
		{
			// Collision audio is muted while the object is held, so handling it makes no impact
			// sounds.
			examineObject.GetRigidbodyAudio().SetHandleAudio();
			examineObject.GetRigidbodyAudio().MuteCollisionAudio();

			//Store examine bool.
			if (!String.IsNullOrEmpty(examineObject.GetRigidbodyAudio().OnExaminePDK))
			{
				// The flag is written only once. A value already stored from an earlier examine is
				// kept.
				if (!gameDataManager.HasPlayerDataValue(examineObject.GetRigidbodyAudio().OnExaminePDK))
					gameDataManager.SetPlayerData(examineObject.GetRigidbodyAudio().OnExaminePDK, true);
			}

			// The dialogue branch wins over the vocal branch, so an object with both plays only
			// the dialogue. Each plays at most once, guarded by its own stored key.
			if (examineObject.GetRigidbodyAudio().OnExamineSebDialogue)
			{
				//Created a pdk for this audio type?
				if (!gameDataManager.HasPlayerDataValue(examineObject.GetRigidbodyAudio().GetOnExamineSebDialoguePDK()))
				{
					//Play special Seb narration if needed.
					playerVocalAudio.PlaySebastianDialogue(examineObject.GetRigidbodyAudio().OnExamineSebDialogue);
					//Store it so it'll only play once per new playthrough.
					gameDataManager.SetPlayerData(examineObject.GetRigidbodyAudio().GetOnExamineSebDialoguePDK(), true);
				}
			}
			//Play vocal audio if needed (special).
			else if (examineObject.GetRigidbodyAudio().OnExaminePlayerVocalAudio != PlayerVocalAudioType.None
				&& !gameDataManager.HasPlayerDataValue(examineObject.GetRigidbodyAudio().GetOnExaminePlayerVocalAudioPDK()))
			{
				playerVocalAudio.PlayVocalAudioType(examineObject.GetRigidbodyAudio().OnExaminePlayerVocalAudio);
				gameDataManager.SetPlayerData(examineObject.GetRigidbodyAudio().GetOnExaminePlayerVocalAudioPDK(), true);
			}

			//Start helmet instructions.
			var inputText = new BooStringBuilder();
			if (examineObject.IsSettingsTablet())
			{
				// The settings tablet cannot be thrown or carried, so it shows an exit hint
				// instead of the action key.
				inputText.Append("<color=red>Exit</color> to put away");
			}
			else
			{
				inputText.Append("<size=125%>");
				// The key name comes from the current input binding, so the hint follows any
				// remapping.
				inputText.Append(InputHandler.GetInputTypeDescription(KeyOptionType.Action));
				inputText.Append("</size>");
				if (examineObject.GetRigidbodyAudio().Throwable)
					inputText.Append(" Throw Item");
				else
					inputText.Append(" Carry Item");
			}
			// The instructions are shown only for objects with rigidbody audio. They use a 5
			// second duration; the 70 is passed through to ShowHelmetInstructions as given.
			StartCoroutine(ShowHelmetInstructions(inputText.ToString(), 5.0f, 70));
		}

		//Prepare examine object for examining.
		var securityBot = (SecurityBot) t.GetComponent(typeof(SecurityBot));
		if (securityBot)
			securityBot.PickedUp();
		else if (examineObject.IsComputerInterface()) {
			examineObject.GetComputerInterface().PickedUp();
			//Send scriptUsePlayer to all examined computer interfaces.
			examineObject.GetComputerInterface().SetPerson(person);
		} else
			examineObject.GetTransform().SendMessage("PickedUp", SendMessageOptions.DontRequireReceiver);

		//Open volume container? Only transform, collider children not enough.
		OpenVolumeContainer ovc = (OpenVolumeContainer) examineObject.GetTransform().GetComponentInChildren(typeof(OpenVolumeContainer));
		if (ovc)
			ovc.PickedUp();

		//Now, try to find a collider in children to acquire the size of the object largest axis.
		var cc = (Collider) examineObject.GetTransform().GetComponentInChildren(typeof(Collider));
		// This needs at least one collider somewhere under the transform; with none, cc is null
		// and reading its bounds throws.
		var b = cc.bounds;
		//There may be more than one collider.
		foreach (Collider ccc in examineObject.GetTransform().GetComponents(typeof(Collider)))
			b.Encapsulate(ccc.bounds);

		// Bounds start from the first child collider found and grow to enclose the root's own
		// colliders. Example: boxes sized 1x1x1 and 2x0.5x0.5 at the same centre give 2x1x1.
		var size = b.size;
		//Collider-less object, maybe a regular mesh or a table?
		if (Mathf.Approximately(size.x, 0) && Mathf.Approximately(size.y, 0) && Mathf.Approximately(size.z, 0))
		{
			if (examineObject.GetRenderer())
				size = examineObject.GetRenderer().bounds.size;
			else if (examineObject.GetCollider())
				size = examineObject.GetCollider().bounds.size;
		}

		// A zero size would put the hold point on the camera, so this fails loudly instead.
		if (Mathf.Approximately(size.x, 0) && Mathf.Approximately(size.y, 0) && Mathf.Approximately(size.z, 0))
			throw new UnityException("Unable to determine size of examineObject: "+examineObject);

		// The hold distance is the largest extent, so a 2x1x1 object is held 2 units out. A
		// positive focus distance replaces this value.
		pointDistance = Mathf.Max(size.x, size.y, size.z);
		if (examineObject.IsExamineFocusObject() && examineObject.GetExamineFocusObject().PlayerExamineDistance > 0)
			pointDistance = examineObject.GetExamineFocusObject().PlayerExamineDistance;

		//Disable gravity on rigidbody.
		if (examineObject.GetRigidbody())
		{
			// High drag with frozen rotation makes the held body settle quickly instead of
			// tumbling.
			examineObject.GetRigidbody().drag = 17.5f;
			if (examineObject.GetRigidbody().constraints != RigidbodyConstraints.FreezeRotation)
				examineObject.GetRigidbody().constraints = RigidbodyConstraints.FreezeRotation;
			// Gravity is turned off only when the originally hit transform had its own rigidbody.
			if (examineRigidbody && examineObject.GetRigidbody().useGravity)
				examineObject.GetRigidbody().useGravity = false;
		}

		//Get its key options before assignment.
		var keyOption = GetKeyOption(examineObject.GetTransform());
		keyOption.RefreshItemSlotActions();
		examineObject.SetKeyOption(keyOption);
		// A zero target point marks the key option as being held, not aimed at in the world.
		SetDisplayKeyOption(keyOption, Vector3.zero);

		// The time of pickup is recorded so later code can measure how long the object has been
		// held.
		examineObjectSetTime = Time.time;
	}

	public virtual void PostSetExamineObject(ExamineObject examine)
	{
		// By default the examine screen is shown.
		PostSetExamineObject(examine, true);
	}

	public virtual void PostSetExamineObject(ExamineObject examine, bool showExamineScreen)
	{
		//New examine, new world.
		var keyOption = GetKeyOption(examine.GetTransform());
		// The key option is fetched again because the examined transform may have changed since
		// SetExamineObject.
		SetDisplayKeyOption(keyOption, Vector3.zero);
		if (showExamineScreen)
			ShowExamineCamera(examine.GetTransform(), examine.GetInventoryItem());
	}

	public virtual bool IsPlayerInMenu() { return menuUIHandler.IsMenuActive(); }
	public virtual bool IsPlayerInEscapeMenu() { return escapeMenu.IsMenuOpen(); }

	public virtual RaycastHit GetActivateRaycastHit()
	{
		return activateRaycastHit;
	}

	private void DoPhysicsRaycasts(float deltaTime)
	{
		var inRay = new Ray(_cameraTransform.position, _cameraTransform.forward);
		//--Cast sphere for activation object.
		hasActivateRaycastHit = Physics.SphereCast(inRay, 0.10f, out activateRaycastHit, keyOptionObjDistance, (int) ActivateLayerMasks);
		// One sphere cast feeds activate, pick up and key option hits alike, so all three always
		// agree within a frame.
		hasPickUpRaycastHit = hasActivateRaycastHit;
		hasKeyOptionRaycastHit = hasActivateRaycastHit;
		pickUpRaycastHit = activateRaycastHit;
		keyOptionRaycastHit = activateRaycastHit;
		
		//Special ray for soft lock state. This needs to happen frequently for ideal displays.
		hasSoftLockRaycastHit = Physics.SphereCast(inRay, 0.10f, out softLockRaycastHit, GetSoftLockCapableRaycastDistance(), (int) ActivateLayerMasks);
	}

	private Transform RaycastForExamineObject(UIAction action)
	{
		var hit = new RaycastHit();
		Transform examineObjectTransform = null;
		var distance = keyOptionObjDistance;
		var ray = new Ray();

		//Are we looking at the ID bar?
		if (displayKeyOption != null && displayKeyOption.GetHitPosition() != Vector3.zero)
		{
			//What's the direction.
			var direction = (displayKeyOption.GetTransform().position - _cameraTransform.position).normalized;
			ray = new Ray(_cameraTransform.position, direction);
			//Adjust the distance a tad just to adjust for movement varieties.
			distance *= 1.25f;
		}
		else if (autoAssistText
			&& autoAssistText.gameObject.activeInHierarchy)
		{
			//Use an auto assist direction instead.
			var direction = (autoAssistText.transform.position - _cameraTransform.position).normalized;
			ray = new Ray(_cameraTransform.position, direction);
			//Adjust the distance a tad just to adjust for movement varieties.
			distance *= 1.25f;
		}
		else
			ray = new Ray(_cameraTransform.position, _cameraTransform.forward);

		//Cast sphere for activation object (sphere is larger than sight).
		Physics.SphereCast(ray, 0.10f, out hit, distance, (int) ActivateLayerMasks);

		//If the object is a rigidbody and not a kinematic rigidbody, examine it.
		var hTransform = hit.transform;
		if (hTransform)
		{
			var hitRigidbody = (Rigidbody) hTransform.GetComponent(typeof(Rigidbody));
			if (hitRigidbody)
			{
				// Kinematic bodies are fixed in place and are not picked up, apart from the
				// special cases below.
				if (!hitRigidbody.isKinematic)
				{
					//Don't send parent transform, rigidbody can be deep into children.
					examineObjectTransform = hTransform;
					//Clear around those objects of other rigidbodies.
					ClearAroundExamineObject(examineObjectTransform);
				}
				else
				{
					//Special Enemy Critters which can be picked up.
					var hitEnemyCritter = (EnemyCritterOnNavMesh) hTransform.GetComponent(typeof(EnemyCritterOnNavMesh));
					if (hitEnemyCritter)
					{
						// The critter becomes a physics body so it can be carried. Its agent and
						// AI are switched off so they do not fight the physics.
						hitRigidbody.isKinematic = false;
						//Don't bother with physical interaction while in item inventory.
						((NavMeshAgent)hTransform.GetComponent(typeof(NavMeshAgent))).enabled = false;
						hitEnemyCritter.enabled = false;

						examineObjectTransform = hTransform;
						//Clear around those objects of other rigidbodies.
						ClearAroundExamineObject(examineObjectTransform);
					}
					//Special PickablePlants which can be picked when examined.
					else if (action == UIAction.Examine)
					{
						var pEx = (PickablePlant) hTransform.GetComponent(typeof(PickablePlant));
						// Plants are only harvested, never carried, so examineObjectTransform
						// stays null.
						if (pEx && !pEx.WasPicked())
							StartCoroutine(pEx.Activate());
					}
				}
			}
		}
		return examineObjectTransform;
	}
	//--End PlayerinputHandler methods.

	//--PlayerManager methods.
	public virtual List<InventoryItem> GetPlayerInventoryItems()
	{
		return playerInventory.GetInventoryItems();
	}

	public virtual KeyOption GetDisplayKeyOption()
	{
		return displayKeyOption;
	}
	//--End

	public virtual void ForceHandleKeyOptions(bool force)
	{
		forceHandleKeyOptions = force;
	}

	public virtual bool IsUsingItemTool()
	{
		return (HasExamineObject() && examineObject.IsItemTool() && !examineObject.GetItemTool().CanUse());
	}

	private string ConvertHealthTotalToBar(int total)
	{
		var retVal = new BooStringBuilder();
		// Ten segments are drawn, at indices 1 to 10. Segments up to total use their own color and
		// the rest are gray. Example: total 3 colors three segments and grays seven. The color map
		// must have entries for indices 1 to 10.
		for (int i = 1; i < 11; i++)
		{
			if (i <= total) {
				retVal.Append("<color=");
				retVal.Append(healthBarColorMap[i]);
				retVal.Append(">");
			} else {
				retVal.Append("<color=");
				retVal.Append("#696969");
				retVal.Append(">");
			}
			retVal.Append("/</color>");
		}
		return retVal.ToString();
	}
	
	public virtual void HandleHealthMeters(float deltaTime)
	{
		foreach (var hm in healthMeters)
		{
			//In use?
			if (hm.InUse())
			{
				var key = hm.GetKeyOption();
				// This is the height above the object's pivot in world units. Larger bodies get a
				// larger lift, so the meter sits above their heads.
				var offset = 1.0f;
				if (key.HasHealth())
				{
					//Enemy?
					if (key.HasEnemyCritterOnNavMesh())
					{
						offset = 1.1f;
						if (key.GetEnemyCritterOnNavMesh().IsDroid)
							offset = 3.0f;
					}
					//Computer Interface?
					else if (key.HasPinEntry() && key.GetPinEntry().HasComputerInterface())
						offset = 2.5f;

					//Flash damage when needed.
					if (key.GetHealth().GetLastHealthDamageType() != HealthDamageType.None
						&& !isFlashingHealthMeter
						&& !IsInvestigating())
						StartCoroutine(FlashHealthMeter(hm));
					//--Give the death flash a little time to arrive.
					if (key.GetHealth().GetDeathTime() > 0
						&& Time.time - key.GetHealth().GetDeathTime() < 1.50f
						&& !isFlashingHealthDeathMeter
						&& !IsInvestigating())
						StartCoroutine(FlashHealthDeathMeter(hm));

					//Don't show health without reason.
					if (IsInvestigating())
						hm.Show();
					else if (hasSoftLockRaycastHit)
					{
						// While soft locked, only the locked target's meter stays visible.
						// Flashing meters are left alone so the flash coroutine can finish its own
						// hide.
						if (Runtime.EqualityOperator(hm.GetKeyOption(), softLockKeyOption))
							hm.Show();
						//Don't hide while flashing.
						else if (!isFlashingHealthMeter
							&& !isFlashingHealthDeathMeter)
							hm.Hide();
					}
					//Don't hide while flashing.
					else if (!isFlashingHealthMeter
						&& !isFlashingHealthDeathMeter)
						hm.Hide();
				}

				//Handle health positioning height-wise first.
				var panelScreenPos = (Vector2) playerGameCamera.WorldToViewportPoint(hm.GetKeyOption().GetTransform().position+(Vector3.up*offset));
				hm.panelRectTransform.anchorMin = panelScreenPos;
				hm.panelRectTransform.anchorMax = panelScreenPos;
	
				//Health bar relates to health total.
				hm.imageRectTransform.sizeDelta = new Vector2(hm.GetHealthTotal(), 100.0f);

				// When soft locked, meters stay visible out to the longer soft lock range.
				if (hasSoftLockRaycastHit)
					hm.CheckPlayerDistance(_transform, playerGameCamera, GetSoftLockCapableRaycastDistance());
				else
					hm.CheckPlayerDistance(_transform, playerGameCamera, ShowIconDistance);
			}
		}
	}

	public virtual IEnumerator FlashHealthMeter(HealthMeter hm)
	{
		// This is set before Show so HandleHealthMeters does not hide the meter during the flash.
		isFlashingHealthMeter = true;
		hm.Show();
		yield return StartCoroutine(UIUtility.FlashColor(hm.imageHealthBar, Color.white, 0.33f));
		hm.Hide();
		isFlashingHealthMeter = false;
	}

	public virtual IEnumerator FlashHealthDeathMeter(HealthMeter hm)
	{
		// Five flashes of 0.3 seconds each take about 1.5 seconds, which matches the death window
		// checked above.
		isFlashingHealthDeathMeter = true;
		hm.Show();
		yield return StartCoroutine(UIUtility.FlashColor(hm.imageHealthBarBackground, Color.white, 0.3f));
		yield return StartCoroutine(UIUtility.FlashColor(hm.imageHealthBarBackground, Color.white, 0.3f));
		yield return StartCoroutine(UIUtility.FlashColor(hm.imageHealthBarBackground, Color.white, 0.3f));
		yield return StartCoroutine(UIUtility.FlashColor(hm.imageHealthBarBackground, Color.white, 0.3f));
		yield return StartCoroutine(UIUtility.FlashColor(hm.imageHealthBarBackground, Color.white, 0.3f));
		hm.Hide();
		isFlashingHealthDeathMeter = false;
	}

	public virtual void HandleObjectIcons(float deltaTime)
	{
		//Position and show/hide the object icons of each type.
		HandleObjectIconsByType(foodIcons, deltaTime, ObjectIconType.Food);
		HandleObjectIconsByType(healthIcons, deltaTime, ObjectIconType.Health);
		HandleObjectIconsByType(interactIcons, deltaTime, ObjectIconType.Interact);
		HandleObjectIconsByType(exploreIcons, deltaTime, ObjectIconType.Explore);
		HandleObjectIconsByType(floatingIcons, deltaTime, ObjectIconType.Floating);
		HandleObjectIconsByType(lightningIcons, deltaTime, ObjectIconType.Lightning);
		HandleObjectIconsByType(documentIcons, deltaTime, ObjectIconType.Document);
		HandleObjectIconsByType(timerIcons, deltaTime, ObjectIconType.Timer);
		HandleObjectIconsByType(handIcons, deltaTime, ObjectIconType.Hand);
		HandleObjectIconsByType(moneyIcons, deltaTime, ObjectIconType.Money);
		HandleObjectIconsByType(readingGlassIcons, deltaTime, ObjectIconType.ReadingGlasses);
		HandleObjectIconsByType(emptyHandIcons, deltaTime, ObjectIconType.EmptyHand);
		//Enemy icons (coloring alert state) goes last.
		HandleObjectIconsByType(enemyIcons, deltaTime, ObjectIconType.Enemy);
	}

	private void HandleObjectIconsByType(ObjectIcon[] typeArray, float deltaTime, ObjectIconType oit)
	{
		//Color coding for enemies.
		var aECSRed = 255.0f;
		var aECSGreen = 165.0f;
		var aECSBlue = 0.0f;
		var aECSAlpha = 1.0f;

		foreach (var objIcon in typeArray)
		{
			//If the icon is active for a key option.
			if (objIcon.InUse())
			{
				var keyOpt = objIcon.GetKeyOption();
				var offset = 0.5f;
				if (oit == ObjectIconType.Document || oit == ObjectIconType.ReadingGlasses)
					offset = 1.0f;
				else if (oit == ObjectIconType.EmptyHand)
					offset = 0.25f;
				//Special handling for enemy icons.
				else if (oit == ObjectIconType.Enemy)
				{
					var ecs = keyOpt.GetEnemyCritterOnNavMesh();

					// Enemy icons sit higher than object icons because enemies are taller. Droids
					// get twice the lift.
					offset = 2.5f;
					if (ecs.IsDroid)
						offset = 5.0f;

					//Alert state changes color of Enemy Icons.
					var aState = ecs.GetApproximateAttackDistanceState();
					var aColor = Color.red;
					if (aState == AttackDistanceState.ShouldStalk)
					{
						//Get the right color. 
						aColor = (UnityEngine.Color) new UnityEngine.Color32((byte) aECSRed, (byte) aECSGreen, (byte) aECSBlue, (byte) aECSAlpha);
						aColor.a = 0.9f;
					}
					else if (aState == AttackDistanceState.ShouldAttack)
					{
						//Get the right color.
						aColor = Color.red;
						aColor.a = 0.85f;
					}
					else
					{
						//--If not in range, hide.
						aColor = Color.white;
						// Out of range, the icon stays assigned but is fully transparent.
						aColor.a = 0.0f;
					}
					objIcon.SetColor(aColor);
				}

				//All icons adjust their position (no need for specific if statements).
				var panelScreenPos = (Vector2) playerGameCamera.WorldToViewportPoint(keyOpt.GetTransform().position+(Vector3.up*offset));
				objIcon.panelRectTransform.anchorMin = panelScreenPos;
				objIcon.panelRectTransform.anchorMax = panelScreenPos;
				//Slowly fade out the icons going further than their requested distance.
				objIcon.CheckPlayerDistance(_transform, playerGameCamera, this, isInvestigating);
			}
		}
	}

	public virtual void HandleCachedDistanceKeyOptions(float deltaTime)
	{
		//Health bars and enemy icons are assigned about every half second.
		if (cachedDistanceKeyOptionCounter > 0.51f)
		{
			cachedDistanceKeyOptionCounter = 0;

			//Handle health bars getting too far away.
			RaycastHit[] fHits = Physics.BoxCastAll(GetCameraTransform().position, ShowIconBoxCastSizeHalfExtents, GetCameraTransform().forward, Quaternion.identity, 200.0f, (int) ActivateLayerMasks);
			
			if (hasSoftLockRaycastHit)
				fHits = (RaycastHit[]) Runtime.AddArrays(typeof(RaycastHit), new RaycastHit[]{softLockRaycastHit}, fHits);
			
			if (fHits != null && fHits.Length > 0)
			{
				foreach (var fH in fHits)
				{
					var kOpt = GetKeyOption(fH.transform);
					// Each target takes at most one free meter. When every slot is used, new
					// targets get none until one frees up.
					if (kOpt.CanHandleHealthMeter() && !IsKeyOptionInHealthMeter(kOpt))
					{
						foreach (var h in healthMeters)
						{
							if (!h.InUse())
							{
								//Set the next health meter.
								h.SetKeyOption(kOpt);
								break;
							}
						}
					}

					//Check for Enemy icon for far-away enemies.
					if (kOpt.CanHandleEnemyIcon() && !IsKeyOptionInIconArray(kOpt, enemyIcons)) {
						foreach (var obj in enemyIcons)
						{
							if (!obj.InUse())
							{
								obj.SetKeyOption(kOpt);
								break;
							}
						}
					}
				}
			}
		}
		cachedDistanceKeyOptionCounter += deltaTime;
	}

	public virtual void HandleCachedKeyOptions(float deltaTime)
	{
		//Get proximal set KeyOptions from a box cast ahead of the camera.
		//These are updated every 1/2nd second.
		if (cachedKeyOptionCounter > 0.5f)
		{
			cachedKeyOptionCounter = 0;
			
			RaycastHit[] fHits = Physics.BoxCastAll(GetCameraTransform().position, ShowIconBoxCastSizeHalfExtents, GetCameraTransform().forward, Quaternion.identity, ShowIconDistance, (int) ActivateLayerMasks);
			if (hasSoftLockRaycastHit)
				fHits = (RaycastHit[]) Runtime.AddArrays(typeof(RaycastHit), new RaycastHit[]{softLockRaycastHit}, fHits);
			
			if (fHits != null && fHits.Length > 0)
			{
				foreach (var fH in fHits)
				{
					var kOpt = GetKeyOption(fH.transform);

					//A floating icon needs its own bay.
					if (kOpt.CanHandleFloatingIcon())
					{
						//Add to mix if not already there.
						if (!IsKeyOptionInIconArray(kOpt, floatingIcons)) {
							foreach (var fIcon in floatingIcons)
							{
								if (!fIcon.InUse())
								{
									//Set the next Floating Icon.
									fIcon.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					//Else display one of the above object icons.
					else if (kOpt.CanHandleFoodIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, foodIcons)) {
							foreach (var f in foodIcons)
							{
								if (!f.InUse())
								{
									//Set the next food icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleInteractIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, interactIcons)) {
							foreach (var f in interactIcons)
							{
								if (!f.InUse())
								{
									//Set the next interact icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleExploreIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, exploreIcons)) {
							foreach (var f in exploreIcons)
							{
								if (!f.InUse())
								{
									//Set the next explore icon.
									f.SetKeyOption(kOpt);

									//Is the interaction in use? Change the icon.
									if (kOpt.GetSebastianInteractionTrigger()
										&& kOpt.GetSebastianInteractionTrigger().IsShowingConsoleText()
										&& kOpt.GetSebastianInteractionTrigger().IsEnabled())
										f.ShowInUse();
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleLightningIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, lightningIcons)) {
							foreach (var f in lightningIcons)
							{
								if (!f.InUse())
								{
									//Set the next light icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleDocumentIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, documentIcons)) {
							foreach (var f in documentIcons)
							{
								if (!f.InUse())
								{
									//Set the next document icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleTimerIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, timerIcons)) {
							foreach (var f in timerIcons)
							{
								if (!f.InUse())
								{
									//Set the next timer icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleMoneyIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, moneyIcons)) {
							foreach (var f in moneyIcons)
							{
								if (!f.InUse())
								{
									//Set the next money icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleReadingGlassesIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, readingGlassIcons)) {
							foreach (var f in readingGlassIcons)
							{
								if (!f.InUse())
								{
									//Set the next reading glasses icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleHealthIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, healthIcons)) {
							foreach (var f in healthIcons)
							{
								if (!f.InUse())
								{
									//Set the next health icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					else if (kOpt.CanHandleHandIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, handIcons)) {
							foreach (var f in handIcons)
							{
								if (!f.InUse())
								{
									//Set the next hand icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
					//Lowest volume last, Empty icon.
					else if (kOpt.CanHandleEmptyHandIcon()) {
						if (!IsKeyOptionInIconArray(kOpt, emptyHandIcons)) {
							foreach (var f in emptyHandIcons)
							{
								if (!f.InUse())
								{
									//Set the next hand icon.
									f.SetKeyOption(kOpt);
									break;
								}
							}
						}
					}
				}
			}
		}
		cachedKeyOptionCounter += deltaTime;
	}

    public virtual void HandleKeyOptions(float deltaTime)
	{
		//Only for script assists: do this before distance key options since those depend on soft-lock states.
		if (!IsShowingExamineCamera() && hasSoftLockRaycastHit)
		{
			var tActivate = softLockRaycastHit.transform;
			//NOTE: May not have a transform.
			if (tActivate)
			{
				var keyOption = GetKeyOption(tActivate);
				//Script assists only with living things.
				if (keyOption.HasHealth()
					&& !keyOption.GetHealth().IsDead())
					SetSoftLockKeyOption(keyOption, tActivate.position);
			}
		}

		//Continue to do simple key option.
		if (!IsShowingExamineCamera()
			&& !isReadyToThrow)
		{
			//Final key option check.
			if (hasKeyOptionRaycastHit && !isEquippingItem)
			{
				//The best activatable object determines the key option to display.
				var t = GetBestActivatableObject(keyOptionRaycastHit);
				if (t)
				{
					var keyOption = GetKeyOption(t);
					// Only valid key options replace the one on display. Otherwise the previous
					// one stays.
					if (keyOption.IsValid())
						SetDisplayKeyOption(keyOption, keyOptionRaycastHit.point);
				}
			}
			//Nothing to see here anymore?
			else if (playerUI.IsShowing())
				playerUI.Hide();
		}
	}

	public virtual bool IsKeyOptionInHealthMeter(KeyOption ko)
	{
		foreach (HealthMeter h in healthMeters)
			if (h.CompareKeyOption(ko))
				return true;
		return false;
	}

	public virtual bool IsKeyOptionInIconArray(KeyOption ko, ObjectIcon[] typeArray)
	{
		foreach (ObjectIcon f in typeArray)
			if (f.CompareKeyOption(ko))
				return true;
		return false;
	}

	public virtual void SetSoftLockKeyOption(KeyOption keyOption, Vector3 targetPoint)
	{
		if (keyOption != null && targetPoint == Vector3.zero)
			keyOption.SetSoftLockPosition(targetPoint);
		//Already soft-locked on? don't update. Otherwise do.
		if (softLockKeyOption != null
			&& Runtime.EqualityOperator(softLockKeyOption, keyOption))
		{
			//Only update SoftLockPosition if not updated for set time.
			if (softLockKeyOption.GetLastSoftLockPositionTime() < 0
				|| Time.time - softLockKeyOption.GetLastSoftLockPositionTime() > 0.01f)
				softLockKeyOption.SetSoftLockPosition(targetPoint);
		}
		else
		{
			// A different target is replaced at once. This needs a non-null keyOption.
			softLockKeyOption = keyOption;
			softLockKeyOption.SetSoftLockPosition(targetPoint);
		}
	}

	//Better for frame rate by only setting it when needed.
	public virtual void SetDisplayKeyOption(KeyOption keyOption, Vector3 targetPoint)
	{
		if (keyOption != null && targetPoint == Vector3.zero)
			keyOption.SetHitPosition(targetPoint);
		//Already set? don't update. Otherwise do.
		if (displayKeyOption != null
			&& Runtime.EqualityOperator(displayKeyOption, keyOption))
		{
			//Only update HitPosition if not updated for set time.
			if (displayKeyOption.GetLastHitPositionTime() < 0
				|| Time.time - displayKeyOption.GetLastHitPositionTime() > 0.01f)
				displayKeyOption.SetHitPosition(targetPoint);
		}
		else
		{
			displayKeyOption = keyOption;
			displayKeyOption.SetHitPosition(targetPoint);
		}
	}

	public virtual Vector3 GetSoftLockTargetPosition()
	{
		// Zero marks no target, which happens when none is set or its transform has been
		// destroyed.
		return (softLockKeyOption == null || !softLockKeyOption.GetTransform())
			? Vector3.zero
			: softLockKeyOption.GetTransform().position;
	}
	//--
}
