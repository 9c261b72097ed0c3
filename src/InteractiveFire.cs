/*
 * Controls a fire prefab that is put out and relit by contact, fading its particles, light, sound,
 * damage zone and child planes in and out. Awake looks up the sibling parts under the parent and
 * records each one's starting size, so the fade coroutines know what size to shrink from and grow
 * back to. Start reads the saved burning state and puts the fire out at load if needed.
 * HandleStartBurning and HandleStopBurning share one collision counter and launch StartBurning or
 * StopBurning. The busy flag stops a second transition from starting while one is running. Each
 * finished transition writes isBurning back to GameDataManager.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class InteractiveFire : MonoBehaviour
{
    [TooltipAttribute("If false, this fire will start lit. If not active it will be out but can be lit with a flamethrower")]
    public bool StartOff;
    [TooltipAttribute("If provided, a pdk to set when this stops burning")]
    public  string StopBurningPDK;
    private Transform _transform;
    private Transform[] firePlanes;
    private ParticleSystem fireParticles;
    private ParticleSystem flickerParticles;
    private ParticleSystem smokeParticles;
    private ParticleSystem distortionParticles;
    private Light fireLight;
    private AudioSource fireSound;
    private TriggerDamageZone triggerDamageZone;
    private GameDataSerializable gameDataSerializable;
    private float defaultFireParticleStartSize;
    private float defaultFlickerParticleStartSize;
    private float defaultSmokeParticleStartSize;
    private float defaultDistortionParticleStartSize;
    /// <summary>
    /// Original localScale of each child plane. IncreaseObjectScale uses it as the target, so only
    /// transforms collected in Awake can be grown.
    /// </summary>
    private Dictionary<Transform, Vector3> defaultPlaneScales = new Dictionary<Transform, Vector3>();
    private bool isBurning = true;
    private GameDataManager gameDataManager;
    /// <summary>
    /// True while StartBurning or StopBurning is running. The collision handlers check it before
    /// starting another transition.
    /// </summary>
    private bool busy = false;
    /// <summary>
    /// Raised by HandleStartBurning and lowered by HandleStopBurning, and reset to zero whenever
    /// either one starts a transition.
    /// </summary>
    private int collisionCount = 0;

    public virtual void Awake()
    {
        _transform = transform;

        gameDataManager = GameDataManager.GetInstance();

        // particle systems
        fireParticles = (ParticleSystem)_transform.parent.Find("Core").GetComponent(typeof(ParticleSystem));
        flickerParticles = (ParticleSystem)_transform.parent.Find("FlickerParticles").GetComponent(typeof(ParticleSystem));
        smokeParticles = (ParticleSystem)_transform.parent.Find("Smoke").GetComponent(typeof(ParticleSystem));
        distortionParticles = (ParticleSystem)_transform.parent.Find("Distortion").GetComponent(typeof(ParticleSystem));

        // other things
        fireLight = (Light)_transform.parent.Find("Light").GetComponent(typeof(Light));
        fireSound = (AudioSource)_transform.parent.GetComponent(typeof(AudioSource));
        triggerDamageZone = (TriggerDamageZone)_transform.parent.Find("Core").GetComponent(typeof(TriggerDamageZone));
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));

        // default values
        defaultFireParticleStartSize = fireParticles.startSize;
        defaultFlickerParticleStartSize = flickerParticles.startSize;
        defaultSmokeParticleStartSize = smokeParticles.startSize;
        defaultDistortionParticleStartSize = distortionParticles.startSize;

        List<Transform> l = new List<Transform>();
        foreach (Transform t in _transform.parent)
        { 
            // Any sibling whose name starts with "Plane" is animated. Its scale at load is stored
            // as the full size to grow back to.
            if (t.name.StartsWith("Plane"))
            {
                l.Add(t);
                defaultPlaneScales.Add(t, t.localScale);
            }
        }
        firePlanes = l.ToArray();
    }


    public virtual void Start()
    {
        bool enableFire = false;

        // The saved value defaults to true, so a fire with no saved data counts as burning.
        isBurning = gameDataManager.GetData(gameObject, true);
  
        /*
        * if isBurning is false then this thing was stopped
        * in a previous game
        */
        if ( !isBurning )
            enableFire = true;

        /*
        * otherwise if one of the start off prefabs
        */
        if ( StartOff )
            if ( !gameDataManager.HasPlayerDataValue(gameDataSerializable.GUID + "_handled_start_off") )
            {
                enableFire = true;

                gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_handled_start_off", true);

                isBurning = false;
                gameDataManager.SetData(gameObject, isBurning);
            }

        /*
         * enable or disable the individual game objects that make up
         * the fire
         */
        if ( enableFire )
        {
            // DisableFire switches the parts off instantly with no fade, because this runs at
            // load.
            DisableFire();

            isBurning = false;
        }
    }


    /// <summary>
    /// Switches every part on at once and sets the sound to full volume. Unlike StartBurning, it
    /// uses no gradual fade and does not save the state.
    /// </summary>
    public virtual void EnableFire()
    {
        // turn on the individual game objects so the fire appears

        fireParticles.enableEmission = true;
        flickerParticles.enableEmission = true;
        smokeParticles.enableEmission = true;
        distortionParticles.enableEmission = true;
        fireLight.enabled = true; 
        fireSound.enabled = true;
        triggerDamageZone.enabled = true;
        
        fireSound.volume = 1f;
        fireSound.Play();

        foreach (Transform t in firePlanes)
            t.gameObject.SetActive(true);
    }


    /// <summary>
    /// Switches every part off at once and hides the planes. Start uses it when the fire must be
    /// out at load. The fire state is not saved here.
    /// </summary>
    public virtual void DisableFire()
    {
        // turn off the individual game objects so the fire goes away
        fireParticles.enableEmission = false;
        flickerParticles.enableEmission = false;
        smokeParticles.enableEmission = false;
        distortionParticles.enableEmission = false;
        fireLight.enabled = false;
        fireSound.enabled = false;
        triggerDamageZone.enabled = false;

        fireSound.volume = 0;
        fireSound.Stop();

        foreach (Transform t in firePlanes)
            t.gameObject.SetActive(false);
    }


    /// <summary>
    /// The particle shrinks and plane shrinks run as separate coroutines. This coroutine only waits
    /// on the sound fade, which loses 0.5 volume per second, so about 2 seconds from full volume.
    /// </summary>
    public virtual IEnumerator StopBurning()
    {
        busy = true;

        // reduce the size of all the particle systems over time

        StartCoroutine(ReduceParticleSystemSize(fireParticles, defaultFireParticleStartSize));
        StartCoroutine(ReduceParticleSystemSize(flickerParticles, defaultFlickerParticleStartSize));
        StartCoroutine(ReduceParticleSystemSize(distortionParticles, defaultDistortionParticleStartSize));

        // start disabling immediate things like the damage trigger
        // and the light

        triggerDamageZone.enabled = false;
        fireLight.enabled = false;

        // we leave the smoke burning for a bit since it doesn't hurt
        // to leave it going
        // start making the fire planes smaller

        foreach (Transform t in firePlanes)
            StartCoroutine(ReduceObjectScale(t));

        // wait until fire sound has faded out
        while ( fireSound.volume > 0 )
        { 
            fireSound.volume = Mathf.Clamp(fireSound.volume - (Time.deltaTime * 0.5f),
                                           0, 1);
            yield return null;
        }
        fireSound.volume = 0;

        // Smoke begins shrinking only after the sound has faded. The state is saved right away,
        // without waiting for the smoke to finish.
        StartCoroutine(ReduceParticleSystemSize(smokeParticles, defaultSmokeParticleStartSize));

        isBurning = false;

        gameDataManager.SetData(gameObject, isBurning);

        // The player data key is written only once, the first time it is absent.
        if ( !String.IsNullOrEmpty(StopBurningPDK) )
            if ( !gameDataManager.HasPlayerDataValue(StopBurningPDK) )
                gameDataManager.SetPlayerData(StopBurningPDK, true);

        busy = false;
    }


    /// <summary>
    /// Sizes and planes grow in their own coroutines. isBurning becomes true only after the sound
    /// ramps from 0 to 1, which takes about 2 seconds at 0.5 per second. Until then, busy stays set
    /// and the handlers cannot stop the fire.
    /// </summary>
    public virtual IEnumerator StartBurning()
    {
        busy = true;

        // turn on particle emission

        fireParticles.Play();
        StartCoroutine(IncreaseParticleSystemSize(fireParticles, defaultFireParticleStartSize));

        flickerParticles.Play();
        StartCoroutine(IncreaseParticleSystemSize(flickerParticles, defaultFlickerParticleStartSize));

        smokeParticles.Play();
        StartCoroutine(IncreaseParticleSystemSize(smokeParticles, defaultSmokeParticleStartSize));
 
        distortionParticles.Play();
        StartCoroutine(IncreaseParticleSystemSize(distortionParticles, defaultDistortionParticleStartSize));

        foreach (Transform t in firePlanes)
        { 
            t.gameObject.SetActive(true);

            StartCoroutine(IncreaseObjectScale(t.transform)); 
        }

        fireLight.enabled = true;
        fireSound.enabled = true;
        triggerDamageZone.enabled = true;

        fireSound.Play();
        fireSound.volume = 0;

        while ( fireSound.volume < 1f )
        { 
            fireSound.volume = Mathf.Clamp(fireSound.volume + (Time.deltaTime * 0.5f),
                                           0, 1);
            yield return null;
        }

        isBurning = true;

        gameDataManager.SetData(gameObject, isBurning);

        busy = false;
    }


    /// <summary>
    /// Start size drops by 0.5 per second. For example, a default of 3 reaches 0 in about 6
    /// seconds. Emission is then switched off.
    /// </summary>
    public virtual IEnumerator ReduceParticleSystemSize(ParticleSystem ps, float defaultStartSize)
    {
        while ( ps.startSize > 0 )
        { 
            ps.startSize = Mathf.Clamp(ps.startSize - (Time.deltaTime * 0.5f),
                                       0, defaultStartSize);
            yield return null;
        }
        ps.startSize = 0f;

        ps.enableEmission = false;
    }


    public virtual IEnumerator IncreaseParticleSystemSize(ParticleSystem ps, float defaultStartSize)
    {
        ps.enableEmission = true;

        // Grows by 0.5 per second until it reaches the recorded default, then snaps exactly to it.
        while ( ps.startSize < defaultStartSize )
        { 
            ps.startSize = Mathf.Clamp(ps.startSize + (Time.deltaTime * 0.5f),
                                       0, defaultStartSize);
            yield return null;
        }
        ps.startSize = defaultStartSize;
    }


    public virtual IEnumerator ReduceObjectScale(Transform t)
    {
        // Each plane gets its own random 0.5 to 0.75 second duration, so the planes do not shrink
        // in lockstep.
        float duration = UnityEngine.Random.Range(0.5f, 0.75f);

        float startTime = Time.time;
        float timeDiff = (Time.time - startTime);
        float amount = 0;

        Vector3 start = t.localScale;
        Vector3 end = Vector3.zero;

        while ( timeDiff < duration )
        {
            timeDiff = (Time.time - startTime);
            amount = timeDiff / duration;
            // This is the smootherstep curve 6t^5 - 15t^4 + 10t^3, which eases in and out. For
            // example, t = 0.5 gives 0.5 and t = 0.25 gives about 0.10.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            t.localScale = Vector3.Lerp(start, end, amount);

            yield return null;
        }
    }


    public virtual IEnumerator IncreaseObjectScale(Transform t)
    {
        float duration = UnityEngine.Random.Range(0.5f, 0.75f);

        float startTime = Time.time;
        float timeDiff = (Time.time - startTime);
        float amount = 0;

        // Growth always starts from zero and ends at the scale stored in Awake, whatever the
        // plane's current scale is.
        Vector3 start = defaultPlaneScales[t];
        Vector3 end = Vector3.zero;

        while ( timeDiff < duration )
        {
            timeDiff = (Time.time - startTime);
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            t.localScale = Vector3.Lerp(end, start, amount);

            yield return null;
        }
    }


    public virtual void HandleStartBurning()
    {
        collisionCount++;

        // A transition starts only after more than 50 net start calls while the fire is out and
        // idle. For example, 51 calls in a row from zero will relight it.
        if ( !busy && !isBurning )
            if ( collisionCount > 50 )
            {
                StartCoroutine(StartBurning());

                collisionCount = 0;
            }
    }


    public virtual void HandleStopBurning()
    {
        collisionCount--;

        // Stopping needs the count to be at or below 35 while the fire is burning and idle. After
        // a start, the counter is reset to zero, so the first stop call leaves it at -1 and the
        // condition already holds.
        if ( !busy && isBurning )
            if ( collisionCount <= 35 )
            {
                StartCoroutine(StopBurning());

                collisionCount = 0;
            }
    }
}
