/*
 * Six independent scene behaviours. A trigger volume pulls rigidbodies toward a child target, and
 * a vent toggles looping sound and particles with saved state. A wire mesh is built along a Bezier
 * curve between two connectors. A terminal records once that the player has looked at it, and a
 * device eases up and down between two heights. A set of footprints fades in step by step once a
 * player-data key appears. The vent, terminal and footprints share persisted state through the
 * GameDataManager singleton, reading it in Start and writing it back when their state changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WindForceArea : MonoBehaviour
{
    public float WindForce = 200;
    public bool IsEnabled = true;

    private Transform _transform;
    private Collider _collider;
    private Transform windTarget;
    /// <summary>
    /// Bodies are added on trigger entry and never removed, so this holds every body that has ever
    /// entered; FixedUpdate filters them by the collider bounds instead.
    /// </summary>
    private Dictionary<Transform,Rigidbody> _rigidbodies = new Dictionary<Transform,Rigidbody>();

    public virtual void Awake (){
        _transform = transform;
        _collider = (Collider)_transform.GetComponent(typeof(Collider));
        // Requires a child named WindTarget; without it Find returns null and the GetComponent
        // call throws.
        windTarget = (Transform)_transform.Find("WindTarget").GetComponent(typeof(Transform));
    }

    public virtual void OnTriggerEnter ( Collider c  ){
        if(IsEnabled){
            Rigidbody r = c.attachedRigidbody;
            Transform t = r != null ? r.transform : null;
            // The ContainsKey check keeps a body that re-enters, or enters through several of its
            // colliders, from being added twice, which would make Add throw.
            if(r != null && t != null && _rigidbodies.ContainsKey(t) == false)
                _rigidbodies.Add(t, r);
        }
    }

    public virtual void FixedUpdate (){
        if(IsEnabled){
            foreach(KeyValuePair<Transform,Rigidbody> c in _rigidbodies){
                Rigidbody r = c.Value;
                Transform t = c.Key;
                // Unity's overloaded == makes destroyed objects compare equal to null, so bodies
                // destroyed after entering are skipped rather than touched.
                if(r == null || t == null)
                    continue;
                // A body counts as inside only while its transform origin lies within the
                // collider's axis-aligned world bounds, so a body that has left stops receiving
                // force.
                if(_collider.bounds.Contains(t.position)){
                    // The offset is not normalized, so force grows with distance to the target:
                    // with a target 3 units away and WindForce 200, the push is 600 per physics
                    // step.
                    r.AddForce((windTarget.position - t.position) * WindForce);
                }
            }
        }
    }

    public virtual void OnDrawGizmos (){
        Gizmos.DrawIcon(transform.position, "WindForceArea.png", true);
    }
}

[System.Serializable]
public class WindVent : MonoBehaviour
{
    public AudioClip WindSound;
    public float WindMinDistance = 2.5f;
    public float WindPitch = 0.9f;

    private Transform _transform;
    private ParticleSystem windParticles;
    private AudioSource windAudio;

    private bool isOn;
    private GameDataManager gameDataManager;

    public virtual void Awake (){
        _transform = transform;
        windParticles = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
        gameDataManager = GameDataManager.GetInstance();

        AudioManager audioManager = AudioManager.GetInstance();
        // The source is built in Awake so that Start, which calls TurnOn or TurnOff, can already
        // use it.
        windAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_wind");
        windAudio.minDistance = WindMinDistance;
        windAudio.loop = true;
        windAudio.pitch = WindPitch;
        windAudio.clip = WindSound;
    }

    public virtual void Start (){
        // The saved state is keyed by this GameObject and defaults to off; Start then writes it
        // straight back through TurnOn or TurnOff.
        isOn = gameDataManager.GetData(_transform.gameObject, false);
        if(isOn)
            TurnOn();
        else
            TurnOff();
    }

    /// <summary>
    /// Flips the current state once and yields a single frame.
    /// </summary>
    public virtual IEnumerator Activate (  ){
        if(isOn)
            TurnOff();
        else
            TurnOn();
        yield return null;
    }

    public virtual void TurnOn (){
        windAudio.volume = 2;
        windAudio.Play();
        windParticles.Play();
        isOn = true;
        gameDataManager.SetData(_transform.gameObject, true);
    }

    public virtual void TurnOff (){
        windAudio.Stop();
        windParticles.Stop();
        // Clear removes the particles already emitted, so the vent looks off at once instead of
        // letting them live out their lifetime.
        windParticles.Clear();
        isOn = false;
        gameDataManager.SetData(_transform.gameObject, false);
    }
}

[System.Serializable]
public class WireConnector : MonoBehaviour
{
    public WireConnector WireConnectorTo;
    public Material WireMaterial;
    public float WireWidth = 0.075f;
    public Vector3 WireHandle1Direction = new Vector3(0, -2f, 0);
    public Vector3 WireHandle2Direction = new Vector3(0, -2f, 0);
    public bool WireCastShadows;

    private Transform _transform;
    private LineRenderer lineRenderer;
    private Quaternion startRotation;

    public virtual void Awake (){
        _transform = transform;
    }

    public virtual void Start (){
        Bezier3D bezierCurve = new Bezier3D();

        MeshFilter meshFilter = (MeshFilter)_transform.GetComponent(typeof(MeshFilter));
        // The mesh is built only when none exists yet and a target connector is set, so an
        // existing MeshFilter is left as it is.
        if(meshFilter == null && WireConnectorTo != null){
            meshFilter = (MeshFilter)_transform.gameObject.AddComponent(typeof(MeshFilter));
            // All curve points are converted into this transform's local space because the mesh is
            // generated relative to it; the start point becomes the local origin.
            bezierCurve.start = _transform.InverseTransformPoint (_transform.position);
            bezierCurve.end = _transform.InverseTransformPoint ( ((Transform)WireConnectorTo.GetComponent(typeof(Transform))).position );
            // The handle directions are world-space offsets added before the conversion, so the
            // default (0, -2, 0) makes the wire sag downward at both ends.
            bezierCurve.handle1 = _transform.InverseTransformPoint (_transform.position + WireHandle1Direction);
            bezierCurve.handle2 =  _transform.InverseTransformPoint (((Transform)WireConnectorTo.GetComponent(typeof(Transform))).position + WireHandle2Direction);
            bezierCurve.thickness = WireWidth;

            bezierCurve.GenerateBezierMesh(_transform);

            MeshRenderer meshRenderer = (MeshRenderer)_transform.gameObject.AddComponent(typeof(MeshRenderer));
            meshRenderer.material = WireMaterial;
            meshRenderer.castShadows = WireCastShadows;
        }
    }

    public virtual void OnDrawGizmos (){
        Gizmos.color = Color.grey;
        Color ledColor = Gizmos.color;
        float alpha = 0.1f;
        ledColor.a = alpha;
        Gizmos.color = ledColor;
        Gizmos.DrawWireSphere(transform.position, 0.15f);
    }
}

[System.Serializable]
public class WorkTerminal : MonoBehaviour
{
    private Transform _transform;
    private Rigidbody _rigidbody;
    private PlayerManager playerManager;
    private Transform playerCamera;
    private GameDataManager gameDataManager;

    public virtual void Awake (){
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual IEnumerator Start (){
        Transform playerTransform = GameObject.FindWithTag("Player").transform;
        playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
        playerCamera = (Transform)playerTransform.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
        // Watching only starts while the noticed flag is still 0; the random 0.01–0.1 s delay
        // spreads the start times of several terminals.
        if (gameDataManager.GetPlayerData("noticed_work_terminal", 0) == 0)
        {
            yield return new WaitForSeconds (Random.Range (0.01f, 0.1f));
            StartCoroutine (WatchPlayerDirection ());
        }
    }

    /// <summary>
    /// Component-wise dot product, the same result as Vector3.Dot.
    /// </summary>
    public virtual float Dot ( Vector3  forward ,   Vector3  direction  ){
        return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
    }

    public virtual IEnumerator WatchPlayerDirection (){
        for (;;) {
            if (enabled == true) {
                Vector3 diff = _transform.position - playerCamera.position;
                float dist = diff.sqrMagnitude;
                // The squared distance is compared, so 50 means within about 7.07 units of the
                // camera.
                if(dist < 50) {
                    Vector3 dir = diff.normalized;
                    // Both vectors are unit length, so the dot is the cosine of the angle between
                    // gaze and terminal; above 0.925 means within about 22.3 degrees.
                    float direction = Dot(dir, playerCamera.forward);
                    if(direction > 0.925f)
                    {
                        // The flag is written only when the key is absent, so an existing value is
                        // never overwritten.
                        if(!gameDataManager.HasPlayerDataKey("noticed_work_terminal"))
                            gameDataManager.SetPlayerData("noticed_work_terminal", 1);
                        break;
                    }
                }
                // This also ends the loop when another object set the flag, so all watchers stop
                // once one notices.
                if (gameDataManager.GetPlayerData("noticed_work_terminal", 0) == 1)
                {
                    break;
                }
            }
            // Checking only every 2 seconds keeps the cost low; while the component is disabled
            // the loop keeps waiting without checking.
            yield return new WaitForSeconds (2f);
        }
    }
}

[System.Serializable]
public class Animate_cave1measuringdevice : MonoBehaviour
{
    private Transform pipe;
    private Transform device;
    private Vector3 deviceTop;
    private Vector3 deviceBottom;
    private Vector3 lastDir;
    private bool isDeviceActive;
    private Transform _transform;

    public virtual void Awake (){
        _transform = transform;
    }

    public virtual IEnumerator Start (){
        pipe = _transform.Find("Pipe");
        device = _transform.Find("Device");
        // The upper target is the start position raised by a third of the pipe renderer's height;
        // the lower target is one unit below the start.
        deviceTop = device.position + new Vector3(0, ((Renderer)pipe.GetComponent(typeof(Renderer))).bounds.size.y / 3, 0);
        deviceBottom = device.position - Vector3.up;
        lastDir = deviceTop;

        // The device stays still for one second after Start, then begins moving.
        yield return new WaitForSeconds(1);
        Enable();
    }

    public virtual void Enable (){
        isDeviceActive = true;
    }

    public virtual void Disable (){
        isDeviceActive = false;
    }

    /// <summary>
    /// Turns movement back on after 5 seconds, usually after a Disable.
    /// </summary>
    public virtual IEnumerator ResetActive (  ){
        yield return new WaitForSeconds(5);
        isDeviceActive = true;
    }

    public virtual void Update (){
        if(enabled && isDeviceActive){
            // Lerp only approaches its target, so the direction flips once the rounded heights
            // match. For example, a top at y 3.4 rounds to 3 and the flip happens anywhere from
            // 2.5 to 3.5. If both targets round to the same integer, the first branch always
            // matches and the target stays at the top.
            if(System.Math.Round(device.position.y) == System.Math.Round(deviceBottom.y))
                lastDir = deviceTop;
            else if(System.Math.Round(device.position.y) == System.Math.Round(deviceTop.y))
                lastDir = deviceBottom;
            // Each frame covers a fraction deltaTime*0.35 of the remaining gap, which gives an
            // ease-out motion.
            device.position = Vector3.Lerp(device.position, lastDir, Time.deltaTime * 0.35f);
        }
    }
}

[System.Serializable]
public class ApparitionFootsteps : MonoBehaviour
{
    [Tooltip("PDK to use to start showing footsteps")]
    public string OnShowFootstepsPDK;
    [Tooltip("How many footstep paris should be displayed")]
    public int NumFootstepPairs = 4;
    [Tooltip("Random sound of footsteps")]
    public AudioClip[] FootstepSoundFX;
    [Tooltip("How much time between each step sound")]
    public float FootstepPace = 0.56f;
    [Tooltip("The distance between each footstep")]
    public float DistancePerStep = 0.5f;
    public Material LeftFootMaterial;
    public Material RightFootMaterial;

    bool showedFootsteps;
    private Transform _transform;
    private Transform leftFoot;
    private Transform rightFoot;

    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;

    private AudioSource audioSource;
    private float footstepCounter;
    private float footstepCounterMax = 0.8f;
    private bool isHandlingFootsteps;
    private bool isFading;

    public virtual void Awake (){
        _transform = transform;
        audioSource = (AudioSource)_transform.GetComponent(typeof(AudioSource));
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        leftFoot = (Transform)_transform.Find("LeftFoot").GetComponent(typeof(Transform));
        rightFoot = (Transform)_transform.Find("RightFoot").GetComponent(typeof(Transform));
    }

    public virtual void Start (){
        leftFoot.gameObject.SetActive(false);
        rightFoot.gameObject.SetActive(false);
        // A value stored under this object's GUID plus "_footsteps" means the sequence already
        // played, so Update never starts it again.
        showedFootsteps = gameDataManager.HasPlayerDataValue(gameDataSerializable.GUID + "_footsteps");
    }

    public virtual void Update (){
        if(!showedFootsteps){
            if(footstepCounter > footstepCounterMax){
                footstepCounter = 0;
                // The trigger key is polled only every 0.7 to 1 seconds, chosen at random each
                // time; isHandlingFootsteps keeps a second run from starting.
                footstepCounterMax = UnityEngine.Random.Range(0.7f, 1f);
                if(!isHandlingFootsteps && gameDataManager.HasPlayerDataValue(OnShowFootstepsPDK))
                    StartCoroutine(HandleFootsteps());
            }
            footstepCounter += Time.deltaTime;
        }
    }

    public virtual IEnumerator HandleFootsteps (  ){
        isHandlingFootsteps = true;
        leftFoot.gameObject.SetActive(true);
        rightFoot.gameObject.SetActive(true);
        // Both materials start fully transparent. They are the material references themselves, so
        // any renderer sharing them changes too.
        Color defaultLeftColor = LeftFootMaterial.GetColor("_TintColor");
        defaultLeftColor.a = 0;
        LeftFootMaterial.SetColor("_TintColor", defaultLeftColor);
        Color defaultRightColor = RightFootMaterial.GetColor("_TintColor");
        defaultRightColor.a = 0;
        RightFootMaterial.SetColor("_TintColor", defaultRightColor);

        // Random.Range with int arguments excludes the upper bound, so any clip in the array can
        // be chosen.
        audioSource.clip = FootstepSoundFX[UnityEngine.Random.Range(0, FootstepSoundFX.Length)];
        audioSource.Play();
        yield return StartCoroutine(FadeInFootstep(LeftFootMaterial));
        yield return new WaitForSeconds(FootstepPace);
        // The left foot appears first and each pair adds a right and a left step. With 4 pairs
        // that makes 9 steps in total, each followed by a pause of FootstepPace.
        for(int i = 0; i < NumFootstepPairs; i++){
            // The fade-out is not awaited, so it overlaps the next fade-in; a single isFading flag
            // is shared by both and holds whichever state was written last.
            StartCoroutine(FadeOutFootstep(LeftFootMaterial));
            // The right foot moves one step on the first pass and two afterwards, along its
            // negative local up axis. This keeps the feet staggered half a stride apart.
            if(i == 0)
                rightFoot.position += -1 * rightFoot.up * DistancePerStep;
            else
                rightFoot.position += -1 * rightFoot.up * DistancePerStep * 2;
            audioSource.clip = FootstepSoundFX[UnityEngine.Random.Range(0, FootstepSoundFX.Length)];
            audioSource.Play();
            yield return StartCoroutine(FadeInFootstep(RightFootMaterial));
            while(isFading)
                yield return null;
            yield return new WaitForSeconds(FootstepPace);

            leftFoot.position += -1 * leftFoot.up * DistancePerStep * 2;
            StartCoroutine(FadeOutFootstep(RightFootMaterial));
            audioSource.clip = FootstepSoundFX[UnityEngine.Random.Range(0, FootstepSoundFX.Length)];
            audioSource.Play();
            yield return StartCoroutine(FadeInFootstep(LeftFootMaterial));
            while(isFading)
                yield return null;
            yield return new WaitForSeconds(FootstepPace);
        }
        leftFoot.gameObject.SetActive(false);
        rightFoot.gameObject.SetActive(false);

        showedFootsteps = true;
        // Saving the flag under the GUID key lets Start skip the sequence on later loads.
        gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_footsteps", showedFootsteps);
        isHandlingFootsteps = false;
    }

    public virtual IEnumerator FadeInFootstep ( Material mat  ){
        isFading = true;
        // A fade-in lasts half the pace, 0.28 s at the default 0.56, while a fade-out lasts the
        // whole pace.
        float duration = FootstepPace * 0.5f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Color start = mat.GetColor("_TintColor");
        Color end = mat.GetColor("_TintColor");
        start.a = 0;
        end.a = 1.0f;
        while(timeDiff < duration){
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep easing 6t^5 − 15t^4 + 10t^3: t 0.25 gives about 0.10 and t 0.5 gives
            // 0.5. On the last frame t can exceed 1, but Color.Lerp clamps it, so alpha ends
            // exactly at 1.
            amount = amount * amount * amount * (amount * (6.0f*amount - 15.0f) + 10.0f);
            mat.SetColor("_TintColor", Color.Lerp(start, end, amount));
            yield return null;
        }
        isFading = false;
    }

    public virtual IEnumerator FadeOutFootstep ( Material mat  ){
        isFading = true;
        float duration = FootstepPace;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Color start = mat.GetColor("_TintColor");
        // Only alpha changes; the tint keeps its current RGB while alpha goes from its present
        // value to 0.
        Color end = mat.GetColor("_TintColor");
        end.a = 0;
        while(timeDiff < duration){
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6.0f*amount - 15.0f) + 10.0f);
            mat.SetColor("_TintColor", Color.Lerp(start, end, amount));
            yield return null;
        }
        isFading = false;
    }

    public virtual void OnDrawGizmos (){
        Gizmos.DrawIcon(transform.position, "ApparitionFootsteps.png", true);
    }
}
