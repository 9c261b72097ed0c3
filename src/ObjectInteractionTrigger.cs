/*
 * Manages a slot where the player can place an inventory item whose name is listed in
 * ObjectPrefabNames and later take it back. Activate sends the request to PutObject when the slot
 * is empty, or to GrabObject when it holds an object. Both set busy for their whole run and call
 * the listener's start and end hooks around their work. PutObject takes the item out of the
 * inventory or the examine hand and tweens it through the PreparationPosition and FinalPosition
 * child transforms. It then records player data keys and, if ReInventoryOnUse is set, returns the
 * item to the inventory after a wait. Update runs its checks about every two seconds: it forgets
 * an object that has left the collider bounds, freezes a placed object and turns the player's key
 * options on or off depending on where the camera points.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ObjectInteractionTrigger : MonoBehaviour
{

    public string[] ObjectPrefabNames;
    public Transform NonStaticParent;
    public string ErrorPDK;
    public string ErrorNarrativePDK;
    [Tooltip("Sound FX to play when putting an object")]
    public AudioClip PutSoundFX;
    [Tooltip("Sound FX to play when getting an object")]
    public AudioClip GetSoundFX;
    [Tooltip("The volume for the above sound FX")]
    public float SoundFXVolume = 0.7f;
    [Tooltip("If true, the object will automatically be put back into the player inventory like for maglock keys. If false, this object will stay in place forever.")]
    public bool ReInventoryOnUse;
    [Tooltip("The number of seconds to wait before the re-inventory event after the Put()")]
    public float ReInventoryOnUseWait = 1.5f;
    [Tooltip("Set a PDK once and only once if this trigger is successfully used")]
    public string OneTimeTriggerPDK;
    [Tooltip("If true, this trigger will only be functional once (such as removing Sebastian's tablet). Requires a GameDataSerializable component.")]
    public bool DisableOnUse;
    [Tooltip("If the player does not have an item in their inventory to use this, an optional message on the HUD can be displayed (in case an MQ message isn't appropriate)")]
    public string FailedPutText;
    [Tooltip("A PDK to set if a failed put takes place")]
    public string FailedPutOnTriggerPDK;
    public ComputerInterface LockedComputerInterface;

    /// <summary>
    /// Both transforms are looked up in Awake and are the two tween targets: every put passes
    /// through preparationPosition and then finalPosition, and a grab only returns to
    /// preparationPosition.
    /// </summary>
    Transform preparationPosition;
    Transform finalPosition;
    Collider _collider;
    /// <summary>
    /// Captured once in Awake, so Update tests object positions against the world-space bounds the
    /// collider had at startup.
    /// </summary>
    Bounds _colliderBounds;
    Transform _transform;
    PlayerManager playerManager;
    Transform playerCamera;
    PlayerCamera playerCameraCLS;
    Transform player;
    PlayerInventory playerInventory;
    PlayerHelmet playerHelmet;
    GameDataManager gameDataManager;
    GameDataSerializable gameDataSerializable;
    PlayerInteractiveRobot playerInteractiveRobot;
    InteractiveRobotPlayerDataKeyHandler keyHandler;
    InteractiveRobotPlayerDataKeyHandler interactiveBotKeyHandler;

    AudioSource triggerAudio;
    bool followNonStatic;
    /// <summary>
    /// PutObject and GrabObject call this without checking it, so any listener passed to
    /// SetObjectInteractionTriggerListener must not be null.
    /// </summary>
    ObjectInteractionTriggerListener triggerListener = new DefaultObjectInteractionTriggerListener();


    public virtual void SetObjectInteractionTriggerListener(ObjectInteractionTriggerListener oitl)
    {
        triggerListener = oitl;
    }

    /// <summary>
    /// Set at the end of Awake; OnTriggerEnter adopts objects only within one second of this time.
    /// </summary>
    float initTime;
    public virtual void Awake()
    {
        // Initialize main components for repositioning the in-world objects
        _transform = transform;
        _collider = (Collider)_transform.GetComponent(typeof(Collider));
        _colliderBounds = _collider.bounds;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));

        // HandleFailedPutText also reads gameDataSerializable.GUID, so a FailedPutText needs the
        // component even when DisableOnUse is off.
        if (DisableOnUse && !gameDataSerializable)
            throw new UnityException("GameDataSerializable is required to use DisableOnUse");

        // Transform.Find returns null for a missing child, so a prefab without PreparationPosition
        // or FinalPosition fails here with a null reference.
        preparationPosition = (Transform)_transform.Find("PreparationPosition").GetComponent(typeof(Transform));
        finalPosition = (Transform)_transform.Find("FinalPosition").GetComponent(typeof(Transform));
        if (ObjectPrefabNames.Length == 0)
            throw new UnityException("No ObjectPrefabNames specified.");

        // Now, get the player's managers to operate on their inventory
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerInventory = playerManager.GetPlayerInventory();
        playerHelmet = playerManager.GetPlayerHelmet();
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        playerCamera = (Transform)player.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
        playerCameraCLS = playerManager.GetPlayerCamera();

        AudioManager am = AudioManager.GetInstance();
        triggerAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_trigger");
        // The volume is applied once, so changing SoundFXVolume after Awake has no effect on this
        // source.
        triggerAudio.volume = SoundFXVolume;

        initTime = Time.time;
    }

    public virtual IEnumerator Start()
    {
        // The short delay lets trigger events record an object already sitting in the slot before
        // the check decides whether to take the trigger off raycasts.
        yield return new WaitForSeconds(0.1F);
        if (DisableOnUse && gameDataSerializable && ContainsObject())
            _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");        
    }

    Transform currentObj = null;
    InventoryItem currentInventoryItem = null;
    bool lockedObject;
    public virtual bool ContainsObject()
    {
        // Unity's object-to-bool conversion also treats a destroyed transform as empty.
        return currentObj ? true : false;
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        // Only objects present at load are adopted this way; objects placed later are recorded by
        // PutObject instead.
        if (Time.time - initTime < 1 && CollectionUtility.IndexOf(ObjectPrefabNames, TransformUtil.GetBaseName(col.transform.name)) > -1)
        {
            currentObj = col.transform;
            currentObj.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            DebugLogging.Log("ObjectInteractionTrigger: resetting currentObj layer to ignore raycast");
        }
    }
    bool busy;

    public virtual IEnumerator Activate()
    {
        // When a put or grab is still running, the request is dropped instead of queued.
        if (!busy)
            yield return StartCoroutine(HandleObject());
    }

    public virtual IEnumerator HandleObject()
    {

        if (!currentObj)
        {
            DebugLogging.Log("ObjectInteractionTrigger: <color=green>HandleObject in PUT</color> " + currentObj);
            yield return StartCoroutine(PutObject());
        }
        else
        {
            DebugLogging.Log("ObjectInteractionTrigger: <color=green>HandleObject in GRAB</color> " + currentObj);
            yield return StartCoroutine(GrabObject());
        }

    }

    public virtual void Disable()
    {
       _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    public virtual Transform GetCurrentObject()
    {
        return currentObj;
    }

    public virtual bool HasObject()
    {
        // lockedObject is set only by a put with NonStaticParent, and nothing shown clears it, so
        // such a slot keeps reporting an object after currentObj is cleared.
        return lockedObject ? true : currentObj ? true : false;
    }

    float counter;
    float lastProximityHintTime = -1f;

    public virtual void Update()
    {
        // This prevents something which the player has picked up from triggering the put object scene

        if (counter > 2f)
        {
            counter = 0;
            WatchPlayerDirection();
            if (currentObj && !busy)
            {
                // An object moved outside the startup bounds counts as removed, which frees the
                // slot for a new put.
                if (!_colliderBounds.Contains(currentObj.position))
                {
                    currentObj = null;
                    currentInventoryItem = null;
                }
                else
                {
                    if (DisableOnUse && gameDataSerializable)
                        Disable();
                    // A placed object that is meant to stay in place is frozen through its
                    // RigidbodyAudio so physics cannot knock it out of the slot.
                    if (!ReInventoryOnUse)
                    {
                        if (!currentInventoryItem)
                            currentInventoryItem = (InventoryItem)currentObj.GetComponent(typeof(InventoryItem));
                        if (currentInventoryItem)
                        {
                            RigidbodyAudio rba = currentInventoryItem.GetRigidbodyAudio();
                            if (!rba.IsFrozen())
                                rba.Freeze();
                        }
                    }
                }
            }
        }
        counter += Time.deltaTime;

        // Editor-only debug line from above the trigger toward the player.
        Debug.DrawRay(_transform.position + _transform.up, player.position - _transform.position, Color.blue);

    }


    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        float alpha = 0.1f;
        Color _color = Gizmos.color;
        _color.a = alpha;
        Gizmos.color = _color;

        // Gizmos.color already carries alpha 0.1, so the cube is drawn faint.
        Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 1));
        Gizmos.DrawIcon(transform.position, "ObjectInteractionTrigger.png", true);
    }

    public virtual float Dot(Vector3 forward, Vector3 direction)
    {
        // Same result as Vector3.Dot; WatchPlayerDirection gives it two unit vectors, so it
        // returns the cosine of the angle between them.
        return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
    }

    public virtual void WatchPlayerDirection()
    {
        float distancePlayerAndTrigger = Vector3.Distance(player.position, _transform.position);
        if (distancePlayerAndTrigger < 2.3f)
        {
            // Within 2.3 units the time is refreshed only on first approach or after more than 14
            // seconds since the last refresh.
            if (lastProximityHintTime < 0 || (Time.time - lastProximityHintTime > 14f))
                lastProximityHintTime = Time.time;
        }

        Vector3 directionToTrigger = _transform.position - playerCamera.position;
        // Squared distance, so the limits 50 and 70 equal about 7.07 and 8.37 units.
        float distanceToTrigger = directionToTrigger.sqrMagnitude;
        if (distanceToTrigger < 50)
        {
            Vector3 direction = directionToTrigger.normalized;
            float dot = Dot(direction, playerCamera.forward);
            // A dot above 0.9 means the camera points within about 25.8 degrees of the trigger.
            // Beyond 70 nothing is called, which leaves the key options as they were.
            if (dot > 0.9f)
            {
                playerManager.ForceHandleKeyOptions(true);
            }
            else
            {
                playerManager.ForceHandleKeyOptions(false);
            }
        }
        else if (distanceToTrigger < 70)
        {
            playerManager.ForceHandleKeyOptions(false);
        }

    }

    public virtual bool IsBusy()
    {
        return busy;
    }


    // This function handles putting objects in their place on the shrine or wherever
    public virtual IEnumerator PutObject()
    {
        busy = true;
        triggerListener.StartPutObject();
        bool success = false;

        InventoryItem item = null;

        if (!currentObj)
        {
            // Only items whose names match ObjectPrefabNames are offered, and the listener chooses
            // one of them or none.
            item = triggerListener.FilterBestInventoryItem(playerInventory.GetInventoryItemsByName(ObjectPrefabNames));
            if (item)
            {
                
                DebugLogging.Log("ObjectInteractionTrigger: <color=orange>found matching inventory item</color>, has examine object " + playerManager.HasExamineObject());
                bool doPut = true;
                // The first else belongs to the inner if. If the equipped examine object is this
                // item, it is released from the hand; in every other case the item is removed from
                // the inventory. A false result skips the put, but the end hook still runs.
                if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItemEquipped())
                    if (playerManager.GetExamineObject().GetInventoryItem() == item)
                        doPut = playerManager.ReleaseExamineObject(false);
                    else
                        doPut = playerInventory.RemoveItem(item);
                else
                    doPut = playerInventory.RemoveItem(item);

                DebugLogging.Log("ObjectInteractionTrigger: can this object interaction be put " + doPut);

                if (doPut)
                {
                    Transform examineTransform = item.GetTransform();
                    // The item is placed at the player's held-item position and made kinematic
                    // without gravity, so the tweens move it without physics pulling on it.
                    examineTransform.position = playerManager.GetInventoryItemPosition();

                    Rigidbody rb = (Rigidbody)examineTransform.GetComponent(typeof(Rigidbody));
                    rb.velocity = Vector3.zero;
                    rb.isKinematic = true;
                    rb.useGravity = false;
                    examineTransform.gameObject.SetActive(true);

                    playerInventory.DisableParticleSystems(examineTransform);
                    // Parenting to the trigger keeps the item attached if the trigger moves during
                    // the tweens.
                    examineTransform.parent = _transform;
                    // Each tween lasts 0.3 seconds, so the item settles about 0.6 seconds after
                    // the put starts.
                    yield return StartCoroutine(OrientObject(examineTransform, preparationPosition.position, preparationPosition.rotation));
                    yield return StartCoroutine(OrientObject(examineTransform, finalPosition.position, finalPosition.rotation));
                    if (PutSoundFX)
                    {
                        triggerAudio.clip = PutSoundFX;
                        triggerAudio.Play();
                    }
                    currentObj = examineTransform;
                    currentObj.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                    DebugLogging.Log("ObjectInteractionTrigger: resetting currentObj layer to ignore raycast");
                    // Stores the placed pose so the game data manager can restore it.
                    gameDataManager.SetPositionAndEulerAngles(currentObj, false);
                    // With a NonStaticParent the object follows that parent and returns to
                    // physics, and lockedObject keeps HasObject true.
                    if (NonStaticParent)
                    {
                        lockedObject = true;
                        currentObj.parent = NonStaticParent;
                        rb.isKinematic = false;
                    }
                    if (!String.IsNullOrEmpty(OneTimeTriggerPDK) && !gameDataManager.HasPlayerDataKey(OneTimeTriggerPDK))
                        gameDataManager.SetPlayerData(OneTimeTriggerPDK, true);

                    if (LockedComputerInterface)
                        LockedComputerInterface.ResetInitialScreenText();
                    // For example, scene "Lab" and object "Key" give the key "inserted_lab_key";
                    // GrabObject sets the same key to false.
                    gameDataManager.SetPlayerData("inserted_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower() + "_" + currentObj.name.ToLower(), true);
                    if (DisableOnUse && gameDataSerializable)
                        Disable();
                    success = true;
                }
            }
            else
            {
                // Reached when no inventory item matches ObjectPrefabNames or the listener returns
                // none.
                playerCameraCLS.PlayErrorSound();
                if (!String.IsNullOrEmpty(ErrorPDK))
                {
                    if (playerInteractiveRobot.HasMQDialogue(ErrorPDK))
                        StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip(ErrorPDK));

                    if (!String.IsNullOrEmpty(ErrorNarrativePDK))
                        gameDataManager.SetPlayerData(ErrorNarrativePDK, true);
                }

                // The flag stops a second console message from starting while one is still shown,
                // and the PDK is written only if it has no value yet.
                if (!String.IsNullOrEmpty(FailedPutText) && !handlingFailedPutText)
                {
                    StartCoroutine(HandleFailedPutText());
                    if (!gameDataManager.HasPlayerDataValue(FailedPutOnTriggerPDK))
                        gameDataManager.SetPlayerData(FailedPutOnTriggerPDK, true);
                }
            }
        }
        triggerListener.EndPutObject();

        if (ReInventoryOnUse)
        {
            // busy stays true through both waits, so Activate ignores requests until the item is
            // back in the inventory.
            if (success && item)
            {
                playerManager.InventoryExamineObject();
                yield return new WaitForSeconds(ReInventoryOnUseWait);
                yield return StartCoroutine(playerManager.AddInventoryItem(item));
                yield return new WaitForSeconds(0.5f);
                StartCoroutine(playerManager.TryLoadLastInventoryItemToolOrItemShooter());
            }
        }
        busy = false;
    }

    bool handlingFailedPutText;

    IEnumerator HandleFailedPutText()
    {
        handlingFailedPutText = true;
        // The message id is built from the component's GUID plus "_failed_put", and the text stays
        // on the left console for 3.5 seconds.
        ConsoleText ct = new ConsoleText(FailedPutText, gameDataSerializable.GUID + "_failed_put", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5F));
        handlingFailedPutText = false;
    }

    IEnumerator OrientObject(Transform t, Vector3 loc, Quaternion rot)
    {
        float duration = 0.3F;
        float startTime = Time.time;

        float timeDiff = Time.time - startTime;
        float amount = 0;

        Vector3 startPosition = t.position;
        Quaternion startRotation = t.rotation;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep 6t^5 − 15t^4 + 10t^3: t = 0.25 gives about 0.104 and t = 0.5 gives 0.5.
            // On the last frame t can pass 1, but both Lerp calls clamp their factor, so the
            // object ends exactly on the target.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            t.position = Vector3.Lerp(startPosition, loc, amount);
            t.rotation = Quaternion.Lerp(startRotation, rot, amount);
            yield return null;
        }

    }
    public virtual IEnumerator GrabObject()
    {
        busy = true;
        triggerListener.StartGrabObject();

        if (currentObj)
        {
            // Each else binds to the nearest if: a held shooter or tool goes back to the
            // inventory, and any other held object is released, which frees the hand for the
            // grabbed object.
            if (playerManager.HasExamineObject())
                if (playerManager.GetExamineObject().IsItemShooter())
                    playerManager.InventoryExamineObject();
                else if (playerManager.GetExamineObject().IsItemTool())
                    playerManager.InventoryExamineObject();
                else
                    playerManager.ReleaseExamineObject(false);

            if (GetSoundFX)
            {
                triggerAudio.clip = GetSoundFX;
                triggerAudio.Play();
            }

            // The object only moves back to the preparation point; after that, gravity and physics
            // take over.
            yield return StartCoroutine(OrientObject(currentObj, preparationPosition.position, preparationPosition.rotation));

            Rigidbody rr = (Rigidbody)currentObj.GetComponent(typeof(Rigidbody));
            rr.isKinematic = false;
            rr.useGravity = true;
            // Moving the object back to the Clues layer makes it raycastable again, so the player
            // can pick it up.
            currentObj.gameObject.layer = LayerMask.NameToLayer("Clues");
            DebugLogging.Log("ObjectInteractionTrigger: resetting currentObj layer to clues");
            playerManager.FindExamineObject(currentObj, UIAction.Examine);
            gameDataManager.SetPlayerData("inserted_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower() + "_" + currentObj.name.ToLower(), false);
            // Clearing both fields lets the next Activate call run PutObject.
            currentObj = null;
            currentInventoryItem = null;
        }
        triggerListener.EndGrabObject();
        busy = false;
    }
}
