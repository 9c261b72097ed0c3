/*
 * Drives a seam light's range and intensity toward targets that two throttled checks update, and
 * shows an "off" cover model when the seam should look unlit. Awake caches components, spawns the
 * cover under the light's parent, adds an audio source and looks up the CullingManager's
 * ShadowRenderManager. Each Update polls player distance to pick the target range. While the Light
 * is enabled, it also eases range and intensity toward their targets and polls the light state to
 * pick the target intensity and cover visibility.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class ExtSeamLight : MonoBehaviour
{
    private Transform _transform;

    private Light _light;

    private Transform player;

    private AudioSource lightAudio;

    /// <summary>
    /// Compared against the squared distance, so 1850 means about 43 units from the player.
    /// </summary>
    private float minEnableDistance;

    private Transform seamOffCover;

    private Cullee cullee;

    private ShadowRenderManager shadowRenderManager;

    /// <summary>
    /// Picked once per instance in Awake; in the Dark state it decides whether this seam dims and
    /// shows its cover, so about half of the seams go dark.
    /// </summary>
    private bool randomHandleLightState;

    private float distanceCounter;

    private float targetLightRange;

    private float maxCounterTime;

    private float lightCounter;

    private float targetLightIntensity;

    public ExtSeamLight()
    {
        minEnableDistance = 1850f;
        targetLightRange = 9f;
        targetLightIntensity = 1f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        _light = (Light)_transform.GetComponent(typeof(Light));
        _light.intensity = 0.7f;
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        maxCounterTime = UnityEngine.Random.Range(0.8f, 0.9f);
        Transform seamOffPrefab = (Resources.Load("LabMobularSeam1Off", typeof(Transform)) as Transform);
        // The cover is parented to the light's parent with an identity local pose, so it sits at
        // the parent's origin rather than at the light itself.
        seamOffCover = (Transform)UnityEngine.Object.Instantiate(seamOffPrefab, Vector3.zero, Quaternion.identity);
        seamOffCover.parent = _transform.parent;
        seamOffCover.localRotation = Quaternion.identity;
        seamOffCover.localScale = new Vector3(1f, 1f, 1f);
        seamOffCover.localPosition = Vector3.zero;
        seamOffCover.gameObject.SetActive(false);
        AudioManager instance = AudioManager.GetInstance();
        lightAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_light");
        AudioClip clip = (Resources.Load("Audio/FX/ELEVATOR_Stop_01_mono", typeof(AudioClip)) as AudioClip);
        lightAudio.clip = clip;
        Cullee component = (Cullee)_transform.parent.GetComponent(typeof(Cullee));
        // The seam starts covered; TurnOn or a later light-state check hides the cover again.
        TurnOff();
        GameObject gameObject = GameObject.Find("CullingManager");
        if ((bool)gameObject)
        {
            shadowRenderManager = (ShadowRenderManager)gameObject.GetComponent(typeof(ShadowRenderManager));
        }
        randomHandleLightState = UnityEngine.Random.value > 0.5f;
    }

    public virtual void TurnOn()
    {
        seamOffCover.gameObject.SetActive(false);
        lightAudio.Play();
    }

    public virtual void TurnOff()
    {
        seamOffCover.gameObject.SetActive(true);
    }

    /// <summary>
    /// A check runs only once distanceCounter exceeds maxCounterTime (0.8–0.9 s), then the counter
    /// resets. A seam within about 43 units eases toward range 8.5 and a farther one toward 0.
    /// Until the first check, the constructor's target of 9 applies.
    /// </summary>
    public virtual void HandlePlayerDistance(float deltaTime)
    {
        if (!(distanceCounter <= maxCounterTime))
        {
            distanceCounter = 0;
            if (!((_transform.position - player.position).sqrMagnitude >= minEnableDistance))
            {
                targetLightRange = 8.5f;
            }
            else
            {
                targetLightRange = 0f;
            }
        }
        distanceCounter += deltaTime;
    }

    public virtual void HandleLightState(float deltaTime)
    {
        // Throttled to once per 0.5 s of enabled time; between checks the previous target
        // intensity and cover state stay as they are.
        if (!(lightCounter <= 0.5f))
        {
            lightCounter = 0f;
            // Uses the CullingManager found in Awake; without it the seam is treated as illuminated.
            LightState lightState = shadowRenderManager != null ? shadowRenderManager.GetLightState() : LightState.Illuminated;
            if (lightState == LightState.Illuminated)
            {
                targetLightIntensity = 1f;
                seamOffCover.gameObject.SetActive(false);
            }
            else if (lightState == LightState.Dark)
            {
                if (randomHandleLightState)
                {
                    targetLightIntensity = 0.3f;
                    seamOffCover.gameObject.SetActive(true);
                }
                else
                {
                    targetLightIntensity = 1f;
                    seamOffCover.gameObject.SetActive(false);
                }
            }
            else if (lightState == LightState.Dim)
            {
                targetLightIntensity = 0.8f;
                seamOffCover.gameObject.SetActive(false);
            }
            else if (lightState == LightState.Warning)
            {
                targetLightIntensity = 0.9f;
                seamOffCover.gameObject.SetActive(false);
            }
            else if (lightState == LightState.Alert)
            {
                targetLightIntensity = 0.9f;
                seamOffCover.gameObject.SetActive(false);
            }
            else
            {
                targetLightIntensity = 1f;
                seamOffCover.gameObject.SetActive(false);
            }
        }
        lightCounter += deltaTime;
    }

    public virtual void Update()
    {
        HandlePlayerDistance(Time.deltaTime);
        // While the Light is disabled, range and intensity freeze and the light-state check
        // pauses, but distance checks keep running.
        if (_light.enabled)
        {
            // Both values move at 15 units per second: range 0 to 8.5 takes about 0.57 s, and
            // intensity 0.7 to 1 takes about 0.02 s.
            _light.range = Mathf.MoveTowards(_light.range, targetLightRange, Time.deltaTime * 15f);
            _light.intensity = Mathf.MoveTowards(_light.intensity, targetLightIntensity, Time.deltaTime * 15f);
            HandleLightState(Time.deltaTime);
        }
    }
}
