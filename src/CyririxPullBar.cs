/*
 * Moves the player along a pull bar in two timed phases, driven by a small state machine. Activate
 * is accepted only in the None state; it picks the force sign and enters Grab. Update then draws
 * the player toward a fixed alignment point for AlignmentDuration seconds and switches to Pull.
 * FixedUpdate then pushes the player's rigidbody along ActivateOnAxis for ForceDuration seconds
 * before returning to None, with doPull gating both phases.
 */
using System.Collections;
using UnityEngine;
using System;
using Boo.Lang;


[Serializable]
public class CyririxPullBar : MonoBehaviour
{
    public Vector3 ActivateOnAxis;

    public AudioClip GrabSound;

    public float Force;

    public float ForceDuration;

    public Vector3 GlobalAlignmentPosition;

    public float AlignmentSpeed;

    public float AlignmentDuration;

    private Transform _transform;

    private Vector3 alignmentPosition;

    private Rigidbody playerRigidbody;

    private Transform player;

    private AudioSource barAudio;

    private PullBarState barState;

    private bool doPull;

    private float counter;

    private float mod;

    private float alignmentCounter;

    public CyririxPullBar()
    {
        ActivateOnAxis = Vector3.up;
        Force = 1f;
        ForceDuration = 2.5f;
        GlobalAlignmentPosition = new Vector3(1, 0, 0);
        AlignmentSpeed = 1.5f;
        AlignmentDuration = 1.5f;
        barState = PullBarState.None;
    }

    public virtual void Awake()
    {
        _transform = transform;
        // A fixed world point taken once here, so moving the bar afterwards does not move it.
        alignmentPosition = _transform.position + GlobalAlignmentPosition;
        player = (Transform)GameObject.FindWithTag(("Player")).GetComponent(typeof(Transform));
        playerRigidbody = (Rigidbody)player.GetComponent(typeof(Rigidbody));
        AudioManager audioManager = AudioManager.GetInstance();
        barAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, ("_bar"));
    }

    public virtual IEnumerator Activate()
    {
        if (barState == PullBarState.None)
        {
            if (IsAddForcePositive())
                mod = 1f;
            else
                mod = -1f;
            barState = PullBarState.Grab;
            doPull = true;
            barAudio.clip = GrabSound;
            barAudio.Play();
        }
        yield return null;
    }

    public virtual void FixedUpdate()
    {
        if (doPull)
            if (barState == PullBarState.Pull)
            {
                if (counter < ForceDuration)
                    playerRigidbody.AddForce(ActivateOnAxis * Force * mod);
                else if (counter > ForceDuration)
                {
                    counter = 0;
                    doPull = false;
                    barState = PullBarState.None;
                }
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so counter measures
                // physics time.
                counter += Time.deltaTime;
            }
    }

    public virtual void Update()
    {
        if (doPull)
            if (barState == PullBarState.Grab)
            {
                if (alignmentCounter < AlignmentDuration)
                    player.position = Vector3.Lerp(player.position, alignmentPosition, UnityEngine.Time.deltaTime * AlignmentSpeed);
                else if (alignmentCounter > AlignmentDuration)
                {
                    barState = PullBarState.Pull;
                    alignmentCounter = 0;
                    barAudio.clip = GrabSound;
                    barAudio.Play();
                }
                alignmentCounter += Time.deltaTime;
            }
    }

    public virtual bool IsAddForcePositive()
    {
        // Checks y first, then x, then z, and uses only the first non-zero component of the axis.
        // The result is true (mod +1) when the bar's coordinate on that axis is at least the
        // player's, so with the default up axis the force pulls toward the bar; an all-zero axis
        // also gives true.
        return ((ActivateOnAxis.y == 0 ? ActivateOnAxis.x == 0 ? ActivateOnAxis.z == 0 ? true : (_transform.position.z < player.position.z ? false : true) : (_transform.position.x < player.position.x ? false : true) : (_transform.position.y < player.position.y ? false : true)));
    }

    public virtual void Main()
    {
    }
}
