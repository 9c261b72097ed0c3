/*
 * Drives a status panel and a platform that tilts by RotateDegrees, keeping its up state in
 * GameDataManager under the object's own key and a GUID-based started-up key. Start restores or
 * runs that state: ForceStartUp snaps the platform up, StartUp plays a one-time automatic raise
 * after five seconds, and otherwise a saved up state is re-posed. Activate toggles through Up or
 * Down, which wait on Rotate and then save isUp. Rotate holds isBusy while moving and until the
 * lock sound ends. Update rewrites the panel text about once a second.
 */
using UnityEngine;
using System.Collections;
using TMPro;


[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class CryoPlatformTrigger : MonoBehaviour
{
    public Transform Platform;
    public float PlatformSpeed = 1.2f;

    public Vector3 RotateAxis = Vector3.right;
    public float RotateDegrees = 65.0f;

    public AirBurst AirBurstFX;
    public StandardDoor HibernationPodDoor;

    public AudioClip BeepAudio;
    public AudioClip HeartbeatAudio;
    public AudioClip PlatformLockSound;
    public AudioClip PlatformDockSound;

    public bool IsError = false;
    public TextMeshPro PanelText;

    public bool StartUp = false;
    public bool ForceStartUp = false;
    public string Description;

    bool isUp = false;
    Transform _transform;
    AudioSource triggerAudio;
    AudioSource platformAudio;
    GameDataManager gameDataManager;

    bool isStarting = false;

    string startedUpKey;
    bool startedUp = false;


    float heartbeatCounter = 0.0f;
    bool showBeat = false;
    /// <summary>
    /// Fixed per instance in Start; the int Random.Range excludes its upper bound, so it reads
    /// 98-122 over 65-94, e.g. 110/80.
    /// </summary>
    string pressure;

    /// <summary>
    /// Set by Rotate for the length of a move; after the automatic StartUp raise, Start sets it
    /// again and nothing clears it, so Activate then does nothing.
    /// </summary>
    bool isBusy = false;

    Vector3 startRotation;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();

        AudioManager audioManager = AudioManager.GetInstance();
        triggerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_trigger");
        platformAudio = audioManager.AddAudioSource(Platform.gameObject, LowPassFilterLayer.Default, "_platform");
        triggerAudio.priority = 100;
        platformAudio.priority = 100;
    }

    public virtual IEnumerator Start()
    {
        pressure = Random.Range(98, 123) + "/" + Random.Range(65, 95);
        // Captured before any saved state is applied; Down returns the platform exactly here, and
        // every up pose is computed from it.
        startRotation = Platform.localEulerAngles;
        platformAudio.minDistance = 7.0f;

        // The up flag is stored against the object itself, while startedUp uses the GUID plus a
        // suffix, so a completed automatic raise is remembered apart from the current pose.
        startedUpKey = gameDataManager.GetGUID(_transform.gameObject) + "_started_up";
        isUp = gameDataManager.GetData(_transform.gameObject, false);
        startedUp = gameDataManager.GetData(startedUpKey, false);

        if (ForceStartUp)
        {
            if (!isUp)
            {
                // The up pose is the start angles plus RotateDegrees on x, truncated by Normalize;
                // e.g. start (10.6, 0, 0) plus 65 gives 75.6, which becomes 75.
                Platform.localEulerAngles = Normalize(startRotation + new Vector3(RotateDegrees, 0f, 0f));
                isUp = true;
                gameDataManager.SetData(_transform.gameObject, true);
                gameDataManager.SetData(startedUpKey, true);
            }
            else
                Platform.localEulerAngles = Normalize(startRotation + new Vector3(RotateDegrees, 0f, 0f));
        }
        else if (StartUp)
        {
            if (isUp)
            {
                Platform.localEulerAngles = Normalize(startRotation + new Vector3(RotateDegrees, 0f, 0f));
                gameDataManager.SetData(_transform.gameObject, true);
            }
            else if (!startedUp && enabled)
            {
                // Reached only when the platform is saved down, the raise has never completed and
                // the component is enabled; IsStarting reports true through the whole wait and
                // rotation.
                isStarting = true;

                AudioManager audioManager = AudioManager.GetInstance();
                yield return new WaitForSeconds(5f);

                yield return StartCoroutine(Rotate(1f));

                isUp = true;

                gameDataManager.SetData(_transform.gameObject, isUp);

                // Clears the Default low-pass layer once the platform is up, together with the air
                // burst.
                audioManager.Unfilter(LowPassFilterLayer.Default);
                if (AirBurstFX)
                    AirBurstFX.DoBurst();
                isBusy = true;

                isStarting = false;

                gameDataManager.SetData(_transform.gameObject, true);
                // With startedUp saved, a later load takes the isUp branch instead of repeating
                // the sequence.
                gameDataManager.SetData(startedUpKey, true);
            }
        }
        else
        {
            if (isUp)
                Platform.localEulerAngles = Normalize(startRotation + new Vector3(RotateDegrees, 0f, 0f));
        }

        if (string.IsNullOrEmpty(Description))
            DebugLogging.LogWarning("No panel Description text is set!");
    }

    public virtual bool IsStarting() => isStarting;
    public virtual bool IsUp() => isUp;

    public virtual void Update()
    {
        // Runs roughly once per second as the counter passes 1 and resets to 0; showBeat flips
        // each time, so the + marker appears on every other refresh.
        if (heartbeatCounter > 1.0f)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (IsError)
            {
                sb.Append("<color=red>Error</color>\n");
                sb.Append(Description);
            }
            else if (StartUp || ForceStartUp)
            {
                sb.Append("<color=yellow>Empty</color>\n");
                sb.Append(Description);
            }
            else
            {
                // The heartbeat plays only on the normal panel and only while the source is idle,
                // so it never cuts off a looping Rotate beep; the clip is loaded once and then
                // kept.
                if (triggerAudio.enabled && !triggerAudio.isPlaying)
                {
                    if (triggerAudio.clip != HeartbeatAudio)
                    {
                        triggerAudio.volume = 0.5f;
                        triggerAudio.clip = HeartbeatAudio;
                        triggerAudio.loop = false;
                    }

                    triggerAudio.Play();
                }

                if (showBeat)
                {
                    sb.Append(pressure);
                    sb.Append("+\n");
                    sb.Append(Description);
                }
                else
                {
                    sb.Append(pressure);
                    sb.Append("\n");
                    sb.Append(Description);
                }
            }

            sb.Append("\n");
            sb.Append("REM-V: ");
            // Both readouts come from the counter just over 1 at refresh time; e.g. 1.02 prints
            // REM-V 0.8 (1.02 * 0.74 = 0.755) and BIO-V 1.02.
            sb.Append((heartbeatCounter * 0.74f).ToString("f1"));
            sb.Append("\n");
            sb.Append("BIO-V: ");
            sb.Append(heartbeatCounter.ToString("f2"));

            PanelText.text = sb.ToString();

            showBeat = !showBeat;
            heartbeatCounter = 0;
        }

        // Added after the check, so the first refresh needs just over a second of frames.
        heartbeatCounter += Time.deltaTime;
    }

    public virtual IEnumerator Activate()
    {
        // Starts Up or Down without waiting and returns after one frame; calls made while a move
        // runs are dropped, not queued.
        if (!isBusy)
        {
            if (!isUp)
                StartCoroutine(Up());
            else
                StartCoroutine(Down());
        }

        yield return null;
    }

    public virtual IEnumerator Up()
    {
        yield return StartCoroutine(Rotate(1f));
        isUp = true;
        gameDataManager.SetData(_transform.gameObject, isUp);
    }

    public virtual IEnumerator Down()
    {
        yield return StartCoroutine(Rotate(-1f));
        isUp = false;
        gameDataManager.SetData(_transform.gameObject, isUp);
    }

    /// <summary>
    /// Casting to int truncates toward zero, so 64.9 becomes 64; fractions left by frame-based
    /// rotation are dropped.
    /// </summary>
    public virtual Vector3 Normalize(Vector3 v)
    {
        int x = (int)v.x;
        int y = (int)v.y;
        int z = (int)v.z;
        return new Vector3(x, y, z);
    }

    public virtual IEnumerator Rotate(float dir)
    {
        isBusy = true;

        triggerAudio.clip = BeepAudio;
        triggerAudio.volume = 1f;
        triggerAudio.loop = true;
        triggerAudio.Play();

        platformAudio.clip = PlatformDockSound;
        platformAudio.loop = true;
        platformAudio.Play();

        float totalRotation = default(float);
        // Accumulates PlatformSpeed per second until RotateDegrees is reached, so with a unit axis
        // the default 65 degrees at 1.2 takes about 54 seconds; the last frame may overshoot
        // slightly.
        while (totalRotation < System.Math.Abs(RotateDegrees))
        {
            Platform.Rotate(RotateAxis * Time.deltaTime * PlatformSpeed * dir);
            totalRotation += Time.deltaTime * PlatformSpeed;
            yield return null;
        }

        // Raising keeps the angles reached, truncated; lowering snaps back to startRotation
        // exactly and discards any overshoot.
        if (dir > 0)
            Platform.localEulerAngles = Normalize(Platform.localEulerAngles);
        else
            Platform.localEulerAngles = startRotation;

        triggerAudio.Stop();
        platformAudio.Stop();

        platformAudio.clip = PlatformLockSound;
        platformAudio.loop = false;
        platformAudio.Play();

        yield return StartCoroutine(AudioManager.WaitUntilPlayed(platformAudio));

        isBusy = false;
    }
}
