/*
 * Runs a door or hatch that the player activates. Each Activate call passes a chain of gates: an
 * optional scene-exit prompt, a PIN panel, prerequisite player-data keys, a mag lock and required
 * items. It then opens or closes the door by rotating it RotateDegrees about RotateAxis. OpenDoor
 * and CloseDoor share the busy, isOpen and doorState flags, keep the Activatable component in
 * step, and save the open state in GameDataManager under this object; Start reads that state back
 * and restores the door at once. Update polls player data about once a second so Activate can fire
 * one time on a configured key. Opening can also slide the door for a decompression effect, freeze
 * the player and load another scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// RequireComponent keeps an Activatable on the object, so the GetComponent lookup in Awake always
/// has something to return.
/// </summary>
[System.Serializable]
[RequireComponent ( typeof(Activatable) )]
public class StandardDoor : MonoBehaviour
{
    /// <summary>
    /// Used only in the fallback duration in Rotate, Speed / RotateDegrees * 2.5 clamped to 1–15
    /// seconds. With the defaults 0.6 / 90 * 2.5 ≈ 0.017, so the swing takes the 1 s minimum unless
    /// an open or close clip sets the length.
    /// </summary>
    public float Speed = 0.6f;
    [Tooltip("This must be a normalized value from -1 to 1 for any given axis")]
    public Vector3 RotateAxis = new Vector3(0, 1, 0);
    public bool RespondToPlayer = true;
    [Tooltip("If true, this hatch will stay open after player uses it")]
    public bool KeepOpenAfterUnlock = false;
    public float RotateDegrees = 90;
    public AudioClip OpenSound;
    public AudioClip CloseSound;
    public AudioClip BreakSound;
    public AudioClip StuckSound;
    public AudioClip LockSound;
    public AudioClip DoorFallSound;
    [Tooltip("If provided, this door won't open until the PIN is entered")]
    public PinEntry PinEntryPanel;
    public InteractiveRobot InteractiveBot;
    [Tooltip("If provided, a scene will be opened when the door finishes the rotation on open")]
    public string LoadSceneOnOpen;
    public SceneChangeAudio LoadSceneDoorAudio;
    [Tooltip("The name of the spawn point when opening the loaded scene specified above")]
    public string CustomSceneSpawnPointName;
    public float DoorSoundMinDistance = 1;
    public bool DoorSoundLoop = false;
    public float DoorSoundPitch = 1;
    public string RequiredInventoryItem = null;
    public string RequiredTabletItem = null;
    public bool RequireEncryptionDongle = false;
    public bool UsesMagLock = false;
    public string LockedWarningPDK = null;
    [Tooltip("Door cannot be open until this PDK is set")]
    public string PrerequisitePDK = null;
    [Tooltip("If provided and a PDK is set, this will be shown to the console to help the player out (if it's not done in the game world)")]
    public string PrerequisitePDKConsoleText;
    [Tooltip("If true, this door will automatically trigger an Activate one time when the PrerequisitePDK is set. Useful for buttons, etc to trigger an open/close event.")]
    public bool AutoActivateOnPrerequisitePDK;
    [Tooltip("Trigger an Activate straight from a specific PDK")]
    public string AutoActivatePDK;
    [Tooltip("A Central AI specific message if a failed attempt is made")]
    public string PrerequisitePDKCentralAIFailedMessage;
    [Tooltip("Extra prerequisites")]
    public string[] PrerequisitePDKs;
    [Tooltip("PDK to set after the door opens")]
    public string PostOpenPDK;
    [Tooltip("Amount of time to wait after setting the PostOpenPDK")]
    public float PostOpenPDKWait = 0.1f;
    [Tooltip("PDK to set right before the door opens")]
    public string PreOpenPDK;
    public DoorStatusLight StatusLight = null;
    public CullingArea[] InclusiveCullingAreas = null;
    public StandardDoor DualDoor;
    public bool DoStartOpen = false;
    public PlayerVocalAudioType OnOpenPlayerVocalAudio;
    public Transform PrepareOpenPosition;
    public ParticleSystem[] DoorDecompressionParticlesSystems;
    public AudioClip DoorDecompressionAudioClip;
    private AudioSource doorDecompressionAudio;
    private Transform _transform;
    private Rigidbody _rigidbody;
    private PlayerManager playerManager;
    private Transform player;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private PlayerInventory playerInventory;
    private VisualTransition visualTransition;
    private ResourceManager resourceManager;
    private PlayerVocalAudio playerVocalAudio;
    private PlayerHelmet playerHelmet;
    private Rewired.Player replayer;
    private ShadowRenderCheck clampLightShadowRenderCheck = null;
    private DoorHandle handle;
    private bool isOpen = false;
    private bool isOpening = false;
    private bool busy = false;
    private Vector3 startEulerAngles;
    private GameDataManager gameDataManager;
    private AudioFilterManager audioFilterManager;
    private Activatable activatable;
    private AudioSource doorAudio;
    private AudioSource lockAudio;
    private AudioSource stuckAudio;
    private bool isMagLocked = false;
    private InteractiveRobotPlayerDataKeyHandler interactiveBotKeyHandler;
    private Vector3 originalPosition;
    /// <summary>
    /// Mirrors the isOpen and isOpening flags as a single value that outside code can read through
    /// GetDoorState.
    /// </summary>
    private DoorState doorState = DoorState.Closed;
    /// <summary>
    /// counter and maxCounter throttle the player-data polling in Update. The first check comes
    /// after about 1.09 s, then every 1.01–1.15 s.
    /// </summary>
    private float counter = 0f;
    private float maxCounter = 1.09f;
    /// <summary>
    /// Saved under the door's GUID plus "_ActivatedOnPDK", so the automatic activation happens only
    /// once, even across reloads.
    /// </summary>
    private bool activatedOnPDK = false;

    public virtual bool IsOpen()
    {
        return isOpen;
    }

    public virtual bool IsOpening()
    {
        return isOpening;
    }

    /// <summary>
    /// Caches every collaborator that the coroutines use later. The Player, GameDataManager and
    /// PlayerDataManager tags must each exist in the scene, because FindWithTag returns null
    /// otherwise and the following GetComponent call throws.
    /// </summary>
    public virtual void Awake()
    {
        _transform = this.transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        activatable = (Activatable)_transform.GetComponent(typeof(Activatable));
        gameDataManager = GameDataManager.GetInstance();
        replayer = Rewired.ReInput.players.GetPlayer(0);
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        playerInventory = playerManager.GetPlayerInventory();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        visualTransition = playerManager.GetVisualTransition();
        playerHelmet = playerManager.GetPlayerHelmet();
        clampLightShadowRenderCheck = (ShadowRenderCheck)_transform.GetComponentInChildren(typeof(ShadowRenderCheck));
        audioFilterManager = (AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
        AudioManager am = AudioManager.GetInstance();
        lockAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lock");
        lockAudio.priority = 10;
        // The door must not carry its own AudioSource component. All of its sounds go through
        // sources made by AudioManager, and Awake throws if one is found here.
        if ((AudioSource)_transform.GetComponent(typeof(AudioSource)))
        {
            throw new UnityException("StandardDoor has AudioSource attached!");
        }

        doorAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_door");
        doorAudio.priority = 10;
        stuckAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_stuck");
        stuckAudio.priority = 10;

        // Specific checks for doors that need decompression.
        if (DoorDecompressionParticlesSystems.Length > 0)
        {
            doorDecompressionAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_decompression");
            doorDecompressionAudio.priority = 50;
            doorDecompressionAudio.clip = DoorDecompressionAudioClip;
        }

        // The key handler is fetched here, but the mag-lock warning in Activate talks to
        // InteractiveBot directly.
        if (InteractiveBot)
        {
            interactiveBotKeyHandler = InteractiveBot.GetInteractiveRobotKeyHandler();
        }
		
		// The handle is optional. If a child named "Handle" exists, Rotate waits for its turn
		// before the door moves.
		if ( _transform.Find( "Handle" ) )
        {
            handle = (DoorHandle)_transform.Find( "Handle" ).GetComponent( typeof( DoorHandle ) );
        }
                
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        // Remembered so CloseDoor can slide the door back after a decompression open has moved it
        // to PrepareOpenPosition.
        originalPosition = _transform.localPosition;
    }

    /// <summary>
    /// Snaps straight to the open pose with no animation or sound and marks the door open. The
    /// rotation is composed onto the current one, so it assumes the door is still at its closed
    /// pose, as it is when Start calls it.
    /// </summary>
    public virtual void StartOpen()
    {
        _transform.rotation = _transform.rotation * Quaternion.Euler(RotateDegrees * RotateAxis);
        if (clampLightShadowRenderCheck) StartCoroutine(clampLightShadowRenderCheck.StartFlicker(UnityEngine.Random.Range(0.6f, 0.9f), true));
        isOpen = true;
        doorState = DoorState.Open;
        activatable.SetActivated(true);
    }

    public virtual void Start()
    {
        doorAudio.loop = DoorSoundLoop;
        doorAudio.minDistance = DoorSoundMinDistance;
        doorAudio.pitch = DoorSoundPitch;
        doorAudio.playOnAwake = false;
        lockAudio.playOnAwake = false;
        lockAudio.clip = LockSound;
        lockAudio.pitch = DoorSoundPitch;
        lockAudio.minDistance = DoorSoundMinDistance;
        // Captured after Awake and before any saved-open rotation is applied.
        startEulerAngles = _transform.localEulerAngles;

        // The saved mag-lock state wins over the inspector setting once UnlockMagLock has saved
        // it.
        if (UsesMagLock)
        {
            isMagLocked = _checkIsMagLocked();
        }

        // DoStartOpen only seeds the saved state when nothing has been saved for this door yet. A
        // door the player closed in an earlier session stays closed.
        if (!gameDataManager.HasData(gameDataManager.GetGUID(_transform.gameObject)) && DoStartOpen)
        {
            gameDataManager.SetData(_transform.gameObject, true);
        }

        // The saved open flag restores the door instantly. A closed door has its clamp light
        // switched off so no flicker state lingers.
        if (gameDataManager.GetData(_transform.gameObject))
        {
            StartOpen();
            if (!string.IsNullOrEmpty(RequiredInventoryItem) && StatusLight)
            {
                StatusLight.SetOpening();
            }
        }
        else
        {
            if (clampLightShadowRenderCheck)
            {
                clampLightShadowRenderCheck.TurnOff();
            }
        }

        activatedOnPDK = gameDataManager.GetData(gameDataManager.GetGUID(_transform.gameObject) + "_ActivatedOnPDK");
    }

    /// <summary>
    /// Returns the saved lock state when one exists; otherwise it falls back to UsesMagLock, which
    /// is true whenever Start calls this. A saved unlocked state also sets the status light to its
    /// opening look.
    /// </summary>
    private bool _checkIsMagLocked()
    {
        string isMagLockedKey = gameDataManager.GetGUID(_transform.gameObject) + "_IsMagLocked";

        if (gameDataManager.HasData(isMagLockedKey))
        {
            bool result = (bool)gameDataManager.GetData(isMagLockedKey);

            if (StatusLight && !result)
            {
                StatusLight.SetOpening();
            }

            return result;
        }
        else
        {
            return UsesMagLock;
        }
    }

    public virtual bool IsBusy()
    {
        return busy;
    }

    /// <summary>
    /// Clears the lock and saves that choice under the door's GUID plus "_IsMagLocked", so
    /// _checkIsMagLocked restores the door unlocked on the next Start.
    /// </summary>
    public virtual void UnlockMagLock()
    {
        isMagLocked = false;

        gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_IsMagLocked", isMagLocked);

        if (StatusLight)
        {
            StatusLight.SetOpening();
        }
    }

    /// <summary>
    /// Auto-activation fires when PrerequisitePDK is set and AutoActivateOnPrerequisitePDK is on,
    /// or when AutoActivatePDK is set. While the door is busy the check only waits for the next
    /// poll, so the activation is retried rather than lost.
    /// </summary>
    public virtual void Update()
    {
        if (counter > maxCounter)
        {
            counter = 0;
            maxCounter = UnityEngine.Random.Range(1.01f, 1.15f);
            if (!activatedOnPDK)
            {
                if ((!String.IsNullOrEmpty(PrerequisitePDK) && AutoActivateOnPrerequisitePDK && gameDataManager.HasPlayerDataValue(PrerequisitePDK))
                    || (!String.IsNullOrEmpty(AutoActivatePDK) && gameDataManager.HasPlayerDataValue(AutoActivatePDK)))
                {
                    if (!IsBusy())
                    {
                        StartCoroutine(Activate());
                        activatedOnPDK = true;
                        gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_ActivatedOnPDK", activatedOnPDK);
                    }
                }
            }
        }
        
        counter += Time.deltaTime;
    }

    /// <summary>
    /// Shows the leave-area hint for 4 seconds. isShowingPrompt stops repeated activations from
    /// stacking several copies.
    /// </summary>
    IEnumerator ShowPrompt()
    {
        isShowingPrompt = true;
        ConsoleText ct = new ConsoleText("Activate again to leave this area", "standard_door_handler_prompt", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
        isShowingPrompt = false;
    }

    private bool isShowingPrompt = false;

    /// <summary>
    /// The gates run in a fixed order, and the first one that fails ends the coroutine. Most
    /// failures call SetActivated(false), so the Activatable does not stay on for a door that did
    /// not open. When all gates pass, an open door closes and a closed door opens, but only if
    /// RespondToPlayer is set and the door is not busy.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        #region Debug
        
        Debug.Log("StandardDoor: activate start at " + Time.time);
        
        #endregion
		// Scene-exit doors first give the player a 4 second window. Button 1 continues to the
		// open. Buttons 8 and 18, or running out of time, end the call with nothing changed.
		if (!string.IsNullOrEmpty(LoadSceneOnOpen))
		{
            if (!isShowingPrompt)
            {
                StartCoroutine(ShowPrompt());
            }

            // Wait for replayer button release
            yield return new WaitForSeconds(0.1f);

			// This allows us to exit the area
			bool doOpenSceneOnLoad = false;
			float counter = 0f;
			while (counter < 4f)
			{
				// X
				if (replayer.GetButtonDown(1))
				{
					doOpenSceneOnLoad = true;
					break;
				}
				// A
				else if (replayer.GetButtonDown(8) ||
						// Right Trigger
						replayer.GetButtonDown(18))
				{
					// This is an exit action
					break;
				}
				
				counter += Time.deltaTime;
				
				yield return null;
			}
			
			if (!doOpenSceneOnLoad)
			{
				yield break;
			}
		}

        // An unlocked or absent PIN panel lets the call through. A locked one plays the stuck
        // sound and stops here.
        if (PinEntryPanel && !PinEntryPanel.IsUnlocked())
        {
            if (StuckSound)
            {
                stuckAudio.clip = StuckSound;
                stuckAudio.Play();
            }
            // The hatch needs to stay open to warp the player
            if (String.IsNullOrEmpty(LoadSceneOnOpen))
            {
                activatable.SetActivated(false);
            }
            yield break;
        }

        // A missing PrerequisitePDK plays the stuck sound and a sarcastic vocal line, and shows
        // PrerequisitePDKConsoleText or a default line on the left console for 4 s. The facility
        // broadcast is sent only when a StuckSound is also assigned.
        if (!String.IsNullOrEmpty(PrerequisitePDK) && !gameDataManager.HasPlayerDataValue(PrerequisitePDK))
        {
            if (StuckSound)
            {
                stuckAudio.clip = StuckSound;
                stuckAudio.Play();

                if (!String.IsNullOrEmpty(PrerequisitePDKCentralAIFailedMessage))
                {
                    ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(PrerequisitePDKCentralAIFailedMessage));
                }
            }

            playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_SarcasticGreat);
            ConsoleText ct = null;

            if (!String.IsNullOrEmpty(PrerequisitePDKConsoleText))
            {
                ct = new ConsoleText(PrerequisitePDKConsoleText, "standard_door_message", ConsoleTextSound.None);
            }
            else
            {
                ct = new ConsoleText("Something isn't right. Can't leave just yet...", "standard_door_message", ConsoleTextSound.None);
            }
            
            StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
            activatable.SetActivated(false);
            yield break;
        }

        // Every extra prerequisite must be present. The first missing key plays the stuck sound
        // and stops the call.
        if (PrerequisitePDKs != null && PrerequisitePDKs.Length > 0)
        {
            int i = 0, l = PrerequisitePDKs.Length;

            for (; i < l; i++)
            {
                if (!gameDataManager.HasPlayerDataValue(PrerequisitePDKs[i]))
                {
                    if (StuckSound)
                    {
                        stuckAudio.clip = StuckSound;
                        stuckAudio.Play();
                    }

                    activatable.SetActivated(false);
                    yield break;
                }
            }
        }
        
        if (RespondToPlayer && !busy)
        {
            if (isOpen)
            {
                yield return StartCoroutine(CloseDoor());
            }
            else if (isMagLocked)
            {
                if (StuckSound)
                {
                    stuckAudio.clip = StuckSound;
                    stuckAudio.Play();
                }

                // The robot's mag-lock warning plays once per save. HandleRequiresMagLockKey sets
                // the HatchRequiresMagLockKey player key that this check looks for.
                if (InteractiveBot && !gameDataManager.HasPlayerDataKey("HatchRequiresMagLockKey"))
                {
                    StartCoroutine(HandleRequiresMagLockKey());
                }

                activatable.SetActivated(false);
            }
            else if (!string.IsNullOrEmpty(RequiredInventoryItem) || !string.IsNullOrEmpty(RequiredTabletItem))
            {
                bool hasAccess = false;

                if (string.IsNullOrEmpty(RequiredInventoryItem) && string.IsNullOrEmpty(RequiredTabletItem))
                {
                    hasAccess = true;
                }
                else
                {
                    // The tablet path grants access only if the item is held and its
                    // "<item>_pin_unlocked" player data is set. When RequiredInventoryItem is also
                    // set, the inventory check below overrides this result, so holding the
                    // inventory item alone decides access.
                    if (!string.IsNullOrEmpty(RequiredTabletItem) && playerInventory.HasSimilarItem(RequiredTabletItem))
                    {
                        hasAccess = gameDataManager.GetPlayerData(RequiredTabletItem.ToLower() + "_pin_unlocked");
                    }
                    
                    if (!string.IsNullOrEmpty(RequiredInventoryItem))
                    {
                        if (playerInventory.HasSimilarItem(RequiredInventoryItem))
                        {
                            hasAccess = true;
                        }
                        else
                        {
                            hasAccess = false;
                        }
                    }
                }
                
                if (hasAccess)
                {
                    if (StatusLight) StatusLight.SetOpening();
                    yield return StartCoroutine(OpenDoor());
                }
                else
                {
                    // SetStatusInvalid keeps busy set for 2 s, so repeated attempts are ignored
                    // until the light returns to waiting.
                    if (StatusLight) StartCoroutine(SetStatusInvalid());
                    activatable.SetActivated(false);
                }
            }
            else
            {
                yield return StartCoroutine(OpenDoor());
            }
        }

        #region Debug
        
        Debug.Log("StandardDoor: activate end at " + Time.time);
        
        #endregion
    }


    /// <summary>
    /// Waits until the robot has stopped playing and the player's robot is not listening, then
    /// plays the mag-lock warning. Last it sets the player keys that keep the warning from
    /// repeating.
    /// </summary>
    public virtual IEnumerator HandleRequiresMagLockKey()
    {
        while (InteractiveBot.IsPlaying())
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotListening());
        yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip("HatchRequiresMagLockKey", InteractiveBot));
        gameDataManager.SetPlayerData("HatchRequiresMagLockKey", true);

        if (!string.IsNullOrEmpty(LockedWarningPDK)) {
            gameDataManager.SetPlayerData(LockedWarningPDK, true);
        }
    }

    public virtual IEnumerator SetStatusInvalid()
    {
        busy = true;
        StatusLight.SetInvalid();

        yield return new WaitForSeconds(2f);

        StatusLight.SetWaiting();
        busy = false;
    }

    /// <summary>
    /// Plays the break sound quietly while the rigidbody's rotation is driven about Y for 1.3 s,
    /// with the sign of the angle picked at random. After a 1 s pause it replays the sound at full
    /// volume, hands the rigidbody to physics with gravity, and pushes it with an explosion force
    /// of 35–44 and radius 7–9 centred one unit above the door. The door then counts as open, but
    /// this state is not saved.
    /// </summary>
    public virtual IEnumerator BreakDoor()
    {
        lockAudio.clip = BreakSound;
        lockAudio.volume = 0.2f;
        lockAudio.pitch = 0.8f;
        lockAudio.Play();

        float counter = 0;
        isOpening = true;

        // Picks -1 or 1, because the int overload of Random.Range excludes its upper bound of 2.
        int dir = new int[2] { -1, 1 } [UnityEngine.Random.Range(0, 2)];

        while (counter < 1.3f)
        {
            _rigidbody.MoveRotation(Quaternion.Euler(new Vector3(0, dir, 0) * 10 * Time.deltaTime));

            counter += Time.deltaTime;

            yield return null;
        }

        lockAudio.Stop();

        yield return new WaitForSeconds(1f);

        lockAudio.clip = BreakSound;
        lockAudio.volume = 1f;
        lockAudio.pitch = 1f;
        lockAudio.Play();

        _rigidbody.useGravity = true;
        _rigidbody.isKinematic = false;
        _rigidbody.AddExplosionForce((float)UnityEngine.Random.Range(35, 45), _transform.position + Vector3.up, (float)UnityEngine.Random.Range(7, 10));
        isOpen = true;
        doorState = DoorState.Open;
    }

    /// <summary>
    /// Compares the vectors one component at a time with Mathf.Approximately and stops at the first
    /// mismatch, so (1, 2, 3) and (1, 2.5, 3) return false without checking z.
    /// </summary>
    public virtual bool Equals(Vector3 v1, Vector3 v2)
    {
        bool result = Mathf.Approximately(v1.x, v2.x);

        if (result)
        {
            result = Mathf.Approximately(v1.y, v2.y);
        }

        if (result)
        {
            result = Mathf.Approximately(v1.z, v2.z);
        }

        return result;
    }

    /// <summary>
    /// dir is 1 to open and -1 to close, and it flips the Euler offset about RotateAxis. An
    /// assigned open or close clip replaces the computed duration, so the swing lasts exactly as
    /// long as its sound.
    /// </summary>
    public virtual IEnumerator Rotate(float dir)
    {
        // Helps to wait for the helm hatch handle rotation to complete before sequence can continue
        if ( handle ) 
        {
            yield return StartCoroutine( handle.Rotate( 15f ) );
        }

        float duration = Mathf.Clamp(Speed / RotateDegrees * 2.5f, 1f, 15f);

        if (dir > 0)
        {
            if (OpenSound) duration = OpenSound.length;
        }
        else
        {
            if (CloseSound) duration = CloseSound.length;
        }

        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Quaternion startRotation = _transform.rotation;
        Quaternion endRotation = _transform.rotation * Quaternion.Euler(RotateDegrees * RotateAxis * dir);

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime; // Find the difference in time between the start time and current time.
            amount = timeDiff / duration; // Divide the difference in time by the total time to get decimal % time.
            // Smootherstep 6t⁵ − 15t⁴ + 10t³ eases in and out. For example t = 0.25 gives about
            // 0.10 and t = 0.5 gives 0.5. On the final frame t can pass 1, but Quaternion.Lerp
            // clamps its input, so the door ends exactly at endRotation.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            _transform.rotation = Quaternion.Lerp(startRotation, endRotation, amount);

            yield return null;
        }
    }

    /// <summary>
    /// Slides t over 0.3 s to the local position loc with the same easing as Rotate. Vector3.Lerp
    /// clamps, so the last frame lands exactly on loc.
    /// </summary>
    IEnumerator HandlePrepareOpenPosition(Transform t, Vector3 loc)
    {
        float duration = 0.3f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;

        Vector3 startPosition = t.localPosition;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime; // Find the difference in time between the start time and current time.
            amount = timeDiff / duration; // Divide the difference in time by the total time to get decimal % time.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            t.localPosition = Vector3.Lerp(startPosition, loc, amount);

            yield return null;
        }
    }

    /// <summary>
    /// Pins the player to the position captured at the start. After each check it waits 0.1 s and
    /// keeps pinning only while less than 1 s has passed since PlayerManager's last spawn-point
    /// time. If that time is already older than 1 s, the loop ends on its first pass.
    /// </summary>
    public virtual IEnumerator HoldUntilSceneChange(Transform player)
    {
        Vector3 pos = player.position;

        while (true)
        {
            player.position = pos;

            if (Time.time - playerManager.GetLastTimeToSpawnPoint() > 1f)
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// busy is set before the first yield, so Activate and the polling in Update cannot start a
    /// second toggle while the door opens. The inclusive culling areas are shown before the door
    /// moves, so they are visible during the swing.
    /// </summary>
    public virtual IEnumerator OpenDoor()
    {
        isOpening = true;
        busy = true;
        doorState = DoorState.Opening;

        if (!String.IsNullOrEmpty(PreOpenPDK) && !gameDataManager.HasPlayerDataValue(PreOpenPDK))
        {
            gameDataManager.SetPlayerData(PreOpenPDK, true);
        }

        if (InclusiveCullingAreas != null)
        {
            foreach (CullingArea ca in InclusiveCullingAreas)
            {
                ca.SetCullingAreaState(CullingAreaState.Show);
            }
        }

        if (clampLightShadowRenderCheck) StartCoroutine(clampLightShadowRenderCheck.StartFlicker(UnityEngine.Random.Range(0.6f, 0.9f), true));
        audioFilterManager.HandleAudioFiltering(this); // For door

        // Play open sound at the same time as the load screen's sound
        if (LoadSceneDoorAudio)
        {
            StartCoroutine(LoadSceneDoorAudio.PlaySceneChangeAudio());
        }
        else
        {
            doorAudio.clip = OpenSound;
            doorAudio.Play();
        }

        // Freeze the player immediately
        if (!string.IsNullOrEmpty(LoadSceneOnOpen))
        {
            playerManager.FreezeKeyboard();
            ((Rigidbody)player.GetComponent(typeof(Rigidbody))).isKinematic = true;
            StartCoroutine(HoldUntilSceneChange(player));
        }

        // Do the decompresion open sequence
        if (PrepareOpenPosition != null)
        {
            // Fake decompression sound
            if (doorDecompressionAudio != null)
            {
                doorDecompressionAudio.Play();
            }

            // Play particles
            if (DoorDecompressionParticlesSystems != null && DoorDecompressionParticlesSystems.Length > 0)
            {
                foreach (ParticleSystem ps in DoorDecompressionParticlesSystems)
                {
                    ps.Play();
                }
            }

            yield return StartCoroutine(HandlePrepareOpenPosition(_transform, PrepareOpenPosition.localPosition));
        }

        yield return StartCoroutine(Rotate(1f));

        busy = false;
        isOpen = true;
        isOpening = false;
        doorState = DoorState.Open;

        // A scene-exit open does not save the door as open or set the Activatable. It passes the
        // spawn point name to SceneManagerHelper and fades to black for 1 s before loading.
        if (!String.IsNullOrEmpty(LoadSceneOnOpen))
        {
            SceneManagerHelper.CustomSceneSpawnPointName = CustomSceneSpawnPointName;
            SceneManagerHelper sceneManagerHelper = (SceneManagerHelper)player.GetComponent(typeof(SceneManagerHelper));
            // Fade out before loading the new scene
            yield return StartCoroutine(visualTransition.FadeOut(1f, true, VisualTransitionColor.Black));
            sceneManagerHelper.LoadLevel(LoadSceneOnOpen);
        }
        else
        {
            gameDataManager.SetData(_transform.gameObject, true);
            activatable.SetActivated(true);
        }

        if (!String.IsNullOrEmpty(PostOpenPDK))
        {
            StartCoroutine(WaitPostOpenPDK());
        }

        playerVocalAudio.PlayVocalAudioType(OnOpenPlayerVocalAudio);
    }

    /// <summary>
    /// Does nothing if the key already exists. Otherwise it sets the key after PostOpenPDKWait
    /// seconds, independently of the rest of OpenDoor.
    /// </summary>
    public virtual IEnumerator WaitPostOpenPDK()
    {
        if (gameDataManager.HasPlayerDataKey(PostOpenPDK))
        {
            yield break;
        }

        yield return new WaitForSeconds(PostOpenPDKWait);
        gameDataManager.SetPlayerData(PostOpenPDK, true);
    }

    public virtual void SetPlayer(Transform player)
    {
    }

    /// <summary>
    /// Truncates each component toward zero, so (0.7, -1.2, 1) becomes (0, -1, 1). The result is
    /// not scaled to unit length.
    /// </summary>
    public virtual Vector3 Normalize(Vector3 v)
    {
        int x = (int)v.x;
        int y = (int)v.y;
        int z = (int)v.z;

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// With KeepOpenAfterUnlock set, closing only plays StuckSound through the door source. The
    /// door stays open and busy is never touched.
    /// </summary>
    public virtual IEnumerator CloseDoor()
    {
        if (KeepOpenAfterUnlock)
        {
            doorAudio.clip = StuckSound;
            doorAudio.Play();
            yield break;
        }

        busy = true;
        doorState = DoorState.Closing;

        // Make sure there are no artefacts from previous flicker that made lights stay on
        if (clampLightShadowRenderCheck) clampLightShadowRenderCheck.TurnOff();

        doorAudio.clip = CloseSound;
        doorAudio.Play();

        // Both branches rotate the same way. The first close also clears DoStartOpen.
        if (DoStartOpen)
        {
            yield return StartCoroutine(Rotate(-1f));
            DoStartOpen = false;
        }
        else
        {
            yield return StartCoroutine(Rotate(-1f));
        }

        // Undoes the decompression slide after the rotation, moving the door back to the local
        // position saved in Awake.
        if (PrepareOpenPosition != null) yield return StartCoroutine(HandlePrepareOpenPosition(_transform, originalPosition));

        // Close sound
        if (LockSound)
        {
            lockAudio.clip = LockSound;
            lockAudio.Play();

            if (doorAudio.isPlaying) doorAudio.Stop();
        }

        if (InclusiveCullingAreas != null)
        {
            // Areas are hidden only when a paired DualDoor is assigned and closed. With no
            // DualDoor, a close leaves them shown.
            if (DualDoor && !DualDoor.IsOpen())
            {
                foreach (CullingArea ca in InclusiveCullingAreas)
                {
                    ca.SetCullingAreaState(CullingAreaState.Hide);
                }
            }
        }

        audioFilterManager.HandleAudioFiltering(this); // For door

        busy = false;
        isOpen = false;
        doorState = DoorState.Closed;

        // Saves the closed state and clears the Activatable, matching the pair of calls OpenDoor
        // makes on a non-scene open.
        gameDataManager.SetData(_transform.gameObject, false);
        activatable.SetActivated(false);
    }

    public virtual DoorState GetDoorState()
    {
        return doorState;
    }

    /// <summary>
    /// Moves the door to the built-in Ignore Raycast layer, which Physics raycasts using the
    /// default mask skip.
    /// </summary>
    public virtual void Deactivate()
    {
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast") ;
    }
}
