/*
 * Moves a med unit between its resting position and EndPosition while playing movement audio,
 * particles and robotic speech. Update polls the game data store every 1.5 seconds and can start
 * one of two coroutines. A diagnostic run goes out and back when the "medunit_diagnostic_test"
 * flag is true. A paid recovery runs when the player's "is_dead" flag is set. Each coroutine sets
 * its own busy flag so polling cannot start it twice, and it clears its triggering data flag
 * before releasing that busy flag.
 */
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;
using System.Collections;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;
using System.Collections.Generic;

[System.Serializable]
public class MedUnitScanner : MonoBehaviour
{
    /// <summary>
    /// Far point of the diagnostic trip; the recovery starts its slide from here.
    /// </summary>
    public Transform EndPosition;
    public AudioClip MovementSound;
    public AudioClip TurnaroundSound;
    public ParticleSystem TRUParticles;
    /// <summary>
    /// Assigned only when TRUParticles is set, and used only inside the same check.
    /// </summary>
    private AudioSource truSoundFX;
    private Transform _transform;
    private AudioSource medUnitAudio;
    private RoboticVoice roboticVoice;
    private GameDataManager gameDataManager;
    private bool isRunningTest = false;
    /// <summary>
    /// Seconds since the last poll; Update resets it to 0 once it passes 1.5.
    /// </summary>
    private float usageTime = 0f;
    private bool isRecovering = false;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Start()
    {
        roboticVoice = (RoboticVoice) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));
        AudioManager audioMan = AudioManager.GetInstance();
        // Shared source for speech, movement loops and the turnaround sound; each coroutine step
        // reassigns clip and loop before playing.
        medUnitAudio = audioMan.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, '_' + "medunit");
        medUnitAudio.minDistance = 2f;
        medUnitAudio.priority = 5;

        if (TRUParticles) { // set parameters for tru recovery process
            truSoundFX = (AudioSource) TRUParticles.transform.GetComponent(typeof(AudioSource));
            TRUParticles.Stop();
        }
    }

    public virtual void Update()
    {
        bool expected = true;
        // The poll runs on the first frame usageTime exceeds 1.5, so the real interval is about
        // 1.5 seconds plus one frame.
        if(usageTime > 1.5f) { // update every 1.5 seconds - checking this every frame can be a performance hit
            usageTime = 0;
            // boolean flags to determine action to take
            if(!isRunningTest && gameDataManager.HasData("medunit_diagnostic_test") && gameDataManager.GetData("medunit_diagnostic_test", false) == expected) {
                // run diagnostic test
                StartCoroutine(RunDiagnosticTest());
            }
            // This check is independent of the diagnostic check, so both coroutines can be started
            // from the same poll.
            if(!isRecovering && gameDataManager.GetPlayerData("is_dead", false)) {
                // run backup recovery
                StartCoroutine(HandleRecoveryUsage());
            }
        }
        usageTime += Time.deltaTime;
    }
    
    public virtual IEnumerator HandleRecoveryUsage()
    {
        isRecovering = true;
        Transform player = GameObject.FindWithTag("Player").transform;
        PlayerAttributes playerAttributes = (PlayerAttributes) player.GetComponent(typeof(PlayerAttributes));
        PlayerAttributesFeedback playerAttributesFeedback = (PlayerAttributesFeedback) player.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback));
        PlayerImageEffects playerImageEffects = (PlayerImageEffects) playerAttributesFeedback.GetComponent(typeof(PlayerImageEffects));
        Person person = (Person) player.GetComponent(typeof(Person)); // recovery process costs 750,000

        // The 750,000 charge is taken at the start, before any movement.
        person.SubtractLocalCurrency(750000);
        float duration = 4.5f;
        float startTime = Time.time;
        float amount = default(float);
        float timeDiff = Time.time - startTime;
        Vector3 startPos = _transform.position;
        medUnitAudio.clip = MovementSound;
        medUnitAudio.loop = true;
        medUnitAudio.Play();
        if (TRUParticles) {
            truSoundFX.Play();
            TRUParticles.Play();
        }
        // On the last pass timeDiff can exceed duration, so amount goes past 1; Mathf.SmoothStep
        // clamps its input, so the unit lands exactly on the target.
        while(timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff/duration;
            // Quintic ease t³(6t²−15t+10), which is then eased again by SmoothStep; at t = 0.5
            // both give 0.5, and at t = 0.25 the quintic gives about 0.104.
            amount = amount*amount*amount*(amount*(6.0f * amount - 15.0f) + 10.0f);
            // Lerps from EndPosition back to startPos, so the unit snaps to EndPosition on the
            // first frame and then slides home.
            _transform.position = Vector3.Lerp(EndPosition.position, startPos, Mathf.SmoothStep(0, 1, amount));
            yield return null; // wait for frame refresh
        }
        yield return new WaitForSeconds(0.1f); // delay in backup recovery process
        // reset attributes, etc.
        playerImageEffects.UnlockTonemapping();
        playerAttributes.RecoverFromDeath();
        // Waits for the feedback coroutine to finish before the completion speech is queued.
        yield return StartCoroutine(playerAttributesFeedback.RecoverFromDeath());

        medUnitAudio.loop = false;
        roboticVoice.PlaySpeech("TerminalRecoveryProcessComplete", medUnitAudio, true);
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(medUnitAudio));
        if (TRUParticles) {
            truSoundFX.Stop();
            TRUParticles.Stop();
        }
        // Clearing is_dead before isRecovering stops the next poll from charging and recovering
        // again.
        gameDataManager.SetPlayerData("is_dead", false);
        isRecovering = false;
    }
    
    public virtual IEnumerator RunDiagnosticTest()
    {
        isRunningTest = true;
        medUnitAudio.loop = false;
        roboticVoice.PlaySpeech("InitiatingDiagnosticTest", medUnitAudio, true);
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(medUnitAudio));
        medUnitAudio.clip = MovementSound;
        medUnitAudio.loop = true;
        medUnitAudio.Play();
        if (TRUParticles) {
            truSoundFX.Play();
            TRUParticles.Play();
        }
        float duration = 4.5f;
        float startTime = Time.time;
        float amount = default(float);
        float timeDiff = Time.time - startTime;
        Vector3 startPos = _transform.position;
        while(timeDiff < duration) { // forward lerp
            timeDiff = Time.time - startTime;
            amount = timeDiff/duration;
            amount = amount*amount*amount*(amount*(6.0f * amount - 15.0f) + 10.0f);
            _transform.position = Vector3.Lerp(startPos, EndPosition.position, Mathf.SmoothStep(0, 1, amount));
            yield return null;
        }
        // insert delay in between lerps
        medUnitAudio.Stop();
        medUnitAudio.clip = TurnaroundSound;
        medUnitAudio.loop = false;
        medUnitAudio.Play();
        // The return trip waits for the one-shot turnaround clip to end.
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(medUnitAudio));
        medUnitAudio.clip = MovementSound;
        medUnitAudio.loop = true;
        medUnitAudio.Play();
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        // The return leg uses only Mathf.SmoothStep without the quintic step, so its easing
        // differs from the outward leg.
        while(timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff/duration;
            _transform.position = Vector3.Lerp(EndPosition.position, startPos, Mathf.SmoothStep(0, 1, amount));
            yield return null;
        }
        medUnitAudio.Stop();
        yield return new WaitForSeconds(0.3f);
        medUnitAudio.loop = false;
        roboticVoice.PlaySpeech("DiagnosticTestComplete", medUnitAudio, true);
        // The flag is cleared before isRunningTest is reset, so the poll cannot restart the test.
        gameDataManager.SetData("medunit_diagnostic_test", false);
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(medUnitAudio));
        if (TRUParticles) { // stop TRU particle and sound components
            truSoundFX.Stop();
            TRUParticles.Stop();
        }
        isRunningTest = false;
        yield return new WaitForSeconds(0.5f);
        // Set half a second after the test ends; nothing in this class reads it.
        gameDataManager.SetPlayerData("why_no_tru_on_earth", true);
    }
}
