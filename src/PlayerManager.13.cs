using System.Collections;
using UnityEngine;

public partial class PlayerManager : MonoBehaviour
{
    public IEnumerator HandleUIAction(UIAction action)
    {
        // The two flags are set before any branch. didHandleLastUIAction starts true and is set
        // false only when an equip or hold fails for lack of inventory space.
        isHandlingUIAction = true;
        didHandleLastUIAction = true;
        Debug.Log("PlayerManager: handling ui action " + action);
        KeyOption ko = null;
        // The push actions only move a joystick under the activate raycast, and only when that
        // joystick is not already moving, so a second push is ignored until the first finishes.
        if (CollectionUtility.IndexOf(new[] { UIAction.PushUp, UIAction.PushDown, UIAction.PushLeft, UIAction.PushRight }, action) != -1)
        {
            if (hasActivateRaycastHit)
            {
                CyririxFacilityJoystick joystick = activateRaycastHit.transform.GetComponent<CyririxFacilityJoystick>();
                if (joystick && !joystick.IsMoving())
                {
                    StartCoroutine(joystick.HandleJoystickMovement(action));
                }
            }
        }
        else if (action == UIAction.Equip)
        {
            if (examineObject.IsItemShooter())
            {
                if (playerInventory.HasSpace(examineObject.GetInventoryItem()))
                {
                    StartCoroutine(EquipItemShooter(examineObject.GetInventoryItem()));
                }
                else
                {
                    didHandleLastUIAction = false;
                }
            }
            else if (hasActivateRaycastHit)
            {
                // The item is read from the pick-up raycast hit, while the guard above tests the
                // activate raycast hit.
                KeyOption keyOption = GetKeyOption(pickUpRaycastHit.transform);
                if (keyOption.GetInventoryItem().IsItemShooter())
                {
                    if (playerInventory.HasSpace(keyOption.GetInventoryItem()))
                    {
                        StartCoroutine(EquipItemShooter(keyOption.GetInventoryItem()));
                    }
                    else
                    {
                        didHandleLastUIAction = false;
                    }
                }
            }
        }
        else if (action == UIAction.Hold)
        {
            if (examineObject != null && !isEquippingItem)
            {
                if (examineObject.IsItemTool())
                {
                    if (playerInventory.HasSpace(examineObject.GetInventoryItem()))
                    {
                        StartCoroutine(EquipItemTool(examineObject.GetInventoryItem()));
                    }
                    else
                    {
                        didHandleLastUIAction = false;
                    }
                }
                else if (hasActivateRaycastHit)
                {
                    KeyOption keyOption = GetKeyOption(pickUpRaycastHit.transform);
                    if (keyOption.GetInventoryItem().IsItemTool())
                    {
                        if (playerInventory.HasSpace(keyOption.GetInventoryItem()))
                        {
                            StartCoroutine(EquipItemTool(keyOption.GetInventoryItem()));
                        }
                        else
                        {
                            didHandleLastUIAction = false;
                        }
                    }
                }
            }
        }
        else if (CollectionUtility.IndexOf(PlayerUI.ActivatableUIActions, action) != -1)
        {
            if (examineObject != null && !isEquippingItem)
            {
                if (examineObject.IsItemEquipped() == false)
                {
                    ko = GetKeyOption(examineObject.GetTransform());
                    if (examineObject.GetActivatable())
                    {
                        yield return StartCoroutine(examineObject.GetActivatable().HandleActivate());
                    }
                    else if (ko.HasActivatable())
                    {
                        yield return StartCoroutine(ko.GetActivatable().HandleActivate());
                    }
                    // Only for a tablet is the key option shown again, with a zero offset, after
                    // it has been activated.
                    if (examineObject.GetInventoryItem() && examineObject.GetInventoryItem().IsOtherTablet())
                    {
                        SetDisplayKeyOption(ko, Vector3.zero);
                    }
                }
                else if (displayKeyOption != null && displayKeyOption.HasActivatable())
                {
                    yield return StartCoroutine(displayKeyOption.GetActivatable().HandleActivate());
                }
            }
            else if (displayKeyOption != null)
            {
                if (displayKeyOption.HasActivatable())
                {
                    Debug.Log("PlayerManager: handling special activate for ui action...");
                    yield return StartCoroutine(displayKeyOption.GetActivatable().HandleActivate());
                }
            }
        }
        else if (action == UIAction.Examine)
        {
            if (IsShowingExamineCamera())
            {
                if (examineObject != null && !isEquippingItem)
                {
                    // With the examine camera showing, Examine removes the item from the inventory
                    // and then releases and re-sets the same transform, so it is examined again
                    // from a fresh state.
                    if (examineObject.GetInventoryItem() && playerInventory.Contains(examineObject.GetInventoryItem()))
                    {
                        playerInventory.RemoveItem(examineObject.GetInventoryItem());
                    }
                    playerUI.ResetIsFromOption();
                    if (playerUI.IsShowing())
                    {
                        playerUI.Hide();
                    }
                    // The transform is read before the object is reset, because ResetExamineObject
                    // clears examineObject.
                    Transform examineTransform = examineObject.GetTransform();
                    PrepareReleaseExamineObject();
                    ResetExamineObject();
                    SetExamineObject(examineTransform);
                    PostSetExamineObject(examineObject);
                }
            }
            else
            {
                if (examineObject != null && !isEquippingItem)
                {
                    ko = GetKeyOption(examineObject.GetTransform());
                    // The action == UIAction.Drop test is never true inside the Examine branch, so
                    // the tablet is not logged out here.
                    if (ko.HasInventoryItem() && ko.GetInventoryItem().IsOtherTablet() && ko.GetActivatable().GetComputerInterface() && action == UIAction.Drop && !ko.GetActivatable().GetComputerInterface().IsLoggingOut())
                    {
                        StartCoroutine(ko.GetActivatable().GetComputerInterface().LogOut(true));
                    }
                    // A tool or shooter held in the hand is sent back to the inventory and
                    // remembered, so it can be equipped again once examining ends.
                    if (examineObject.IsItemTool() && examineObject.IsItemEquipped())
                    {
                        SetLastHeldExamineObject(examineObject);
                        InventoryExamineObject();
                    }
                    else if (examineObject.IsItemShooter() && examineObject.IsItemEquipped())
                    {
                        SetLastHeldExamineObject(examineObject);
                        InventoryExamineObject();
                    }
                    else if (examineObject.GetInventoryItem() && playerInventory.Contains(examineObject.GetInventoryItem()))
                    {
                        ReleaseExamineObject(false);
                    }
                    playerUI.ResetIsFromOption();
                    if (playerUI.IsShowing())
                    {
                        playerUI.Hide();
                    }
                }
                // A new object is found only after the current one has been stored or released.
                if (displayKeyOption != null)
                {
                    FindExamineObject(displayKeyOption.GetTransform(), action);
                }
                else
                {
                    FindExamineObject(null, action);
                }
                if (examineObject != null && !isEquippingItem)
                {
                    playerAudio.PlayGrabExamineSoundFX();
                    if (examineObject.IsExamineFocusObject())
                    {
                        StartCoroutine(RotateUpright(examineObject.GetExamineFocusObject()));
                    }
                    if (playerUI.IsShowing())
                    {
                        playerUI.Hide();
                    }
                    // While an object is examined, the Examine slot label is replaced with Drop.
                    playerUI.ReplaceItemSlotText(UIAction.Examine, UIAction.Drop);
                }
                else
                {
                    // When nothing can be examined, an error line is played at random and the last
                    // held tool or shooter is restored.
                    playerVocalAudio.Speech(playerInventory.ErrorSound[Random.Range(0, playerInventory.ErrorSound.Length)]);
                    StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
                    if (playerUI.IsShowing())
                    {
                        playerUI.Hide();
                    }
                }
            }
        }
        else if (action == UIAction.Drop)
        {
            if (examineObject != null && !isEquippingItem)
            {
                ko = GetKeyOption(examineObject.GetTransform());
                // A tablet that is not already logging out is logged out before it is dropped.
                if (ko.HasInventoryItem() && ko.GetInventoryItem().IsOtherTablet() && ko.GetActivatable().GetComputerInterface() && action == UIAction.Drop && !ko.GetActivatable().GetComputerInterface().IsLoggingOut())
                {
                    StartCoroutine(ko.GetActivatable().GetComputerInterface().LogOut(true));
                }
                // Inventory items take the drop path that may keep or warn about them; other
                // objects are simply released.
                if (examineObject.GetInventoryItem())
                {
                    HandleDropExamineObject();
                }
                else
                {
                    playerUI.ResetIsFromOption();
                    ReleaseExamineObject(true);
                    if (playerUI.IsShowing())
                    {
                        playerUI.Hide();
                    }
                }
                StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
            }
        }
        else if (action == UIAction.Inventory)
        {
            // A new take does not start while one is running or an item is being added, so two
            // takes never run at once.
            if (!isHandlingTake && !isAddingInventoryItem)
            {
                StartCoroutine(HandleUIActionTake(action, ko));
            }
        }
        // Waiting one frame before clearing the flag keeps isHandlingUIAction true for at least
        // one frame, even for actions that start their work and return at once.
        yield return null;
        isHandlingUIAction = false;
    }
    public IEnumerator HandleUIActionTake(UIAction action, KeyOption ko)
    {
        isHandlingTake = true;
        Transform examineTransform = null;
        bool hasSpace = false;
        bool didPrepareReleaseExamineObject = false;
        // When an item is equipped, the take is aimed by a fresh raycast, leaving the held item in
        // the hand. With no raycast hit, a held shooter or tool is put away instead.
        if (examineObject != null && examineObject.IsItem() && examineObject.IsItemEquipped())
        {
            examineTransform = RaycastForExamineObject(action);
            if (examineTransform)
            {
                ko = GetKeyOption(examineTransform);
                if (ko != null)
                {
                    InventoryItem inventoryItem = ko.GetInventoryItem();
                    hasSpace = playerInventory.HasSpace(inventoryItem);
                    // Items that are already held, are missing, do not fit, or come while another
                    // store is running are refused. Only the log records the refusal.
                    if (inventoryItem && hasSpace && !playerInventory.Contains(inventoryItem) && !IsInventoryingObject())
                    {
                        playerInventory.AddItem(inventoryItem);
                        if (inventoryItem.IsHelmet())
                        {
                            playerHelmet.SetHelmetFromInventoryItem(inventoryItem, false);
                        }
                        // The parent is set before the move animation starts, the reverse of the
                        // order in AddInventoryItem.
                        playerInventory.SetInventoryItemParent(inventoryItem);
                        yield return StartCoroutine(DoInventoryObject(inventoryItem));
                    }
                    else
                    {
                        Debug.Log("PlayerManager: unable to add to inventory");
                    }
                }
                else
                {
                    Debug.Log("PlayerManager: unable to add to inventory due to missing keyOptionObj");
                }
            }
            else if (examineObject.IsItemShooter())
            {
                InventoryExamineObject();
            }
            else if (examineObject.IsItemTool())
            {
                InventoryExamineObject();
            }
        }
        else
        {
            if (examineObject == null)
            {
                examineTransform = RaycastForExamineObject(action);
                if (examineTransform)
                {
                    SetExamineObject(examineTransform);
                }
            }
            else
            {
                examineTransform = examineObject.GetTransform();
            }
            if (examineTransform)
            {
                if (examineObject.GetInventoryItem())
                {
                    hasSpace = playerInventory.HasSpace(examineObject.GetInventoryItem());
                    if (examineObject.GetInventoryItem() && hasSpace && !IsInventoryingObject())
                    {
                        // The flag is set before the yield, so an object whose add has started is
                        // not released below.
                        didPrepareReleaseExamineObject = true;
                        yield return StartCoroutine(AddInventoryItem(examineObject.GetInventoryItem()));
                    }
                    else
                    {
                        DebugLogging.LogWarning("PlayerManager: unable to add to inventory");
                    }
                    if (!didPrepareReleaseExamineObject)
                    {
                        ReleaseExamineObject(false);
                    }
                }
            }
            else if (examineObject != null && examineObject.GetInventoryItem())
            {
                ReleaseExamineObject(false);
            }
        }
        // Every take ends by trying to restore the last held tool or shooter. isHandlingTake is
        // cleared only after that finishes.
        yield return StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
        isHandlingTake = false;
    }
    public IEnumerator WarningAboutNotDroppingInventoryItem()
    {
        // The flag stays true for the whole 4 s message, so callers can check it to avoid showing
        // the warning twice.
        isWarningAboutNotDroppingInventoryItem = true;
        ConsoleText consoleText = new ConsoleText("Looks too important to drop, better keep it...", "player_manager_drop_item", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 4f));
        isWarningAboutNotDroppingInventoryItem = false;
    }
    public IEnumerator WarningAboutZooming()
    {
        // Same pattern as the drop warning, with a 3.5 s message.
        isWarningAboutZoom = true;
        ConsoleText consoleText = new ConsoleText("Can't focus while holding something...", "player_manager_zoom", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 3.5f));
        isWarningAboutZoom = false;
    }
    public IEnumerator WarningAboutNoToolAvailable()
    {
        yield return StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
    }
    public IEnumerator TryLoadLastInventoryItemToolOrItemShooter()
    {
        // The flag makes overlapping calls return at once, so the last held item is equipped once
        // even when several actions request it together.
        if (!isLoadingLastInventoryItemToolOrShooter)
        {
            // The first wait polls every 0.1 s while an item is being stored; the second then
            // checks every frame until no item is being examined, stored or added. Re-equipping
            // earlier would put the last held item in the hand while another object is still held.
            while (isInventoryingObject)
            {
                yield return new WaitForSeconds(0.1f);
            }
            while (HasExamineObject() || isInventoryingObject || isAddingInventoryItem)
            {
                yield return null;
            }
            if (lastHeldExamineObject != null)
            {
                isLoadingLastInventoryItemToolOrShooter = true;
                bool goesBack = false;
                // A local copy is kept because the particle step below must still reach the object
                // after the field has been changed.
                ExamineObject lastHeldExamineObj = lastHeldExamineObject;
                if (lastHeldExamineObject.GetInventoryItem().IsItemShooter())
                {
                    PrepareInventoryItemForUse(lastHeldExamineObject.GetInventoryItem());
                    SetExamineObject(lastHeldExamineObject.GetTransform());
                    goesBack = true;
                }
                else if (lastHeldExamineObject.GetInventoryItem().IsItemTool())
                {
                    PrepareInventoryItemForUse(lastHeldExamineObject.GetInventoryItem());
                    SetExamineObject(lastHeldExamineObject.GetTransform());
                    goesBack = true;
                }
                if (goesBack && lastHeldExamineObj != null)
                {
                    Transform examineTransform = lastHeldExamineObj.GetTransform();
                    // Particles still playing on the object are stopped before it returns to the
                    // hand.
                    ParticleSystem[] particlesFromInventoryObject = examineTransform.GetComponentsInChildren<ParticleSystem>() as ParticleSystem[];
                    if (particlesFromInventoryObject != null && particlesFromInventoryObject.Length > 0)
                    {
                        foreach (ParticleSystem particlesFromInventoryObj in particlesFromInventoryObject)
                        {
                            if (particlesFromInventoryObj.isPlaying)
                            {
                                particlesFromInventoryObj.Stop();
                            }
                        }
                    }
                }
                if (lastHeldExamineObject.GetInventoryItem().IsItemShooter())
                {
                    FastEquipItemShooter(lastHeldExamineObject.GetInventoryItem());
                }
                else if (lastHeldExamineObject.GetInventoryItem().IsItemTool())
                {
                    FastEquipItemTool(lastHeldExamineObject.GetInventoryItem());
                }
                playerInventory.PlayAddItemSound();
                // The last held object is cleared after use, so later calls do nothing until a
                // tool or shooter is set aside again.
                ResetLastHeldExamineObject();
                isLoadingLastInventoryItemToolOrShooter = false;
            }
        }
    }
    public IEnumerator WaitToHideTabletUIActions()
    {
        // The UI is hidden after a very short delay rather than in the same call, so that hiding
        // comes after the current frame's UI update.
        yield return new WaitForSeconds(1E-3f);
        playerUI.HideFromView();
    }
    public IEnumerator DoInventoryTablet(InventoryItem inventoryItem)
    {
        // The tablet is logged out and the helmet instructions released before it flies to the
        // inventory. The object is then made inactive, so it stays hidden while stored.
        ComputerInterface computerInterface = (ComputerInterface)inventoryItem.GetTransform().GetComponent(typeof(ComputerInterface));
        StartCoroutine(computerInterface.LogOut(true));
        playerHelmet.ReleaseHelmetInstructions();
        StartCoroutine(WaitToHideTabletUIActions());
        Transform examineTransform = inventoryItem.GetTransform();
        string desc = playerHelmet.GetHelmetInstructionText();
        yield return StartCoroutine(DoInventoryObject(inventoryItem));
        PrepareReleaseExamineObject();
        examineTransform.gameObject.SetActive(false);
        playerInventory.SetInventoryItemParent(inventoryItem);
    }
    public IEnumerator AddInventoryItem(InventoryItem inventoryItem)
    {
        // isAddingInventoryItem holds back takes and re-equipping until the item has reached the
        // anchor and been parented.
        isAddingInventoryItem = true;
        playerInventory.AddItem(inventoryItem);
        if (inventoryItem.IsHelmet())
        {
            playerHelmet.SetHelmetFromInventoryItem(inventoryItem, false);
        }
        yield return StartCoroutine(DoInventoryObject(inventoryItem));
        Transform examineTransform = inventoryItem.GetTransform();
        PrepareReleaseExamineObject();
        HideExamineCamera();
        playerInventory.SetInventoryItemParent(inventoryItem);
        isAddingInventoryItem = false;
    }
    public IEnumerator WarningImportantItem(string desc)
    {
        isShowingImportantMessage = true;
        ConsoleText consoleText = new ConsoleText(desc, "player_manager_important_message", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 4f));
        isShowingImportantMessage = false;
    }
    public IEnumerator DoInventoryObject(InventoryItem inventoryItem)
    {
        Transform examineTransform = inventoryItem.GetTransform();
        Rigidbody rigidbody = inventoryItem.GetComponent<Rigidbody>() as Rigidbody;
        // Collisions and physics are switched off before the item is moved by hand, so the
        // rigidbody does not fight the Slerp. This assumes the item has a Rigidbody; without one
        // this line throws.
        rigidbody.detectCollisions = false;
        rigidbody.isKinematic = true;
        yield return StartCoroutine(inventoryItem.SetUpInventoryObject());
        float num = Time.time;
        Vector3 startPosition = inventoryItem.transform.position;
        Vector3 endPosition = playerInventory.GetInventoryAnchor().position;
        Quaternion startRotation = inventoryItem.transform.rotation;
        Quaternion endRotation = playerInventory.GetInventoryAnchor().rotation;
        // The move lasts at most one second: Time.time - num runs from 0 to 1 and serves directly
        // as the Slerp fraction. For example, 0.25 s after the start the item is a quarter of the
        // way along the arc.
        while (Time.time - num < 1f)
        {
            inventoryItem.transform.position = Vector3.Slerp(startPosition, endPosition, Time.time - num);
            inventoryItem.transform.rotation = Quaternion.Slerp(startRotation, endRotation, Time.time - num);
            // The loop ends early once the item is within 0.1 units of the anchor; the snap below
            // then covers the last gap.
            if (Vector3.Distance(inventoryItem.transform.position, endPosition) < 0.1f)
            {
                break;
            }
            yield return null;
        }
        // Scale and rotation are forced after the loop, whichever way it ended, so an item stored
        // mid-Slerp still ends with unit scale, identity rotation and the exact anchor position.
        inventoryItem.transform.localScale = Vector3.one;
        inventoryItem.transform.rotation = Quaternion.identity;
        inventoryItem.transform.position = endPosition;
    }
}
