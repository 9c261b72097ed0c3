/*
 * Manages how items move between the player's examine view and the inventory, and also keeps
 * geo-tag HUD state, places the player at spawn points, routes tool collisions, drives controller
 * vibration and answers detection checks. An item leaves the inventory through
 * PrepareInventoryItemForUse, which drops it below the player, releases any held examine object
 * and places it beside the player. It returns through DoInventoryObject, a 0.45 s eased slide
 * toward a point to the player's right, after which the caller releases the examine state and
 * reparents the item through playerInventory. Flags such as isInventoryingObject,
 * isAddingInventoryItem and isJoystickVibrating are raised for the length of these routines and
 * cleared at their end.
 */
using Rewired;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired.Data;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public partial class PlayerManager : MonoBehaviour
{
	// *************************************************************************************************************
	// Inventory
	// *************************************************************************************************************
	//============================================
	public virtual void PrepareInventoryItemForUse (InventoryItem inventoryItem)
	{
		// The item must carry a Rigidbody, because the lines below write to it without a check.
		Rigidbody itemRigidbody = (Rigidbody) inventoryItem.GetComponent(typeof(Rigidbody));

		// Puts the item half a unit below the player's origin as a gravity-driven, non-kinematic
		// body at rest; DoRetrieveInventoryObject later moves it again.
		inventoryItem.GetTransform().position = _transform.position + Vector3.up * -0.5f;
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
		itemRigidbody.velocity = Vector3.zero;

		inventoryItem.GetTransform().gameObject.SetActive(true);

		// While nothing is being equipped, any object already under examination is released and
		// moved to the same spot below the player.
		if (examineObject != null && !isEquippingItem)
		{
			Transform focusObject = examineObject.GetTransform();
			// Unity's implicit bool on a Transform is false for null or destroyed objects.
			if(focusObject)
			{
				ReleaseExamineObject(false);

				focusObject.position = _transform.position + Vector3.up * -0.5f;
			}
		}

		DoRetrieveInventoryObject(inventoryItem.GetTransform());
	}
	
	//============================================
	public virtual void ShowSebastianTablet (InventoryItem inventoryItem)
	{
		// The order matters: the menu closes, the current examine object is put away, and only
		// then does the tablet become the examine object.
		menuUIHandler.HideMenu();

		InventoryExamineObject();
		
		if(playerHelmet.HasMailMessageLeftHUDContainer())
			playerHelmet.FlashMailMessageLeftHUDTextContainer();
		
		PrepareInventoryItemForUse(inventoryItem);

		// The tablet item must carry a ComputerInterface, since LoadMainMenu is called on it
		// without a check.
		ComputerInterface computerInterface = (ComputerInterface) inventoryItem.GetTransform().GetComponent(typeof(ComputerInterface));
		computerInterface.LoadMainMenu();

		SetExamineObject(inventoryItem.GetTransform());
		
		PostSetExamineObject(examineObject);
		
		playerUI.Show();

		// The UI is shown first and then hidden by WaitToHideTabletUIActions, so the two calls do
		// not run in the same frame.
		StartCoroutine(WaitToHideTabletUIActions());
	}
	
	
	//============================================
	public virtual IEnumerator WaitToHideTabletUIActions()
	{
		// A coroutine resumes at most once per frame, so this tiny wait defers the hide until at
		// least the next frame.
		yield return new WaitForSeconds(0.001f);
		
		playerUI.HideFromView();
	}

	//============================================
	public virtual IEnumerator HideSebastianTablet (InventoryItem inventoryItem)
	{
		ComputerInterface computerInterface = (ComputerInterface) inventoryItem.GetTransform().GetComponent(typeof(ComputerInterface));
		// The logout coroutine is started but not awaited, so it runs alongside the slide
		// animation below.
		StartCoroutine(computerInterface.LogOut(true));
		
		playerHelmet.ReleaseHelmetInstructions();
		
		StartCoroutine(WaitToHideTabletUIActions());

		Transform releaseObj = inventoryItem.GetTransform();

		string hit = playerHelmet.GetHelmetInstructionText();

		// Waits until the slide into the inventory ends before the examine state is released and
		// the object is hidden.
		yield return StartCoroutine(DoInventoryObject(inventoryItem));

		PrepareReleaseExamineObject();
		releaseObj.gameObject.SetActive(false);

		playerInventory.SetInventoryItemParent(inventoryItem);
	}

	//================================================================================================
	//================================================================================================
	public virtual IEnumerator AddInventoryItem(InventoryItem inventoryItem) 
	{
		// The flag stays true across the whole coroutine, including the 0.45 s slide, and is
		// cleared only on the last line.
		isAddingInventoryItem = true;

		playerInventory.AddItem(inventoryItem);

		// Helmet items are also applied to the player's helmet as they are added.
		if(inventoryItem.IsHelmet())
		{
			playerHelmet.SetHelmetFromInventoryItem(inventoryItem, false);
		}
		
		yield return StartCoroutine(DoInventoryObject(inventoryItem));

		Transform releaseObj = inventoryItem.GetTransform();

		// Once the slide ends, examine state is released and the examine camera hidden before the
		// item is reparented under the inventory.
		PrepareReleaseExamineObject();
		HideExamineCamera();
						

		playerInventory.SetInventoryItemParent(inventoryItem);
		
		isAddingInventoryItem = false;
	}

	//============================================
	public virtual bool CompareExamineObject (Transform t)
	{
		// Returns false whenever nothing is being examined, even if t is null.
		return (examineObject != null && examineObject.GetTransform() == t);
	}

	//============================================
	public virtual void InventoryExamineObject()
	{
		Transform exObject = null;

		if(examineObject != null)
		{
			// A shooter or tool wrapper's transform takes priority over the examine object's own,
			// so that object is the one hidden.
			if(examineObject.IsItemShooter())
				exObject = examineObject.GetItemShooter().GetTransform();
			else if(examineObject.IsItemTool())
				exObject = examineObject.GetItemTool().GetTransform();
			else
				exObject = examineObject.GetTransform();
				
			if(exObject)
			{
				Debug.Log("PlayerManager: inventory examine object...");

				exObject.gameObject.SetActive(false);
				// Restores the drag and constraints stored on the examine object, so the item gets
				// its default physics the next time it is dropped.
				if(examineObject.GetRigidbody())
				{
					examineObject.GetRigidbody().freezeRotation = false;
					examineObject.GetRigidbody().drag = examineObject.GetDefaultRigidbodyDrag();
					examineObject.GetRigidbody().constraints = examineObject.GetDefaultRigidbodyConstraints();
				}

				// Read before ResetExamineObject is called, so the item is still at hand for the
				// inventory steps below.
				InventoryItem invItem = examineObject.GetInventoryItem();

				HideExamineCamera();
					
				ResetExamineObject();
				
				if(invItem)
				{
					// The Contains check keeps an item that is already held from being added
					// twice.
					if(!playerInventory.Contains(invItem))
						playerInventory.AddItem(invItem);

					playerInventory.SetInventoryItemParent(invItem);
				}
				
				// The sound and instruction release happen whenever exObject existed, even if
				// there was no inventory item.
				playerInventory.PlayAddItemSound();
				
				playerHelmet.ReleaseHelmetInstructions();
			}
			else
				Debug.Log("PlayerManager: no inventory examine object found...");
		}
		else
			Debug.Log("PlayerManager: no examine object found...");
	}

	//============================================
	public virtual bool IsInventoryingObject()
	{
		return isInventoryingObject;
	}
	
	//============================================
	public virtual void DoRetrieveInventoryObject (Transform exObject)
	{
		// The flag is cleared before returning, so it reads true only during this call, including
		// anything SetActive(true) triggers.
		isInventoryingObject = true;
		
		Vector3 itemPos = GetInventoryItemPosition();

		// With the player at the origin facing +z and right along +x, the item is activated at
		// (1.25, 0, -0.5) and then placed at (1, 0, 0.25).
		Vector3 initPos = _transform.position + _transform.forward * 0.25f + _transform.right;

		exObject.position = itemPos;
		exObject.gameObject.SetActive(true);

		exObject.position = initPos;
		
		isInventoryingObject = false;
	}
	
	//============================================
    public virtual Vector3 GetInventoryItemPosition()
	{
		Vector3 pos;
		
		// Recomputed from the player's transform on each call, so the point follows the player; at
		// the origin facing +z it is (1.25, 0, -0.5).
		pos = _transform.position + _transform.right * 1.25f + _transform.forward * -0.5f;
		
		return pos;
    }
  
	//============================================
  	public virtual IEnumerator ShowImportantMessage(string desc)
	{
		// The flag stays true for as long as SetLeftConsoleText runs, which is given a 4 s
		// duration here.
		isShowingImportantMessage = true;

		ConsoleText ct = new ConsoleText(desc, "player_manager_important_message", ConsoleTextSound.None);

		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
		
		isShowingImportantMessage = false;
	}

	//================================================================================================
	//================================================================================================
	public virtual IEnumerator DoInventoryObject(InventoryItem inventoryItem)
	{
		isInventoryingObject = true;
		
		HideExamineCamera();
		
		Transform exObject = inventoryItem.GetTransform();
		Rigidbody exRigidbody = inventoryItem.GetRigidbody();

		if(exRigidbody)
		{
			// Kinematic during the slide, so physics does not fight the per-frame position writes.
			exRigidbody.isKinematic = true; 
		}

		playerHelmet.ReleaseHelmetInstructions();
		
		float duration = 0.15f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		Vector3 startPosition = exObject.position;
		Vector3 endPosition = _cameraTransform.position + _cameraTransform.forward * 1.5f;

		// Only these values drive the slide: 0.45 s from the current position to the inventory
		// point beside the player.
		duration = 0.45f;
		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		
		startPosition = exObject.position;
		endPosition = GetInventoryItemPosition();
		Quaternion startRotation = exObject.localRotation;
		// The item turns toward the player's own local rotation as it slides.
		Quaternion endRotation = _transform.localRotation;
		

		while(timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 eases in and out: t = 0.25 gives about 0.104, t =
			// 0.5 gives 0.5. On the last frame t can exceed 1, and Lerp clamps the result.
			amount = (amount*amount*amount*(amount*(6f*amount-15f)+10f));

			// The target is recomputed each frame so the item keeps up with a moving player.
			endPosition = GetInventoryItemPosition();
			exObject.position = Vector3.Lerp(startPosition, endPosition, amount);

			// Equipping stops the slide after the position update but before rotation; the item
			// still goes through the cleanup steps below.
			if(isEquippingItem)
			{
				break;
			}

			exObject.localRotation = Quaternion.Lerp(startRotation, endRotation, amount);

			yield return null;
		}

		if(exRigidbody)
		{
			exRigidbody.isKinematic = false; 
		}

		ResetExamineObject();

		Debug.Log("PlayerManager: do inventory object");

		// The object is hidden whether the slide finished or was cut short.
		exObject.gameObject.SetActive(false);
		isInventoryingObject = false;
	}
	
	
	//============================================
	public virtual void SetGeoTagAvailable(InteractiveCharacterData geoTag)
	{
		// While the helmet already holds a geo tag, new ones are ignored, and currentGeoTagKey
		// changes only when a tag is accepted.
		if(!playerHelmet.HasGeoTag())
		{
			playerHelmet.SetGeoTagAvailable(geoTag);
			
			currentGeoTagKey = geoTag.key;
		}
	}
	
	//============================================
	public virtual void ShowGeoTagTextMessage(InteractiveCharacterData icd)
	{
		// Unlike SetGeoTagAvailable, this always replaces the current key.
		playerHelmet.SetGeoTagMessage(icd);
		
		currentGeoTagKey = icd.key;
	}
	
	//============================================
	public virtual void PlayGeoTagSoundFX()
	{
		playerHelmet.FlashGeoTagLeftHUDTextContainer();
		playerHelmet.PlayGeoTagSoundFX();
	}
	
	//============================================
	public virtual void PlayGeoTagRewardSoundFX()
	{
		playerHelmet.FlashGeoTagLeftHUDTextContainer();

		playerHelmet.PlayGeoTagRewardSoundFX();
	}
	
	//============================================
	public virtual bool HasGeoTag()
	{
		// An empty-string key counts here, although IsShowingGeoTagByKey treats it as no tag.
		return(currentGeoTagKey != null);
	}

	//============================================
	public virtual bool IsShowingGeoTagByKey(string geoTagKey)
	{
    	// A null or empty current key never matches, even when geoTagKey is also empty.
    	return(!string.IsNullOrEmpty(currentGeoTagKey) && currentGeoTagKey == geoTagKey);
	}
	
	
	//============================================
	public virtual void HideGeoTagTextMessage()
	{
		playerHelmet.ResetGeoTag();
		currentGeoTagKey = null;
	}
	
	//============================================
	public virtual bool GetShowHealth()
	{
		return showHealth;
	}
    
	// *************************************************************************************************************
	// Spawn Points
	// *************************************************************************************************************
	//============================================
	public virtual void ToSpawnPoint(Transform t)
	{
		// The one-argument form always releases the player.
		ToSpawnPoint(t, true);
    }
    
	//============================================
	public virtual void ToSpawnPoint(Transform t, bool releasePlayer)
	{
		// Velocities are zeroed before the teleport so no momentum carries over to the new spot.
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.angularVelocity = Vector3.zero;
		
		_transform.position = t.position;
		_transform.eulerAngles = t.eulerAngles;
		
		// Realigns the camera controller to the new facing and zeroes the camera's local rotation
		// so the view starts straight ahead.
		cameraMouseController.SetTargetCharacterDirection(_transform.localRotation.eulerAngles);
		cameraMouseController.GetTransform().localEulerAngles = Vector3.zero;
		
		cameraMouseController.ResetTargets();

		// When releasePlayer is false, the rigidbody's kinematic and gravity settings are left as
		// they were.
		if(releasePlayer)
		{
			_rigidbody.isKinematic = false;
			_rigidbody.useGravity = true;
			
			// In the scene named "Hibernation" the mouse unfreeze is scheduled only once
			// "did_game_intro" exists, so until then initailizedFromSpawn is also never set.
			if(SceneManager.GetActiveScene().name == "Hibernation")
			{
				if(gameDataManager.HasPlayerDataValue("did_game_intro"))
					StartCoroutine(StartUnfreezeMouse());
			}
			else
				StartCoroutine(StartUnfreezeMouse());
		}
		
		// A spawn point may carry a SpawnPointConfiguration, whose HandleSpawn coroutine then
		// runs.
		SpawnPointConfiguration spawnPoint = (SpawnPointConfiguration) t.GetComponent(typeof(SpawnPointConfiguration));
			
		if(spawnPoint)
			StartCoroutine(spawnPoint.HandleSpawn());

		// The custom spawn point name is cleared after every spawn.
		SceneManagerHelper.CustomSceneSpawnPointName = null;
		
		lastTimeToSpawnPoint = Time.time;
	}

	//============================================
	public virtual float GetLastTimeToSpawnPoint()
	{
		return lastTimeToSpawnPoint;		
	}
	
	// ================================================================================================
	// ================================================================================================
	// ================================================================================================
	//============================================
	private IEnumerator StartUnfreezeMouse()
	{
		// After 3 s the mouse is unfrozen unless the examine camera or terminal focus is active;
		// initailizedFromSpawn is set either way.
		yield return new WaitForSeconds(3f);
		
		if(!IsShowingExamineCamera() && !IsBusyFocussingOnTerminal() && !IsFocussedOnTerminal())
			UnfreezeMouse();

		initailizedFromSpawn = true;
	}
	
	//============================================
	public virtual bool IsVisible()
	{
		// Standing or crouching is always visible; only when prone does the isVisible flag decide.
		return (isVisible || !physicsFPSWalker.IsProne());
	}
	

	//============================================
	public virtual void SetIsVisible(bool visible)
	{
		isVisible = visible;
	}

	//============================================
	public virtual void HandleCollision(Collision col)
	{
		// Collisions are routed only while an inventoried tool is being examined.
		if(HasExamineObject() && examineObject.IsItemTool() && examineObject.IsItemInventoried())
		{
			Collider interactCollider = null;

			// The first enabled collider in this order wins; any later enabled ones are ignored.
			if(hammerCollider.enabled)
				interactCollider = hammerCollider;
			else if(hacksawCollider.enabled)
				interactCollider = hacksawCollider;
			else if(hackingDeviceCollider.enabled)
				interactCollider = hackingDeviceCollider;
			else if(ionEmulsifierCollider.enabled)
				interactCollider = ionEmulsifierCollider;
			else if(monkeyWrenchCollider.enabled)
				interactCollider = monkeyWrenchCollider;
			else if(handFlareCollider.enabled)
				interactCollider = handFlareCollider;
			else if(centerTargetingCollider.enabled)
				interactCollider = centerTargetingCollider;
			else if(electricSpannerCollider.enabled)
				interactCollider = electricSpannerCollider;
			else if(powerSledgeCollider.enabled)
				interactCollider = powerSledgeCollider;
			else if(scrapShieldCollider.enabled)
				interactCollider = scrapShieldCollider;

			if(interactCollider)
			{
				int i = 0;
				ContactPoint[] contactPoints = col.contacts;
				int l = contactPoints.Length;
				// Only the first contact made by the chosen tool collider is forwarded, once per
				// collision.
				while (i < l) 
				{
					ContactPoint ui = contactPoints[i];
					if(ui.thisCollider == interactCollider)
					{
						examineObject.GetItemTool().HandleCollision(col, ui);

						break;
					}
					
					i++;
	    		}
			}
		}
	}

	//============================================
	public virtual bool IsPositionInFieldOfView(Vector3 pos, float fovModifier)
	{
		// Compares the angle from the camera's forward with fieldOfView times fovModifier; with a
		// 60 degree field and modifier 0.5 the point must lie within 30 degrees.
		return(Vector3.Angle((pos - playerCamera.position), playerCamera.forward) <= playerGameCamera.fieldOfView * fovModifier);
	}
	
	//============================================
	public virtual bool IsJoystickVibrating()
	{
		return isJoystickVibrating;
	}
	
	//============================================
	public virtual IEnumerator StartJoystickVibration(float duration, float targetIntensity)
	{
		// Intensity falls linearly from targetIntensity to 0; with target 1 over 2 s it is 0.75 at
		// 0.5 s. Clearing the flag ends the loop early.
		isJoystickVibrating = true;
		
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		float start = targetIntensity;
		float end = 0;
		float currentVibrationIntensity = 0;		

		while (timeDiff < duration && isJoystickVibrating) 
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			
			currentVibrationIntensity = Mathf.Lerp(start, end, amount);
			
			if(doControllerVibration)
			{
				foreach (Rewired.Joystick j in replayer.controllers.Joysticks) 
				{
					// Does this Joystick support vibration?
					if (j.supportsVibration) 
					{
						// Sets both motors with one call, then sets each motor on its own, up to
						// two.
						j.SetVibration(currentVibrationIntensity, currentVibrationIntensity);
			
						// Set vibration for each motor (up to 2 motors max)
						for (int i = 0; i < j.vibrationMotorCount && i < 2; i++) 
						{
							j.SetVibration(i, currentVibrationIntensity);
						}
					}
				}
			}
			
			yield return null;
		}
		
		// Motors are stopped at the end only when doControllerVibration is set, matching the loop
		// above.
		if(doControllerVibration)
		{
			foreach (Rewired.Joystick j in replayer.controllers.Joysticks) 
			{
				// Stop all vibration
				j.StopVibration();
			}
		}
		
		isJoystickVibrating = false;
	}
    
	//============================================
	public virtual void StopJoystickVibration()
	{
		// Only clears the flag; the running vibration coroutine sees it at its next loop check and
		// stops the motors itself.
		isJoystickVibrating = false;
	}
	
	//============================================
	public virtual void ForceStopJoystickVibration()
	{
		isJoystickVibrating = false;

		// Stops every joystick at once, whatever doControllerVibration says.
		foreach (Rewired.Joystick j in replayer.controllers.Joysticks) 
		{
			// Stop all vibration
			j.StopVibration();
		}
	}

	//============================================
	public virtual void SetHidden(bool h)
	{
		isHidden = h;
	}
	
	//============================================
	public virtual bool IsDetected(Vector3 src)
	{
		float dist = Vector3.Distance(src, _transform.position);
		
		// Prone within half of IsDetectedProneDist is detected about 80% of the time, and about
		// 40% further out up to that distance. Crouching uses 85% and 40% with
		// IsDetectedCrouchingDist. Beyond the range, or while hidden, a prone or crouching player
		// is never detected.
		if(physicsFPSWalker.IsProne())
		{
			if(!isHidden)
			{
				if(dist <= IsDetectedProneDist)
				{
					if(dist <= IsDetectedProneDist * 0.5f)
						return (UnityEngine.Random.value > 0.2f);
					else
						return (UnityEngine.Random.value > 0.6f);
				}
				else
					return false;
			}
			else
				return false;
		}
		else if(physicsFPSWalker.IsCrouching())
		{
			if(!isHidden)
			{
				if(dist <= IsDetectedCrouchingDist)
				{
					if(dist <= IsDetectedCrouchingDist * 0.5f)
						return (UnityEngine.Random.value > 0.15f);
					else
						return (UnityEngine.Random.value > 0.6f);
				}
				else
					return false;
			}
			else
				return false;
		}
		else
		{
			// A standing player is always detected unless hidden; when hidden, about 25% of the
			// time.
			if(!isHidden)
			{
				return true;
			}
			else
				return (UnityEngine.Random.value > 0.75f);
		}
	}
}
