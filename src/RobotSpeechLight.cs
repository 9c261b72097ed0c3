using System;
using UnityEngine;

/// <summary>
/// The light in a robot's head that pulses while it speaks: StartPulsating switches the light on
/// and swings its intensity between MinIntensity and MaxIntensity PulsesPerSecond times a second;
/// StopPulsating switches it off again.
/// </summary>
[Serializable]
public class RobotSpeechLight : MonoBehaviour
{
	public float MinIntensity = 0.2f;

	public float MaxIntensity = 1.5f;

	public float PulsesPerSecond = 4f;

	private Light speechLight;

	private bool isPulsating;

	private float pulseTime;

	public virtual void Awake()
	{
		speechLight = (Light)GetComponent(typeof(Light));
		if (speechLight)
			speechLight.enabled = false;
	}

	public virtual void StartPulsating()
	{
		isPulsating = true;
		pulseTime = 0;
		if (speechLight)
		{
			speechLight.intensity = MinIntensity;
			speechLight.enabled = true;
		}
	}

	public virtual void StopPulsating()
	{
		isPulsating = false;
		if (speechLight)
			speechLight.enabled = false;
	}

	public virtual void Update()
	{
		if (!isPulsating || !speechLight)
			return;
		pulseTime += Time.deltaTime;
		// 0 at the start of each pulse, 1 half way through, back to 0 at its end.
		float wave = 0.5f - 0.5f * (float)Math.Cos(pulseTime * PulsesPerSecond * 2.0 * Math.PI);
		speechLight.intensity = Mathf.Lerp(MinIntensity, MaxIntensity, wave);
	}
}
