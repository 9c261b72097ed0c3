/*
 * Drives an orb the player arms and releases: once armed it beeps on a repeating interval, and
 * after being released and striking something other than the player it waits, plays a launch sound
 * and hovers above where it stood when hovering began. Start restores the released, hover,
 * deactivated and allow-hover flags stored in GameDataManager under this object's GUID, and the
 * setters write them back. Collisions or TriggerAllowHover start WaitToHover, FixedUpdate lifts
 * the body while IsHovering holds, and CorrectVelocity eases it to rest.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FloatingOrb : MonoBehaviour
{
    [Tooltip("The amount of time to wait before the object starts hovering after the first collision")]
    public float DetonationWaitTime = 2.5f;

    [Tooltip("The amount of force to apply to the object to launch it up to hovering position")]
    public float LaunchForce = 5.0f;

    [Tooltip("The sound to make when this thing launches up")]
    public AudioClip LaunchSound;

    [Tooltip("Sound to make when this thing is hovering or floating around")]
    public AudioClip FloatingSound;

    [Tooltip("The volume setting for the launching and floating sounds")]
    public float FloatingVolume = 0.5f;

    [Tooltip("The pitch for the launching and floating sounds")]
    public float FloatingPitch = 0.9f;

    [Tooltip("A constant beep type sound to help with the prediction of detonating")]
    public AudioClip DetonationSound;

    [Tooltip("Try to limit forces to this height from the time of detonation")]
    public float MaxHoverHeight = 3.0f;

    [Tooltip("If true this orb will already be in a released state")]
    public bool StartReleased = false;

    private Transform _transform;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private LayerMask ignoreLayer;

    private Vector3 detonatePosition;
    private bool deactivated = false;

    private Rigidbody _rigidbody;
    private AudioSource floatingAudio;
    private AudioSource detonationAudio;
    private bool playerActivated;
    private DoorStatusLight statusLight;

    /// <summary>
    /// Seconds since the last beep, compared with detonationCounterMax, which shrinks as the orb
    /// progresses: 2.0 while disarmed, 1.25 while armed, 0.5 once waiting to launch.
    /// </summary>
    private float detonationCounter;
    private float detonationCounterMax = 2.0f;

    private bool wasReleased = false;
    private bool doHover = false;
    private bool isWaitingToHover;
    private bool allowHover = true;
    private bool isCorrectingVelocity;

    public virtual void Awake()
    {
        _transform = this.transform;
        _rigidbody = _transform.GetComponent<Rigidbody>();
        gameDataSerializable = _transform.GetComponent<GameDataSerializable>();
        gameDataManager = GameDataManager.GetInstance();

        statusLight = _transform.GetComponentInChildren<DoorStatusLight>();

        Cullee cullee = _transform.GetComponent<Cullee>();

        AudioManager audioManager = AudioManager.GetInstance();

        floatingAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_floating", cullee);
        floatingAudio.volume = FloatingVolume;
        floatingAudio.pitch = FloatingPitch;

        detonationAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_detonation", cullee);
        detonationAudio.volume = 0.7f;
        detonationAudio.clip = DetonationSound;
    }

    public virtual bool IsPlayerActivated()
    {
        return playerActivated;
    }

    public virtual IEnumerator Activate()
    {
        // Each call flips the armed state, so a second call disarms the orb and restores the
        // 2-second beep interval.
        playerActivated = !playerActivated;

        if ( playerActivated )
        {
            if ( statusLight ) statusLight.SetWaiting();
            if ( !detonationAudio.isPlaying ) detonationAudio.Play();
            detonationCounterMax = 1.25f;
        }
        else
        {
            if ( statusLight ) statusLight.SetInactive();
            detonationCounterMax = 2.0f;
        }

        yield return null;
    }

    public virtual void Deactivate()
    {
        deactivated = true;
        // Stored under the GUID plus a suffix so Start can restore it; once set, IsHovering is
        // false and FixedUpdate stops lifting.
        gameDataManager.SetData(gameDataSerializable.GUID + "_deactivated", deactivated);

        floatingAudio.loop = false;
        floatingAudio.Stop();
        UpdateLayerIgnoreRaycast();
    }

    public virtual void Start()
    {
        // Each flag defaults to false when nothing is stored, so allowHover starts false here
        // despite its field initialiser.
        wasReleased = gameDataManager.GetData( gameDataSerializable.GUID + "_wasreleased", false );
        doHover = gameDataManager.GetData( gameDataSerializable.GUID + "_hover", false );
        deactivated = gameDataManager.GetData( gameDataSerializable.GUID + "_deactivated", false );
        allowHover = gameDataManager.GetData( gameDataSerializable.GUID + "_allow_hover", false );

        if ( statusLight ) statusLight.SetInactive();
        if ( deactivated ) UpdateLayerIgnoreRaycast();

        if ( StartReleased )
        {
            Released();
            doHover = true;
            allowHover = true;
            deactivated = false;
            playerActivated = true;

            UpdateLayerIgnoreRaycast();
        }

        // Hover height is measured from detonatePosition, so a restored hovering orb is anchored
        // wherever it now stands.
        if ( doHover ) detonatePosition = _transform.position;
    }

    public virtual void Update()
    {
        if ( playerActivated && !doHover )
        {
            // The beep replays only after the interval passes and the previous beep has finished;
            // ticking stops once the orb hovers.
            if ( detonationCounter > detonationCounterMax )
            {
                detonationCounter = 0;
                if ( !detonationAudio.isPlaying ) detonationAudio.Play();
            }
            detonationCounter += Time.deltaTime;
        }
    }

    public virtual void Released()
    {
        wasReleased = true;
        gameDataManager.SetData(gameDataSerializable.GUID + "_wasreleased", wasReleased);
    }

    public virtual bool WasReleased()
    {
        return wasReleased;
    }

    public virtual bool IsHovering()
    {
        return wasReleased && doHover && !deactivated;
    }

    public virtual void FixedUpdate()
    {
        if ( IsHovering() )
        {
            // The clamp makes any position below the detonation point count as 0, so lift still
            // applies there. Example: detonation at y=1, orb at y=3.5 gives 2.5, under the default
            // limit of 3, so it is pushed up; at y=4.2 it gives 3.2 and is eased down. At exactly
            // the limit neither branch runs.
            float heightFromDetonation = Mathf.Clamp( _transform.position.y - detonatePosition.y, 0, 100 );

            if ( heightFromDetonation >= 0 && heightFromDetonation < MaxHoverHeight )
            {
                // Opposes gravity scaled by LaunchForce (about 49 upward with default gravity and
                // LaunchForce 5), while horizontal velocity is blended toward zero by
                // fixedDeltaTime*3, 0.06 at a 0.02 step.
                _rigidbody.AddForce( ( Physics.gravity * -1.0f ) * LaunchForce );
                Vector3 velocity = new Vector3( 0, _rigidbody.velocity.y, 0 );
                _rigidbody.velocity = Vector3.Lerp( _rigidbody.velocity, velocity, Time.fixedDeltaTime * 3.0f );

                if ( !floatingAudio.isPlaying )
                {
                    floatingAudio.clip = FloatingSound;
                    floatingAudio.loop = true;
                    floatingAudio.Play();
                    // Happens when the floating loop starts, taking the airborne orb out of
                    // raycasts.
                    UpdateLayerIgnoreRaycast();
                }
            }
            else if ( heightFromDetonation > MaxHoverHeight )
            {
                // Eases velocity toward a slow 0.5 units-per-second fall so the orb sinks back
                // into range.
                Vector3 stop = new Vector3( 0, -0.5f, 0 );
                _rigidbody.velocity = Vector3.Lerp( _rigidbody.velocity, stop, Time.fixedDeltaTime * 3.0f );
            }
        }
    }

    private void UpdateLayerIgnoreRaycast() {
        int layer = LayerMask.NameToLayer("Ignore Raycast");
        _transform.gameObject.layer = layer;

        // GetComponentsInChildren includes the root's own Transform, so the whole hierarchy
        // changes layer.
        foreach (Transform ui in _transform.GetComponentsInChildren<Transform>()) {
            ui.gameObject.layer = layer;
        }
    }

    public virtual IEnumerator WaitToHover()
    {
        // Stops OnCollisionEnter from starting a second wait.
        isWaitingToHover = true;

        detonationCounterMax = 0.5f;

        if ( statusLight ) statusLight.SetInvalid();

        // With the default 2.5 s, launch and hovering start at 2.5 s and velocity easing at 3.75
        // s.
        yield return new WaitForSeconds( DetonationWaitTime );

        floatingAudio.clip = LaunchSound;
        floatingAudio.Play();
        floatingAudio.loop = false;
        doHover = true;
        gameDataManager.SetData(gameDataSerializable.GUID + "_hover", doHover);
        detonatePosition = _transform.position;

        yield return new WaitForSeconds( DetonationWaitTime * 0.5f );

        if ( !isCorrectingVelocity ) StartCoroutine( CorrectVelocity() );
        if ( statusLight ) statusLight.SetInactive();
    }

    public virtual void ResetAllowHover()
    {
        // Unlike TriggerAllowHover, this value is not persisted.
        allowHover = true;
    }

    public virtual void TriggerAllowHover( bool allow )
    {
        allowHover = allow;
        gameDataManager.SetData(gameDataSerializable.GUID + "_allow_hover", allowHover);

        // Passing null reuses the collision logic without a contact; the null check lets it pass
        // the player-tag test.
        if ( allowHover ) OnCollisionEnter(null);
    }

    public virtual bool GetAllowHover()
    {
        return allowHover;
    }

    public virtual void OnCollisionEnter( Collision col )
    {
        if ( !deactivated )
        if ( allowHover && playerActivated )
        if ( col == null || !col.contacts[0].otherCollider.CompareTag( "Player" ) )
        {
            // A released orb not yet hovering begins the delayed launch, a hovering one is
            // steadied, and the flags keep each coroutine from running twice.
            if ( wasReleased && !doHover && !isWaitingToHover ) StartCoroutine( WaitToHover() );
            if ( doHover && !isCorrectingVelocity ) StartCoroutine( CorrectVelocity() );
        }
    }

    public virtual IEnumerator CorrectVelocity()
    {
        isCorrectingVelocity = true;

        float duration = 1.5f;
        float startTime = Time.time;
        float timeDiff = (Time.time - startTime);
        float amount = 0;

        Vector3 start = _rigidbody.velocity;
        Vector3 end = Vector3.zero;

        while ( timeDiff < duration )
        {
            timeDiff = (Time.time - startTime);
            amount = timeDiff / duration;

            // Smootherstep 6t^5 - 15t^4 + 10t^3, flat at both ends: a quarter through, amount is
            // about 0.10, halfway 0.5. A final amount above 1 is clamped by Vector3.Lerp, leaving
            // velocity at zero.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            _rigidbody.velocity = Vector3.Lerp( start, end, amount );

            yield return null;
        }

        // Once settled, the transform is handed to GameDataManager.SetPositionAndEulerAngles.
        gameDataManager.SetPositionAndEulerAngles( _transform, false );

        isCorrectingVelocity = false;
    }
}
