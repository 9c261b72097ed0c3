/*
 * Makes a trigger volume act as a low-gravity zone with a flickering light and a fading sound.
 * Roughly every half second, Update picks new random targets for light intensity, gravity scale
 * and sound volume, then eases toward them each frame; while the player is inside and handled, it
 * also samples two input axes. The trigger callbacks maintain a list of overlapping cullees and a
 * flag that records whether the player is inside. FixedUpdate pushes every listed rigidbody
 * against gravity and steers the player's body by the sampled axes. Entering the zone starts
 * coroutines that show a hint, change the walker's speed modifier and apply periodic radiation
 * damage until the player leaves.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SovitenZone : MonoBehaviour
{
    [Tooltip("A sound to play before the apparition event happens")]
    public AudioSource SovitenSoundFX;
    
    [Tooltip("Used by ProcessedSoviten to play when spawning this thing")]
    public AudioClip SovitenSpawnSoundFX;

    public float LightIntensityModifier = 8;
    
    public float AntiGravityForceModifier = 5;

    [Tooltip("When the player lets go of control, favor a vertical velocity")]
    public float DefaultVerticalVelocity = 1.5f;
    
    [Tooltip("How fast should the zone correct to zero velocity for the player if the player doesn't move")]
    public float SovitenZoneZeroGCorrectionModifier = 10;

    Transform _transform;
    Light _light;
    GameDataManager gameDataManager;
    PlayerAttributes playerAttributes;
    PlayerAttributesFeedback playerAttributesFeedback;
    Transform player;
    PlayerImageEffects playerImageEffects;
    PhysicsFPSWalker physicsFPSWalker;
    PlayerEventManager playerEventManager;
    PlayerVocalAudio playerVocalAudio;
    PlayerManager playerManager;
    Collider playerCollider;
    Rewired.Player replayer;
    Transform playerCameraTransform;
    PlayerHelmet playerHelmet;
    AudioManager audioManager;
    CullingManager cullingManager;
    GameDataSerializable gameDataSerializable;
    float defaultVolume;
    /// <summary>
    /// Timer pair for the random re-targeting in Update: counter accumulates deltaTime and, once it
    /// passes counterMax, resets, and counterMax is redrawn between 0.501 and 0.611 seconds.
    /// </summary>
    float counterMax = 0.5f;
    float counter;
    float targetLightIntensity = 1.0f;
    float targetVolume = 1.0f;
    bool isHandlingJumpForce = false;
    float vertical;
    float horizontal;
    /// <summary>
    /// Cullees currently overlapping the trigger; FixedUpdate applies anti-gravity to all of their
    /// rigidbodies.
    /// </summary>
    List<Cullee> antiGravities = new List<Cullee>();
    bool isPlayerInZone = false;
    bool isHandlingRadiation = false;
    /// <summary>
    /// Multiplier on Physics.gravity that is kept negative so the force opposes gravity; at -1.03
    /// it cancels gravity and adds 3% net lift, and Update redraws it between -1.01 and -1.03.
    /// </summary>
    float targetGravity = -1.030f;
    /// <summary>
    /// True while HandlePlayerInZone runs; it gates input sampling, player forces, sound and
    /// radiation, and it keeps a second HandlePlayerInZone from starting.
    /// </summary>
    bool isHandling = false;

    public virtual void Awake ()
    {
        _transform = transform;

        _light = (Light)_transform.GetComponentInChildren (typeof (Light));
        gameDataManager = GameDataManager.GetInstance ();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent (typeof (GameDataSerializable));

        player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof (Transform));
        playerManager = (PlayerManager)player.GetComponent (typeof (PlayerManager));
        replayer = ReInput.players.GetPlayer (0);
        playerAttributes = playerManager.GetPlayerAttributes ();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
        playerImageEffects = playerManager.GetPlayerImageEffects ();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker ();
        playerEventManager = playerManager.GetPlayerEventManager ();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerCollider = playerManager.GetPlayerCollider ();
        playerCameraTransform = playerManager.GetPlayerCameraTransform ();
        playerHelmet = playerManager.GetPlayerHelmet ();
        cullingManager = (CullingManager)GameObject.Find ("CullingManager").GetComponent (typeof (CullingManager));
        audioManager = AudioManager.GetInstance ();

        // Stored so Update can fade back up to the inspector volume after restarting playback at
        // 0.01.
        defaultVolume = SovitenSoundFX.volume;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    // Called when a new scene is loaded
    public virtual void OnSceneLoaded (Scene loadedScene, LoadSceneMode mode)
    {
        // On these scenes the handler unsubscribes itself, yet it still refreshes the reference
        // below for this load.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        var cullingManagerGO = GameObject.Find("CullingManager");
        // The lookup is guarded, so a scene without a CullingManager keeps the previous reference.
        if (cullingManagerGO) cullingManager = (CullingManager)cullingManagerGO.GetComponent(typeof(CullingManager));
    }

    // Play Spawn Sound FX
    public virtual void PlaySpawnSoundFX () 
    {
        if (SovitenSpawnSoundFX) {
            Debug.Log("SovitenZone: playing spawn sound fx");
            SovitenSoundFX.PlayOneShot (SovitenSpawnSoundFX, 1.5f);
        }
    }

    // Update is called once per frame
    public virtual void Update ()
    {
        if (counter > counterMax) {
            counter = 0;
            counterMax = UnityEngine.Random.Range (0.501f, 0.611f);
            targetLightIntensity = UnityEngine.Random.Range (0.30f, 1f);
            targetGravity = UnityEngine.Random.Range (1.01f, 1.03f) * -1;

            // The sound fades in only while the player is inside and handled; restarting at 0.01
            // lets the Lerp below ramp it toward defaultVolume, and otherwise the target is 0.
            if (isPlayerInZone && isHandling) {
                targetVolume = defaultVolume;
                if (!SovitenSoundFX.isPlaying) {
                    SovitenSoundFX.volume = 0.01f;
                    SovitenSoundFX.Play ();
                }
            } else {
                targetVolume = 0;
            }

            // Playback stops once the faded volume counts as zero, which is checked only on
            // re-target ticks.
            if (SovitenSoundFX.isPlaying && Mathf.Approximately (SovitenSoundFX.volume, 0))
                SovitenSoundFX.Stop ();
        }
        counter += Time.deltaTime;

        // Frame-based easing: with LightIntensityModifier 8 at 60 fps, each frame closes about 13%
        // of the gap to the target, while the volume, using deltaTime alone, closes about 1.7%.
        _light.intensity = Mathf.Lerp (_light.intensity, targetLightIntensity, Time.deltaTime * LightIntensityModifier);
        SovitenSoundFX.volume = Mathf.Lerp (SovitenSoundFX.volume, targetVolume, Time.deltaTime);

        if (isHandling && isPlayerInZone) {
            // The axes are cached here and consumed in FixedUpdate.
            vertical = replayer.GetAxis (2);
            horizontal = replayer.GetAxis (3);

            // The isHandlingJumpForce flag limits this impulse to one per second.
            if (replayer.GetButtonDown (10) && !isHandlingJumpForce)
                StartCoroutine (HandleJumpForce ());
        }
    }

    // Handles force amount when player jumps
    public virtual IEnumerator HandleJumpForce ()
    {
        isHandlingJumpForce = true;

        // Impulse mode applies AntiGravityForceModifier (5 by default) straight up, independent of
        // frame time.
        physicsFPSWalker.GetRigidbody ().AddForce (Vector3.up * AntiGravityForceModifier, ForceMode.Impulse);
        yield return new WaitForSeconds (1f);

        isHandlingJumpForce = false;
    }
    
    public virtual void OnTriggerEnter (Collider col)
    {
        // A cullee is added only once, so several of its colliders entering do not duplicate it in
        // the list.
        var cullee = cullingManager.GetCullee (col);
        if (cullee && !antiGravities.Contains (cullee))
            antiGravities.Add (cullee);

        if (col == playerCollider) {
            isPlayerInZone = true;
            playerManager.SetInSovitenZone (true);
            // HandlePlayerInZone must start first: it sets isHandling before its first yield, and
            // the loop in HandleRadiation ends at once if isHandling is false.
            if (!isHandling) StartCoroutine (HandlePlayerInZone ());
            if (!isHandlingRadiation) StartCoroutine (HandleRadiation ());
        }
    }

    public virtual void OnTriggerExit (Collider col)
    {
        var cullee = cullingManager.GetCullee (col);
        if (cullee && antiGravities.Contains (cullee)) 
            antiGravities.Remove (cullee);

        if (col == playerCollider) {
            // Clearing this flag is what ends HandlePlayerInZone and HandleRadiation, and it also
            // stops input sampling and player forces.
            isPlayerInZone = false;
            playerManager.SetInSovitenZone (false);
        }
    }

    public virtual IEnumerator HandleRadiation ()
    {
        isHandlingRadiation = true;

        while (isHandling && isPlayerInZone) {
            // This deals 2.5 damage every 4.5 to 5.5 seconds; the condition is rechecked after the
            // wait, so leaving mid-wait deals no damage.
            yield return new WaitForSeconds (Random.Range (4.5f, 5.5f));

            // keep taking radiation damage while in the soviten zone
            if (isHandling && isPlayerInZone)
                playerAttributesFeedback.ApplyRadiationDamage (2.5f);
        }

        isHandlingRadiation = false;
    }

    // Update is called once per frame (Physics)
    public virtual void FixedUpdate ()
    {
        foreach (var antiGravity in antiGravities)
        {
            // One random torque is drawn per cullee each physics step and shared by all of its
            // rigidbodies.
            var randomImpulse = new Vector3(Random.Range(-1.1f, 1.1f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
            if (antiGravity.GetRigidbodies() != null)
            {
                for (int i = 0, count = antiGravity.GetRigidbodies().Length; i < count; ++i)
                {
                    // Acceleration mode ignores mass, so gravity times -1.01 to -1.03 gives every
                    // body the same 1–3% net upward lift.
                    antiGravity.GetRigidbodies()[i].AddForce(Physics.gravity * targetGravity, ForceMode.Acceleration);
                    antiGravity.GetRigidbodies()[i].AddTorque(randomImpulse);
                }
            }
        }

        if (isHandling && isPlayerInZone) {
            // Scaling by mass gives the player the same net acceleration as the cullees under the
            // default force mode.
            physicsFPSWalker.GetRigidbody().AddForce(Physics.gravity * targetGravity * physicsFPSWalker.GetRigidbody().mass);    
            // With no input, the velocity eases toward a slow upward drift; with a 0.02 s fixed
            // step and modifier 10, each step closes 20% of the gap.
            if (horizontal == 0 && vertical == 0)
                physicsFPSWalker.GetRigidbody().velocity = Vector3.Lerp(physicsFPSWalker.GetRigidbody().velocity, new Vector3(0, DefaultVerticalVelocity, 0), Time.fixedDeltaTime * SovitenZoneZeroGCorrectionModifier);
            else
                physicsFPSWalker.GetRigidbody().AddForce(playerCameraTransform.TransformDirection(new Vector3(horizontal * AntiGravityForceModifier, 0, vertical * AntiGravityForceModifier)));
        }
    }

    public virtual IEnumerator HandlePlayerInZone ()
    {
        isHandling = true;
        var ct = new ConsoleText ("Use your controls to maneuver around", "soviten_zone", ConsoleTextSound.None);
        StartCoroutine( playerHelmet.SetLeftConsoleText (ct, 3.5f)); 
        // The walker's event speed modifier stays at 0.25 until the player has left.
        physicsFPSWalker.SetEventSpeedModifier (0.25f);

        // Polled once a second, so the reset can lag the exit by up to a second, and a re-entry
        // within that second keeps this coroutine running instead of starting a new one.
        while (isPlayerInZone) {
            yield return new WaitForSeconds (1f);
        }

        physicsFPSWalker.ResetEventSpeedModifier ();
        isHandling = false;
    }
}
