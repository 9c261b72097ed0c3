/*
 * Holds settings for one spawn point and plays its spawn sequence when HandleSpawn is started.
 * Awake resolves the player's components and, when DoBlink is set, two eyelid panels under a
 * BlinkCanvas child. HandleSpawn can focus the camera through an FOVCameraPositions child, trigger
 * a color LUT zone, enable a dizzy effect and close menus. It then holds for HoldSpawnDuration,
 * plays a vocal, runs BlinkCount blink cycles and unfocuses. It marks itself done so later calls
 * return at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawnPointConfiguration : MonoBehaviour
{
    public float HoldSpawnDuration = 2.5f;
    public PlayerVocalAudioType PlayerVocal;

    public bool DoBlink;
    public float BlinkDistance = 550;
    public float BlinkDuration = 0.76f;
    public int BlinkCount = 3;

    public bool DoDizzy;

    public ColorLUTZone SpawnColorLUTZone;

    private Transform _transform;
    private Transform fovPositions;
    private PlayerManager playerManager;
    private Transform player;
    private PlayerVocalAudio playerVocalAudio;
    private PlayerImageEffects playerImageEffects;
    private MenuUIHandler menuUIHandler;
    private RectTransform blinkTopEye;
    private RectTransform blinkBottomEye;
    private bool handledBlink = false;

    public virtual void Awake ()
    {
        _transform = transform;

        fovPositions = _transform.Find ("FOVCameraPositions");
        player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof (Transform));
        playerManager = (PlayerManager)player.GetComponent (typeof (PlayerManager));
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerImageEffects = playerManager.GetPlayerImageEffects ();
        menuUIHandler = playerManager.GetMenuUIHandler ();

        // The panels are resolved only when DoBlink is set and the canvas exists; otherwise they
        // stay null and every blink step is skipped.
        if (DoBlink && _transform.Find("BlinkCanvas")) {
            blinkTopEye = (RectTransform)_transform.Find("BlinkCanvas").Find("Panel/TopEye").GetComponent(typeof(RectTransform));
            blinkBottomEye = (RectTransform)_transform.Find("BlinkCanvas").Find("Panel/BottomEye").GetComponent(typeof(RectTransform));
        }
    }

    public virtual void Start () { }

    // Run the spawn handler
    public virtual IEnumerator HandleSpawn ()
    {
        if (!handledBlink) {
            // Focus on fov if there are any, then finish moving
            if (fovPositions) { yield return StartCoroutine (playerManager.FocusOnTerminal (_transform, null, 0.01f)); };
            
            // Trigger color LUT zone, if there is any;
            if (SpawnColorLUTZone) SpawnColorLUTZone.TriggerColorLUTZone ();
            
            // Dizzy hud effect
            if (DoDizzy) playerImageEffects.EnableDizzyEffect ();
            
            // Close the previous menu if there is any left over 
            menuUIHandler.CloseMenu ();

            // Blink while waiting until hold duration ends
            if (DoBlink && blinkTopEye && blinkBottomEye) {
                // The blink effect spans the hold plus the eyelid moves, two BlinkDuration moves
                // per cycle; the defaults give 2.5 + 0.76 × 3 × 2 = 7.06 seconds, without the
                // short random pauses.
                StartCoroutine (playerImageEffects.StartBlinkModifications (HoldSpawnDuration + (BlinkDuration * BlinkCount * 2)));
            }

            yield return new WaitForSeconds (HoldSpawnDuration);

            // Play the vocal, start the blinking and stop the FOV
            if (PlayerVocal != PlayerVocalAudioType.None) playerVocalAudio.PlayVocalAudioType(PlayerVocal);
            if (DoBlink && blinkTopEye && blinkBottomEye) StartCoroutine (HandleBlinking ());
            // The unfocus is awaited so the dizzy effect is turned off only after the camera has
            // returned.
            if (fovPositions) yield return StartCoroutine (playerManager.UnfocusOnTerminal (3f));

            // Disable this hud effect
            if (DoDizzy) playerImageEffects.DisableDizzyEffect ();

            // Makes later calls to HandleSpawn return without doing anything.
            handledBlink = true;
        }
    }

    public virtual IEnumerator HandleBlinking ()
    {
        // Each cycle moves the bottom lid up and the top lid down together, then reverses them;
        // because every move is relative to the current position, each cycle ends where it began.
        for (int i = 0; i < BlinkCount; i++) {
            // Open up top and close bottom
            StartCoroutine (Blink (blinkBottomEye, Vector3.up));
            yield return StartCoroutine (Blink (blinkTopEye, Vector3.up * -1));

            StartCoroutine (Blink (blinkTopEye, Vector3.up));
            yield return StartCoroutine (Blink (blinkBottomEye, Vector3.up * -1));

            // Wait
            yield return new WaitForSeconds (Random.Range (0.10f, 0.25f));
        }
    }

    /// <summary>
    /// Moves the panel BlinkDistance along direction over BlinkDuration, eased by the smootherstep
    /// curve 6t^5 − 15t^4 + 10t^3.
    /// </summary>
    public virtual IEnumerator Blink (RectTransform blinkEye, Vector3 direction)
    {
        float duration = BlinkDuration;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount;

        Vector3 start = blinkEye.position;
        Vector3 end = (blinkEye.position + (direction * BlinkDistance));

        // translate the eye from center to point
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // At t = 0.25 this gives about 0.104 and at t = 0.5 exactly 0.5, so motion is slow at
            // both ends and fastest in the middle.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            blinkEye.position = Vector3.Lerp (start, end, amount);

            yield return null;
        }
    }

    public virtual void OnDrawGizmos ()
    {
        // Draws a distance-scaled icon in the editor view at the spawn point.
        Gizmos.DrawIcon (transform.position, "SpawnPointConfiguration.png", true);
    }
}
