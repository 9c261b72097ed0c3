/*
 * Drives sets of ImageMeter bars from up to ten sources: an earthquake, three audio players, a
 * robot, health, particles, a lever, two transfer handles and a player data key. Awake records
 * once which sources are assigned, and Update then calls only the matching handlers each frame
 * with the frame time. Each handler keeps its own timer. When that timer passes its interval, the
 * handler resets it and gives every meter in its array a new target height, mostly a high random
 * value while the source is active and a low one otherwise.
 */
using System;
using System.Runtime;
using UnityEngine;

[Serializable]
public class ImageMeterPanel : MonoBehaviour
{
	public Earthquake EarthquakeMonitor;
	public ImageMeter[] EarthquakeImages;
	public SpeakerUnit SpeakerUnitMonitor;
	public ImageMeter[] SpeakerUnitImages;
	public AudioSource AudioSourceMonitor;
	public ImageMeter[] AudioSourceImages;
	public InteractiveRobot InteractiveRobotMonitor;
	public ImageMeter[] InteractiveRobotImages;
	public Health HealthMonitor;
	public ImageMeter[] HealthImages;
	public ParticleSystem ParticleSystemMonitor;
	public ImageMeter[] ParticleSystemImages;
	public LeverHandler LeverHandlerMonitor;
	public ImageMeter[] LeverHandlerImages;
	public WaterTransferHandle WaterTransferHandleMonitor;
	public ImageMeter[] WaterTransferHandleImages;
	public EnergyTransferHandle EnergyTransferHandleMonitor;
	public ImageMeter[] EnergyTransferHandleImages;
	[Tooltip("Have a set of image meters become maximized if a player data key is set")] public string PlayerDataKey;
	/// <summary>
	/// Raised to a target of 75 to 90 while the game data manager reports a value for
	/// PlayerDataKey, and to 6 to 10 otherwise, checked every 3.5 seconds.
	/// </summary>
	public ImageMeter[] PlayerDataKeyImages;
	
	private Transform _transform;
	
	private bool hasEarthquakeMonitor = false;
	private bool hasAudioSourceMonitor = false;
	private bool hasSpeakerUnitMonitor = false;
	private bool hasInteractiveRobotMonitor = false;
	private bool hasHealthMonitor = false;
	private bool hasParticleSystemMonitor = false;
	private bool hasLeverHandlerMonitor = false;
	private bool hasWaterTransferHandleMonitor = false;
	private bool hasEnergyTransferHandleMonitor = false;
	
	private bool hasPlayerDataKeyImages = false;
	
	private GameDataManager gameDataManager;
	
	/// <summary>
	/// Per-source timers in seconds. Each starts at zero, so no meter receives a target until its
	/// first interval has elapsed.
	/// </summary>
	private float earthquakeCounter = 0;
	/// <summary>
	/// Interval for the earthquake meters. It starts at 1.5 seconds and is re-rolled between 0.75
	/// and 1.5 after each refresh, so the refresh timing varies.
	/// </summary>
	private float maxEarthquakeCounter = 1.5f;
	private float audioCounter = 0;
	private float interactiveRobotCounter = 0;
	private float healthCounter = 0;
	private float speakerCounter = 0;
	private float particleCounter = 0;
	private float leverCounter = 0;
	private float waterHandleCounter = 0;
	private float energyHandleCounter = 0;
	private float playerDataKeyCounter = 0;

	/// <summary>
	/// Flags are set only here, so a monitor or key assigned after Awake is never polled by Update.
	/// Unity's null comparison also treats a destroyed object as missing at this point.
	/// </summary>
	public virtual void Awake()
	{
		_transform = transform;
		
		gameDataManager = GameDataManager.GetInstance();
		
		if(EarthquakeMonitor != null)
		{
			hasEarthquakeMonitor = true;
		}
		
		if(AudioSourceMonitor != null)
		{
			hasAudioSourceMonitor = true;
		}
		
		if(SpeakerUnitMonitor != null)
		{
			hasSpeakerUnitMonitor = true;
		}
		
		if(InteractiveRobotMonitor != null)
		{
			hasInteractiveRobotMonitor = true;
		}
		
		if(HealthMonitor != null)
		{
			hasHealthMonitor = true;
		}
		
		if(ParticleSystemMonitor != null)
		{
			hasParticleSystemMonitor = true;
		}
		
		if(LeverHandlerMonitor != null)
		{
			hasLeverHandlerMonitor = true;
		}
		
		if(WaterTransferHandleMonitor != null)
		{
			hasWaterTransferHandleMonitor = true;
		}
		
		if(EnergyTransferHandleMonitor != null)
		{
			hasEnergyTransferHandleMonitor = true;
		}
		
		if(string.IsNullOrEmpty(PlayerDataKey) == false)
		{
			hasPlayerDataKeyImages = true;
		}
	
	}

