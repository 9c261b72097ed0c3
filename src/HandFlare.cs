/*
 * Drives a handheld light on an activatable item. The child Light is switched by Activate calls,
 * kept off without power, drained of power while lit, and made to trail the item's pose. Awake
 * caches components and an audio source. Start reads a saved first-activation flag and applies
 * StartOn one frame later. Update polls power and smooths the light's motion.
 */
using Boo.Lang;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class HandFlare : MonoBehaviour
{
	private Transform _transform;

	public AudioClip ClickSound;

	public bool StartOn;

	private Light flashlight;

	private AudioSource handFlareAudio;

	private Transform flashlightTransform;

	private PowerConsumer powerConsumer;

	private GameDataManager gameDataManager;

	private float defaultIntensity = 1.1f;

	private ItemTool itemTool;

	private bool firstActivation;

	/// <summary>
	/// Stays -1 until the first powered Activate call. After that it cycles, and a toggle happens
	/// only when it reads 2 (see Activate).
	/// </summary>
	private int onOffCounter = -1;

	private float counter;

	private Quaternion lastRotation;

	private Vector3 lastPosition;

	private float lagCounter;

	private float lateSpeed = 9f;

	public virtual void Awake()
	{
		_transform = transform;
		flashlight = (Light)_transform.GetComponentInChildren(typeof(Light));
		// The light starts off; Start or Activate decide whether it comes on.
		flashlight.enabled = false;
		flashlightTransform = (Transform)flashlight.GetComponent(typeof(Transform));
		lastRotation = _transform.rotation;
		lastPosition = _transform.position;
		gameDataManager = GameDataManager.GetInstance();
		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		itemTool = (ItemTool)_transform.GetComponent(typeof(ItemTool));
		cullee.RemoveLightFromCullee(flashlight);
		powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
		AudioManager instance = AudioManager.GetInstance();
		handFlareAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_handflare", cullee);
		handFlareAudio.clip = ClickSound;
		handFlareAudio.priority = 50;
	}

	public virtual void Released()
	{
		flashlight.enabled = false;
	}

	public virtual IEnumerator Start()
	{
		itemTool.SetActivateToggleable(true);
		itemTool.SetActivateWithSwing(false);
		// Saved per object, so an object whose flag is already set skips the StartOn branch in
		// Activate.
		firstActivation = gameDataManager.GetData(_transform.gameObject, false);
		yield return new WaitForEndOfFrame();
		// StartOn is applied only after the wait, and only if the consumer has power at that
		// moment.
		if (StartOn)
		{
			if (powerConsumer.HasPower())
			{
				flashlight.enabled = true;
			}
		}
		else
		{
			flashlight.enabled = false;
		}
	}

	public virtual IEnumerator Activate()
	{
		handFlareAudio.Play();
		if (powerConsumer.HasPower())
		{
			// With StartOn, the first powered call while the saved flag is unset just switches the
			// light on and saves the flag; onOffCounter still goes from -1 to 0.
			if (StartOn && !firstActivation)
			{
				flashlight.enabled = true;
				firstActivation = true;
				gameDataManager.SetData(_transform.gameObject, firstActivation);
			}
			else if (onOffCounter == -1 || onOffCounter == 2)
			{
				flashlight.enabled = !flashlight.enabled;
				if (onOffCounter == 2)
				{
					onOffCounter = 0;
				}
			}
			if (flashlight.enabled)
			{
				flashlight.intensity = defaultIntensity;
			}
			onOffCounter++;
		}
		else
		{
			// Without power the click still plays, but the light is forced off and the counter is
			// left unchanged.
			flashlight.enabled = false;
		}
		yield return null;
	}

	public virtual void Update()
	{
		// Power is checked only once counter passes 5 seconds. An emptied consumer can therefore
		// leave the light on for up to about 5 s, and UsePowerPerSecond(1.5f) is called once per
		// interval, not every frame.
		if (!(counter <= 5f))
		{
			counter = 0f;
			if (!powerConsumer.HasPower())
			{
				flashlight.enabled = false;
			}
			else if (flashlight.enabled)
			{
				powerConsumer.UsePowerPerSecond(1.5f);
			}
		}
		if (flashlight.enabled)
		{
			// Samples the item's pose when lagCounter passes 0.1 s. While lit, lagCounter is
			// advanced here and again at the end of Update, so sampling comes about every 0.05 s.
			if (!(lagCounter <= 0.1f))
			{
				lagCounter = 0f;
				lastRotation = _transform.rotation;
				lastPosition = _transform.position;
			}
			lagCounter += Time.deltaTime;
			// Each frame the light closes lateSpeed*deltaTime of the remaining gap, e.g.
			// 9*0.016≈0.14 at 60 fps, so it lags behind the item; Lerp clamps any fraction above
			// 1.
			flashlightTransform.position = Vector3.Lerp(flashlightTransform.position, lastPosition, lateSpeed * Time.deltaTime);
			flashlightTransform.rotation = Quaternion.Lerp(flashlightTransform.rotation, lastRotation, lateSpeed * Time.deltaTime);
		}
		lagCounter += Time.deltaTime;
		counter += Time.deltaTime;
	}
}
