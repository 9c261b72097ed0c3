/*
 * Drives the player's targeting overlays and the examine-camera mode. HandleSoftLockTarget and
 * HandleAutoAssistExamineTarget project a world target into canvas space, drop it once it leaves a
 * square bound, and ease on-screen markers toward it. HandleKeyOptionPlayerUI uses the same
 * displayKeyOption and hasKeyOptionRaycastHit state to decide whether playerUI shows item-slot
 * actions. ShowExamineCamera and HideExamineCamera are a pair: show moves UI transforms onto
 * examineLayer and helmet text onto invisibleLayer, hide restores them, and both notify
 * examineCameraListeners. HideExamineCamera's timestamp holds the action menu back briefly, while
 * ResetExamineObject and FindExamineObject release and acquire the held object.
 */
using System;
using Rewired;
using Boo.Lang.Runtime;
using Boo.Lang;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using TMPro;
using UnityEngine.UI;
public partial class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Picks a value from the held examine object, checking tools before shooters. Ion drill 200,
    /// ion emulsifier 65, flamethrower 65.5, hacking device 15, fire extinguisher 20.5,
    /// defibrillator 15. Any other tool or shooter, an object that is neither, or no held object
    /// gives 10.
    /// </summary>
    public virtual float GetSoftLockCapableRaycastDistance()
    {
        return (this.HasExamineObject()) ? ((!this.GetExamineObject().IsItemTool()) ? ((this.GetExamineObject().IsItemShooter()) ? ((!this.GetExamineObject().GetItemShooter().IsFireExtinguisher()) ? ((!this.GetExamineObject().GetItemShooter().IsDefibrillator()) ? 10f : 15f) : 20.5f) : 10f) : ((this.GetExamineObject().GetItemTool().IsIonDrill()) ? 200f : ((this.GetExamineObject().GetItemTool().IsIonEmulsifier()) ? 65f : ((this.GetExamineObject().GetItemTool().IsFlamethrower()) ? 65.5f : ((!this.GetExamineObject().GetItemTool().IsHackingDevice()) ? 10f : 15f))))) : 10f;
    }
    /// <summary>
    /// True for exactly the six item kinds that get a value other than 10 from
    /// GetSoftLockCapableRaycastDistance, and false when nothing is held.
    /// </summary>
    public virtual bool IsSoftLockCapableWeapon()
    {
        return (this.HasExamineObject()) ? ((!this.GetExamineObject().IsItemTool()) ? ((this.GetExamineObject().IsItemShooter()) ? ((this.GetExamineObject().GetItemShooter().IsFireExtinguisher()) || this.GetExamineObject().GetItemShooter().IsDefibrillator()) : false) : ((this.GetExamineObject().GetItemTool().IsIonDrill()) || ((this.GetExamineObject().GetItemTool().IsIonEmulsifier()) || ((this.GetExamineObject().GetItemTool().IsFlamethrower()) || this.GetExamineObject().GetItemTool().IsHackingDevice())))) : false;
    }
    public virtual bool IsLookingStraightUpOrDown()
    {
        // DeltaAngle folds the 0..360 Euler pitch into -180..180, so 350 becomes -10 and 275
        // becomes -85.
        float pitch = Mathf.DeltaAngle(0f, this.cameraMouseController.GetLocalEulerAngles().x);
        // True outside the band (-85, 85]. A pitch of exactly -85 (Euler 275) counts as straight
        // up or down, while exactly 85 does not.
        return (pitch > -85f && pitch <= 85f) != true;
    }
    public virtual bool HasSoftLockTarget()
    {
        // Repeats the liveness checks HandleSoftLockTarget uses, and also needs softLockText
        // active in the hierarchy, so it only reports a target after that method has switched the
        // text on.
        return this.hasSoftLockRaycastHit && this.softLockKeyOption != null && this.softLockKeyOption.HasHealth() && this.softLockKeyOption.GetHealth().IsDead() != true && ((Component)this.softLockText).gameObject.activeInHierarchy;
    }
    public virtual void HandleSoftLockTarget(
        float deltaTime)
    {
        // Every 2.5 s of accumulated deltaTime, re-reads the health_death_count player datum,
        // rounded and clamped to 0..35. That value widens the soft-lock bounds below, so a count
        // of 50 adds 35.
        if (this.boundsHealthDeathCounter > 2.5f)
        {
            this.boundsHealthDeathCounter = 0;
            this.boundsHealthDeathCountModifier = Mathf.Clamp(Mathf.Round((float)this.gameDataManager.GetPlayerData("health_death_count", 0)), 0f, 35f);
        }
        // The counter advances after the check, so a fresh read happens on the first frame after
        // the total passes 2.5.
        this.boundsHealthDeathCounter += deltaTime;
        // Needs a raycast hit, a target with health that is not dead, a soft-lock-capable held
        // item, and no examine camera. If any of these fail, the final else hides the text and
        // zeroes all four indicator targets.
        if (this.hasSoftLockRaycastHit && this.softLockKeyOption != null && this.softLockKeyOption.HasHealth() && this.softLockKeyOption.GetHealth().IsDead() != true && this.IsSoftLockCapableWeapon() && this.IsShowingExamineCamera() != true)
        {
            // Only on the frame the text turns on: it starts at the canvas centre, and it is shown
            // only if the key option opts in and has a non-zero soft-lock position. Vector3.zero
            // serves as the "no position" value throughout.
            if (((Component)this.softLockText).gameObject.activeSelf != true)
            {
                this.softLockText.anchoredPosition = Vector2.zero;
                if (this.softLockKeyOption.DoShowSoftLock() && this.softLockKeyOption.GetSoftLockPosition() != Vector3.zero)
                {
                    ((Component)this.softLockText).gameObject.SetActive(true);
                }
                else
                {
                }
            }
            else
            {
            }
            if (this.IsShowingExamineCamera() != true)
            {
                // A zero soft-lock position hides the text and fades out all indicators (else
                // branch below).
                if (this.softLockKeyOption.GetSoftLockPosition() != Vector3.zero)
                {
                    // Projects the key option's transform position, not its soft-lock position.
                    // Assigning to Vector2 drops the viewport depth.
                    Vector2 value = this.playerGameCamera.WorldToViewportPoint(this.softLockKeyOption.GetTransform().position);
                   // Converts 0..1 viewport coordinates into canvas units centred on the canvas
                   // middle. On a 1920-wide canvas, viewport x 0.75 gives 0.75*1920 - 960 = 480.
                   Vector2 value_0 = new Vector2(value.x * this.softLockCanvas.sizeDelta.x - this.softLockCanvas.sizeDelta.x * 0.5f, value.y * this.softLockCanvas.sizeDelta.y - this.softLockCanvas.sizeDelta.y * 0.5f);
                    // num is the half-width of the square the target must stay inside, and num_0
                    // is the inner quarter where no edge indicator shows. Bounds 200 plus modifier
                    // 10 give num 210 and num_0 52.5.
                    float num = this.SoftLockCorrectionBounds + this.boundsHealthDeathCountModifier;
                    float num_0 = num * 0.25f;
                    float num_1 = Mathf.Abs(value_0.x);
                    float num_2 = Mathf.Abs(value_0.y);
                    // Leaving the square on either axis drops the target. Its position is zeroed
                    // and softLockKeyOption is nulled, so the outer condition fails from the next
                    // frame on and the text is hidden there.
                    if (num_1 > num || num_2 > num)
                    {
                        this.softLockKeyOption.SetSoftLockPosition(Vector3.zero);
                        this.softLockKeyOption = null;
                        this.topSoftLockAlphaTarget = 0f;
                        this.bottomSoftLockAlphaTarget = 0f;
                        this.leftSoftLockAlphaTarget = 0f;
                        this.rightSoftLockAlphaTarget = 0f;
                    }
                    else
                    {
                        // A target above centre and beyond the inner quarter raises the bottom
                        // indicator to the reticule's current alpha. Inside the quarter it fades
                        // out. Only one side per axis is updated in a frame, and an exact 0
                        // updates neither.
                        if (value_0.y > 0f)
                        {
                            if (num_2 > num_0)
                            {
                                this.bottomSoftLockAlphaTarget = ((Graphic)this.Reticule).color.a;
                            }
                            else
                            {
                                this.bottomSoftLockAlphaTarget = 0f;
                            }
                        }
                        else
                        {
                                // Below centre maps to the top indicator, again only when the
                                // offset exceeds num_0.
                                if (value_0.y < 0f)
                                {
                                    if (num_2 > num_0)
                                    {
                                        this.topSoftLockAlphaTarget = ((Graphic)this.Reticule).color.a;
                                    }
                                    else
                                    {
                                        this.topSoftLockAlphaTarget = 0f;
                                    }
                                }
                        }
                        // Right of centre drives the left indicator, so each indicator sits on the
                        // side opposite the target's offset.
                        if (value_0.x > 0f)
                        {
                            if (num_1 > num_0)
                            {
                                this.leftSoftLockAlphaTarget = ((Graphic)this.Reticule).color.a;
                            }
                            else
                            {
                                this.leftSoftLockAlphaTarget = 0f;
                            }
                        }
                        else
                        {
                            // Left of centre drives the right indicator.
                            if (value_0.x < 0f)
                            {
                                if (num_1 > num_0)
                                {
                                    this.rightSoftLockAlphaTarget = ((Graphic)this.Reticule).color.a;
                                }
                                else
                                {
                                    this.rightSoftLockAlphaTarget = 0f;
                                }
                            }
                        }
                    }
                    // With a keyboard, holding Rewired button 12 makes the text follow the
                    // projected target. Any other controller type uses button 29. Released, the
                    // text returns to defaultSoftLockAnchoredPosition.
                    if (InputHandler.GetControllerType() == ControllerType.Keyboard)
                    {
                        if (this.replayer.GetButton(12) == true)
                        {
                            this.softLockText.anchoredPosition = value_0;
                        }
                        else
                        {
                            this.softLockText.anchoredPosition = this.defaultSoftLockAnchoredPosition;
                        }
                    }
                    else
                        {
                            if (this.replayer.GetButton(29) == true)
                            {
                                this.softLockText.anchoredPosition = value_0;
                            }
                            else
                            {
                                this.softLockText.anchoredPosition = this.defaultSoftLockAnchoredPosition;
                            }
                        }
                }
                else
                {
                    ((Component)this.softLockText).gameObject.SetActive(false);
                    // Clearing every target lets the fade code below take all four indicators to
                    // zero alpha.
                    this.topSoftLockAlphaTarget = 0f;
                    this.bottomSoftLockAlphaTarget = 0f;
                    this.leftSoftLockAlphaTarget = 0f;
                    this.rightSoftLockAlphaTarget = 0f;
                }
            }
            else
            {
            }
        }
        else
        {
            ((Component)this.softLockText).gameObject.SetActive(false);
            // The same reset as the inner branch, for a lost, dead or ineligible target or an open
            // examine camera.
            this.topSoftLockAlphaTarget = 0f;
            this.bottomSoftLockAlphaTarget = 0f;
            this.leftSoftLockAlphaTarget = 0f;
            this.rightSoftLockAlphaTarget = 0f;
        }
        // Each indicator's alpha eases toward its target over about 0.1 s. The *Modifier fields
        // carry SmoothDamp's velocity between frames. This overload uses Time.deltaTime, not the
        // deltaTime parameter.
        float num_6 = Mathf.SmoothDamp(((Graphic)this.topSoftLock).color.a, this.topSoftLockAlphaTarget, ref this.topSoftLockModifier, 0.1f);
        // Color is a struct, so the copy is edited and then written back to apply the new alpha.
        Color color = ((Graphic)this.topSoftLock).color;
        float num_7 = (color.a = num_6);
        Color color_1;
        ((Graphic)this.topSoftLock).color = color_1 = color;
        float num_8 = Mathf.SmoothDamp(((Graphic)this.bottomSoftLock).color.a, this.bottomSoftLockAlphaTarget, ref this.bottomSoftLockModifier, 0.1f);
        Color color_2 = ((Graphic)this.bottomSoftLock).color;
        float num_9 = (color_2.a = num_8);
        Color color_4;
        ((Graphic)this.bottomSoftLock).color = color_4 = color_2;
        float num_10 = Mathf.SmoothDamp(((Graphic)this.leftSoftLock).color.a, this.leftSoftLockAlphaTarget, ref this.leftSoftLockModifier, 0.1f);
        Color color_5 = ((Graphic)this.leftSoftLock).color;
        float num_11 = (color_5.a = num_10);
        Color color_7;
        ((Graphic)this.leftSoftLock).color = color_7 = color_5;
        float num_12 = Mathf.SmoothDamp(((Graphic)this.rightSoftLock).color.a, this.rightSoftLockAlphaTarget, ref this.rightSoftLockModifier, 0.1f);
        Color color_8 = ((Graphic)this.rightSoftLock).color;
        float num_13 = (color_8.a = num_12);
        Color color_10;
        ((Graphic)this.rightSoftLock).color = color_10 = color_8;
        // When all four alphas have settled at about zero, the whole panel is deactivated and the
        // method returns before the per-image toggles.
        if (Mathf.Approximately(((Graphic)this.topSoftLock).color.a, 0f))
        {
            if (Mathf.Approximately(((Graphic)this.bottomSoftLock).color.a, 0f))
            {
                if (Mathf.Approximately(((Graphic)this.leftSoftLock).color.a, 0f))
                {
                    if (Mathf.Approximately(((Graphic)this.rightSoftLock).color.a, 0f))
                    {
                        ((Component)this.softLockPanel).gameObject.SetActive(false);
                        return;
                    }
                }
            }
        }
        // An image stays enabled while any alpha remains, so fading out is visible until it
        // reaches 0. After the four toggles, the panel is reactivated.
        if (((Graphic)this.topSoftLock).color.a > 0f)
        {
            UIUtility.SetEnabled(this.topSoftLock, true);
        }
        else
        {
            UIUtility.SetEnabled(this.topSoftLock, false);
        }
        if (((Graphic)this.bottomSoftLock).color.a > 0f)
        {
                UIUtility.SetEnabled(this.bottomSoftLock, true);
        }
        else
            {
                UIUtility.SetEnabled(this.bottomSoftLock, false);
            }
        if (((Graphic)this.leftSoftLock).color.a > 0f)
        {
                    UIUtility.SetEnabled(this.leftSoftLock, true);
        }
        else
                {
                    UIUtility.SetEnabled(this.leftSoftLock, false);
                }
        if (((Graphic)this.rightSoftLock).color.a > 0f)
        {
                        UIUtility.SetEnabled(this.rightSoftLock, true);
        }
        else
                    {
                        UIUtility.SetEnabled(this.rightSoftLock, false);
                    }
        ((Component)this.softLockPanel).gameObject.SetActive(true);
    }
    public virtual void HandleAutoAssistExamineTarget(
        float deltaTime)
    {
        // Needs a valid display key option under the key-option raycast, and no tool in use,
        // throw, quick inventory menu or examine camera. Failing any of these hides the marker and
        // any showing playerUI.
        if (this.displayKeyOption != null && this.displayKeyOption.IsValid() && this.IsUsingItemTool() != true && this.isReadyToThrow != true && this.hasKeyOptionRaycastHit && this.IsQuickInventoryMenuOpen() != true && this.IsShowingExamineCamera() != true)
        {
            // Text content is chosen only on the frame the marker turns on, and only if the key
            // option asks for auto assist.
            if (((Component)this.autoAssistText).gameObject.activeSelf != true)
            {
                this.autoAssistText.anchoredPosition = Vector2.zero;
                if (this.displayKeyOption.DoShowAutoAssist())
                {
                    ((Component)this.autoAssistText).gameObject.SetActive(true);
                    // Three outcomes: an activatable that is currently activatable shows
                    // autoAssistDefaultValue, one that is not shows a red X, and no activatable
                    // shows the default value. The two flags record which content is in the mesh,
                    // so the text is reassigned only when it changes.
                    if (this.displayKeyOption.HasActivatable())
                    {
                        if (this.displayKeyOption.GetActivatable().IsActivatable())
                        {
                            if (this.isShowingSquares != true)
                            {
                                this.autoAssistTextMesh.text = this.autoAssistDefaultValue;
                                this.isShowingSquares = true;
                            }
                            else
                            {
                            }
                            this.isShowingX = false;
                        }
                        else
                        {
                            if (this.isShowingX != true)
                            {
                                this.autoAssistTextMesh.text = "<color=red> X </color>";
                                this.isShowingX = true;
                            }
                            else
                            {
                            }
                            this.isShowingSquares = false;
                        }
                    }
                    else
                    {
                        this.isShowingX = false;
                        if (this.isShowingSquares != true)
                        {
                            this.isShowingSquares = true;
                            this.autoAssistTextMesh.text = this.autoAssistDefaultValue;
                        }
                        else
                        {
                        }
                    }
                }
                else
                {
                }
            }
            else
            {
            }
            if (this.IsShowingExamineCamera() != true || this.IsQuickInventoryMenuOpen() != true)
            {
                // A zero hit position means no point to follow; the marker is hidden and playerUI
                // is hidden if showing.
                if (this.displayKeyOption.GetHitPosition() != Vector3.zero)
                {
                    Vector2 value = this.playerGameCamera.WorldToViewportPoint(this.displayKeyOption.GetHitPosition());
                    // Same viewport-to-centred-canvas conversion as the soft-lock marker, kept in
                    // autoAssistScreenPosition.
                    this.autoAssistScreenPosition = new Vector2(value.x * this.autoAssistCanvas.sizeDelta.x - this.autoAssistCanvas.sizeDelta.x * 0.5f, value.y * this.autoAssistCanvas.sizeDelta.y - this.autoAssistCanvas.sizeDelta.y * 0.5f);
                    // Bound is AutoAssistCorrectionBounds, cut to a quarter when the option
                    // doesn't show auto assist. For example, 100 becomes 25.
                    float num = this.AutoAssistCorrectionBounds;
                    if (this.displayKeyOption.DoShowAutoAssist() != true)
                    {
                        num = this.AutoAssistCorrectionBounds * 0.25f;
                    }
                    else
                    {
                    }
                    // Leaving the bound clears the hit position and drops displayKeyOption. The
                    // marker still moves this frame and is hidden on the next one, when the outer
                    // check fails.
                    if (Mathf.Abs(this.autoAssistScreenPosition.x) > num || Mathf.Abs(this.autoAssistScreenPosition.y) > num)
                    {
                        this.displayKeyOption.SetHitPosition(Vector3.zero);
                        this.displayKeyOption = null;
                    }
                    else
                    {
                    }
                    // Eases the marker toward the projected point with AutoAssistCorrectionSpeed
                    // as smooth time, no speed cap, and the caller's deltaTime; autoAssistModifier
                    // keeps the velocity.
                    this.autoAssistText.anchoredPosition = Vector2.SmoothDamp(this.autoAssistText.anchoredPosition, this.autoAssistScreenPosition, ref this.autoAssistModifier, this.AutoAssistCorrectionSpeed, float.PositiveInfinity, deltaTime);
                }
                else
                {
                    ((Component)this.autoAssistText).gameObject.SetActive(false);
                    if (this.playerUI.IsShowing())
                    {
                        this.playerUI.Hide();
                    }
                    else
                    {
                    }
                }
            }
            else
            {
            }
        }
        else
        {
            ((Component)this.autoAssistText).gameObject.SetActive(false);
            // This same hide path runs every frame while the conditions are unmet, not only once.
            if (this.playerUI.IsShowing())
            {
                this.playerUI.Hide();
            }
            else
            {
            }
        }
    }
    /// <summary>
    /// Returns one KeyOption per transform, creating and caching it on first request. Entries are
    /// not removed here, so later calls for the same transform share state.
    /// </summary>
    public virtual KeyOption GetKeyOption(
        Transform keyOptionObj)
    {
        // ContainsKey then the indexer performs two lookups; the Add below cannot hit a duplicate
        // because the key was just found missing.
        if (this.keyOptionObjMapping.ContainsKey(keyOptionObj))
        {
            return this.keyOptionObjMapping[keyOptionObj];
        }
        else
            {
                KeyOption result = new KeyOption(keyOptionObj);
                this.keyOptionObjMapping.Add(keyOptionObj, result);
                return result;
            }
    }
    public virtual void DisablePlayerUI()
    {
        // playerUIEnabled is one of the gates HandleKeyOptionPlayerUI checks before offering
        // actions.
        this.playerUIEnabled = false;
    }
    public virtual void EnablePlayerUI()
    {
        this.playerUIEnabled = true;
    }
    public virtual void HandleKeyOptionPlayerUI(
        float deltaTime)
    {
        // flag collects whether playerUI.Show runs at the end. The override near the end can still
        // veto it.
        bool flag = false;
        // Gate for the non-examine path: no tool or throw, UI enabled, a key-option raycast hit,
        // and no terminal focus in progress or held.
        bool flag_0 = this.IsUsingItemTool() != true && this.isReadyToThrow != true && this.playerUIEnabled && this.hasKeyOptionRaycastHit && this.IsBusyFocussingOnTerminal() != true && this.IsFocussedOnTerminal() != true;
        Boolean cond = flag_0;
        if (cond)
        {
            if (this.IsShowingExamineCamera() != true)
            {
               // Skips the display option when CompareExamineObject against the currently held
               // examineObject returns true.
               if (this.displayKeyOption != null && this.displayKeyOption.CompareExamineObject(this.examineObject) != true)
                {
                    // A busy key option pulls the menu out of view unless it is already hiding or
                    // highlighting an action.
                    if (this.displayKeyOption.IsBusy())
                    {
                        if (this.playerUI.IsHiding() != true && this.playerUI.IsHighlightingUIAction() != true)
                        {
                            this.playerUI.HideFromView();
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        if (this.displayKeyOption.IsValid())
                        {
                            // A negative hideExamineCameraTime skips the wait; otherwise the menu
                            // waits 0.2 s after HideExamineCamera stamped it. Hidden at 10.0, the
                            // menu is held back at 10.15 and allowed at 10.25.
                            if (this.hideExamineCameraTime < 0f || Time.time - this.hideExamineCameraTime > 0.2f)
                            {
                                bool flag_1 = false;
                                // Rebuilds when the UI is not showing, or when it shows a
                                // different key option than last time (Boo equality against
                                // lastDisplayKeyOption).
                                if (this.playerUI.IsShowing() != true)
                                {
                                    flag_1 = true;
                                }
                                else
                                {
                                        if (this.lastDisplayKeyOption != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.displayKeyOption, this.lastDisplayKeyOption) != true)
                                        {
                                            this.lastDisplayKeyOption = null;
                                            flag_1 = true;
                                        }
                                        else
                                        {
                                        }
                                }
                                if (flag_1)
                                {
                                    this.displayKeyOption.RefreshItemSlotActions();
                                    if (this.playerUI.IsHiding())
                                    {
                                        this.playerUI.ShowInView();
                                    }
                                    else
                                    {
                                    }
                                    // Options needing the full menu get every action; the rest get
                                    // only their primary action.
                                    if (this.displayKeyOption.DoesRequireFullMenu())
                                    {
                                        this.playerUI.SetItemSlotActions(this.displayKeyOption.GetItemSlotActions().ToArray());
                                    }
                                    else
                                    {
                                            this.playerUI.SetItemSlotActions(this.displayKeyOption.GetPrimaryItemSlotAction());
                                    }
                                    flag = true;
                                    // Remembering the option stops the same option from being
                                    // rebuilt every frame while the UI stays up.
                                    this.lastDisplayKeyOption = this.displayKeyOption;
                                }
                                else
                                {
                                }
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }
                }
               else
                {
                }
            }
           else
            {
                // Inside the examine camera, a valid option's actions load once, while the UI is
                // not yet showing, with the Examine label swapped for Drop.
                if (this.displayKeyOption != null && this.displayKeyOption.IsValid() && this.playerUI.IsShowing() != true)
                {
                    this.displayKeyOption.RefreshItemSlotActions();
                    this.playerUI.SetItemSlotActions(this.displayKeyOption.GetItemSlotActions().ToArray());
                    this.playerUI.ReplaceItemSlotText(UIAction.Examine, UIAction.Drop);
                    this.playerUI.ResetExamineScreenPanel(false);
                    this.playerUI.ShowInView();
                    flag = true;
                }
                else
                {
                }
            }
        }
        else
        {
        }
        // Runs even when the gate above failed, so the examine camera can populate actions when
        // the UI is disabled or nothing is under the raycast.
        if (this.IsShowingExamineCamera())
        {
            if (this.playerUI.IsShowing() != true && this.displayKeyOption != null)
            {
                this.displayKeyOption.RefreshItemSlotActions();
                this.playerUI.SetItemSlotActions(this.displayKeyOption.GetItemSlotActions().ToArray());
                this.playerUI.ReplaceItemSlotText(UIAction.Examine, UIAction.Drop);
                flag = true;
            }
            else
            {
            }
        }
        else
        {
        }
        // Robot audio, disabled UI key input or an active menu overrides everything: no Show, and
        // a showing UI is hidden.
        if (this.playerInteractiveRobot.IsPlayingAudioClip() || this.DisabledPlayerUIKeyInput() || this.menuUIHandler.IsMenuActive())
        {
            flag = false;
            if (this.playerUI.IsShowing())
            {
                this.playerUI.Hide();
            }
            else
            {
            }
        }
        else
        {
        }
        // Show also waits while an inventory item is being added.
        if (flag && this.IsAddingInventoryItem() != true)
        {
            this.playerUI.Show();
            this.playerUI.ShowScrollIcon();
        }
        else
        {
        }
    }
    public virtual void ApplyFrameRateAdjustments(
        int val)
    {
        // Both branches assign the same value, so val does not change the result: CorrectionForce
        // 10 yields 8.2.
        if (val == 30)
        {
            this.defaultCorrectionForce = this.CorrectionForce * 0.82f;
        }
        else
        {
            this.defaultCorrectionForce = this.CorrectionForce * 0.82f;
        }
    }
    public virtual void SetHUDLayer(
        int layer)
    {
        // Moves only the acuity text transform; RestoreHUDLayer undoes it, and
        // Show/HideExamineCamera call the two as a pair.
        this.SetLayerRecursively(this.playerProfile.GetAcuityTextTransform(), layer);
    }
    public virtual void RestoreHUDLayer()
    {
        this.RestoreLayerRecursively(this.playerProfile.GetAcuityTextTransform());
    }
    public virtual Transform GetExamineFocusTransform()
    {
        return this.examineFocusTransform;
    }
    public virtual ExamineFocusObject FindExamineFocusObject(
        Transform t)
    {
        // Searches t and its children for the first ExamineFocusObject. A null or destroyed t
        // gives null via Unity's bool conversion.
        return (t) ? ((ExamineFocusObject)((Component)t).GetComponentInChildren(typeof(ExamineFocusObject))) : null;
    }
    public virtual void EnableUIActions(
        bool e)
    {
        this.enableUIActions = e;
    }
    public virtual void StartInteractiveRobotConversation()
    {
        // Defaults to applying the conversation image effect.
        this.StartInteractiveRobotConversation(true);
    }
    public virtual void StartInteractiveRobotConversation(
        bool doImageEffect)
    {
        // Also sets bypassReticules. EndInteractiveRobotConversation clears both flags, so the two
        // calls must be paired.
        this.DisablePlayerUIKeyInput();
        if (doImageEffect)
        {
            this.playerImageEffects.EnableForConversation();
        }
        else
        {
        }
    }
    public virtual void DisablePlayerUIKeyInput()
    {
        this.disablePlayerUIKeyInput = true;
        this.bypassReticules = true;
        // Logs on every call, including calls made outside a conversation.
        UnityEngine.Debug.Log("PlayerManager: DisablePlayerUIKeyInput set to true");
    }
    public virtual void EnablePlayerUIKeyInput()
    {
        this.disablePlayerUIKeyInput = false;
        this.bypassReticules = false;
    }
    public virtual void EndInteractiveRobotConversation()
    {
        // Clears the same two flags as EnablePlayerUIKeyInput, then undoes the conversation effect
        // and resets the item slots.
        this.disablePlayerUIKeyInput = false;
        this.bypassReticules = false;
        this.playerImageEffects.DisableForConversation();
        this.playerUI.ResetItemSlots();
    }
    public virtual bool DisabledPlayerUIKeyInput()
    {
        // HandleKeyOptionPlayerUI reads this to hide and suppress the action menu.
        return this.disablePlayerUIKeyInput;
    }
    public virtual void ShowExamineCamera(
        Transform focus,
        InventoryItem inventoryItem)
    {
        ExamineFocusObject examineFocusObject = this.FindExamineFocusObject(focus);
        // Sets the showing flag first, so code that checks it during the rest of this setup sees
        // examine mode as already active.
        this.isShowingExamine = true;
        ((Behaviour)this.ExamineLight).enabled = true;
        UIUtility.SetEnabled(this.scanlinesHUD, true);
        // Full light intensity when an object is held, 60% otherwise: a default of 2 gives 1.2.
        if (this.HasExamineObject())
        {
            this.ExamineLight.intensity = this.defaultExamineLightIntensity;
        }
        else
            {
                (this.ExamineLight).intensity = this.defaultExamineLightIntensity * 0.6f;
            }
        this.playerHelmet.HideLeftHUDGlow();
        this.playerImageEffects.SyncExamineColorLUT();
        if (this.IsQuickInventoryMenuOpen())
        {
                this.CloseQuickInventoryMenu();
        }
        else
        {
        }
        // Stored so HideExamineCamera can restore the focus's layer. It is cleared there and in
        // ResetExamineObject.
        this.examineFocusTransform = focus;
        if (this.examineFocusTransform)
        {
            this.examineScreenHandler = (ExamineScreenHandler)((Component)this.examineFocusTransform).GetComponent(typeof(ExamineScreenHandler));
            // Only a focus carrying a ComputerInterface or PinEntry joins examineLayer.
            // HideExamineCamera repeats this test on the same transform to decide whether to
            // restore.
            if (((ComputerInterface)((Component)this.examineFocusTransform).GetComponent(typeof(ComputerInterface))) || (PinEntry)((Component)this.examineFocusTransform).GetComponent(typeof(PinEntry)))
            {
                this.SetLayerRecursively(this.examineFocusTransform, this.examineLayer);
            }
            else
            {
            }
        }
        else
        {
        }
        // These transforms go onto examineLayer for the duration; HideExamineCamera restores each
        // one in the same set.
        this.SetLayerRecursively(this.playerUI.GetItemSlotsTransform(), this.examineLayer);
        this.SetLayerRecursively(this.roboticVoice.GetSubtitleTextTransform(), this.examineLayer);
        this.SetLayerRecursively(this.inGamePlayerCamera.CameraReticule.transform, this.examineLayer);
        this.SetLayerRecursively(this.playerHelmet.GetHelmetTransform(), this.examineLayer);
        // A held object that is not an item joins examineLayer too. On hide it returns to its
        // RigidbodyAudio default layer, not a saved one.
        if (this.HasExamineObject() && this.GetExamineObject() != null && this.GetExamineObject().IsItem() != true)
        {
            this.SetLayerRecursively(this.GetExamineObject().GetTransform(), this.examineLayer);
        }
        else
        {
        }
        this.SetHUDLayer(this.examineLayer);
        // Left HUD text entries go to invisibleLayer. Elements that are not already Transforms are
        // coerced by the Boo runtime, and UnityRuntimeServices.Update writes the loop variable
        // back to the enumerator.
        IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.playerHelmet.GetLeftHUDTextTransforms());
        while (enumerator.MoveNext())
        {
            object _iterator_ = enumerator.Current;
            Transform transform = (Transform)((_iterator_ is Transform) ? _iterator_ : RuntimeServices.Coerce(_iterator_, typeof(Transform)));
            this.SetLayerRecursively(transform, this.invisibleLayer);
            UnityRuntimeServices.Update(enumerator, transform);
        }
        this.SetLayerRecursively(this.playerHelmet.GUISound.transform, this.invisibleLayer);
        this.SetLayerRecursively(this.playerAttributes.GetHealthBarPanel(), this.invisibleLayer);
        this.SetLayerRecursively(this.playerHelmet.LeftConsoleText.transform, this.invisibleLayer);
        this.playerImageEffects.EnableForExamineCamera();
        this.examineCamera.Show();
        // flag decides at the end whether playerUI is shown or hidden with the datagraph.
        bool flag = true;
        if (focus)
        {
            ComputerInterface compInterface = (ComputerInterface)((Component)focus).GetComponent(typeof(ComputerInterface));
            PinEntry pinEntry = (PinEntry)((Component)focus).GetComponent(typeof(PinEntry));
            // && binds tighter than ||, so this reads (ComputerInterface that is not the other
            // tablet) or any PinEntry. Such foci get no item menu and lose displayKeyOption; other
            // foci show the datagraph.
            if (compInterface && compInterface.IsOtherTablet() != true || pinEntry)
            {
                flag = false;
                this.displayKeyOption = null;
            }
            else
            {
                this.playerDatagraph.ShowDatagraph(focus, inventoryItem);
            }
        }
        else
        {
        }
        if (this.menuUIHandler.IsMenuActive())
        {
            flag = false;
        }
        else
        {
        }
        // The helmet tilts only when a closed helmet is worn and nothing is held;
        // HideExamineCamera untilts under the same test.
        if (this.playerHelmet.HasHelmet() && this.playerHelmet.IsClosed() && this.examineObject == null)
        {
            this.StartCoroutine(this.playerHelmet.TiltForExamineScreen());
        }
        else
        {
        }
        // Resets only when out of 0..9, before the increment at the end. After each call the count
        // lies in 1..10: 9 becomes 10, then 10 resets to 0 and becomes 1.
        if (this.showExamineCameraCount < 0 || this.showExamineCameraCount > 9)
        {
            this.showExamineCameraCount = 0;
        }
        else
        {
        }
        if (focus)
        {
            // Also registers the focus in the key option cache as a side effect.
            KeyOption keyOption = this.GetKeyOption(focus);
            var obj = this.playerCamera;
            float num = Vector3.Distance(focus.position, obj.position);
            // Threshold is half keyOptionObjDistance. With a positive distance setting, any focus
            // beyond it reaches the 0.75 case first.
            float num_0 = this.keyOptionObjDistance * 0.5f;
            // With keyOptionObjDistance 4 the threshold is 2: a focus 3 away sets 0.75, 0.8 away
            // sets 1.1, and 1.5 away leaves fieldOfViewModifier at its previous value.
            // HideExamineCamera resets it to 1.
            if (num > num_0)
            {
                if (num > num_0 * 0.9f)
                {
                    this.fieldOfViewModifier = 0.75f;
                }
                else
                {
                        if (num > num_0 * 0.8f)
                        {
                            this.fieldOfViewModifier = 0.8f;
                        }
                        else
                        {
                                if (num > num_0 * 0.7f)
                                {
                                    this.fieldOfViewModifier = 0.85f;
                                }
                                else
                                {
                                        if (num > num_0 * 0.6f)
                                        {
                                            this.fieldOfViewModifier = 0.9f;
                                        }
                                        else
                                        {
                                        }
                                }
                        }
                }
            }
            else
            {
                    if (num < 1.1f)
                    {
                        this.fieldOfViewModifier = 1.1f;
                    }
                    else
                    {
                    }
            }
        }
        else
        {
        }
        // The item menu lists every action, with Examine relabelled as Drop, while examining.
        if (this.displayKeyOption != null)
        {
                this.displayKeyOption.RefreshItemSlotActions();
                this.playerUI.SetItemSlotActions(this.displayKeyOption.GetItemSlotActions().ToArray());
                this.playerUI.ReplaceItemSlotText(UIAction.Examine, UIAction.Drop);
        }
        else
        {
        }
        // Otherwise the action menu and datagraph stay hidden, for example for terminals, pin
        // pads, an open menu, or while adding an inventory item.
        if (flag && this.IsAddingInventoryItem() != true)
        {
            this.playerUI.ResetExamineScreenPanel(true);
            this.playerUI.ShowInView();
            this.playerUI.Show();
        }
        else
        {
            this.playerUI.Hide();
            this.playerDatagraph.HideDatagraph();
        }
        // Listeners are told after the UI is settled, and receive the inventory item passed in,
        // which may be null.
        IEnumerator enumerator_0 = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.examineCameraListeners);
        while (enumerator_0.MoveNext())
        {
            object _iterator_ = enumerator_0.Current;
            ExamineCameraListener examineCameraListener = (ExamineCameraListener)((_iterator_ is ExamineCameraListener) ? _iterator_ : RuntimeServices.Coerce(_iterator_, typeof(ExamineCameraListener)));
            examineCameraListener.HandleShowExamineCamera(inventoryItem);
            UnityRuntimeServices.Update(enumerator_0, examineCameraListener);
        }
        // Starts the walker's stop coroutine only if it is not already stopping, so repeated calls
        // don't stack coroutines.
        if (!this.physicsFPSWalker.IsStopping())
        {
            this.StartCoroutine(this.physicsFPSWalker.Stop());
        }
        else
        {
        }
        this.showExamineCameraCount++;
    }
    public virtual void HideExamineCamera()
    {
        UIUtility.SetEnabled(this.scanlinesHUD, false);
        // The mirror of the tilt in ShowExamineCamera; it re-reads examineObject, which may have
        // changed since then.
        if (this.playerHelmet.HasHelmet() && this.playerHelmet.IsClosed() && this.examineObject == null)
        {
           this.StartCoroutine(this.playerHelmet.UntiltForExamineScreen());
        }
        else
        {
        }
        // Restores the focus layer only under the same ComputerInterface/PinEntry test that moved
        // it.
        if (this.examineFocusTransform)
        {
            if (((ComputerInterface)((Component)this.examineFocusTransform).GetComponent(typeof(ComputerInterface))) || (PinEntry)((Component)this.examineFocusTransform).GetComponent(typeof(PinEntry)))
            {
                this.RestoreLayerRecursively(this.examineFocusTransform);
            }
            else
            {
            }
        }
        else
        {
        }
        // Restores every transform ShowExamineCamera moved, in the same grouping.
        this.RestoreLayerRecursively(this.playerUI.GetItemSlotsTransform());
        this.RestoreLayerRecursively(this.roboticVoice.GetSubtitleTextTransform());
        this.RestoreLayerRecursively(this.inGamePlayerCamera.CameraReticule.transform);
        this.RestoreLayerRecursively(this.playerHelmet.GetHelmetTransform());
        this.RestoreHUDLayer();
        // A held non-item object goes back to its RigidbodyAudio default layer.
        if (this.HasExamineObject() && this.GetExamineObject() != null && this.GetExamineObject().IsItem() != true)
        {
            this.RestoreLayerRecursively(this.GetExamineObject().GetTransform(), this.GetExamineObject().GetRigidbodyAudio().GetDefaultLayer());
        }
        else
        {
        }
        // Any active player talk is closed along with the examine view.
        if (this.playerTalk.IsShowing())
        {
                this.playerTalk.Quit();
        }
        else
        {
        }
        IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.playerHelmet.GetLeftHUDTextTransforms());
        while (enumerator.MoveNext())
        {
            object _iterator_ = enumerator.Current;
            Transform transform = (Transform)((_iterator_ is Transform) ? _iterator_ : RuntimeServices.Coerce(_iterator_, typeof(Transform)));
            this.RestoreLayerRecursively(transform);
            UnityRuntimeServices.Update(enumerator, transform);
        }
        this.RestoreLayerRecursively(this.playerHelmet.GUISound.transform);
        this.RestoreLayerRecursively(this.playerAttributes.GetHealthBarPanel());
        this.RestoreLayerRecursively(this.playerHelmet.LeftConsoleText.transform);
        this.playerHelmet.ShowLeftHUDGlow();
        this.playerImageEffects.ResetBlurSizeTarget();
        this.examineCamera.Hide();
        this.playerImageEffects.DisableForExamineCamera();
        this.playerDatagraph.HideDatagraph();
        // HandleKeyOptionPlayerUI compares against this to hold the action menu back for 0.2 s
        // after hiding.
        this.hideExamineCameraTime = Time.time;
        // Undoes the distance-based modifier chosen in ShowExamineCamera.
        this.fieldOfViewModifier = 1f;
        ((Behaviour)this.ExamineLight).enabled = false;
        IEnumerator enumerator_0 = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.examineCameraListeners);
        while (enumerator_0.MoveNext())
        {
            object _iterator_ = enumerator_0.Current;
            ExamineCameraListener examineCameraListener = (ExamineCameraListener)((_iterator_ is ExamineCameraListener) ? _iterator_ : RuntimeServices.Coerce(_iterator_, typeof(ExamineCameraListener)));
            // Listeners receive examineInventoryItemTalkToMQ. It is nulled straight after, so a
            // later hide passes null unless it is set again.
            examineCameraListener.HandleHideExamineCamera(this.examineInventoryItemTalkToMQ);
            UnityRuntimeServices.Update(enumerator_0, examineCameraListener);
        }
        this.examineInventoryItemTalkToMQ = null;
        // Sets the camera's clamp reduction to 0.5 on every exit from examine mode.
        this.cameraMouseController.SetClampReduction(0.5f);
        this.examineFocusTransform = null;
        this.lastHideExamineCameraTime = Time.time;
        // Cleared last, so the showing state stays set until every restore and notification above
        // has run.
        this.isShowingExamine = false;
    }
    public virtual void ResetExamineObject()
    {
        // The world collider returns under itemTools and is switched off whether or not anything
        // was held.
        this.worldCollider.parent = this.itemTools;
        this.worldCollider.gameObject.SetActive(false);
        if (this.examineObject != null)
        {
            // The layer is restored only when the object has a RigidbodyAudio to provide its
            // default layer.
            if (this.examineObject.GetRigidbodyAudio())
            {
                this.RestoreLayerRecursively(this.examineObject.GetTransform(), this.examineObject.GetRigidbodyAudio().GetDefaultLayer());
            }
            else
            {
            }
            // Shooters and tools are reset and their colliders handled, and their hold offset is
            // zeroed. Every player-side collider for that category is disabled, whichever item was
            // actually held.
            if (this.examineObject.IsItemShooter())
            {
                this.examineObject.GetItemShooter().Reset();
                this.examineObject.GetItemShooter().HandleColliders(true);
                this.examineObject.GetItemShooter().StopHandlingCollision();
                this.examineObjectHoldLocalPosition = Vector3.zero;
                this.miningDeviceCollider.enabled = false;
                this.fireExtinguisherCollider.enabled = false;
                this.defibrillatorCollider.enabled = false;
            }
            else
            {
            }
            if (this.examineObject.IsItemTool())
            {
                this.examineObject.GetItemTool().Reset();
                this.examineObject.GetItemTool().HandleColliders(true);
                this.examineObject.GetItemTool().StopHandlingCollision();
                this.examineObjectHoldLocalPosition = Vector3.zero;
                this.hammerCollider.enabled = false;
                this.hacksawCollider.enabled = false;
                this.hackingDeviceCollider.enabled = false;
                this.ionEmulsifierCollider.enabled = false;
                this.monkeyWrenchCollider.enabled = false;
                this.handFlareCollider.enabled = false;
                this.centerTargetingCollider.enabled = false;
                this.electricSpannerCollider.enabled = false;
                this.powerSledgeCollider.enabled = false;
                this.scrapShieldCollider.enabled = false;
            }
            else
            {
            }
            // Turns shadow casting back on for the released object's renderer.
            if (this.examineObject.GetRenderer())
            {
                this.examineObject.GetRenderer().castShadows = true;
            }
            else
            {
            }
            this.examineObject.SetOriented(false);
            this.examineObject.SetItemInventoried(false);
            // The rigidbody becomes dynamic again with gravity, and its stored default drag and
            // constraints are put back.
            if (this.examineObject.GetRigidbody())
            {
                this.examineObject.GetRigidbody().isKinematic = false;
                this.examineObject.GetRigidbody().useGravity = true;
                this.examineObject.GetRigidbody().drag = this.examineObject.GetDefaultRigidbodyDrag();
                this.examineObject.GetRigidbody().constraints = this.examineObject.GetDefaultRigidbodyConstraints();
            }
            else
            {
            }
            // Unparenting last releases the object into the scene root after its physics state is
            // restored.
            this.examineObject.GetTransform().parent = null;
        }
        else
        {
        }
        // Everything from here runs even when nothing was held, returning the held-object state to
        // its starting values.
        this.playerImageEffects.HandleDropExamineObject();
        this.doDropExamineObject = false;
        this.pointDistance = 1.5f;
        // Both equipment player-data keys are cleared to string.Empty.
        this.gameDataManager.SetPlayerData("item_shooter_equipped", string.Empty);
        this.gameDataManager.SetPlayerData("item_tool_equipped", string.Empty);
        this.isReadyToThrow = false;
        this.examineObject = null;
        this.displayKeyOption = null;
        this.examineFocusTransform = null;
        this.itemRaycastForwardDistanceModifier = 1f;
        // -1 is the reset value for examineObjectSetTime.
        this.examineObjectSetTime = -1f;
        this.inspectExamineObjectDistanceModifier = 1f;
        this.ResetPlayerItemToolsPosition();
    }
    public virtual bool HasSecurityAccess()
    {
        // Security access depends only on wearing a helmet.
        return this.playerHelmet.HasHelmet();
    }
    public virtual void FindExamineObject(
        Transform focusObj,
        UIAction action)
    {
        // An explicit focus wins; otherwise a raycast for the given action supplies the candidate,
        // and that may be null.
        Transform transform = null;
        if (focusObj)
        {
            transform = focusObj;
        }
        else
            {
                 transform = this.RaycastForExamineObject(action);
            }
        // The world collider is re-centred on every call, even when nothing is found.
        this.worldCollider.localPosition = Vector3.zero;
        if (transform)
        {
            Rigidbody component = (Rigidbody)((Component)transform).GetComponent(typeof(Rigidbody));
            // A still-kinematic rigidbody only triggers a warning; the object is not taken or
            // changed here.
            if (component && component.isKinematic)
            {
                DebugLogging.LogWarning("PlayerManager: found object is still kinematic " + transform + ", fixing...");
            }
            else
            {
                // SetExamineObject must run before PostSetExamineObject and the checks below,
                // which read this.examineObject.
                this.SetExamineObject(transform);
                this.PostSetExamineObject(this.examineObject);
                // Grabbed shooters and tools get their colliders handled and are marked grabbed;
                // shooters are checked first.
                if (this.examineObject.IsItemShooter())
                {
                    this.examineObject.GetItemShooter().HandleColliders(true);
                    this.examineObject.SetGrabbed(true);
                }
                else
                {
                    if (this.examineObject.IsItemTool())
                    {
                        this.examineObject.GetItemTool().HandleColliders(true);
                        this.examineObject.SetGrabbed(true);
                    }
                    else
                    {
                        // An NXT3 bomb picked up while its defused player-data key is absent
                        // starts the player-kill explosion coroutine.
                        if (this.examineObject.IsNXT3Bomb() && this.gameDataManager.HasPlayerDataKey("nataliya_bomb_disfused") != true)
                        {
                            this.StartCoroutine(this.KillThePlayerInBombExplosion());
                        }
                        else
                        {
                        }
                    }
                }
            }
        }
        else
        {
        }
    }
}
