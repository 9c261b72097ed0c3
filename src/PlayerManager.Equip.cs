/*
 * Handles the player's equipment, investigate mode, field of view, smart healing, throwing and
 * per-frame key input as one partial piece of the PlayerManager component. HandleKeyInputs and
 * HandleFieldOfView are meant to be called every frame with the frame's delta time; they read the
 * replayer's button and axis state and start coroutines for the longer actions. The coroutines
 * share boolean flags such as isEquippingItem, isInventoryingObject, isHandlingFavThrowable and
 * isMovingTargetFieldOfView, which keep two copies of the same action from running at once.
 * Equipping always resolves the held examineObject first, adds the item to playerInventory, then
 * orients and enables it before recording its GUID in gameDataManager.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class PlayerManager : MonoBehaviour
{
  /// <summary>
  /// Kills the player after a bomb: after 0.25 s it triggers the tagged explosion effect if one
  /// exists, after another 0.5 s it applies a large health modification, then waits for the
  /// exploded voice clip to finish. isPlayerExploding is set first and only cleared at the very
  /// end, so a second call during this whole sequence returns at once.
  /// </summary>
  public virtual IEnumerator KillThePlayerInBombExplosion()
  {
    if (isPlayerExploding)
      yield break;
    isPlayerExploding = true;
    // Any held examine object is let go before the explosion so it is not left attached to a dead
    // player.
    if (HasExamineObject())
      ReleaseExamineObject(false);
    yield return new WaitForSeconds(0.25f);
    GameObject playerExplosion = GameObject.FindWithTag("PlayerExplosionEffect");
    if ((bool) playerExplosion)
    {
      PlayerExplosionEffect playerExplosionEffect = (PlayerExplosionEffect) playerExplosion.GetComponent(typeof (PlayerExplosionEffect));
      if ((bool) playerExplosionEffect)
        playerExplosionEffect.DoExplosion();
    }
    yield return new WaitForSeconds(0.5f);
    HealthModification healthModification = new HealthModification();
    healthModification.oxygen = -100;
    healthModification.stamina = -100;
    healthModification.radiation = 100;
    healthModification.headHealth = -100;
    healthModification.torsoHealth = -100;
    healthModification.leftArmHealth = -100;
    healthModification.rightArmHealth = -100;
    healthModification.leftLegHealth = 100;
    healthModification.rightLegHealth = -100;
    playerAttributes.ApplyHealthModification(healthModification, true);
    yield return StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip("SebastianExploded"));
    isPlayerExploding = false;
  }

  public virtual float GetFieldOfView()
  {
    return this.playerGameCamera.fieldOfView;
  }

  /// <summary>
  /// Builds the investigate HUD text from the current environmental description plus the exit
  /// prompt for input 17, the same input that toggles investigate mode in HandleFieldOfView.
  /// </summary>
  public virtual void UpdateInvestigationInstructionText()
  {
    var sb = new System.Text.StringBuilder();
    sb.Append(playerAttributesFeedback.GetEnvironmentalConditionDescription());
    sb.Append("\n\nPress ");
    sb.Append(InputHandler.GetInputTypeDescription(17));
    sb.Append(" to Exit");
    this.investigateText.text = sb.ToString();
    playerUI.UpdateReloadText();
  }

  public virtual bool IsInvestigateScreenOn()
  {
    return projectionMap.IsOn();
  }

  /// <summary>
  /// Turns investigate mode off: stops its sounds, fades the projection map out as a coroutine and
  /// hides all three HUD elements before clearing isInvestigating.
  /// </summary>
  public virtual void DisableInvestigateScreen()
  {
    playerAudio.PlayInvestigateDisableSound();
    playerAudio.StopPlayingInvestigateLoopSound();
    StartCoroutine(projectionMap.TurnOff());
    UIUtility.SetEnabled(investigateText, false);
    UIUtility.SetEnabled(investigateBackground, false);
    UIUtility.SetEnabled(scanlinesInvestigateHUD, false);
    isInvestigating = false;
  }

  /// <summary>
  /// isShowingInvestigateScreenConsoleText stays true for the 3.5 s the hint is shown, so toggling
  /// investigate again during that time does not queue a duplicate hint.
  /// </summary>
  public virtual IEnumerator ShowInvestigateScreenConsoleText()
  {
    isShowingInvestigateScreenConsoleText = true;
    ConsoleText ct = new ConsoleText("Investigate your surroundings. Icons will appears above things of interest.", "player_manager_investigate_message", ConsoleTextSound.None);
    yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5f));
    isShowingInvestigateScreenConsoleText = false;
  }

  /// <summary>
  /// Per-frame handler that toggles investigate mode, charges stamina for it and picks a target
  /// field of view to ease towards. The toggle is ignored while any menu or the quick inventory is
  /// open.
  /// </summary>
  public virtual void HandleFieldOfView(float deltaTime)
  {
    if (!IsPlayerInMenu())
    {
      if (!IsQuickInventoryMenuOpen() && replayer.GetButtonDown(17))
      {
        isInvestigating = !isInvestigating;
        if (isInvestigating)
        {
          if (!isShowingInvestigateScreenConsoleText)
            StartCoroutine(ShowInvestigateScreenConsoleText());
          UpdateInvestigationInstructionText();
          playerAudio.PlayInvestigateEnableSound();
          playerAudio.StartPlayingInvestigateLoopSound();
          StartCoroutine(projectionMap.TurnOn());
          StartCoroutine(playerImageEffects.StartGlitchForInvestigate());
          UIUtility.SetEnabled(investigateText, true);
          UIUtility.SetEnabled(investigateBackground, true);
          UIUtility.SetEnabled(scanlinesInvestigateHUD, true);
        }
        else
        {
          DisableInvestigateScreen();
        }
      }
    }
    // While investigating, a stamina of 0.1 or less ends the mode. investigateCounter adds up
    // delta time and, once it passes 1 s, the text is refreshed and 0.75 stamina is taken, so
    // about 10 s of investigating costs about 7.5 stamina.
    if (isInvestigating)
    {
      if (!(playerAttributes.GetStamina() > 0.1f))
      {
        DisableInvestigateScreen();
        isInvestigating = false;
      }
      if (!(investigateCounter <= 1f))
      {
        UpdateInvestigationInstructionText();
        investigateCounter = 0;
        HealthModification healthModification = new HealthModification();
        healthModification.stamina = -0.75f;
        playerAttributes.ApplyHealthModification(healthModification, false);
      }
      investigateCounter += deltaTime;
    }
    // Target FOV is chosen by priority: running, then held examine object, then examine camera,
    // then investigating, then default. With a default of 60 this gives 42 for a tablet facing the
    // player, 63 for another tablet or magazine, 54 for a non-item object and 51 while
    // investigating.
    float num = 0f;
    if (physicsFPSWalker.IsRunning())
      num = runFieldOfView;
    else if (HasExamineObject())
    {
      if (examineObject.IsFacePlayerTablet())
        num = defaultFieldOfView * 0.7f;
      else if (examineObject.IsExamineFocusObject())
        num = defaultFieldOfView * examineObject.GetExamineFocusObject().FOVModifier;
      else if (examineObject.GetInventoryItem() && (examineObject.GetInventoryItem().IsOtherTablet() || examineObject.GetInventoryItem().IsMagazine()))
        num = defaultFieldOfView * 1.05f;
      else if (!examineObject.IsItem() && !examineObject.IsItemInventoried())
        num = defaultFieldOfView * 0.9f;
      else
        num = defaultFieldOfView;
    }
    else if (IsShowingExamineCamera())
      num = defaultFieldOfView;
    else if (isInvestigating)
      num = defaultFieldOfView * 0.85f;
    else
      num = defaultFieldOfView;
    // A new tween only starts when none is running, so a target that changes mid-tween is picked
    // up on a later frame once the current 0.25 s tween ends.
    if (!isMovingTargetFieldOfView && !Mathf.Approximately(playerGameCamera.fieldOfView, num))
      StartCoroutine(MoveToTargetFieldOfView(num));
    // The examine camera copies the game camera's FOV each frame so both views stay matched.
    examineCamera.GetCamera().fieldOfView = playerGameCamera.fieldOfView;
    if (playerHelmet.HasHelmet() && !physicsFPSWalker.IsRunning())
      playerHelmet.UpdatePositionFromFieldOfView(deltaTime, num);
  }

  /// <summary>
  /// Eases the game camera FOV from its current value to end over 0.25 s. isMovingTargetFieldOfView
  /// blocks HandleFieldOfView from starting overlapping tweens until this finishes.
  /// </summary>
  public virtual IEnumerator MoveToTargetFieldOfView(float end)
  {
    isMovingTargetFieldOfView = true;
    float duration = 0.25f;
    float startTime = Time.time;
    float timeDiff = Time.time - startTime;
    float amount = 0;
    float start = playerGameCamera.fieldOfView;
    while (timeDiff < duration)
    {
      timeDiff = Time.time - startTime;
      amount = timeDiff / duration;
      // Smootherstep curve 6t^5 - 15t^4 + 10t^3, which starts and ends with zero slope. On the
      // last frame t can pass 1, which Mathf.Lerp clamps, so the FOV lands on end.
      amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
      playerGameCamera.fieldOfView = Mathf.Lerp(start, end, amount);
      yield return null;
    }
    isMovingTargetFieldOfView = false;
  }

  /// <summary>
  /// With a keyboard the mouse is only locked while a computer interface listener is active; with
  /// other controllers it is also locked while the quick inventory or any player menu is open.
  /// </summary>
  public virtual bool DoLockMouseController()
  {
    if (InputHandler.GetControllerType() == ControllerType.Keyboard)
      return playerUI.HasComputerInterfaceExamineListener();
    return IsQuickInventoryMenuOpen() || IsPlayerInMenu() || playerUI.HasComputerInterfaceExamineListener();
  }

  public virtual bool IsQuickInventoryMenuOpen()
  {
    return quickInventoryMenu.IsQuickInventoryMenuOpen();
  }

  public virtual bool IsQuickInventoryMenuClosing()
  {
    return quickInventoryMenu.IsClosing();
  }

  public virtual bool IsInvestigating()
  {
    return isInvestigating;
  }

  public virtual bool IsDream()
  {
    return isDream;
  }

  public virtual bool IsSmartHealing()
  {
    return isSmartHealing;
  }

  /// <summary>
  /// Runs the inventory's smart heal if it can, then shows the list of items used for 4 s. If it
  /// can't, the message depends on need: any radiation, or oxygen, health or stamina below 100,
  /// reports that there are no items; otherwise the player is reported as too healthy.
  /// </summary>
  public virtual IEnumerator DoSmartHeal()
  {
    isSmartHealing = true;
    ConsoleText ct = null;
    if (playerInventory.CanSmartHeal())
    {
      Debug.Log((object) "PlayerManager: performing smart heal");
      playerUI.PlaySmartHealSoundFX();
      // The item list is read only after the inventory coroutine finishes, so
      // GetLastSmartHealMessage reflects this heal.
      yield return StartCoroutine(playerInventory.DoSmartHeal());
      ct = new ConsoleText("Items used to smart heal:\n\n<size=80%>" + playerInventory.GetLastSmartHealMessage() + "</size>", "player_manager_smart_heal", ConsoleTextSound.None);
      StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
    }
    else if (playerAttributes.GetRadiation() > 0 || playerAttributes.GetOxygen() < 100f || playerAttributes.GetHealth() < 100f || !(playerAttributes.GetStamina() >= 100f))
    {
      ct = new ConsoleText("No items in inventory to smart heal", "player_manager_smart_heal", ConsoleTextSound.None);
      StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
    }
    else
    {
      ct = new ConsoleText("You're too healthy to smart heal", "player_manager_smart_heal", ConsoleTextSound.None);
      StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
    }
    isSmartHealing = false;
  }

  /// <summary>
  /// Switches the weapon in hand to ii. A held object that has an inventory item is put back into
  /// the inventory first. Tools are held, shooters are equipped, and any other item type only plays
  /// the add sound.
  /// </summary>
  public virtual void SetInventoryItemWeapon(InventoryItem ii)
  {
    Debug.Log((object) "PlayerManager: cycling next weapon");
    if (HasExamineObject())
    {
      InventoryItem heldItem = GetExamineObject().GetInventoryItem();
      if ((bool) heldItem)
        InventoryExamineObject();
    }
    playerInventory.PlayAddItemSound();
    if ((bool) ii)
      if (ii.IsItemTool())
        playerInventory.HoldInventoryItem(ii);
      else if (ii.IsItemShooter())
        playerInventory.EquipInventoryItem(ii);
  }

  public virtual void CloseQuickInventoryMenu()
  {
    quickInventoryMenu.Hide();
  }

  /// <summary>
  /// Toggles the quick inventory menu, showing it when closed and hiding it when open.
  /// </summary>
  public virtual void HandleQuickInventoryMenu()
  {
    if (!quickInventoryMenu.IsQuickInventoryMenuOpen())
      quickInventoryMenu.Show();
    else
      CloseQuickInventoryMenu();
  }

  /// <summary>
  /// Returns 85% of smartHealMaxTime, so a max time of 10 gives 8.5.
  /// </summary>
  public virtual float GetSmartHealMaxTime()
  {
    return smartHealMaxTime - smartHealMaxTime * 0.15f;
  }

  /// <summary>
  /// Throws one item that matches the favourite throwable name. The item is taken out of the
  /// inventory, its first rigidbody is made dynamic, the item is placed beside the camera, armed if
  /// it is an explosive type, and then pushed with an impulse. isHandlingFavThrowable blocks
  /// overlapping throws until the final 0.5 s wait has passed.
  /// </summary>
  public virtual IEnumerator HandleFavThrowable()
  {
    isHandlingFavThrowable = true;
    string fav = playerInventory.GetFavThrowableName();
    Debug.Log((object) RuntimeServices.op_Addition("PlayerManager: found player throwable fav ", fav));
    if (!string.IsNullOrEmpty(fav))
    {
      InventoryItem inventoryItem = playerInventory.FindSimilarItemByMenuName(fav);
      if ((bool) inventoryItem)
      {
        // If RemoveItem fails, nothing is thrown and the coroutine falls through to clear the
        // flag.
        if (playerInventory.RemoveItem(inventoryItem))
        {
          Cullee cullee = inventoryItem.GetCullee();
          // Only the first rigidbody of the item's cullee gets the physics reset and the force;
          // drag and velocity are zeroed so the throw starts from rest.
          Rigidbody inventoryItemRigidbody = cullee.GetRigidbodies()[0];
          inventoryItemRigidbody.isKinematic = false;
          inventoryItemRigidbody.useGravity = true;
          inventoryItemRigidbody.drag = 0f;
          inventoryItemRigidbody.velocity = Vector3.zero;
          float throwPosMod = 1f;
          if (HasExamineObject() && GetExamineObject().IsItemTool() && GetExamineObject().GetItemTool().IsMeleeWeapon())
            throwPosMod = -1f;
          // Spawn point is 1.25 units above the camera and one unit to its right, or one unit to
          // its left (throwPosMod -1) while a melee tool is held.
          inventoryItem.GetTransform().position = _cameraTransform.position + (_cameraTransform.up * 1.25f + _cameraTransform.right * throwPosMod);
          inventoryItem.GetTransform().gameObject.SetActive(true);
          // Each explosive type is activated only if not already active, and the throw waits for
          // activation to finish. The sonic grenade's orb is released before its check.
          if ((bool) inventoryItem.GetNXTExplosive())
          {
            if (!inventoryItem.GetNXTExplosive().IsPlayerActivated())
              yield return StartCoroutine(inventoryItem.TryWeaponActivate());
          }
          else if ((bool) inventoryItem.GetEMPBomb())
          {
            if (!inventoryItem.GetEMPBomb().IsActivated())
              yield return StartCoroutine(inventoryItem.TryWeaponActivate());
          }
          else if ((bool) inventoryItem.GetSonicGrenade())
          {
            inventoryItem.GetSonicGrenade().GetFloatingOrb().Released();
            if (!inventoryItem.GetSonicGrenade().IsActivated())
              yield return StartCoroutine(inventoryItem.TryWeaponActivate());
          }
          else if ((bool) inventoryItem.GetSmokeGrenade())
            if (!inventoryItem.GetSmokeGrenade().IsPlayerActivated())
              yield return StartCoroutine(inventoryItem.TryWeaponActivate());
          yield return new WaitForSeconds(0.2f);
          RigidbodyAudio inventoryItemRigidbodyAudio = inventoryItem.GetRigidbodyAudio();
          // Heavier items get less force: weight 2 gives 1.2, clamped to 1.1; weight 5 gives 0.75;
          // weight 10 or more is clamped to 0.5.
          float weightModifier = Mathf.Clamp(1.5f - inventoryItem.GetWeight() * 0.15f, 0.5f, 1.1f);
          float throwForce = ThrowPowerModifier * 2.5f;
          // The direction is camera forward with a sideways nudge, scaled by ThrowPowerModifier
          // times 2.5 and by the weight factor. A throwable RigidbodyAudio can scale it again and
          // can turn off spin.
          Vector3 totalForce = (_cameraTransform.forward + _cameraTransform.right * ThrowHorizontalAdjustmentForce) * throwForce * weightModifier;
          bool addTorque = true;
          if ((bool) inventoryItemRigidbodyAudio && inventoryItemRigidbodyAudio.Throwable)
          {
            inventoryItemRigidbodyAudio.PrepareThrow();
            totalForce *= inventoryItemRigidbodyAudio.ThrowForceModifier;
            if (!inventoryItemRigidbodyAudio.ThrowWithTorque)
              addTorque = false;
          }
          if ((bool) inventoryItemRigidbodyAudio)
            RestoreLayerRecursively(inventoryItemRigidbodyAudio.GetTransform(), inventoryItemRigidbodyAudio.GetDefaultLayer());
          Debug.Log((object) RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("PlayerManager: throwing ", fav), " with force "), totalForce), " at position "), inventoryItem.GetTransform().position));
          // Applied as an impulse, so the whole force acts at once on this frame.
          inventoryItemRigidbody.AddForce(totalForce * ThrowForcePowerModifier + ThrowForceAngleModifier, ForceMode.Impulse);
          if (addTorque)
          {
            // Spin is a random value between 0.3 and 1 in either direction, about the camera's
            // right or up axis with equal chance, scaled by the weight factor and
            // TorqueThrowModifier.
            float randomValue;
            randomValue = default(float);
            if (UnityEngine.Random.value > 0.5f)
              randomValue = UnityEngine.Random.Range(-0.3f, -1f);
            else
              randomValue = UnityEngine.Random.Range(0.3f, 1f);
            if (UnityEngine.Random.value > 0.5f)
              inventoryItemRigidbody.AddTorque(_cameraTransform.right * randomValue * weightModifier * TorqueThrowModifier, ForceMode.Impulse);
            else
              inventoryItemRigidbody.AddTorque(_cameraTransform.up * randomValue * weightModifier * TorqueThrowModifier, ForceMode.Impulse);
          }
          if ((bool) inventoryItemRigidbodyAudio && inventoryItemRigidbodyAudio.Throwable)
          {
            StartCoroutine(HandleThrowBreath());
            playerAudio.PlayArmThrow();
          }
          // Every completed throw costs 3 stamina, and the fav-throw counter is set to 2.
          HealthModification healthModification = new HealthModification();
          healthModification.stamina = -3f;
          playerAttributes.ApplyHealthModification(healthModification, true);
          if ((bool) inventoryItemRigidbodyAudio)
            inventoryItemRigidbodyAudio.HandleThrow(false);
          HandleFavThrowCounter(2f);
          yield return new WaitForSeconds(0.5f);
        }
      }
      else
      {
        ConsoleText ct = new ConsoleText(string.Concat("You don't have any ", fav, " items in your inventory to throw"), "player_manager_fav_item", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
      }
    }
    else
    {
      ConsoleText ct2 = new ConsoleText("You don't have any favorite throwable items set in your inventory", "player_manager_fav_item_set", ConsoleTextSound.None);
      yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct2, 4f));
    }
    isHandlingFavThrowable = false;
  }

  /// <summary>
  /// Per-frame input handler, skipped while a player menu is open. The alt throw (28) and quick
  /// inventory (26) need the examine camera and terminal focus to be off. It also handles
  /// auto-release of far objects, rotation of the held object, and use, fire and throw from input
  /// 9.
  /// </summary>
  public virtual void HandleKeyInputs(float deltaTime)
  {
    if (!IsPlayerInMenu())
    {
      if (!IsShowingExamineCamera() && !IsFocussedOnTerminal() && !IsBusyFocussingOnTerminal())
      {
        if (replayer.GetButtonDown(28))
        {
          Debug.Log((object) "PlayerManager: handling alt throw...");
          if (!isHandlingFavThrowable)
            StartCoroutine(HandleFavThrowable());
        }
        if (replayer.GetButtonDown(26))
          HandleQuickInventoryMenu();
      }
      // Input 0 pressed while input 12 is held in the examine camera aborts the UI and drops the
      // object.
      if (replayer.GetButtonDown(0) && replayer.GetButton(12) && IsShowingExamineCamera())
      {
        playerUI.Abort();
        ReleaseExamineObject(false);
        HideExamineCamera();
      }
      if (examineObject != null && !isEquippingItem)
      {
        // Auto-drop rule: the held object must be further than the limit (compared as squared
        // distances), not equipped, not being inventoried, and set more than 1.5 s ago.
        // examineObjectSetTime is then set to -1, so the positive-time check stops it firing
        // again.
        if ((bool) examineObject.GetTransform())
          if (!((examineObject.GetTransform().position - _transform.position).sqrMagnitude <= ExamineObjectAutoReleaseDistanceMagnitude))
            if (!examineObject.IsItemEquipped())
              if (!isInventoryingObject)
                if (!(Time.time - examineObjectSetTime <= 1.5f))
                  if (!(examineObjectSetTime <= 0))
                  {
                    doDropExamineObject = true;
                    examineObjectSetTime = -1f;
                  }
        // Held objects that are not equipped, not tablets and not primed to throw are rotated by
        // axes 2 and 3. Keyboard rotation is scaled to a quarter because mouse axes give larger
        // deltas.
        if (!examineObject.IsItemEquipped())
          if (!examineObject.IsItemEquipped() || examineObject.IsGrabbed())
            if (!examineObject.IsTablet())
              if (!isReadyToThrow)
              {
                float axis = replayer.GetAxis(2);
                float axis2 = replayer.GetAxis(3);
                if (InputHandler.GetControllerType() == ControllerType.Keyboard)
                  examineObject.GetTransform().Rotate(new Vector3(axis2, 0f, axis), deltaTime * pickObjRotationModifier * 0.25f, Space.Self);
                else
                  examineObject.GetTransform().Rotate(new Vector3(axis2, 0f, axis), deltaTime * pickObjRotationModifier, Space.Self);
                // RigidbodyAudio is told whether the object is being turned, from the sign of
                // examineLeftRight and examineUpDown.
                if ((bool) examineObject.GetRigidbodyAudio())
                  if (examineLeftRight > 0 || !(examineUpDown <= 0))
                    examineObject.GetRigidbodyAudio().Handle(true);
                  else
                    examineObject.GetRigidbodyAudio().Handle(false);
              }
        if (replayer.GetButtonDown(9) && !DisabledPlayerUIKeyInput() && examineObject != null)
        {
          FireFromExamineObject();
        }
        // Releasing input 9 stops firing or use. If a throw was primed, an object still in the
        // inventory must be removed successfully before it is thrown; afterwards the last tool or
        // shooter is reloaded into the hand.
        if (replayer.GetButtonUp(9))
        {
          if (examineObject.IsItemShooter())
            examineObject.GetItemShooter().StopFiring();
          if (examineObject.IsItemTool())
            examineObject.GetItemTool().StopUsing();
          if (isReadyToThrow)
          {
            bool canThrow = true;
            if (examineObject != null && examineObject.HasInventoryItem() && playerInventory.Contains(examineObject.GetInventoryItem()) && !playerInventory.RemoveItem(examineObject.GetInventoryItem()))
              canThrow = false;
            if (canThrow)
            {
              ThrowExamineObject();
              StartCoroutine(WaitTryLoadLastInventoryItemToolOrItemShooter());
            }
            isReadyToThrow = false;
          }
          mouseFireCounter = 0;
        }
      }
      // mouseFireCounter adds up how long input 9 is held while primed, and is reset to 0 each
      // time the button is released.
      if (isReadyToThrow && replayer.GetButton(9))
        mouseFireCounter += deltaTime;
      // The drop happens at the end so the checks above still see the object this frame.
      if (doDropExamineObject)
      {
        ReleaseExamineObject(false);
        HideExamineCamera();
      }
    }
  }

  public virtual void ResetLastHeldExamineObject()
  {
    lastHeldExamineObject = null;
  }

  /// <summary>
  /// Moves worldCollider onto the item's world collider: it is parented there with zero local
  /// position to take its world position, then re-parented to itemTools, which keeps that world
  /// position. Items with no world collider leave it unchanged.
  /// </summary>
  private void SetWorldCollider(InventoryItem inventoryItem)
  {
    if (inventoryItem.GetCullee().HasWorldCollider())
    {
      worldCollider.gameObject.SetActive(true);
      worldCollider.parent = inventoryItem.GetCullee().GetWorldCollider().transform;
      worldCollider.localPosition = Vector3.zero;
      worldCollider.parent = itemTools;
    }
  }

  /// <summary>
  /// Equips a shooter as a coroutine. It first waits for any other equip or inventory action to
  /// finish, so calls run one at a time. The item is made the held examine object if none is held,
  /// added to the inventory, oriented over time and enabled, and its GUID is stored as the equipped
  /// shooter.
  /// </summary>
  public virtual IEnumerator EquipItemShooter(InventoryItem inventoryItem)
  {
    while (isEquippingItem)
      yield return null;
    while (isInventoryingObject)
      yield return null;
    ResetLastHeldExamineObject();
    isEquippingItem = true;
    inventoryItem.GetTransform().gameObject.SetActive(true);
    if (playerInventory.HasSpace(inventoryItem))
    {
      if (examineObject == null)
        FindExamineObject(inventoryItem.GetTransform(), UIAction.Equip);
      if (!playerInventory.Contains(inventoryItem))
        playerInventory.AddItem(inventoryItem);
      yield return StartCoroutine(OrientItemShooter(examineObject));
      EnableItemShooter(examineObject);
      gameDataManager.SetPlayerData("item_shooter_equipped", inventoryItem.GetGUID());
      if (playerUI.IsShowing())
        playerUI.Hide();
      HideExamineCamera();
    }
    // The use prompt, world collider and one-time soft lock hint are applied after the space
    // check, whether or not there was space.
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.Append("<size=125%>");
    sb.Append(InputHandler.GetInputTypeDescription(9).ToString());
    sb.Append("</size>");
    if (inventoryItem.IsHackingTool())
      sb.Append(" Hack Pin Entry");
    else
      sb.Append(" Use Equipped Item");
    StartCoroutine(ShowHelmetInstructions(sb.ToString(), 5f, 10));
    SetWorldCollider(inventoryItem);
    // The soft lock hint is shown once per save: the player-data key is set as soon as the
    // coroutine starts.
    if (!gameDataManager.HasPlayerDataValue("showed_soft_lock_instructions") && !isShowingSoftLockInstructions)
    {
      StartCoroutine(ShowSoftLockInstructions());
      gameDataManager.SetPlayerData("showed_soft_lock_instructions", true);
    }
    playerUI.UpdateReloadText();
    isEquippingItem = false;
  }

  /// <summary>
  /// Shows a helmet instruction for duration seconds. A call with the id already shown is dropped,
  /// so each equip path (ids 10, 20, 30, 40) cannot stack its own prompt. Other calls wait until
  /// isHoldingHelmetInstructions is false.
  /// </summary>
  public virtual IEnumerator ShowHelmetInstructions(string instruction, float duration, int id)
  {
    if (lastHoldHelmetId > 0 && lastHoldHelmetId == id)
      yield break;
    while (isHoldingHelmetInstructions)
      yield return null;
    lastHoldHelmetId = id;
    playerHelmet.HoldHelmetInstructions(instruction);
    yield return new WaitForSeconds(duration);
    playerHelmet.ReleaseHelmetInstructions();
    lastHoldHelmetId = -1;
    isHoldingHelmetInstructions = false;
  }

  /// <summary>
  /// Synchronous form of EquipItemShooter. It does not wait for other equip or inventory work, and
  /// it snaps orientation with FastOrientItemShooter instead of animating it.
  /// </summary>
  public virtual void FastEquipItemShooter(InventoryItem inventoryItem)
  {
    Debug.Log((object) RuntimeServices.op_Addition("PlayerManager: fast equip item shooter ", inventoryItem));
    ResetLastHeldExamineObject();
    isEquippingItem = true;
    inventoryItem.GetTransform().gameObject.SetActive(true);
    if (playerInventory.HasSpace(inventoryItem))
    {
      if (examineObject == null)
        FindExamineObject(inventoryItem.GetTransform(), UIAction.Equip);
      if (!playerInventory.Contains(inventoryItem))
        playerInventory.AddItem(inventoryItem);
      FastOrientItemShooter(examineObject);
      EnableItemShooter(examineObject);
      gameDataManager.SetPlayerData("item_shooter_equipped", inventoryItem.GetGUID());
      if (playerUI.IsShowing())
        playerUI.Hide();
      HideExamineCamera();
    }
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.Append("<size=125%>");
    sb.Append(InputHandler.GetInputTypeDescription(9).ToString());
    sb.Append("</size>");
    if (inventoryItem.IsHackingTool())
      sb.Append(" Hack Pin Entry");
    else
      sb.Append(" Use Equipped Item");
    StartCoroutine(ShowHelmetInstructions(sb.ToString(), 5f, 20));
    SetWorldCollider(inventoryItem);
    if (!gameDataManager.HasPlayerDataValue("showed_soft_lock_instructions") && !isShowingSoftLockInstructions)
    {
      StartCoroutine(ShowSoftLockInstructions());
      gameDataManager.SetPlayerData("showed_soft_lock_instructions", true);
    }
    playerUI.UpdateReloadText();
    isEquippingItem = false;
  }

  /// <summary>
  /// Makes a throwable the held object and adds it to the inventory without orienting it, enabling
  /// it, touching isEquippingItem or storing player data.
  /// </summary>
  public virtual void FastEquipThrowable(InventoryItem inventoryItem)
  {
    ResetLastHeldExamineObject();
    inventoryItem.GetTransform().gameObject.SetActive(true);
    if (playerInventory.HasSpace(inventoryItem))
    {
      if (examineObject == null)
        FindExamineObject(inventoryItem.GetTransform(), UIAction.Equip);
      if (!playerInventory.Contains(inventoryItem))
        playerInventory.AddItem(inventoryItem);
      if (playerUI.IsShowing())
        playerUI.Hide();
      HideExamineCamera();
    }
  }

  /// <summary>
  /// Names the target assist input for the current controller: input 12 on keyboard, input 29
  /// otherwise, shown for 6 s.
  /// </summary>
  public virtual IEnumerator ShowSoftLockInstructions()
  {
    isShowingSoftLockInstructions = true;
    ConsoleText ct = null;
    if (InputHandler.GetControllerType() == ControllerType.Keyboard)
      ct = new ConsoleText("When in combat, hold " + InputHandler.GetInputTypeDescription(12) + " to engage target assist", "player_manager_soft_lock_instruction", ConsoleTextSound.None);
    else
      ct = new ConsoleText("When in combat, hold " + InputHandler.GetInputTypeDescription(29) + " to engage target assist", "player_manager_soft_lock_instruction", ConsoleTextSound.None);
    yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 6f));
    isShowingSoftLockInstructions = false;
  }

  public virtual Vector3 GetItemToolsStartLocalPosition()
  {
    return itemToolsStartPosition;
  }

  /// <summary>
  /// Same sequence as EquipItemShooter for tools, using UIAction.Hold, OrientItemTool and
  /// EnableItemTool, and storing the GUID under the tool key.
  /// </summary>
  public virtual IEnumerator EquipItemTool(InventoryItem inventoryItem)
  {
    while (isEquippingItem)
      yield return null;
    while (isInventoryingObject)
      yield return null;
    ResetLastHeldExamineObject();
    isEquippingItem = true;
    inventoryItem.GetTransform().gameObject.SetActive(true);
    if (playerInventory.HasSpace(inventoryItem))
    {
      if (examineObject == null)
        FindExamineObject(inventoryItem.GetTransform(), UIAction.Hold);
      if (!playerInventory.Contains(inventoryItem))
        playerInventory.AddItem(inventoryItem);
      yield return StartCoroutine(OrientItemTool(examineObject));
      EnableItemTool(examineObject);
      gameDataManager.SetPlayerData("item_tool_equipped", inventoryItem.GetGUID());
      if (playerUI.IsShowing())
        playerUI.Hide();
      HideExamineCamera();
    }
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.Append("<size=125%>");
    sb.Append(InputHandler.GetInputTypeDescription(9).ToString());
    sb.Append("</size>");
    if (inventoryItem.IsHackingTool())
      sb.Append(" Hack Pin Entry");
    else
      sb.Append(" Use Equipped Item");
    StartCoroutine(ShowHelmetInstructions(sb.ToString(), 5f, 30));
    SetWorldCollider(inventoryItem);
    if (!gameDataManager.HasPlayerDataValue("showed_soft_lock_instructions") && !isShowingSoftLockInstructions)
    {
      StartCoroutine(ShowSoftLockInstructions());
      gameDataManager.SetPlayerData("showed_soft_lock_instructions", true);
    }
    playerUI.UpdateReloadText();
    isEquippingItem = false;
  }

  /// <summary>
  /// Synchronous form of EquipItemTool with snapped orientation and no waiting on other equip or
  /// inventory work.
  /// </summary>
  public virtual void FastEquipItemTool(InventoryItem inventoryItem)
  {
    Debug.Log((object) RuntimeServices.op_Addition("PlayerManager: fast equip item tool ", inventoryItem));
    ResetLastHeldExamineObject();
    isEquippingItem = true;
    inventoryItem.GetTransform().gameObject.SetActive(true);
    if (playerInventory.HasSpace(inventoryItem))
    {
      if (examineObject == null)
        FindExamineObject(inventoryItem.GetTransform(), UIAction.Hold);
      if (!playerInventory.Contains(inventoryItem))
        playerInventory.AddItem(inventoryItem);
      FastOrientItemTool(examineObject);
      EnableItemTool(examineObject);
      gameDataManager.SetPlayerData("item_tool_equipped", inventoryItem.GetGUID());
      if (playerUI.IsShowing())
        playerUI.Hide();
      HideExamineCamera();
    }
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.Append("<size=125%>");
    sb.Append(InputHandler.GetInputTypeDescription(9).ToString());
    sb.Append("</size>");
    if (inventoryItem.IsHackingTool())
      sb.Append(" Hack Pin Entry");
    else
      sb.Append(" Use Equipped Item");
    StartCoroutine(ShowHelmetInstructions(sb.ToString(), 5f, 40));
    SetWorldCollider(inventoryItem);
    if (!gameDataManager.HasPlayerDataValue("showed_soft_lock_instructions") && !isShowingSoftLockInstructions)
    {
      StartCoroutine(ShowSoftLockInstructions());
      gameDataManager.SetPlayerData("showed_soft_lock_instructions", true);
    }
    playerUI.UpdateReloadText();
    isEquippingItem = false;
  }

  public virtual bool IsEquippingItem()
  {
    return isEquippingItem;
  }

  public virtual bool IsOrientingItem()
  {
    return isOrientingItem;
  }

  public virtual float GetItemRaycastForwardDistanceModifier()
  {
    return itemRaycastForwardDistanceModifier;
  }
}
