/*
 * Toggles a stove's particle emission on each Activate call, ramping the emission rate up or down
 * over several seconds. It plays a button sound and records the target on/off state in game data.
 */
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(Activatable))]
public class StoveControl : MonoBehaviour
{
    public ParticleSystem StoveParticles;

    public AudioClip StoveButtonSound;

    public AudioClip CookingSound;


    private Transform _transform;
    /// <summary>
    /// True while a ramp coroutine runs; Activate ignores calls until it clears.
    /// </summary>
    private bool isBusy;
    private AudioSource stoveButtonAudio;
    private AudioSource stoveAudio;
    private bool running;
    private GameDataManager gameDataManager;

    public void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        AudioManager audioManager = AudioManager.GetInstance();
        // Each source is added through the AudioManager with a distinct name suffix and given the
        // same priority.
        stoveButtonAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_stovebutton");
        stoveAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_stove");
        stoveButtonAudio.priority = 90;
        stoveAudio.priority = 90;
        stoveAudio.loop = true;
        stoveButtonAudio.clip = StoveButtonSound;
        stoveAudio.clip = CookingSound;
    }

    public bool IsOn()
    {
        return running;
    }

    public IEnumerator Activate()
    {
        // The current emission flag picks the direction, so a call toggles the stove.
        if (!isBusy)
        {
            stoveButtonAudio.Play();

            if (StoveParticles.enableEmission)
                StartCoroutine(DecreaseStoveParticles());
            else
                StartCoroutine(IncreaseStoveParticles());
        }

        yield return null;
    }

    public IEnumerator IncreaseStoveParticles()
    {
        isBusy = true;
        running = true;
        StoveParticles.enableEmission = true;

        gameDataManager.SetData(_transform.gameObject, running);

        // The rate rises by deltaTime per frame, so from 0 it takes about eleven seconds to reach
        // 11.
        while (StoveParticles.emissionRate < 11f)
        {
            StoveParticles.emissionRate = StoveParticles.emissionRate + Time.deltaTime;
            yield return null;
        }

        isBusy = false;
    }

    public IEnumerator DecreaseStoveParticles()
    {
        isBusy = true;
        running = false;

        gameDataManager.SetData(_transform.gameObject, running);

        // Falls three times faster: from 11, about 3.7 seconds.
        while (StoveParticles.emissionRate > 0)
        {
            StoveParticles.emissionRate = StoveParticles.emissionRate - Time.deltaTime * 3f;
            yield return null;
        }

        StoveParticles.enableEmission = false;

        isBusy = false;
    }
}
