/*
 * Handles the player's interface actions on held and targeted objects. HandleUIAction sends each
 * action to one of several paths: joystick pushes, equipping, activation, examining, dropping, or
 * taking into inventory. It sets isHandlingUIAction for its whole run. The equip paths use orient
 * routines that snap or animate a held item from its current pose to a per-type placement
 * transform, enable that item's collider, and record the pose reached on the ItemShooter or
 * ItemTool. Many paths end by starting TryLoadLastInventoryItemToolOrItemShooter, which waits
 * until nothing is held or being inventoried and then fast-equips the item remembered in
 * lastHeldExamineObject. Flags such as isHandlingTake and isLoadingLastInventoryItemToolOrShooter
 * mark running coroutines so that callers can avoid overlapping them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class PlayerManager : MonoBehaviour
{

/// <summary>
/// Coroutine that moves a shooter-type item into its hand placement over PickObjEquippedDuration
/// seconds. isOrientingItem stays true for the whole move, and the pose is recorded and the object
/// marked oriented only after the last frame.
/// </summary>
private IEnumerator OrientItemShooter (ExamineObject eo)
{
isOrientingItem = true;
playerImageEffects.HandleOrientExamineObject();
Transform examineTransform = eo.GetTransform();
ItemShooter itemShooter = eo.GetItemShooter();
Rigidbody rigidbody = eo.GetRigidbody();
InventoryItem inventoryItem = eo.GetInventoryItem();
Renderer renderer = eo.GetRenderer();
// Cleared first so the item counts as not oriented during the move; it is set true again once the
// pose is final.
eo.SetOriented(false);
// Kinematic, so physics does not fight the per-frame transform writes below.
rigidbody.isKinematic = true;
playerInventory.SetInventoryItemParent(inventoryItem);
headbobber.HandleOrientItem();
float duration = PickObjEquippedDuration;
float startTime = Time.time;
float timeDiff = Time.time - startTime;
float amount = 0;
string transformName = examineTransform.name;
Transform placement = null;
// The placement, the collider to enable and the forward raycast distance modifier all come from
// the transform name prefix. A name starting "MiningDevice" gives modifier 3, "FireExtinguisher"
// gives 2.5 and "Defibrillator" gives 1.25. StartsWith lets names with suffixes still match.
if (transformName.StartsWith("MiningDevice")) 
{
placement = MiningDevicePlacement;
miningDeviceCollider.enabled = true;
itemRaycastForwardDistanceModifier = 3f;
}
else if (transformName.StartsWith("FireExtinguisher")) 
{
placement = FireExtinguisherPlacement;
fireExtinguisherCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2.5f;
}
else if (transformName.StartsWith("Defibrillator")) 
{
placement = DefibrillatorPlacement;
defibrillatorCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
// The start pose is read after SetInventoryItemParent, so it is whatever local pose that call
// leaves. It is captured once so every frame interpolates from the same origin.
Vector3 startPosition = examineTransform.localPosition;
Vector3 endPosition = placement.localPosition;
Quaternion startRotation = examineTransform.localRotation;
Quaternion endRotation = placement.localRotation;
// timeDiff is zero on entry, so a positive duration runs at least one frame. A zero or negative
// duration skips the loop and leaves the item in its start pose, which is then recorded as the
// hold pose.
while (timeDiff < duration)
{
timeDiff = Time.time - startTime;
amount = timeDiff / duration;
// Smootherstep easing, 6t^5 - 15t^4 + 10t^3, keeps 0 and 1 fixed with zero slope at both ends. For
// example, t = 0.25 gives about 0.104 and t = 0.5 gives 0.5. On the last frame t can pass 1 (t =
// 1.1 gives about 1.012), but Unity's Lerp clamps its parameter, so the item ends exactly on the
// placement.
amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
examineTransform.localRotation = Quaternion.Lerp (startRotation, endRotation, amount);
examineTransform.localPosition = Vector3.Lerp (startPosition, endPosition, amount);
yield return null;
}
// Taken after the loop, so the equipped pose handed to the ItemShooter is the final placement
// pose.
SetExamineObjectHoldLocalPositions(examineTransform);
itemShooter.SetEquippedLocalPosition(examineObjectHoldLocalPosition);
itemShooter.SetEquippedLocalRotation(examineTransform.localRotation);
renderer.castShadows = false;
eo.SetOriented(true);
if (playerUI.IsShowing()) playerUI.Hide();
// Once the item is in hand, its cullee is moved to the player low-pass filter layer.
audioManager.MoveToLowPassFilterLayer(eo.GetCullee(), LowPassFilterLayer.Player);
isOrientingItem = false;
}

/// <summary>
/// Instant variant of OrientItemShooter with the same per-name choices. The pose is written
/// straight to the placement, so isOrientingItem is set only for the length of this call. Unlike
/// the coroutine, it reparents the item after the snap and notifies the headbobber last.
/// </summary>
private void FastOrientItemShooter (ExamineObject eo)
{
isOrientingItem = true;
playerImageEffects.HandleOrientExamineObject();
Transform examineTransform = eo.GetTransform();
ItemShooter itemShooter = eo.GetItemShooter();
Rigidbody rigidbody = eo.GetRigidbody();
InventoryItem inventoryItem = eo.GetInventoryItem();
Renderer renderer = eo.GetRenderer();
Debug.Log((RuntimeServices.op_Addition("PlayerManager: fast orient item shooter ", examineTransform)));
eo.SetOriented(false);
rigidbody.isKinematic = true;
float duration = PickObjEquippedDuration;
float startTime = Time.time;
float timeDiff = Time.time - startTime;
float amount = 0;
string transformName = examineTransform.name;
Transform placement = null;
if (transformName.StartsWith("MiningDevice")) 
{
placement = MiningDevicePlacement;
miningDeviceCollider.enabled = true;
itemRaycastForwardDistanceModifier = 3f;
}
else if (transformName.StartsWith("FireExtinguisher")) 
{
placement = FireExtinguisherPlacement;
fireExtinguisherCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2.5f;
}
else if (transformName.StartsWith("Defibrillator")) 
{
placement = DefibrillatorPlacement;
defibrillatorCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
Vector3 endPosition = placement.localPosition;
Quaternion endRotation = placement.localRotation;
// Rotation and position are set before SetInventoryItemParent, so they are local values relative
// to the parent the item had at that moment.
examineTransform.localRotation = endRotation;
examineTransform.localPosition = endPosition;
playerInventory.SetInventoryItemParent(inventoryItem);
SetExamineObjectHoldLocalPositions(examineTransform);
itemShooter.SetEquippedLocalPosition(examineObjectHoldLocalPosition);
itemShooter.SetEquippedLocalRotation(examineTransform.localRotation);
renderer.castShadows = false;
eo.SetOriented(true);
if (playerUI.IsShowing()) playerUI.Hide();
headbobber.HandleOrientItem();
audioManager.MoveToLowPassFilterLayer(eo.GetCullee(), LowPassFilterLayer.Player);
isOrientingItem = false;
}

/// <summary>
/// Turns off every Collider on t and its descendants. GetComponentsInChildren includes t itself
/// and, in this overload, skips inactive children.
/// </summary>
public virtual void DisableColliders (Transform t)
{
Collider[] colliders = t.GetComponentsInChildren<Collider>();
Collider collider = default(Collider);
if (colliders != null && colliders.Length > 0)
{
int i = 0;
Collider[] collider_In = colliders;
int collider_Len = collider_In.Length;
for ( ; i < collider_Len; i++) {
collider = collider_In[i];
collider.enabled = false;
}
}
}

/// <summary>
/// Mirror of DisableColliders over the same set of colliders.
/// </summary>
public virtual void EnableColliders (Transform t)
{
Collider[] colliders = t.GetComponentsInChildren<Collider>();
Collider collider = default(Collider);
if (colliders != null && colliders.Length > 0)
{
int i = 0;
Collider[] collider_In = colliders;
int collider_Len = collider_In.Length;
for ( ; i < collider_Len; i++) {
collider = collider_In[i];
collider.enabled = true;
}
}
}

/// <summary>
/// Takes the first enabled collider among the equippable item colliders, in the listed order, and
/// stores it in disableItemCollider so EnableItemCollider can restore that same one. If none is
/// enabled, the field keeps its earlier value and that earlier collider is the one turned off.
/// </summary>
public virtual void DisableItemCollider (Transform t)
{
if (miningDeviceCollider.enabled) 
{
disableItemCollider = miningDeviceCollider;
}
else if (fireExtinguisherCollider.enabled) 
{
disableItemCollider = fireExtinguisherCollider;
}
else if (defibrillatorCollider.enabled) 
{
disableItemCollider = defibrillatorCollider;
}
else if (hammerCollider.enabled) 
{
disableItemCollider = hammerCollider;
}
else if (hacksawCollider.enabled) 
{
disableItemCollider = hacksawCollider;
}
else if (ionEmulsifierCollider.enabled) 
{
disableItemCollider = ionEmulsifierCollider;
}
else if (monkeyWrenchCollider.enabled) 
{
disableItemCollider = monkeyWrenchCollider;
}
else if (handFlareCollider.enabled) 
{
disableItemCollider = handFlareCollider;
}
else if (hackingDeviceCollider.enabled) 
{
disableItemCollider = hackingDeviceCollider;
}
else if (centerTargetingCollider.enabled) 
{
disableItemCollider = centerTargetingCollider;
}
else if (electricSpannerCollider.enabled) 
{
disableItemCollider = electricSpannerCollider;
}
else if (powerSledgeCollider.enabled) 
{
disableItemCollider = powerSledgeCollider;
}
else if (scrapShieldCollider.enabled) 
{
disableItemCollider = scrapShieldCollider;
}
// Unity's bool conversion treats a null or destroyed collider or transform as false, so both steps
// are skipped in that case.
if (disableItemCollider) disableItemCollider.enabled = false;
if (t) DisableColliders(t);
}

/// <summary>
/// Re-enables the collider remembered by the last DisableItemCollider call, then every collider
/// under t.
/// </summary>
public virtual void EnableItemCollider (Transform t)
{
if (disableItemCollider) disableItemCollider.enabled = true;
if (t) EnableColliders(t);
}

/// <summary>
/// Returns the itemTools root to identity rotation and its stored start position, so each tool
/// orient starts with itemTools in its rest pose.
/// </summary>
private void ResetPlayerItemToolsPosition ()
{
itemTools.localRotation = Quaternion.Euler(Vector3.zero);
itemTools.localPosition = itemToolsStartPosition;
}

/// <summary>
/// Tool counterpart of OrientItemShooter. It resets itemTools before reparenting, and it moves with
/// plain linear t and Slerp, without easing.
/// </summary>
private IEnumerator OrientItemTool (ExamineObject eo)
{
isOrientingItem = true;
playerImageEffects.HandleOrientExamineObject();
Transform examineTransform = eo.GetTransform();
ItemTool itemTool = eo.GetItemTool();
Rigidbody rigidbody = eo.GetRigidbody();
InventoryItem inventoryItem = eo.GetInventoryItem();
Renderer renderer = eo.GetRenderer();
eo.SetOriented(false);
rigidbody.isKinematic = true;
ResetPlayerItemToolsPosition();
playerInventory.SetInventoryItemParent(inventoryItem);
headbobber.HandleOrientItem();
float duration = PickObjEquippedDuration;
float startTime = Time.time;
float timeDiff = Time.time - startTime;
float amount = 0;
string transformName = examineTransform.name;
Transform placement = null;
// Modifiers by prefix: "Hammer", "HackingDevice" and "HandFlare" give 1.25; "IonEmulsifier" and
// "MonkeyWrench" give 1.5; "Hacksaw", "ElectricSpanner" and "ScrapShield" give 2; "PowerSledge"
// gives 5. "IonDrill" uses the CenterTargeting placement with 20.
if (transformName.StartsWith("Hammer")) 
{
placement = HammerPlacement;
hammerCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
else if (transformName.StartsWith("Hacksaw")) 
{
placement = HacksawPlacement;
hacksawCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2f;
}
else if (transformName.StartsWith("HackingDevice")) 
{
placement = HackingDevicePlacement;
hackingDeviceCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
else if (transformName.StartsWith("IonEmulsifier")) 
{
placement = IonEmulsifierPlacement;
ionEmulsifierCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.5f;
}
else if (transformName.StartsWith("MonkeyWrench")) 
{
placement = MonkeyWrenchPlacement;
monkeyWrenchCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.5f;
}
else if (transformName.StartsWith("HandFlare")) 
{
placement = HandFlarePlacement;
handFlareCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
else if (transformName.StartsWith("ElectricSpanner")) 
{
placement = ElectricSpannerPlacement;
electricSpannerCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2f;
}
else if (transformName.StartsWith("IonDrill")) 
{
placement = CenterTargeting;
centerTargetingCollider.enabled = true;
itemRaycastForwardDistanceModifier = 20f;
}
else if (transformName.StartsWith("PowerSledge")) 
{
placement = PowerSledgePlacement;
powerSledgeCollider.enabled = true;
itemRaycastForwardDistanceModifier = 5f;
}
else if (transformName.StartsWith("ScrapShield")) 
{
placement = ScrapShieldPlacement;
scrapShieldCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2f;
}
Vector3 startPosition = examineTransform.localPosition;
Vector3 endPosition = placement.localPosition;
Quaternion startRotation = examineTransform.localRotation;
Quaternion endRotation = placement.localRotation;
while (timeDiff < duration)
{
timeDiff = Time.time - startTime;
// Without easing, the item is halfway at half the duration (t = 0.5). Slerp clamps t above 1 on
// the last frame, so the end pose is exact.
amount = timeDiff / duration;
examineTransform.localRotation = Quaternion.Slerp (startRotation, endRotation, amount);
examineTransform.localPosition = Vector3.Lerp (startPosition, endPosition, amount);
yield return null;
}
SetExamineObjectHoldLocalPositions(examineTransform);
itemTool.SetEquippedLocalPosition(examineObjectHoldLocalPosition);
itemTool.SetEquippedLocalRotation(examineTransform.localRotation);
renderer.castShadows = false;
eo.SetOriented(true);
if (playerUI.IsShowing()) playerUI.Hide();
audioManager.MoveToLowPassFilterLayer(eo.GetCullee(), LowPassFilterLayer.Player);
isOrientingItem = false;
}

/// <summary>
/// Instant variant of OrientItemTool. It resets itemTools, snaps the tool to its placement, then
/// reparents it and records the pose within one call.
/// </summary>
private void FastOrientItemTool (ExamineObject eo)
{
isOrientingItem = true;
playerImageEffects.HandleOrientExamineObject();
Transform examineTransform = eo.GetTransform();
ItemTool itemTool = eo.GetItemTool();
Rigidbody rigidbody = eo.GetRigidbody();
InventoryItem inventoryItem = eo.GetInventoryItem();
Renderer renderer = eo.GetRenderer();
Debug.Log((RuntimeServices.op_Addition("PlayerManager: fast orient item tool ", examineTransform)));
eo.SetOriented(false);
rigidbody.isKinematic = true;
ResetPlayerItemToolsPosition();
float duration = PickObjEquippedDuration;
float startTime = Time.time;
float timeDiff = Time.time - startTime;
float amount = 0;
string transformName = examineTransform.name;
Transform placement = null;
if (transformName.StartsWith("Hammer")) 
{
placement = HammerPlacement;
hammerCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
else if (transformName.StartsWith("Hacksaw")) 
{
placement = HacksawPlacement;
hacksawCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2f;
}
else if (transformName.StartsWith("HackingDevice")) 
{
placement = HackingDevicePlacement;
hackingDeviceCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
else if (transformName.StartsWith("IonEmulsifier")) 
{
placement = IonEmulsifierPlacement;
ionEmulsifierCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.5f;
}
else if (transformName.StartsWith("MonkeyWrench")) 
{
placement = MonkeyWrenchPlacement;
monkeyWrenchCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.5f;
}
else if (transformName.StartsWith("HandFlare")) 
{
placement = HandFlarePlacement;
handFlareCollider.enabled = true;
itemRaycastForwardDistanceModifier = 1.25f;
}
else if (transformName.StartsWith("IonDrill")) 
{
placement = CenterTargeting;
centerTargetingCollider.enabled = true;
itemRaycastForwardDistanceModifier = 20f;
}
else if (transformName.StartsWith("ElectricSpanner")) 
{
placement = ElectricSpannerPlacement;
electricSpannerCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2f;
}
else if (transformName.StartsWith("PowerSledge")) 
{
placement = PowerSledgePlacement;
powerSledgeCollider.enabled = true;
itemRaycastForwardDistanceModifier = 5f;
}
else if (transformName.StartsWith("ScrapShield")) 
{
placement = ScrapShieldPlacement;
scrapShieldCollider.enabled = true;
itemRaycastForwardDistanceModifier = 2f;
}
Vector3 endPosition = placement.localPosition;
Quaternion endRotation = placement.localRotation;
examineTransform.localRotation = endRotation;
examineTransform.localPosition = endPosition;
playerInventory.SetInventoryItemParent(inventoryItem);
SetExamineObjectHoldLocalPositions(examineTransform);
itemTool.SetEquippedLocalPosition(examineObjectHoldLocalPosition);
itemTool.SetEquippedLocalRotation(examineTransform.localRotation);
renderer.castShadows = false;
eo.SetOriented(true);
if (playerUI.IsShowing()) playerUI.Hide();
headbobber.HandleOrientItem();
audioManager.MoveToLowPassFilterLayer(eo.GetCullee(), LowPassFilterLayer.Player);
isOrientingItem = false;
}

/// <summary>
/// True from the start of each HandleUIAction. It becomes false only when an Equip or Hold attempt
/// finds no inventory space.
/// </summary>
public virtual bool DidHandleLastUIAction ()
{
return didHandleLastUIAction;
}

/// <summary>
/// The object stored here is the one TryLoadLastInventoryItemToolOrItemShooter later re-equips.
/// </summary>
public virtual void SetLastHeldExamineObject (ExamineObject eo)
{
lastHeldExamineObject = eo;
}

// The pose actually reached is kept as the hold position, as the equip generators do.
public virtual void SetExamineObjectHoldLocalPositions (Transform t)
{
examineObjectHoldLocalPosition = t.localPosition;
}

/// <summary>
/// Coroutine that carries out one UI action. isHandlingUIAction stays true until the chosen branch,
/// including any activation it waits on, has finished and one more frame has passed.
/// </summary>
public virtual IEnumerator HandleUIAction (UIAction action)
{
isHandlingUIAction = true;
didHandleLastUIAction = true;
Debug.Log((RuntimeServices.op_Addition("PlayerManager: handling ui action ", action)));
// The dispatch below runs only when this test passes. Otherwise the method just waits a frame and
// clears the flag.
if (!RuntimeServices.EqualityOperator(CollectionUtility.IndexOf(PlayerUI.FocusUIActions, action) == 0, -1))
{
Ray ray = default(Ray);
KeyOption ko = null;
Activatable activatable = null;
CyririxFacilityJoystick cyririxFacilityJoystick = null;
bool hasSpace = default(bool);
bool added = default(bool);
// Joystick pushes go to the CyririxFacilityJoystick on the object under the activation raycast. A
// push while the joystick is moving is ignored, not queued.
if (CollectionUtility.IndexOf(new UIAction[]{UIAction.PushUp, UIAction.PushDown, UIAction.PushLeft, UIAction.PushRight}, action) != -1)
{
if (hasActivateRaycastHit)
{
cyririxFacilityJoystick = (CyririxFacilityJoystick)activateRaycastHit.transform.GetComponent(typeof(CyririxFacilityJoystick));
if (cyririxFacilityJoystick && !cyririxFacilityJoystick.IsMoving()) StartCoroutine(cyririxFacilityJoystick.HandleJoystickMovement(action));
}
}
else if (action == UIAction.Equip) 
{
// A held shooter is equipped directly. Otherwise the key option under pickUpRaycastHit is checked.
// Either way, a full inventory marks the action as not handled.
if (examineObject.IsItemShooter()) 
{
if (playerInventory.HasSpace(examineObject.GetInventoryItem())) StartCoroutine(EquipItemShooter(examineObject.GetInventoryItem()));
else didHandleLastUIAction = false;
}
else if (hasActivateRaycastHit)
{
ko = GetKeyOption(pickUpRaycastHit.transform);
if (ko.GetInventoryItem().IsItemShooter()) 
{
if (playerInventory.HasSpace(ko.GetInventoryItem())) StartCoroutine(EquipItemShooter(ko.GetInventoryItem()));
else didHandleLastUIAction = false;
}
}
}
else if (action == UIAction.Hold) 
{
// Hold mirrors Equip for tools, but only while an object is held and no equip is already running.
if (!RuntimeServices.EqualityOperator(examineObject, null) && !isEquippingItem) 
{
if (examineObject.IsItemTool()) 
{
if (playerInventory.HasSpace(examineObject.GetInventoryItem())) StartCoroutine(EquipItemTool(examineObject.GetInventoryItem()));
else didHandleLastUIAction = false;
}
else if (hasActivateRaycastHit)
{
ko = GetKeyOption(pickUpRaycastHit.transform);
if (ko.GetInventoryItem().IsItemTool()) 
{
if (playerInventory.HasSpace(ko.GetInventoryItem())) StartCoroutine(EquipItemTool(ko.GetInventoryItem()));
else didHandleLastUIAction = false;
}
}
}
}
else if (CollectionUtility.IndexOf(PlayerUI.ActivatableUIActions, action) != -1)
{
// For activation, the held object's own Activatable is tried first and then its key option's. The
// method yields on HandleActivate, so the action counts as handled only once activation ends. With
// an equipped item, or with nothing held, displayKeyOption's activatable is used instead.
if ((!RuntimeServices.EqualityOperator(examineObject, null) && !isEquippingItem)) 
{
if (!examineObject.IsItemEquipped())
{
ko = GetKeyOption(examineObject.GetTransform());
if (examineObject.GetActivatable()) yield return StartCoroutine(examineObject.GetActivatable().HandleActivate());
else if (ko.HasActivatable()) yield return StartCoroutine(ko.GetActivatable().HandleActivate());
// Items marked as an other tablet also become the display key option after activating.
if (examineObject.GetInventoryItem() && examineObject.GetInventoryItem().IsOtherTablet()) SetDisplayKeyOption(ko, Vector3.zero);
}
else if (!RuntimeServices.EqualityOperator(displayKeyOption, null))
{
if (displayKeyOption.HasActivatable()) yield return StartCoroutine(displayKeyOption.GetActivatable().HandleActivate());
}
}
else if (!RuntimeServices.EqualityOperator(displayKeyOption, null))
{
if (displayKeyOption.HasActivatable()) 
{
Debug.Log(("PlayerManager: handling special activate for ui action..."));
yield return StartCoroutine(displayKeyOption.GetActivatable().HandleActivate());
}
}
}
else if (action == UIAction.Examine) 
{
// While the examine camera is showing, Examine takes the same object again. It is removed from
// inventory if present, released and reset, then set again from its saved transform, so the
// transform is read before the release.
if (IsShowingExamineCamera()) 
{
if ((!RuntimeServices.EqualityOperator(examineObject, null) && !isEquippingItem)) 
{
if (examineObject.GetInventoryItem() && playerInventory.Contains(examineObject.GetInventoryItem())) playerInventory.RemoveItem(examineObject.GetInventoryItem());
playerUI.ResetIsFromOption();
if (playerUI.IsShowing()) playerUI.Hide();
Transform newExamine = examineObject.GetTransform();
PrepareReleaseExamineObject();
ResetExamineObject();
SetExamineObject(newExamine);
PostSetExamineObject(examineObject);
}
}
else 
{
if (!RuntimeServices.EqualityOperator(examineObject, null) && !isEquippingItem)
{
ko = GetKeyOption(examineObject.GetTransform());
if (ko.HasInventoryItem() && ko.GetInventoryItem().IsOtherTablet() && ko.GetActivatable().GetComputerInterface() && action == UIAction.Drop && !ko.GetActivatable().GetComputerInterface().IsLoggingOut()) StartCoroutine(ko.GetActivatable().GetComputerInterface().LogOut(true));
// An equipped tool or shooter is remembered and put away so it can be re-equipped later. A
// non-equipped object owned by the inventory is released instead.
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
if (playerUI.IsShowing()) playerUI.Hide();
}
// The search for a new examine object starts from displayKeyOption's transform when one exists, or
// from null otherwise.
if (!RuntimeServices.EqualityOperator(displayKeyOption, null)) FindExamineObject(displayKeyOption.GetTransform(), action);
else FindExamineObject((Transform)null, action);
if ((!RuntimeServices.EqualityOperator(examineObject, null) && !isEquippingItem)) 
{
playerAudio.PlayGrabExamineSoundFX();
// Focus objects are also rotated upright, and the item slot label switches from Examine to Drop.
if (examineObject.IsExamineFocusObject()) StartCoroutine(RotateUpright(examineObject.GetExamineFocusObject()));
if (playerUI.IsShowing()) playerUI.Hide();
playerUI.ReplaceItemSlotText(UIAction.Examine, UIAction.Drop);
}
else 
{
// Random.Range with ints excludes the upper bound, so three error sounds give index 0, 1 or 2.
playerVocalAudio.Speech(playerInventory.ErrorSound[UnityEngine.Random.Range(0, playerInventory.ErrorSound.Length)]);
StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
if (playerUI.IsShowing()) playerUI.Hide();
}
}
}
else if (action == UIAction.Drop) 
{
if ((!RuntimeServices.EqualityOperator(examineObject, null) && !isEquippingItem)) 
{
ko = GetKeyOption(examineObject.GetTransform());
// Dropping a tablet whose computer interface is not already logging out starts a logout first.
if (ko.HasInventoryItem() && ko.GetInventoryItem().IsOtherTablet() && ko.GetActivatable().GetComputerInterface() && action == UIAction.Drop && !ko.GetActivatable().GetComputerInterface().IsLoggingOut()) StartCoroutine(ko.GetActivatable().GetComputerInterface().LogOut(true));
if (examineObject.GetInventoryItem()) 
{
HandleDropExamineObject();
}
else
{
playerUI.ResetIsFromOption();
ReleaseExamineObject(true);
if (playerUI.IsShowing()) playerUI.Hide();
}
// After a drop, a previously stowed tool or shooter may be re-equipped once the hands are free.
StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
}
}
else if (action == UIAction.Inventory)
{
// Starts only when no take or add is running, so repeated presses do not launch overlapping takes.
// ko is passed as is; HandleUIActionTake looks up its own key option.
if (!isHandlingTake && !isAddingInventoryItem) StartCoroutine(HandleUIActionTake(action, ko));
}
}
// Waits one frame before clearing isHandlingUIAction.
yield return null;
isHandlingUIAction = false;
}

/// <summary>
/// Releases the held object and hides the UI unless an equip is in progress, in which case it only
/// logs.
/// </summary>
public virtual void HandleDropExamineObject ()
{
bool allowObjectDrop = true;
if (!isEquippingItem)
{
if (allowObjectDrop)
{
playerUI.ResetIsFromOption();
ReleaseExamineObject(true);
if (playerUI.IsShowing()) playerUI.Hide();
}
else
{
if (!isWarningAboutNotDroppingInventoryItem) StartCoroutine(WarnNotDroppingInventoryItem());
}
}
else
{
Debug.Log (("PlayerManager: Unable to drop object as player is currently equipping one"));
}
}

/// <summary>
/// Coroutine that puts an object into inventory, guarded by isHandlingTake. It always ends by
/// trying to re-equip the last held tool or shooter.
/// </summary>
public virtual IEnumerator HandleUIActionTake (UIAction action, KeyOption ko)
{
isHandlingTake = true;
Transform hitTransform = null;
bool hasSpace = default(bool);
bool added = default(bool);
// With an equipped item in hand, take aims at a different object under the raycast and stores it
// without releasing the equipped item. It needs an inventory item, free space, no existing entry
// and no inventorying in progress. Helmets are also applied to the player helmet.
if (!RuntimeServices.EqualityOperator(examineObject, null) && examineObject.IsItem() && examineObject.IsItemEquipped())
{
hitTransform = RaycastForExamineObject(action);
if (hitTransform)
{
ko = GetKeyOption(hitTransform);
if (!RuntimeServices.EqualityOperator(ko, null))
{
InventoryItem takeInventoryItem = ko.GetInventoryItem();
hasSpace = playerInventory.HasSpace(takeInventoryItem);
if ((takeInventoryItem && RuntimeServices.EqualityOperator(hasSpace, true) && !playerInventory.Contains(takeInventoryItem)) && !IsInventoryingObject()) 
{
playerInventory.AddItem(takeInventoryItem);
if (takeInventoryItem.IsHelmet()) playerHelmet.SetHelmetFromInventoryItem(takeInventoryItem, false);
playerInventory.SetInventoryItemParent(takeInventoryItem);
yield return StartCoroutine(DoInventoryObject(takeInventoryItem));
}
else
{
Debug.Log (("PlayerManager: unable to add to inventory"));
}
}
else
{
Debug.Log (("PlayerManager: unable to add to inventory due to missing keyOptionObj"));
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
// With nothing equipped, the held object is taken; with nothing held, the raycast hit becomes the
// examine object first. If adding fails, for lack of space or because inventorying is already
// running, the object is released rather than left in hand.
if (RuntimeServices.EqualityOperator(examineObject, null))
{
hitTransform = RaycastForExamineObject(action);
if (hitTransform) SetExamineObject(hitTransform);
}
else
{
hitTransform = examineObject.GetTransform();
}
if (hitTransform)
{
if (examineObject.GetInventoryItem())
{
hasSpace = playerInventory.HasSpace(examineObject.GetInventoryItem());
if ((examineObject.GetInventoryItem() && RuntimeServices.EqualityOperator(hasSpace, true)) && !IsInventoryingObject()) 
{
added = true;
yield return StartCoroutine(AddInventoryItem(examineObject.GetInventoryItem()));
}
else DebugLogging.LogWarning ("PlayerManager: unable to add to inventory");
if (!added)
{
ReleaseExamineObject(false);
}
}
}
else if (!RuntimeServices.EqualityOperator(examineObject, null) && examineObject.GetInventoryItem())
{
ReleaseExamineObject(false);
}
}
yield return StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
isHandlingTake = false;
}

/// <summary>
/// The flag stops repeated drop attempts from stacking warnings while one is on the console for 4
/// seconds.
/// </summary>
public virtual IEnumerator WarnNotDroppingInventoryItem ()
{
isWarningAboutNotDroppingInventoryItem = true;
ConsoleText ct = new ConsoleText ("Looks too important to drop, better keep it...", "player_manager_drop_item", ConsoleTextSound.None);
yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
isWarningAboutNotDroppingInventoryItem = false;
}

/// <summary>
/// Same pattern as the drop warning, shown for 3.5 seconds and guarded by isWarningAboutZoom.
/// </summary>
public virtual IEnumerator WarnAboutZoom ()
{
isWarningAboutZoom = true;
ConsoleText ct = new ConsoleText ("Can't focus while holding something...", "player_manager_zoom", ConsoleTextSound.None);
yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5f));
isWarningAboutZoom = false;
}

public virtual bool IsAddingInventoryItem ()
{
return isAddingInventoryItem;
}

public virtual IEnumerator WaitTryLoadLastInventoryItemToolOrItemShooter ()
{
yield return StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
}

/// <summary>
/// Re-equips the tool or shooter stored in lastHeldExamineObject once the hands are free. A second
/// call while one is loading exits at once.
/// </summary>
public virtual IEnumerator TryLoadLastInventoryItemToolOrItemShooter ()
{
if (isLoadingLastInventoryItemToolOrShooter) yield break;
// Polls every 0.1 s while inventorying, then every frame until nothing is held and no inventory or
// add work is running. This keeps a re-equip from landing on top of a held object.
while (isInventoryingObject)
{
yield return new WaitForSeconds(0.1f);
}
while (HasExamineObject() || isInventoryingObject || isAddingInventoryItem)
{
yield return null;
}
if (!RuntimeServices.EqualityOperator(lastHeldExamineObject, null))
{
isLoadingLastInventoryItemToolOrShooter = true;
bool stopParticles = default(bool);
ParticleSystem[] particleSystems;
ParticleSystem particleSystem = default(ParticleSystem);
// stopParticles is set only for shooters and tools. Any other item is not made the examine object,
// yet the add sound still plays and the remembered object is still cleared.
ExamineObject tmplastHeldExamineObject = lastHeldExamineObject;
if (lastHeldExamineObject.GetInventoryItem().IsItemShooter())
{
PrepareInventoryItemForUse(lastHeldExamineObject.GetInventoryItem());
SetExamineObject(lastHeldExamineObject.GetTransform());
stopParticles = true;
}
else if (lastHeldExamineObject.GetInventoryItem().IsItemTool())
{
PrepareInventoryItemForUse(lastHeldExamineObject.GetInventoryItem());
SetExamineObject(lastHeldExamineObject.GetTransform());
stopParticles = true;
}
if (stopParticles && !RuntimeServices.EqualityOperator(tmplastHeldExamineObject, null))
{
// Particle systems still playing on the item or its children are stopped before the instant equip.
particleSystems = tmplastHeldExamineObject.GetTransform().GetComponentsInChildren<ParticleSystem>();
if (particleSystems != null && particleSystems.Length > 0)
{
int i = 0;
ParticleSystem[] particleSystem_In = particleSystems;
int particleSystem_Len = particleSystem_In.Length;
for ( ; i < particleSystem_Len; i++) {
particleSystem = particleSystem_In[i];
if (particleSystem.isPlaying) particleSystem.Stop();
}
}
}
// Fast equip runs synchronously, so the item is in hand before the add sound plays.
if (lastHeldExamineObject.GetInventoryItem().IsItemShooter()) FastEquipItemShooter(lastHeldExamineObject.GetInventoryItem());
else if (lastHeldExamineObject.GetInventoryItem().IsItemTool()) FastEquipItemTool(lastHeldExamineObject.GetInventoryItem());
playerInventory.PlayAddItemSound();
ResetLastHeldExamineObject();
isLoadingLastInventoryItemToolOrShooter = false;
}
}

/// <summary>
/// Picks the transform that should stand for a raycast hit when activating. Results are cached per
/// RaycastHit in bestActivatableObjects, so a repeated identical hit skips the name tests.
/// </summary>
private Transform GetBestActivatableObject (RaycastHit hit)
{
Transform retval = default(Transform);
if (bestActivatableObjects.ContainsKey(hit))
{
retval = bestActivatableObjects[hit];
}
else
{
Transform bestActivatableObject = hit.transform;
string hitTransformName = bestActivatableObject.name;
string hitColliderName = hit.collider.name;
Transform hitColliderTransform = hit.collider.transform;
// For these two transform prefixes, only a collider named "Controls" selects its own transform.
// Other colliders on them fall through to the default.
if (hitTransformName.StartsWith("CargoTransport") || hitTransformName.StartsWith("Elevator1Elevator"))
{
if (hitColliderName == "Controls")
{
bestActivatableObjects.Add (hit, hitColliderTransform);
retval = hitColliderTransform;
return retval;
}
}
else if (hitTransformName.StartsWith("Lucie"))
{
// Under this prefix, the four listed collider names select the collider's transform; other
// colliders fall through.
if (hitColliderName == "ObjectInteractionTrigger" || hitColliderName == "WallComputer2-Lucie" || hitColliderName == "LucieDoor" || hitColliderName == "LucieDoorChild")
{
bestActivatableObjects.Add (hit, hitColliderTransform);
retval = hitColliderTransform;
return retval;
}
}
else if (hitTransformName.StartsWith("ObjectInteractionTrigger"))
{
// A transform with this prefix always resolves to the hit collider's transform.
bestActivatableObjects.Add (hit, hitColliderTransform);
retval = hitColliderTransform;
return retval;
}
// Default: hit.transform, which in Unity is the attached Rigidbody's transform when there is one
// and the collider's otherwise. Every branch caches before returning.
bestActivatableObjects.Add (hit, bestActivatableObject);
retval = bestActivatableObject;
}
return retval;
}
}
