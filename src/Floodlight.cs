/*
 * Switches a floodlight on at night and off by day, asking the GameTime on the GameDataManager
 * object at Start and then about once a minute from Update. Each switch plays the power sound and
 * sets the emission gain on a material held in a static field, so every renderer using it
 * brightens or dims together.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class Floodlight : MonoBehaviour
{
    public AudioClip PowerSound;
    private GameDataManager gameDataManager;
    private PowerConsumer powerConsumer;

    private Transform _transform;
    private Light _light;

    private GameTime gameTime;
    private Cullee cullee;
    private AudioSource floodlightAudio;

    /// <summary>
    /// Taken from the first floodlight to wake, so all instances write to the same material.
    /// </summary>
    [System.NonSerialized]
    public static Material FloodlightMaterial;

    private string guid;
    private float timeOfDayCounter = 0.0f;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameTime = gameDataManager.transform.GetComponent<GameTime>();
        _light = _transform.GetComponentInChildren<Light>();
        powerConsumer = _transform.GetComponentInChildren<PowerConsumer>();

        AudioManager audioManager = AudioManager.GetInstance();
        floodlightAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_floodlight");

        cullee = _transform.GetComponent<Cullee>();
        cullee.RemoveLightFromCullee( _light );

        if ( !FloodlightMaterial ) FloodlightMaterial = _transform.GetComponent<Renderer>().sharedMaterials[0];

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {
        // sceneLoaded is a static event, so the handler must be removed when this object is
        // destroyed.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public virtual void Start() {
        HandleTimeOfDay();
    }

    public virtual void OnSceneLoaded( Scene loadedScene, LoadSceneMode mode )
    {
        // Unsubscribes on Death and ExitGame, and on any scene other than those and Introduction
        // refetches the GameDataManager instance.
        if ( loadedScene.name == "Death" || loadedScene.name == "ExitGame" ) SceneManager.sceneLoaded -= OnSceneLoaded;
        if ( loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" ) gameDataManager = GameDataManager.GetInstance();
    }

    private string GetGUID()
    {
        // Fetched once and cached; an empty result is fetched again on the next call.
        if (string.IsNullOrEmpty(guid)) guid = gameDataManager.GetGUID(_transform.gameObject);

        return guid;
    }

    public virtual void HandleTimeOfDay()
    {
        if ( gameTime.IsNight() )
        {
            // Acts only on a change of state, so repeated checks do not replay the sound.
            if( !_light.enabled )
            {
                _light.enabled = true;
                if ( FloodlightMaterial.GetFloat("_EmissionGain") != 0.4f ) FloodlightMaterial.SetFloat("_EmissionGain", 0.4f);

                floodlightAudio.clip = PowerSound;
                floodlightAudio.Play();
            }
        }
        else if( _light.enabled )
        {
            _light.enabled = false;
            if ( FloodlightMaterial.GetFloat("_EmissionGain") != 0 ) FloodlightMaterial.SetFloat("_EmissionGain", 0.0f);

            floodlightAudio.clip = PowerSound;
            floodlightAudio.Play();
        }
    }

    public virtual void Update()
    {
        // Checks run after more than 60 s of frame time, so a change in time of day can take about
        // a minute to appear.
        if ( timeOfDayCounter > 60.0f )
        {
            timeOfDayCounter = 0;
            HandleTimeOfDay();
        }
        timeOfDayCounter += Time.deltaTime;
    }
}
