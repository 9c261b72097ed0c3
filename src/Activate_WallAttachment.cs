/*
 * Holds a physical object, such as a fire extinguisher or defibrillator, at a fixed wall pose and
 * switches it between attached and loose through Activate. The wall pose is saved in
 * GameDataManager against this object, and Start uses it to decide the initial state. Detaching
 * opens the clamp, frees the rigidbody and sends Unattached. Attaching takes the object the player
 * is examining when its name matches, makes it kinematic and slides it home with ResetPosition,
 * which also closes the clamp, then sends Attached.
 */
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// This class is used for wall attachables like defibrilator and fire extinguisher (currently).
/// </summary>
[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_WallAttachment: MonoBehaviour {
    /// <summary>
    /// Also selects the clamp animation: only FireExtinguisher and Defibrillator move the clamp,
    /// and other names attach without any clamp motion.
    /// </summary>
    public string TransformName = "FireExtinguisher";
    public Transform Clamp;
    public AudioClip ClampSound;
    public bool ShowDebug;
    /// <summary>
    /// When set, HandleObject accepts any base name that starts with TransformName instead of
    /// requiring an exact match.
    /// </summary>
    public bool TransformNameStartsWith;
    public bool RemoveTransformOnInit;
    public string AttachedMessageValue;
    public string UnattachedMessageValue;

    // Private variables
    private AudioSource attachAudio;
    private AudioSource clampAudio;

    // Public
    public AudioClip AttachSound;
    public AudioClip UnattachSound;
    public Transform AttachmentTransform;

    private Transform _transform;
    /// <summary>
    /// Start treats Vector3.zero as meaning no pose has been saved.
    /// </summary>
    private Vector3 wallPosition;
    private Quaternion wallRotation;

    private PlayerManager player;
    /// <summary>
    /// Non-null only while an object is held at the wall; the public AttachmentTransform stays
    /// assigned either way.
    /// </summary>
    private Transform attachmentTransform;
    private Rigidbody attachmentTransformRigidbody;
    private GameDataManager gameDataManager;

    private bool resetReleaseKinematic;
    private bool resetPosition;

    public virtual void Awake() {
        this._transform = transform;

        AudioManager audioManager = AudioManager.GetInstance();
        this.attachAudio = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_attach");
        this.clampAudio = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_clamp");
    }

    public virtual void Start() {
        if (!AttachmentTransform) {
            throw new UnityException("No AttachmentTransform found!");
        }

        // Get the player
        this.player = (PlayerManager) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(PlayerManager));

        this.gameDataManager = GameDataManager.GetInstance();
        // Both reads fall back to their defaults when nothing has been saved for this object yet.
        this.wallPosition = this.gameDataManager.GetData(gameObject, Vector3.zero);
        this.wallRotation = this.gameDataManager.GetData(gameObject, Quaternion.identity);

        if (this.RemoveTransformOnInit) {
            // The pose is recorded only on the first run, and the object is hidden on every Start
            // either way.
            if (this.wallPosition == Vector3.zero) {
                this.wallPosition = this.AttachmentTransform.position;
                this.wallRotation = this.AttachmentTransform.rotation;

                this.gameDataManager.SetData(gameObject, this.wallPosition);
                this.gameDataManager.SetData(gameObject, this.wallRotation);
            }
            AttachmentTransform.gameObject.SetActive(false);
        } else if (this.wallPosition == Vector3.zero) {
            // With no saved pose, the object's current pose becomes the wall pose and it starts
            // attached and kinematic.
            this.attachmentTransform = this.AttachmentTransform;
            this.attachmentTransformRigidbody = (Rigidbody) this.attachmentTransform.GetComponent(typeof(Rigidbody));
            this.attachmentTransformRigidbody.isKinematic = true;

            this.wallPosition = this.AttachmentTransform.position;
            this.wallRotation = this.AttachmentTransform.rotation;

            this.gameDataManager.SetData(gameObject, this.wallPosition);
            this.gameDataManager.SetData(gameObject, this.wallRotation);
        } else if (this.IsCloseEnough(this.AttachmentTransform.position, this.wallPosition)) {
            this.attachmentTransform = this.AttachmentTransform;
            this.attachmentTransformRigidbody = (Rigidbody) this.attachmentTransform.GetComponent(typeof(Rigidbody));
            this.attachmentTransformRigidbody.isKinematic = true;
        }

        // Setup the audio source
        this.clampAudio.clip = this.ClampSound;
        this.clampAudio.volume = 0.8f;
        this.clampAudio.pitch = 1.2f;
    }

    // Returns true if the Transform has not been detatched
    public virtual bool HasConnectedObject() {
        // A held object whose rigidbody is no longer kinematic is reported as detached.
        return this.attachmentTransform && this.attachmentTransformRigidbody.isKinematic;
    }

    // Get the Transform connected to this Activatable
    public virtual Transform GetConnectedObject() {
        return this.attachmentTransform;
    }

    public virtual bool HandleObject(string name) {
        // The name is reduced with TransformUtil.GetBaseName before comparing. With TransformName
        // Fire and prefix matching on, a base name of FireExtinguisher matches; with it off, only
        // Fire does.
        string objName = TransformUtil.GetBaseName(name);

        return this.TransformNameStartsWith ? objName.StartsWith(this.TransformName) : objName == this.TransformName;
    }

    // Coroutine to play the Defibrillator open animation
    public virtual IEnumerator OpenDefibrillatorClamp() {
        this.clampAudio.Play();

        // Turns 10 degrees per frame until the rounded angle reads the target; starting from a z
        // of 270, this takes nine frames to reach 180.
        while (Math.Round(this.Clamp.localEulerAngles.z) != 180) {
            this.Clamp.Rotate(new Vector3(0, 0, -10));
            yield return null;
        }

        while (Math.Round(this.Clamp.localEulerAngles.x) != 50) {
            this.Clamp.Rotate(new Vector3(-10, 0, 0));
            yield return null;
        }

        this.clampAudio.Stop();
    }

    // Coroutine to play the Defibrillator close animation
    public virtual IEnumerator CloseDefibrillatorClamp() {
        this.clampAudio.Play();

        // Reverses the open steps in the opposite order: x goes back to 0 first, then z returns to
        // 270.
        while (Math.Round(this.Clamp.localEulerAngles.x) != 0) {
            this.Clamp.Rotate(new Vector3(10, 0, 0));
            yield return null;
        }

        while (Math.Round(this.Clamp.localEulerAngles.z) != 270) {
            this.Clamp.Rotate(new Vector3(0, 0, 10));
            yield return null;
        }

        this.clampAudio.Stop();
    }

    // Coroutine to play the FireExtinguisher open animation
    public virtual IEnumerator OpenFireExtinguisherClamp() {
        this.clampAudio.Play();

        while (Math.Round(this.Clamp.localEulerAngles.y) != 270) {
            this.Clamp.Rotate(new Vector3(0, 0, -10));
            yield return null;
        }

        while (Math.Round(this.Clamp.localEulerAngles.x) != 0) {
            this.Clamp.Rotate(new Vector3(-10, 0, 0));
            yield return null;
        }

        this.clampAudio.Stop();
    }

    // Coroutine to play the FireExtinguisher close animation
    public virtual IEnumerator CloseFireExtinguisherClamp() {
        this.clampAudio.Play();

        while (Math.Round(this.Clamp.localEulerAngles.x) != 270) {
            this.Clamp.Rotate(new Vector3(10, 0, 0));
            yield return null;
        }

        while (Math.Round(this.Clamp.localEulerAngles.y) != 0) {
            this.Clamp.Rotate(new Vector3(0, 0, 10));
            yield return null;
        }

        this.clampAudio.Stop();
    }

    public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2) {
        // An axis matches if the values are equal at one decimal or, failing that, at whole units.
        // For 1.24 and 1.31 the tenths differ (1.2 and 1.3), but both round to 1, so they match.
        // For 1.4 and 1.6, which are 0.2 apart, the check fails because they round to 1 and 2. By
        // default, Math.Round rounds midpoints to the even value.
        bool xMatches = Math.Round(v1.x, 1) == Math.Round(v2.x, 1);
        bool yMatches = Math.Round(v1.y, 1) == Math.Round(v2.y, 1);
        bool zMatches = Math.Round(v1.z, 1) == Math.Round(v2.z, 1);
        
        if (!xMatches) {
            xMatches = Math.Round(v1.x) == Math.Round(v2.x);
        }

        if (!yMatches) {
            yMatches = Math.Round(v1.y) == Math.Round(v2.y);
        }

        if (!zMatches) {
            zMatches = Math.Round(v1.z) == Math.Round(v2.z);
        }

        return xMatches && yMatches && zMatches;
    }

    // Coroutine to attach/detatch a Transform from this Activatable
    public virtual IEnumerator Activate() {
        // Must do this just in case the Hololens S sensors were not being read until other interactive was done.
        if (this.IsCloseEnough(this.AttachmentTransform.position, this.wallPosition) && !this.attachmentTransform) {
            // Reached when the object sits at the wall pose while attachmentTransform is null; the
            // object is then treated as attached, so this same call detaches it.
            this.attachmentTransform = this.AttachmentTransform;
            this.attachmentTransformRigidbody = (Rigidbody) this.attachmentTransform.GetComponent(typeof(Rigidbody));
        }

        if (this.attachmentTransform) {
            // Release if player is holding the object
            if (this.player.HasExamineObject()) {
                this.player.ReleaseExamineObject(false);
            }

            // Open the clamp
            if (this.Clamp) {
                if (this.TransformName == "FireExtinguisher") {
                    yield return StartCoroutine(this.OpenFireExtinguisherClamp());
                } else if (this.TransformName == "Defibrillator") {
                    yield return StartCoroutine(this.OpenDefibrillatorClamp());
                }
            }

            this.attachAudio.clip = this.UnattachSound;
            this.attachAudio.volume = 1.1f;
            this.attachAudio.Play();

            this.attachmentTransformRigidbody.WakeUp();
            this.attachmentTransformRigidbody.isKinematic = false;

            // Both fields are still used here and above, so they are cleared only afterwards.
            // Clearing them marks the object loose, so the next Activate attaches instead.
            this.attachmentTransform.SendMessage("Unattached", this.UnattachedMessageValue, SendMessageOptions.DontRequireReceiver);

            // This must happen last
            this.attachmentTransform = null;
            this.attachmentTransformRigidbody = null;
        } else {
            // Only an examined object whose name passes HandleObject is attached; anything else
            // leaves this call doing nothing.
            if (this.player.GetExamineObject() != null && this.HandleObject(this.player.GetExamineObject().GetTransform().name)) {
                this.attachmentTransform = this.player.GetExamineObject().GetTransform();
                this.attachmentTransformRigidbody = (Rigidbody) this.attachmentTransform.GetComponent(typeof(Rigidbody));

                if (this.player.HasExamineObject()) {
                    this.player.ReleaseExamineObject(false);
                }

                // Made kinematic before ResetPosition moves it, so gravity and collisions do not
                // pull it away.
                this.attachmentTransformRigidbody.isKinematic = true;

                this.resetPosition = true; // Tell loop below to run once
                if (this.resetPosition) {
                    // Awaited, so the attach sound plays only after the object has been placed.
                    yield return StartCoroutine(this.ResetPosition());
                }

                this.attachAudio.clip = this.AttachSound;
                this.attachAudio.volume = 0.3f;
                this.attachAudio.Play();
            }
        }
    }

    public virtual IEnumerator ResetPosition() {
        bool closing = false;
        float counter = 0;

        while (true) {
            // While the component is disabled or the object is gone, the loop just yields each
            // frame and the timer does not advance.
            if (this.enabled && this.attachmentTransform) {
                counter += Time.deltaTime;
                // Position moves at 7 units per second, about 0.12 per frame at 60 fps. Rotation
                // eases each frame by 7 x deltaTime of the remaining angle.
                this.attachmentTransform.position = Vector3.MoveTowards(this.attachmentTransform.position, this.wallPosition, Time.deltaTime * 7);
                this.attachmentTransform.rotation = Quaternion.Lerp(this.attachmentTransform.rotation, this.wallRotation, Time.deltaTime * 7);

                if (this.attachmentTransform.position == this.wallPosition &&
                        this.attachmentTransform.rotation == this.wallRotation) {
                    break;
                } else if (counter >= 0.3f && !closing) {
                    // After 0.3 s the clamp starts closing, once only. The yield below pauses this
                    // loop until the clamp animation ends, and those frames are not counted.
                    closing = true;

                    if (this.Clamp) {
                        if (this.TransformName == "FireExtinguisher") {
                            yield return StartCoroutine(this.CloseFireExtinguisherClamp());
                        } else if (this.TransformName == "Defibrillator") {
                            yield return StartCoroutine(this.CloseDefibrillatorClamp());
                        }
                    }
                }

                // Movement is capped at one second of counted time, after which the pose is forced
                // below.
                if (counter >= 1) {
                    break;
                }
            }

            yield return null;
        }

        // Snaps to the exact pose, whichever way the loop ended.
        this.attachmentTransform.position = this.wallPosition;
        this.attachmentTransform.rotation = this.wallRotation;

        // Notify the Transform it has been attached
        this.attachmentTransform.SendMessage("Attached", this.AttachedMessageValue, SendMessageOptions.DontRequireReceiver);

        this.resetPosition = false;
    }

    public virtual void Main() {}
}
