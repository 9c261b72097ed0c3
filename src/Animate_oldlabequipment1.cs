/*
 * Runs a spinning lab device that Activate switches on and off. While the device is active, Update
 * ramps speed up to maxSpeed; while it is inactive, Update ramps speed back down to 0. From speed
 * it drives the spinner's rotation, the pitch of the looping spin sound and the SpinnerLight
 * intensity. getCurrentOperation maps the same speed and active flag to a status text.
 */
#pragma warning disable 109
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414

[System.SerializableAttribute]
public partial class Animate_oldlabequipment1 :
	UnityEngine.MonoBehaviour
{
	private new    UnityEngine.Transform _transform;
	    public       UnityEngine.Light SpinnerLight;
	    private      UnityEngine.Transform spinner;
	    private      bool              isDeviceActive;
	    private      float             maxSpeed;
	    /// <summary>
	    /// Degrees per second for the spinner. At speedModifier 100 per second it takes 18 s to
	    /// reach 1800 and another 18 s to stop.
	    /// </summary>
	    private      float             speed;
	    private      float             speedModifier;
	    public       UnityEngine.AudioClip SpinSound;
	    public       UnityEngine.AudioClip SwitchSound;
	    private      UnityEngine.AudioSource equipmentAudio;
	    private      UnityEngine.AudioSource switchAudio;
	    private      UnityEngine.Color spinnerLightColor;
	    private      string            infoKey;
	    private      int               infoIndex;

	public Animate_oldlabequipment1 () 
	{
		maxSpeed = 1800f;
		speedModifier = 100f;
		infoIndex = -1;
	}

	public virtual new void Awake ()
	{
		_transform = base.transform;
		spinner = _transform.Find("Spinner");
		AudioManager      audioManager = AudioManager.GetInstance();
		switchAudio = audioManager.AddAudioSource(((UnityEngine.Component)_transform).gameObject, LowPassFilterLayer.Default, "_switch");
		switchAudio.clip = SwitchSound;
		equipmentAudio = audioManager.AddAudioSource(((UnityEngine.Component)_transform).gameObject, LowPassFilterLayer.Default, "_equipment");
		equipmentAudio.loop = true;
		// The loop starts at pitch 0, and Update then sets the pitch to speed / maxSpeed, so 900
		// plays at 0.5.
		equipmentAudio.pitch = (float)0;
		equipmentAudio.clip = SpinSound;
	}

	public virtual new System.Collections.IEnumerator Activate ()
	{
		switchAudio.Play();
		// Switching off leaves the spin sound playing; Update stops it once speed has run down to
		// 0.
		isDeviceActive = !isDeviceActive;
		if (isDeviceActive)
		{
			equipmentAudio.Play();
		}
		yield return null;
	}

	public virtual new void Start ()
	{
		if ((bool)SpinnerLight)
		{
			spinnerLightColor = SpinnerLight.color;
		}
	}

	public virtual new string getCurrentOperation ()
	{
		// Reports shutting down whenever the device is off but still spinning. Otherwise the
		// thresholds at 10, 500, 800, 1200 and 1700 pick the text, so 900 gives the verifying text
		// and a stopped, idle device gives Pending. At 100 per second, the complete text appears
		// 17 s after switching on.
		return (!isDeviceActive && !(speed <= (float)0)) ? ("Shutting down...") : ((speed >= 10) ? ((speed >= 500f) ? ((speed >= 800) ? ((speed >= 1200) ? ((speed >= 1700) ? ("Extraction complete.") : ("Parsing O2 extraction...")) : ("Verifying O2 levels...")) : ("Extracting O2 levels...")) : ("Analyzing content...")) : ("Pending..."));
	}

	public virtual new void Update ()
	{
		if (isDeviceActive)
		{
			speed = UnityEngine.Mathf.Clamp(speed + UnityEngine.Time.deltaTime * speedModifier, (float)0, maxSpeed);
			spinner.Rotate(UnityEngine.Vector3.forward * UnityEngine.Time.deltaTime * speed);
			equipmentAudio.pitch = UnityEngine.Mathf.Clamp(speed / maxSpeed, (float)0, 1f);
			if ((bool)SpinnerLight)
			{
				// Intensity grows by speed / 20000 every frame, so at 1800 it gains 0.09 per
				// frame; the clamp bounds this per-frame step, not the intensity itself.
				SpinnerLight.intensity = SpinnerLight.intensity + UnityEngine.Mathf.Clamp(speed / 2 * 0.0001f, (float)0, 8f);
			}
		}
		else
		{
			if (speed > (float)0)
			{
				speed = UnityEngine.Mathf.Clamp(speed - UnityEngine.Time.deltaTime * speedModifier, (float)0, maxSpeed);
				spinner.Rotate(UnityEngine.Vector3.forward * UnityEngine.Time.deltaTime * speed);
				equipmentAudio.pitch = UnityEngine.Mathf.Clamp(speed / maxSpeed, (float)0, 1f);
				if ((bool)SpinnerLight)
				{
					// Falls at a tenth of the rise rate, speed / 200000 per frame, and is set to
					// 0.1 once the spinner has stopped.
					SpinnerLight.intensity = SpinnerLight.intensity - UnityEngine.Mathf.Clamp(speed / 2 * 0.00001f, (float)0, 8f);
				}
			}
			if (speed <= (float)0)
			{
				if (equipmentAudio.isPlaying)
				{
					equipmentAudio.Stop();
				}
				if ((bool)SpinnerLight)
				{
					SpinnerLight.intensity = 0.1f;
				}
			}
		}
		// Reapplies the colour read in Start on every frame, overriding any other change made to
		// it.
		if ((bool)SpinnerLight)
		{
			SpinnerLight.color = spinnerLightColor;
		}
	}

	public virtual new void Main ()
	{
	}
}
