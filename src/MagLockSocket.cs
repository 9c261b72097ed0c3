/*
 * Drives a socket that takes a key object and turns it into a lasting unlock. Awake caches the
 * socket's components and creates an audio source. Start gives the child interaction trigger a
 * listener bound to this socket, then restores the saved activated flag one frame later. When a
 * key arrives through HandleMagLockKey, the _activateDoor coroutine saves the flag and plays the
 * key sound. It then animates the key's top and base pieces in turn, unlocks and optionally opens
 * the door, lights the status light, records the player data key and plays the unlock sound.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
using System.Collections.Generic;
using System;
using Boo.Lang.Runtime;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;
[Serializable]
public class MagLockSocket : MonoBehaviour
{
    /// <summary>
    /// Returns the trigger found in Awake; it is null until Awake has run.
    /// </summary>
    public virtual ObjectInteractionTrigger GetObjectInteractionTrigger() => objectInteractionTriggerObj;
    /// <summary>
    /// Player data entry set to true when the unlock finishes, only if no entry with this name
    /// exists yet.
    /// </summary>
    public string PlayerDataKeyName;
    public AudioClip MagLockKeySound;
    [Tooltip("A sound for when an unlock happens, like the solar panel surface door lilght turning green")]
    public AudioClip MagLockUnlockSound;
    public InteractiveRobot InteractiveBot;
    public StandardDoor Door;
    /// <summary>
    /// When false, the door is unlocked but not opened by this socket.
    /// </summary>
    public bool OpenDoorAfterUnlock = true;
    public float Speed = 0.6f;
    /// <summary>
    /// Scaled by a fixed 120 degrees in Rotate, so (0,1,0) gives a 120 degree turn about local Y.
    /// </summary>
    public Vector3 RotateAxis = new Vector3(0, 1, 0);
    public float RotateDegrees = 90;
    public float SmoothingModifier = 30;
    private Transform _transform;
    private Collider _slotArea;
    private GameDataManager gameDataManager;
    private DoorStatusLight statusLight;
    private ObjectInteractionTrigger objectInteractionTriggerObj;
    private AudioSource magLockSocketAudio;
    private InteractiveRobotPlayerDataKeyHandler interactiveBotKeyHandler;
    private bool busy;
    private float counter = 0;
    private Transform magLockKeyBase;
    private Transform magLockKeyTop;
    /// <summary>
    /// Set and saved before the key animation starts, so a key delivered during the animation or
    /// after a reload is ignored.
    /// </summary>
    private bool activated;
    /// <summary>
    /// Bound to this socket in Start before it is registered on the interaction trigger.
    /// </summary>
    MagSocketObjectInteractionTriggerListener magSocketListener = new MagSocketObjectInteractionTriggerListener();
    private Vector3 leftStartPosition;
    public virtual void Awake()
    {
        _transform = base.transform;
        _slotArea = (Collider)_transform.GetComponent(typeof(Collider));
        gameDataManager = GameDataManager.GetInstance();
        // Needs a child named ObjectInteractionTriggerMagLock; if it is absent, Find returns null
        // and the GetComponent call throws.
        objectInteractionTriggerObj = (ObjectInteractionTrigger)_transform.Find("ObjectInteractionTriggerMagLock").GetComponent(typeof(ObjectInteractionTrigger));
        statusLight = (DoorStatusLight)GetComponentInChildren(typeof(DoorStatusLight));
        AudioManager audioManager = AudioManager.GetInstance();
        magLockSocketAudio = audioManager.AddAudioSource(base.gameObject, LowPassFilterLayer.Default, "_maglocksocket");
        magLockSocketAudio.priority = 8;
        magLockSocketAudio.volume = 1;
        // The key handler is fetched only when a robot is assigned; otherwise it stays null.
        if ((bool)InteractiveBot)
            interactiveBotKeyHandler = InteractiveBot.GetInteractiveRobotKeyHandler();
    }
    public virtual IEnumerator Start()
    {
        magSocketListener.magLockSocket = this;
        objectInteractionTriggerObj.SetObjectInteractionTriggerListener(magSocketListener);
        // The saved state is read one frame after the listener is registered, not in the first
        // frame.
        yield return null;
        // The default of false means a socket with no saved entry starts locked.
        activated = gameDataManager.GetData(base.gameObject, false);
        if (activated)
            statusLight.SetActive();
    }
    public virtual void HandleMagLockKey(Transform cTransform)
    {
        // StartCoroutine runs _activateDoor up to its first yield right away, so activated is
        // already true when this method returns and any later key is rejected.
        if (!activated)
        {
            magLockKeyBase = null;
            magLockKeyTop = null;
            // Only direct children of the key are scanned. If several names share a prefix, the
            // last one wins. A missing piece stays null and its animation is skipped.
            foreach (Transform child in cTransform)
                if (child.gameObject.name.StartsWith("MagLockBase"))
                    magLockKeyBase = child;
                else if (child.gameObject.name.StartsWith("MagLockTop"))
                    magLockKeyTop = child;
            if ((bool)Door)
                Door.UsesMagLock = true;
            StartCoroutine(_activateDoor(cTransform));
        }
    }
    public virtual IEnumerator _activateDoor(Transform slotObject)
    {
        DebugLogging.Log("MagLockSocket: start activating door", DebugLevel.Info);
        // Flagging and saving before any wait is what blocks a second run.
        activated = true;
        gameDataManager.SetData(base.gameObject, activated);
        if ((bool)magLockSocketAudio && (bool)MagLockKeySound)
        {
            magLockSocketAudio.clip = MagLockKeySound;
            magLockSocketAudio.Play();
        }
        yield return new WaitForSeconds(0.1f);
        if ((bool)magLockKeyTop)
            yield return StartCoroutine(LowerTop(magLockKeyTop));
        if ((bool)magLockKeyBase)
            yield return StartCoroutine(Rotate(1f, magLockKeyBase));
        if ((bool)Door)
        {
            Door.UnlockMagLock();
            if (OpenDoorAfterUnlock)
                StartCoroutine(Door.Activate());
        }
        statusLight.SetActive();
        // Existing player data under this key is left as it is.
        if (!gameDataManager.HasPlayerDataKey(PlayerDataKeyName))
            gameDataManager.SetPlayerData(PlayerDataKeyName, true);
        if ((bool)magLockSocketAudio && (bool)MagLockUnlockSound)
        {
            magLockSocketAudio.clip = MagLockUnlockSound;
            magLockSocketAudio.Play();
        }
        DebugLogging.Log("MagLockSocket: done activating door", DebugLevel.Info);
    }
    public virtual Vector3 Normalize(Vector3 v)
    {
        // The casts truncate toward zero, so (0.9, -1.7, 2.2) becomes (0, -1, 2).
        var x = (int)v.x;
        var y = (int)v.y;
        var z = (int)v.z;
        return new Vector3(x, y, z);
    }
    public virtual IEnumerator LowerTop(Transform t)
    {
        var startPos = t.localPosition;
        var endPos = startPos;
        endPos.y -= 0.1f;
        var duration = 0.3f;
        var startTime = Time.time;
        var timeDiff = Time.time - startTime;
        var amount = 0f;
        // The last frame can push timeDiff past duration; SmoothStep clamps to 1, so the top ends
        // exactly 0.1 units lower.
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep easing 6t^5 - 15t^4 + 10t^3: t = 0.25 gives about 0.104 and t = 0.5
            // gives 0.5. SmoothStep is then applied on top, which flattens the ends further.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            t.localPosition = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0, 1, amount));
            yield return null;
        }
    }
    public virtual IEnumerator Rotate(float dir, Transform obj)
    {
        var duration = 0.3f;
        var startTime = Time.time;
        var timeDiff = Time.time - startTime;
        var amount = 0f;
        var start = obj.localRotation;
        // The offset is applied after the current local rotation; with dir 1 and axis (0,1,0), the
        // base ends turned 120 degrees about local Y.
        var end = obj.localRotation * Quaternion.Euler(RotateAxis * 120 * dir);
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            // Quaternion.Lerp clamps its factor, so an overshooting final amount still lands on
            // end.
            obj.localRotation = Quaternion.Lerp(start, end, amount);
            yield return null;
        }
    }
    public virtual void Main()
    {
    }
}
