/*
 * Plays a power-down clip when the game clock hour reads 18 and a power-up clip when it reads 7,
 * once per transition. Awake creates the object's audio source through AudioManager and finds
 * GameTime on the GameDataManager object. Start builds day and night flag keys from the object's
 * GUID, seeds them from the current time and starts a coroutine that polls the hour every half
 * second.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class FacilityPowerAudio : MonoBehaviour
{
    public AudioClip PowerUpSound;

    public AudioClip PowerDownSound;

    public float MinDistance;

    private AudioSource powerAudio;

    private Transform _transform;

    private GameTime gameTime;

    private GameDataManager gameDataManager;

    private string nightKey;

    private string dayKey;

    public FacilityPowerAudio()
    {
        MinDistance = 14f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameTime = (GameTime)gameDataManager.transform.GetComponent(typeof(GameTime));
        AudioManager instance = AudioManager.GetInstance();
        powerAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_power");
        powerAudio.minDistance = MinDistance;
        powerAudio.priority = 50;
        // A blend of 0.1 leans the source almost fully toward 2D playback.
        powerAudio.spatialBlend = 0.1f;
        powerAudio.clip = PowerDownSound;
    }

    public virtual void Start()
    {
        nightKey = RuntimeServices.op_Addition(GetGUID(), "_night");
        dayKey = RuntimeServices.op_Addition(GetGUID(), "_day");
        // Loading while IsNight is true sets the night flag, so hour 18 plays no power-down until
        // hour 7 has set the day flag.
        if (gameTime.IsNight())
        {
            gameDataManager.SetData(nightKey, true);
            gameDataManager.SetData(dayKey, false);
        }
        else
        {
            gameDataManager.SetData(dayKey, true);
            gameDataManager.SetData(nightKey, false);
        }
        StartCoroutine(MonitorTime());
    }

    public virtual void PlayPowerUpSound()
    {
        powerAudio.clip = PowerUpSound;
        powerAudio.Play();
    }

    public virtual void PlayPowerDownSound()
    {
        powerAudio.clip = PowerDownSound;
        powerAudio.Play();
    }

    public virtual string GetGUID()
    {
        return gameDataManager.GetGUID(_transform.gameObject);
    }

    private IEnumerator MonitorTime()
    {
        while (true)
        {
            if (gameTime.GetHours() == 18)
            {
                // The hour stays 18 across many half-second polls; the flag lets only the first
                // poll play the sound.
                if (!gameDataManager.GetData(nightKey, false))
                {
                    PlayPowerDownSound();
                    gameDataManager.SetData(nightKey, true);
                    gameDataManager.SetData(dayKey, false);
                }
            }
            else if (gameTime.GetHours() == 7 && !gameDataManager.GetData(dayKey, false))
            {
                PlayPowerUpSound();
                gameDataManager.SetData(dayKey, true);
                gameDataManager.SetData(nightKey, false);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
