/*
 * Holds the coroutine bodies behind PlayerManager's timed actions. Each one is a generator class
 * that keeps its arguments and the owning PlayerManager in fields and runs its steps in
 * GetEnumerator. Each step waits a frame, waits a fixed delay or waits for a nested coroutine
 * started on the owner. Most of them raise a busy flag on the owner at the start and clear it at
 * the end. Focus and unfocus share isBusyFocussing and the saved pre-focus camera pose: focusing
 * saves that pose and eases the camera onto a terminal, and unfocusing eases it back and restores
 * input. Three animations use the same smootherstep easing over elapsed game time.
 */
using System.Collections.Generic;

public partial class PlayerManager : UnityEngine.MonoBehaviour
{
    internal sealed partial class RotateUprightGenerator : Boo.Lang.GenericGenerator<object>
    {
        /// <summary>
        /// Object whose transform is turned; its UprightRotation and FacePlayer settings choose the
        /// target orientation.
        /// </summary>
        internal ExamineFocusObject examineFocusObject;

        internal PlayerManager self;

        public RotateUprightGenerator(ExamineFocusObject examineFocusObject, PlayerManager self_)
        {
            this.examineFocusObject = examineFocusObject;
            self = self_;
        }

        /// <summary>
        /// Turns the object to its target local rotation over one second, with isRotatingObject
        /// raised while it runs. With FacePlayer the target is a look rotation from the object
        /// toward the camera. That target is computed once at the start, so later camera moves are
        /// not followed. isRotatingObject is cleared whether the loop finishes or breaks early.
        /// </summary>
        public override IEnumerator<object> GetEnumerator()
        {
            self.isRotatingObject = true;
            float duration = 1f;
            float startTime = UnityEngine.Time.time;
            // elapsed starts at 0, so for a positive duration the loop body always runs at least
            // once.
            float elapsed = UnityEngine.Time.time - startTime;
            float t = 0;
            UnityEngine.Quaternion startRotation = examineFocusObject.GetTransform().localRotation;
            UnityEngine.Quaternion targetRotation = UnityEngine.Quaternion.Euler(examineFocusObject.UprightRotation);
            if (examineFocusObject.FacePlayer)
            {
                UnityEngine.Vector3 toCamera = self._cameraTransform.position - examineFocusObject.GetTransform().position;
                targetRotation = UnityEngine.Quaternion.LookRotation(toCamera);
            }

            while (elapsed < duration)
            {
                elapsed = UnityEngine.Time.time - startTime;
                t = elapsed / duration;
                // Smootherstep, 6t^5 - 15t^4 + 10t^3, starts and ends with zero speed: t = 0.25
                // gives about 0.104 and t = 0.5 gives 0.5. On the last frame elapsed can pass
                // duration, so raw t = 1.1 gives about 1.012. Slerp clamps that to 1, so the
                // object finishes exactly on target.
                t = t * t * t * (t * (6f * t - 15f) + 10f);
                // Checked before the rotation is applied, so the frame an equip starts leaves the
                // object where the previous frame put it, partly turned.
                if (self.isEquippingItem) break;
                examineFocusObject.GetTransform().localRotation = UnityEngine.Quaternion.Slerp(startRotation, targetRotation, t);
                yield return null;
            }

            self.isRotatingObject = false;
        }
    }

    [System.Serializable]
    internal sealed class FocusOnTerminalDefaultGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal UnityEngine.Transform targetTransform;

        internal InventoryItem inventoryItem;

        internal PlayerManager owner;

        public FocusOnTerminalDefaultGenerator(UnityEngine.Transform targetTransform, InventoryItem inventoryItem, PlayerManager self_)
        {
            this.targetTransform = targetTransform;
            this.inventoryItem = inventoryItem;
            owner = self_;
        }