	/// <summary>
	/// While the earthquake shakes, targets land between 51 and 100 and the meters turn red.
	/// Otherwise targets land between 6 and 20 and each meter gets its default color back.
	/// </summary>
	private void HandleEarthquakeImages(float deltaTime)
	{
		if(earthquakeCounter > maxEarthquakeCounter)
		{
			earthquakeCounter = 0;
			// The new interval applies from the next cycle, because the timer has just been
			// zeroed.
			maxEarthquakeCounter = UnityEngine.Random.Range(0.75f, 1.5f);
			
			for(int j = 0, jmax = EarthquakeImages.Length; j < jmax; j++)
			{
				ImageMeter ui = (ImageMeter)EarthquakeImages[j];
				ui.IgnoreRandomization = true;
				
				if(EarthquakeMonitor.IsShaking())
				{
					ui.SetTargetHeight(50f + UnityEngine.Random.Range(1f, 50f));
					ui.TargetColor = Color.red;
				}
				else
				{
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 15f));
					ui.TargetColor = ui.GetDefaultColor();
				}
			}
		}
		earthquakeCounter += deltaTime;
	}
	
	/// <summary>
	/// A playing source gives targets of 75 to 90 and a silent one 6 to 10. Every meter gets its
	/// own random value on the same half-second tick.
	/// </summary>
	private void HandleAudioSourceImages(float deltaTime)
	{
		// The check comes before the add at the end, so the refresh fires on the call after the
		// timer passes the interval. At 60 frames per second the timer passes 0.5 after 31 frames
		// (about 0.517), and the meters update on the 32nd call.
		if(audioCounter > 0.5f)
		{
			audioCounter = 0;
			
			for(int k = 0, kmax = AudioSourceImages.Length; k < kmax; k++)
			{
				ImageMeter ui = (ImageMeter)AudioSourceImages[k];
				ui.IgnoreRandomization = true;
				if(AudioSourceMonitor.isPlaying)
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		audioCounter += deltaTime;
	}
	
	private void HandleInteractiveRobotImages(float deltaTime)
	{
		if(interactiveRobotCounter > 0.5f)
		{
			interactiveRobotCounter = 0;
			
			for(int l = 0, lmax = InteractiveRobotImages.Length; l < lmax; l++)
			{
				ImageMeter ui = (ImageMeter)InteractiveRobotImages[l];
				ui.IgnoreRandomization = true;
				if(InteractiveRobotMonitor.IsPlayingAudioClip())
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		interactiveRobotCounter += deltaTime;
	}
	
	/// <summary>
	/// Health meters take Amount directly, with no random offset or scaling. The meter height
	/// therefore follows the health value as sampled every half second.
	/// </summary>
	private void HandleHealthImages(float deltaTime)
	{
		if(healthCounter > 0.5f)
		{
			healthCounter = 0;
			
			for(int m = 0, mmax = HealthImages.Length; m < mmax; m++)
			{
				ImageMeter ui = (ImageMeter)HealthImages[m];
				ui.IgnoreRandomization = true;
				ui.SetTargetHeight(HealthMonitor.Amount);
			}
		}
		healthCounter += deltaTime;
	}
	
	private void HandleSpeakerUnitImages(float deltaTime)
	{
		if(speakerCounter > 0.5f)
		{
			speakerCounter = 0;
			
			for(int n = 0, nmax = SpeakerUnitImages.Length; n < nmax; n++)
			{
				ImageMeter ui = (ImageMeter)SpeakerUnitImages[n];
				ui.IgnoreRandomization = true;
				// The playing state comes from the AudioSource that GetSpeakerAudio returns, not
				// from a component on this panel.
				if(SpeakerUnitMonitor.GetSpeakerAudio().isPlaying)
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		speakerCounter += deltaTime;
	}
	
	private void HandleParticleSystemImages(float deltaTime)
	{
		if(particleCounter > 0.5f)
		{
			particleCounter = 0;
			
			for(int o = 0, omax = ParticleSystemImages.Length; o < omax; o++)
			{
				ImageMeter ui = (ImageMeter)ParticleSystemImages[o];
				ui.IgnoreRandomization = true;
				if(ParticleSystemMonitor.isPlaying)
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		particleCounter += deltaTime;
	}
	
	private void HandleLeverHandlerImages(float deltaTime)
	{
		if(leverCounter > 0.5f)
		{
			leverCounter = 0;
			
			for(int p = 0, pmax = LeverHandlerImages.Length; p < pmax; p++)
			{
				ImageMeter ui = (ImageMeter)LeverHandlerImages[p];
				ui.IgnoreRandomization = true;
				if(LeverHandlerMonitor.IsOn())
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		leverCounter += deltaTime;
	}
	
	/// <summary>
	/// IsBusy selects between the same high (75 to 90) and low (6 to 10) ranges used by the other
	/// on/off sources.
	/// </summary>
	private void HandleWaterTransferImages(float deltaTime)
	{
		if(waterHandleCounter > 0.5f)
		{
			waterHandleCounter = 0;
			
			for(int q = 0, qmax = WaterTransferHandleImages.Length; q < qmax; q++)
			{
				ImageMeter ui = (ImageMeter)WaterTransferHandleImages[q];
				ui.IgnoreRandomization = true;
				if(WaterTransferHandleMonitor.IsBusy())
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		waterHandleCounter += deltaTime;
	}
	
	private void HandleEnergyTransferImages(float deltaTime)
	{
		if(energyHandleCounter > 0.5f)
		{
			energyHandleCounter = 0;
			
			for(int r = 0, rmax = EnergyTransferHandleImages.Length; r < rmax; r++)
			{
				ImageMeter ui = (ImageMeter)EnergyTransferHandleImages[r];
				ui.IgnoreRandomization = true;
				if(EnergyTransferHandleMonitor.IsBusy())
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		energyHandleCounter += deltaTime;
	}
	
	private void HandlePlayerDataKeyImages(float deltaTime)
	{
		// Player data is polled only every 3.5 seconds, so a newly set key can take up to that
		// long to raise the meters.
		if(playerDataKeyCounter > 3.5f)
		{
			playerDataKeyCounter = 0;
			
			for(int s = 0, smax = PlayerDataKeyImages.Length; s < smax; s++)
			{
				ImageMeter ui = (ImageMeter)PlayerDataKeyImages[s];
				ui.IgnoreRandomization = true;
				if(gameDataManager.HasPlayerDataValue(PlayerDataKey))
					ui.SetTargetHeight(70f + UnityEngine.Random.Range(5f, 20f));
				else
					ui.SetTargetHeight(5f + UnityEngine.Random.Range(1f, 5f));
			}
		}
		playerDataKeyCounter += deltaTime;
	}

	/// <summary>
	/// Every enabled handler receives the same frame time. A handler whose flag is false never
	/// advances its timer and never touches its meters.
	/// </summary>
	public virtual void Update()
	{
		if(hasEarthquakeMonitor)
			HandleEarthquakeImages(Time.deltaTime);
		if(hasAudioSourceMonitor)
			HandleAudioSourceImages(Time.deltaTime);
		if(hasSpeakerUnitMonitor)
			HandleSpeakerUnitImages(Time.deltaTime);
		if(hasInteractiveRobotMonitor)
			HandleInteractiveRobotImages(Time.deltaTime);
		if(hasHealthMonitor)
			HandleHealthImages(Time.deltaTime);
		if(hasParticleSystemMonitor)
			HandleParticleSystemImages(Time.deltaTime);
		if(hasLeverHandlerMonitor)
			HandleLeverHandlerImages(Time.deltaTime);
		if(hasWaterTransferHandleMonitor)
			HandleWaterTransferImages(Time.deltaTime);
		if(hasEnergyTransferHandleMonitor)
			HandleEnergyTransferImages(Time.deltaTime);
		if(hasPlayerDataKeyImages)
			HandlePlayerDataKeyImages(Time.deltaTime);
	}
}
