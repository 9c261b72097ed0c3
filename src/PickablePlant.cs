/*
 * Lets a plant be picked once and saves that in GameDataManager under the object's GUID plus
 * "_picked". Awake caches components and sets up the pick sound. Start restores the flag and hands
 * picked plants to physics. Activate, run as a coroutine, saves the flag, plays the sound and
 * lifts the plant out.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Activatable))]
[Serializable]
public class PickablePlant : MonoBehaviour
{
	public AudioClip PickAudioSound;
	
	[Tooltip("If true, this plant will have already been picked")]
	public bool StartPicked;
	
	private Transform _transform;
	
	private bool wasPicked;
	
	private AudioSource plantAudio;
	
	private Rigidbody _rigidbody;
	
	private GameDataManager gameDataManager;
	
	private Health health;

    public PickablePlant()
	{
	}

    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        health = (Health)_transform.GetComponent(typeof(Health));
        gameDataManager = GameDataManager.GetInstance();
        AudioManager instance = AudioManager.GetInstance();
        plantAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_plant");
        plantAudio.clip = PickAudioSound;
        plantAudio.volume = 3.5f;
        plantAudio.priority = 50;
    }

    public virtual void Start()
    {
        // Relies on gameDataManager from Awake; StartPicked overrides the saved flag and stores
        // true.
        wasPicked = gameDataManager.GetData(GetGUID(), false);
        if (StartPicked)
        {
            wasPicked = true;
            gameDataManager.SetData(GetGUID(), wasPicked);
        }
        if (wasPicked)
        {
            _rigidbody.isKinematic = false;
            _rigidbody.useGravity = true;
        }
        health.SetIsPlant();
    }

    public virtual UIAction GetCurrentActivableUIAction()
	{
            UIAction result;
            if (!wasPicked)
            {
                result = UIAction.PickPlant;
            }
            else
            {
                result = UIAction.PlantActivated;
            }
            return result;
	}

    public virtual string GetGUID()
    {
         return gameDataManager.GetGUID(_transform.gameObject) + "_picked";
    }

    public virtual bool WasPicked()
	{
		return wasPicked;
	}

    /// <summary>
    /// Only the first call acts, so a second activation neither replays the sound nor lifts the
    /// plant again.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        if (!wasPicked)
        {
            wasPicked = true;
            gameDataManager.SetData(GetGUID(), wasPicked);
            plantAudio.Play();
            yield return StartCoroutine(RemoveFromGround());
        }
    }

    /// <summary>
    /// Over 1.1 seconds the plant rises toward one unit above where it began. The progress goes
    /// through the 6t⁵ − 15t⁴ + 10t³ curve and then SmoothStep, and each frame lerps from the
    /// current position, so the moves add up. Physics then takes over, and Health takes one
    /// collision hit.
    /// </summary>
    public virtual IEnumerator RemoveFromGround()
	{
            float duration = 1.1f;
            float startTime = Time.time;
		float amount = (float)0;
            float timeDiff = Time.time - startTime;
            Vector3 end = _transform.position + Vector3.up;
		while (timeDiff < duration)
		{
			timeDiff = (float)(Time.time - startTime);
			amount = (float)(timeDiff / duration);
			amount = (float)(amount * amount * amount * (amount * (6f * amount - 15f) + 10f));
            _transform.position = Vector3.Lerp(_transform.position, end, Mathf.SmoothStep((float)0, 1f, amount));
                yield return null;
		}
		_rigidbody.isKinematic = false;
		_rigidbody.useGravity = true;
		health.Decrease(HealthDamageType.Collision);
	}
 }