        /// <summary>
        /// Runs FocusOnTerminal with a fixed 0.45-second move and finishes only when that nested
        /// coroutine does.
        /// </summary>
        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            yield return owner.StartCoroutine(owner.FocusOnTerminal(targetTransform, inventoryItem, 0.45f));
        }
    }

    [System.Serializable]
    internal sealed class FocusOnTerminalGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal UnityEngine.Transform targetTransform;

        internal InventoryItem inventoryItem;

        /// <summary>
        /// Seconds for the camera move; at zero or less the loop below is skipped and the camera is
        /// not moved.
        /// </summary>
        internal float duration;

        internal PlayerManager owner;

        public FocusOnTerminalGenerator(UnityEngine.Transform targetTransform, InventoryItem inventoryItem, float duration, PlayerManager self_)
        {
            this.targetTransform = targetTransform;
            this.inventoryItem = inventoryItem;
            this.duration = duration;
            owner = self_;
        }

        /// <summary>
        /// Moves the player's view onto a terminal. It stows an equipped examine object and waits
        /// for the body to stand still and upright. It then locks input, hides the UI, eases the
        /// camera parent to a preset point chosen by field of view and brings the camera itself to
        /// zero local rotation. isFocussedOnTerminal is set only after the move completes.
        /// </summary>
        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            UnityEngine.Debug.Log("PlayerManager: focussing on terminal...");
            // The equipped object is recorded as the last held one before it is moved to the
            // inventory.
            if (owner.HasExamineObject() && owner.GetExamineObject().IsItemEquipped())
            {
                owner.SetLastHeldExamineObject(owner.GetExamineObject());
                owner.InventoryExamineObject();
            }

            // Assigned before the early exits below, so the terminal is recorded and the held
            // object stowed even when no focus move follows.
            owner.computerInterfaceTerminal = targetTransform;
            UnityEngine.Transform fovCameraPositions = targetTransform.Find("FOVCameraPositions");
            if (!fovCameraPositions)
            {
                yield break;
            }

            // Shared with UnfocusOnTerminal: while a focus or unfocus is already running, this
            // call returns without moving the camera.
            if (owner.isBusyFocussing) yield break;
            owner.isBusyFocussing = true;

            // These waits run in order: jumping ends, crouch or prone is stood up from, then
            // walking and running stop. Each check waits one frame at a time, so a player who
            // keeps moving keeps this coroutine waiting with isBusyFocussing set.
            while (owner.physicsFPSWalker.IsJumping())
            {
                yield return null;
            }

            if (owner.physicsFPSWalker.IsCrouching() || owner.physicsFPSWalker.IsProne())
            {
                yield return owner.StartCoroutine(owner.physicsFPSWalker.StandUp());
            }

            while (owner.physicsFPSWalker.IsCrouching())
            {
                yield return null;
            }

            while (owner.physicsFPSWalker.IsWalking())
            {
                yield return null;
            }

            while (owner.physicsFPSWalker.IsRunning())
            {
                yield return null;
            }

            // Input is frozen only once the player is at rest, and the head bob is reset before
            // the pose below is saved.
            owner.FreezeMouse();
            owner.FreezeKeyboard();
            owner.playerUI.Hide();
            yield return owner.StartCoroutine(owner.headbobber.ResetToStartPosition());

            if (inventoryItem) owner.ShowExamineCamera(targetTransform, inventoryItem);
            // Saved for UnfocusOnTerminal to ease back to. The neck rotation is stored as local,
            // while the move below animates world rotation.
            owner.preFocusCameraRotation = owner._cameraTransform.localRotation;
            owner.preFocusNeckPosition = owner._cameraTransform.parent.position;
            owner.preFocusNeckRotation = owner._cameraTransform.parent.localRotation;
            // The setting is rounded to pick a child by number: 74.6 becomes 75 and selects
            // "75FOV" under FOVCameraPositions.
            int fieldOfView = UnityEngine.Mathf.RoundToInt(owner.GetSettingsFieldOfView());
            UnityEngine.Transform cameraPosition = fovCameraPositions.Find(fieldOfView + "FOV");
            UnityEngine.Vector3 targetPosition = cameraPosition.position;
            int screenWidth = UnityEngine.Screen.width;
            int screenHeight = UnityEngine.Screen.height;
            int[] aspectRatio = InputDetection.GetValidAspectRatio(screenWidth, screenHeight);
            // When the second value returned for the screen size is 10, the view point is pulled
            // 0.3 units back along its own forward axis.
            if (aspectRatio[1] == 10) targetPosition += cameraPosition.forward * -0.3f;
            UnityEngine.Quaternion targetRotation = cameraPosition.rotation;
            float startTime = UnityEngine.Time.time;
            float elapsed = UnityEngine.Time.time - startTime;
            float t = 0;
            UnityEngine.Vector3 startNeckPosition = owner._cameraTransform.parent.position;
            UnityEngine.Vector3 endNeckPosition = targetPosition;
            UnityEngine.Quaternion startNeckRotation = owner._cameraTransform.parent.rotation;
            UnityEngine.Quaternion endNeckRotation = targetRotation;
            UnityEngine.Quaternion startCameraRotation = owner._cameraTransform.localRotation;
            // Ending at identity local rotation leaves the neck's end rotation alone to decide
            // where the camera looks.
            UnityEngine.Quaternion endCameraRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);

            // Lerp clamps t to 1, so an overshoot on the last frame still lands exactly on the
            // preset point and rotation.
            while (elapsed < duration)
            {
                elapsed = UnityEngine.Time.time - startTime;
                t = elapsed / duration;
                t = t * t * t * (t * (6f * t - 15f) + 10f);
                owner._cameraTransform.parent.position = UnityEngine.Vector3.Lerp(startNeckPosition, endNeckPosition, t);
                owner._cameraTransform.parent.rotation = UnityEngine.Quaternion.Lerp(startNeckRotation, endNeckRotation, t);
                owner._cameraTransform.localRotation = UnityEngine.Quaternion.Lerp(startCameraRotation, endCameraRotation, t);
                yield return null;
            }

            owner.isBusyFocussing = false;
            owner.isFocussedOnTerminal = true;
        }
    }

    [System.Serializable]
    internal sealed class UnfocusOnTerminalDefaultGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal PlayerManager owner;

        public UnfocusOnTerminalDefaultGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            // Runs UnfocusOnTerminal with a fixed 0.5-second move and waits for it.
            yield return owner.StartCoroutine(owner.UnfocusOnTerminal(0.5f));
        }
    }

    [System.Serializable]
    internal sealed class UnfocusOnTerminalGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal float duration;

        internal PlayerManager owner;

        public UnfocusOnTerminalGenerator(float duration, PlayerManager self_)
        {
            this.duration = duration;
            owner = self_;
        }

        /// <summary>
        /// Reverses FocusOnTerminal. It hides the examine camera and eases the neck position, neck
        /// local rotation and camera rotation back to the pose saved at focus time. It then waits
        /// 0.1 seconds more, restores input and tries to re-equip the last item before clearing
        /// both focus flags. The same busy check makes it do nothing while another focus or unfocus
        /// runs.
        /// </summary>
        public override IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            if (owner.isBusyFocussing) yield break;
            owner.isBusyFocussing = true;
            owner.HideExamineCamera();
            // Start values are read from the current pose, not from the focus targets, so the
            // blend back always begins where the camera actually is.
            UnityEngine.Vector3 startNeckPosition = owner._cameraTransform.parent.position;
            UnityEngine.Quaternion startNeckRotation = owner._cameraTransform.parent.localRotation;
            UnityEngine.Quaternion startCameraRotation = owner._cameraTransform.localRotation;
            UnityEngine.Quaternion endCameraRotation = owner.preFocusCameraRotation;
            float startTime = UnityEngine.Time.time;
            float elapsed = UnityEngine.Time.time - startTime;
            float t = 0;

            while (elapsed < duration)
            {
                elapsed = UnityEngine.Time.time - startTime;
                t = elapsed / duration;
                t = t * t * t * (t * (6f * t - 15f) + 10f);
                owner._cameraTransform.parent.position = UnityEngine.Vector3.Lerp(startNeckPosition, owner.preFocusNeckPosition, t);
                owner._cameraTransform.parent.localRotation = UnityEngine.Quaternion.Lerp(startNeckRotation, owner.preFocusNeckRotation, t);
                owner._cameraTransform.localRotation = UnityEngine.Quaternion.Lerp(startCameraRotation, endCameraRotation, t);
                yield return null;
            }

            // Input returns only after this short pause following the move.
            yield return new UnityEngine.WaitForSeconds(0.1f);

            owner.UnfreezeKeyboard();
            owner.UnfreezeMouse();
            yield return owner.StartCoroutine(owner.TryLoadLastInventoryItemToolOrItemShooter());

            // Cleared after the item reload, so isFocussedOnTerminal stays true until every
            // earlier step has finished.
            owner.playerUI.SetComputerInterfaceExamineListener(null);
            owner.isBusyFocussing = false;
            owner.isFocussedOnTerminal = false;
        }
    }

    [System.Serializable]
    internal sealed class ThrowBreathGenerator : Boo.Lang.GenericGenerator<UnityEngine.WaitForSeconds>
    {
        internal PlayerManager owner;

        public ThrowBreathGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        /// <summary>
        /// Plays the throw breath sound 0.2 seconds after the generator starts.
        /// </summary>
        public override IEnumerator<UnityEngine.WaitForSeconds> GetEnumerator()
        {
            yield return new UnityEngine.WaitForSeconds(0.2f);
            owner.playerVocalAudio.SetThrowBreath();
        }
    }

    [System.Serializable]
    internal sealed class PowerLossMessageGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal PlayerManager owner;

        public PowerLossMessageGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        /// <summary>
        /// isShowingPowerLossMessage stays true for as long as the helmet console text coroutine
        /// runs, with 3.5 passed as its duration.
        /// </summary>
        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            owner.isShowingPowerLossMessage = true;
            ConsoleText consoleText = new ConsoleText("Need to find a recharger station to get this working again...", "item_shooter_find_recharger", ConsoleTextSound.None);
            yield return owner.StartCoroutine(owner.playerHelmet.SetLeftConsoleText(consoleText, 3.5f));
            owner.isShowingPowerLossMessage = false;
        }
    }

    [System.Serializable]
    internal sealed class TossExamineObjectGenerator : Boo.Lang.GenericGenerator<object>
    {
        internal PlayerManager owner;

        public TossExamineObjectGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        /// <summary>
        /// Tosses the examine object from the camera: both velocities are zeroed, one frame passes,
        /// then a single impulse is added. The force is DropForce along camera forward plus half of
        /// it along camera up. For example, DropForce 4 gives 4 forward and 2 up.
        /// </summary>
        public override IEnumerator<object> GetEnumerator()
        {
            owner.isHandlingTossExamineObject = true;
            UnityEngine.Rigidbody examineRigidbody = owner.examineObject.GetRigidbody();
            UnityEngine.Transform examineTransform = owner.examineObject.GetTransform();
            examineRigidbody.velocity = UnityEngine.Vector3.zero;
            examineRigidbody.angularVelocity = UnityEngine.Vector3.zero;
            // The camera direction for the force is read after this frame, so it follows where the
            // player looks at that point.
            yield return null;

            UnityEngine.Vector3 force = owner._cameraTransform.forward * owner.DropForce + owner._cameraTransform.up * owner.DropForce * 0.5f;
            UnityEngine.Debug.Log("PlayerManager: dropping examine object at " + examineTransform.position + " with force " + force);
            examineRigidbody.AddForce(force, UnityEngine.ForceMode.Impulse);
            owner.isHandlingTossExamineObject = false;
        }
    }

    [System.Serializable]
    internal sealed class UnmuteCollisionAudioGenerator : Boo.Lang.GenericGenerator<UnityEngine.WaitForSeconds>
    {
        internal RigidbodyAudio rigidbodyAudio;

        public UnmuteCollisionAudioGenerator(RigidbodyAudio ra)
        {
            rigidbodyAudio = ra;
        }

        /// <summary>
        /// Re-enables collision sounds half a second after the start. Unity's null check skips the
        /// call if the component was destroyed in the meantime.
        /// </summary>
        public override IEnumerator<UnityEngine.WaitForSeconds> GetEnumerator()
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);
            if (rigidbodyAudio) rigidbodyAudio.UnmuteCollisionAudio();
        }
    }

    [System.Serializable]
    internal sealed class FlashHealthMeterGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal HealthMeter healthMeter;

        internal PlayerManager owner;

        public FlashHealthMeterGenerator(HealthMeter hm, PlayerManager self_)
        {
            healthMeter = hm;
            owner = self_;
        }

        /// <summary>
        /// Shows the meter, flashes the health bar white once with 0.33 passed as the duration,
        /// then hides it, with isFlashingHealthMeter set throughout.
        /// </summary>
        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            owner.isFlashingHealthMeter = true;
            healthMeter.Show();
            yield return owner.StartCoroutine(UIUtility.FlashColor(healthMeter.imageHealthBar, UnityEngine.Color.white, 0.33f));
            healthMeter.Hide();
            owner.isFlashingHealthMeter = false;
        }
    }

    [System.Serializable]
    internal sealed class FlashHealthDeathMeterGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal HealthMeter healthMeter;

        internal PlayerManager owner;

        public FlashHealthDeathMeterGenerator(HealthMeter hm, PlayerManager self_)
        {
            healthMeter = hm;
            owner = self_;
        }

        /// <summary>
        /// Five flashes of the bar background run back to back, each awaited before the next, and
        /// the meter is hidden only after the last one.
        /// </summary>
        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            owner.isFlashingHealthDeathMeter = true;
            healthMeter.Show();
            yield return owner.StartCoroutine(UIUtility.FlashColor(healthMeter.imageHealthBarBackground, UnityEngine.Color.white, 0.3f));
            yield return owner.StartCoroutine(UIUtility.FlashColor(healthMeter.imageHealthBarBackground, UnityEngine.Color.white, 0.3f));
            yield return owner.StartCoroutine(UIUtility.FlashColor(healthMeter.imageHealthBarBackground, UnityEngine.Color.white, 0.3f));
            yield return owner.StartCoroutine(UIUtility.FlashColor(healthMeter.imageHealthBarBackground, UnityEngine.Color.white, 0.3f));
            yield return owner.StartCoroutine(UIUtility.FlashColor(healthMeter.imageHealthBarBackground, UnityEngine.Color.white, 0.3f));
            healthMeter.Hide();
            owner.isFlashingHealthDeathMeter = false;
        }
    }

    [System.Serializable]
    internal sealed class PlayerExplosionGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal PlayerManager owner;

        public PlayerExplosionGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        /// <summary>
        /// Kills the player in stages. It drops any examine object, waits 0.25 seconds, triggers
        /// the tagged explosion effect if one exists and waits 0.5 seconds. It then applies the
        /// health change and waits for the robot audio clip. isPlayerExploding blocks a second run
        /// for the whole sequence.
        /// </summary>
        public override IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            if (owner.isPlayerExploding) yield break;
            owner.isPlayerExploding = true;
            if (owner.HasExamineObject()) owner.ReleaseExamineObject(false);
            yield return new UnityEngine.WaitForSeconds(0.25f);

            // A missing tagged object or component only skips the visual effect; the health change
            // below still applies.
            UnityEngine.GameObject explosionEffectObject = UnityEngine.GameObject.FindWithTag("PlayerExplosionEffect");
            if (explosionEffectObject)
            {
                PlayerExplosionEffect explosionEffect = (PlayerExplosionEffect)explosionEffectObject.GetComponent(typeof(PlayerExplosionEffect));
                if (explosionEffect) explosionEffect.DoExplosion();
            }

            yield return new UnityEngine.WaitForSeconds(0.5f);

            // Starts from default, so any field not set here stays zero. Oxygen, stamina and every
            // body part lose 100, while radiation gains 100.
            HealthModification healthModification = default(HealthModification);
            healthModification.oxygen = -100;
            healthModification.stamina = -100;
            healthModification.radiation = 100;
            healthModification.headHealth = -100;
            healthModification.torsoHealth = -100;
            healthModification.leftArmHealth = -100;
            healthModification.rightArmHealth = -100;
            healthModification.leftLegHealth = -100;
            healthModification.rightLegHealth = -100;
            owner.playerAttributes.ApplyHealthModification(healthModification, true);
            yield return owner.StartCoroutine(owner.playerInteractiveRobot.WaitPlayMQAudioClip("SebastianExploded"));

            owner.isPlayerExploding = false;
        }
    }

    [System.Serializable]
    internal sealed class InvestigateMessageGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal PlayerManager owner;

        public InvestigateMessageGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            // Same pattern as the power loss message, with its own flag covering the 3.5-second
            // text.
            owner.isShowingInvestigateScreenConsoleText = true;
            ConsoleText consoleText = new ConsoleText("Investigate your surroundings. Icons will appears above things of interest.", "player_manager_investigate_message", ConsoleTextSound.None);
            yield return owner.StartCoroutine(owner.playerHelmet.SetLeftConsoleText(consoleText, 3.5f));
            owner.isShowingInvestigateScreenConsoleText = false;
        }
    }

    [System.Serializable]
    internal sealed class SmartHealGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal PlayerManager owner;

        public SmartHealGenerator(PlayerManager self_)
        {
            owner = self_;
        }

        /// <summary>
        /// Heals from the inventory if it can and otherwise tells the player why not. Only the heal
        /// itself is awaited. The 4-second console messages are started without waiting, so
        /// isSmartHealing clears as soon as healing ends while the text may still be showing.
        /// </summary>
        public override IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            owner.isSmartHealing = true;
            ConsoleText consoleText = null;
            if (owner.playerInventory.CanSmartHeal())
            {
                UnityEngine.Debug.Log("PlayerManager: performing smart heal");
                owner.playerUI.PlaySmartHealSoundFX();
                yield return owner.StartCoroutine(owner.playerInventory.DoSmartHeal());

                // The summary is read after DoSmartHeal finishes, so it covers this heal; it is
                // shown at 80% text size.
                consoleText = new ConsoleText("Items used to smart heal:\n\n<size=80%>" + owner.playerInventory.GetLastSmartHealMessage() + "</size>", "player_manager_smart_heal", ConsoleTextSound.None);
                owner.StartCoroutine(owner.playerHelmet.SetLeftConsoleText(consoleText, 4f));
            }
            else if (owner.playerAttributes.GetRadiation() > 0 || owner.playerAttributes.GetOxygen() < 100f || owner.playerAttributes.GetHealth() < 100f || !(owner.playerAttributes.GetStamina() >= 100f))
            {
                // Reached when nothing can heal but some stat is below full: radiation above zero,
                // oxygen or health below 100, or stamina not at least 100. For example, stamina at
                // 99.5 with every other stat full gives this message.
                consoleText = new ConsoleText("No items in inventory to smart heal", "player_manager_smart_heal", ConsoleTextSound.None);
                owner.StartCoroutine(owner.playerHelmet.SetLeftConsoleText(consoleText, 4f));
            }
            else
            {
                // Every checked stat is full, so the message explains that there is nothing to
                // heal.
                consoleText = new ConsoleText("You're too healthy to smart heal", "player_manager_smart_heal", ConsoleTextSound.None);
                owner.StartCoroutine(owner.playerHelmet.SetLeftConsoleText(consoleText, 4f));
            }

            owner.isSmartHealing = false;
        }
    }
}
