/*
 * Drives a switchable table lamp that plays a sound, switches its light through ShadowRenderCheck
 * and draws power while on. Awake collects sibling and child components and an audio source. Start
 * restores the saved on/off state from GameDataManager, and Activate flips isOn and runs TurnOn or
 * TurnOff. TurnOn only proceeds when the PowerConsumer has power, and Update keeps consuming power
 * each frame while usePower is set, switching the lamp off once power runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_tablelamp : MonoBehaviour
{
    private Transform _transform = null;
    private Component[] _lights = null;
    public AudioClip OnSound = null;
    public AudioClip OffSound = null;
    public bool StartOff = true;
    private float[] selfIlluminColor = new float[3];
    private Material selfIlluminMaterial = null;
    private AudioSource lampAudio = null;
    private HSLColor hslColor;

    private ShadowRenderCheck shadowRenderCheck = null;
    private PowerConsumer powerConsumer = null;

    private GameDataManager gameDataManager = null;
    private GameDataSerializable gameDataSerializable = null;
    private Activatable _activatable = null;
    bool started = false;
    // Use this for initialization
    public virtual void Awake()
    {
        _transform = transform;
        _activatable = (Activatable)_transform.GetComponent(typeof(Activatable));
        AudioManager audioManager = AudioManager.GetInstance();
        lampAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lamp");
        lampAudio.priority = 90;
        shadowRenderCheck = (ShadowRenderCheck)_transform.GetComponentInChildren(typeof(ShadowRenderCheck));
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        powerConsumer = (PowerConsumer)_transform.GetComponentInChildren(typeof(PowerConsumer));
        gameDataManager = GameDataManager.GetInstance();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    public virtual IEnumerator Start()
    {
        // A saved true turns the lamp on. Otherwise StartOff forces isOn false and runs the off
        // path; with StartOff false and nothing saved, nothing is switched and isOn stays true.
        if (gameDataManager.GetData(_transform.gameObject, false))
        {
            StartCoroutine(TurnOn());
        }
        else if (StartOff)
        {
            isOn = false;
            StartCoroutine(TurnOff());
        }
        started = true;
        // Activatable is given the isOn value, which stays true after a saved-on load.
        _activatable.SetActivated(isOn);
        yield return new WaitForSeconds(0.1f);
    }

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {

        // Every branch unsubscribes, so the handler reacts to one scene load only. Only loads
        // other than Death and ExitGame refresh the manager reference.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame")
        {
            gameDataManager = GameDataManager.GetInstance();
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    string guid = null;
    private string GetGUID()
    {
        // The GUID is cached on first use. It prefers the serializable component's value and falls
        // back to the manager's per-object GUID.
        if (string.IsNullOrEmpty(guid))
        {
            guid = gameDataSerializable.GUID;
            if (string.IsNullOrEmpty(guid))
                guid = gameDataManager.GetGUID(_transform.gameObject);
        }
        return guid;
    }

    bool usePower = false;
    // Update is called once per frame
    float counter = 0;
    public virtual void Update()
    {
        if (usePower)
        {
            if (powerConsumer)
            {
                if (powerConsumer.HasPower())
                {
                    // Power is drawn every frame while on. When HasPower fails, TurnOff clears
                    // usePower before its first yield, so it is started only once.
                    powerConsumer.UsePowerPerSecond();
                }
                else
                    StartCoroutine(TurnOff());
            }

            // counter cycles through roughly 0..1 seconds and is reset once it passes 1.
            if (counter > 1)
                counter = 0;

            counter += Time.deltaTime;
        }
    }

    private IEnumerator TurnOff()
    {
        usePower = false;
        gameDataManager.SetData(_transform.gameObject, false);
        if (lampAudio.enabled)
        {
            lampAudio.clip = OffSound;
            lampAudio.Play();
        }
        shadowRenderCheck.TurnOff();
        // The coroutine ends after the clip length, so callers yielding on it wait for the sound
        // to finish.
        yield return new WaitForSeconds(OffSound.length);
    }

    private IEnumerator TurnOn()
    {
        // With no power nothing happens, yet Activate has already set isOn to true.
        if (powerConsumer.HasPower())
        {
            usePower = true;
            gameDataManager.SetData(_transform.gameObject, true);
            if (lampAudio.enabled)
            {
                lampAudio.clip = OnSound;
                lampAudio.Play();
            }
            shadowRenderCheck.TurnOn();
            yield return new WaitForSeconds(OnSound.length);
        }
    }
    bool isOn = true;
    public virtual IEnumerator Activate()
    {
        isOn = !isOn;

        if (isOn)
            yield return StartCoroutine(TurnOn());
        else
            yield return StartCoroutine(TurnOff());
    }
}
