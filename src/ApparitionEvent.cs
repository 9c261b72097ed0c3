/*
 * Stages a one-time scripted apparition. Start hides the figure, and Update polls persistent
 * player-data keys at a randomized interval. Once the trigger key exists, ShowApparition runs a
 * timed sequence: it darkens the scene, damages the player, reveals the figure with its sounds,
 * then flashes the screen, hides everything and saves that it was shown. A separate key can start
 * HandlePrime first, which knocks rigid bodies around and saves its own key. Helper coroutines for
 * radiation, anti-gravity and the camera loop while isShowing is true, so clearing that flag at
 * the end stops them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ApparitionEvent : MonoBehaviour
{
	/// <summary>
	/// Polled in Update; once GameDataManager reports this key, ShowApparition starts unless the
	/// apparition is already showing or was shown before.
	/// </summary>
	[Tooltip("The PDK to trigger when this apparition comes into view")]
	public string OnTriggerPDK;

	/// <summary>
	/// Seconds ShowApparition waits after claiming isShowing and before any effect; zero or
	/// negative skips the wait.
	/// </summary>
	public float OnTriggerDelay;

	[Tooltip("The PDK to set when this apparition disappears")]
	[Space(5f)]
	public string OnDisappearPDK;

	[Header("Apparition Parameters")]
	[Tooltip("A phrase to say when the apparition starts to show")]
	[Space(5f)]
	public PlayerVocalAudioType ShowApparitionPhrase;

	[Tooltip("A seb dialogue to say when the apparition starts to show")]
	public AudioClip ShowApparitionSebDialogue;

	[Tooltip("How long until the apparition shows after the PDK is triggered?")]
	[Space(5f)]
	public float WaitToShowApparition = 1.5f;

	[Tooltip("How long should the apparition be visible for?")]
	public float ShowApparitionDuration = 3.75f;

	[Tooltip("The sound to play when the apparition appears")]
	[Space(5f)]
	public AudioClip ApparitionAppearSound;

	[Tooltip("The sound to play for this apparition when they disappear")]
	public AudioClip ApparitionDisappearSound;

	[Tooltip("The sound the apparition makes with its voice box")]
	public AudioClip ApparitionVocalSound;

	[Tooltip("If true, the apparition vocal sound will last until the disappear pdk happens")]
	public bool ApparitionVocalSoundTilDisappearPDK;

	[Tooltip("The speed of the apparition, if it exists, during animation")]
	public float ApparitionAnimationSpeed = 1f;

	[Tooltip("An optional param to apply anti-gravity to objects in the trigger collider when the apparition appears. Requipres a collider.")]
	public bool DoApparitionAntiGravity;

	[Header("Post Main Apparition Event")]
	[Tooltip("If set, the player will respawn here after the event happens - automatically works with SpawnPointConfiguration")]
	[Space(5f)]
	public Transform Respawn;

	[Tooltip("A sound to trigger for the respawn")]
	public AudioSource RespawnSound;

	[Header("Prime (Before Apparition)")]
	[Tooltip("A PDK that if set triggers the prime events")]
	[Space(5f)]
	public string OnTriggerPrimePDK;

	[Tooltip("Some objects to apply random forces to, such as to knock them over before the apparition event happens")]
	public Rigidbody[] ForcePrimeObjects;

	[Tooltip("A sound to play before the apparition event happens")]
	public AudioSource PrimeSoundFX;

	[Tooltip("A vocal the player could do to acknowledge the prime")]
	public PlayerVocalAudioType PrimeVocalAudioType;

	[Tooltip("If provided, this ensures only a single ApparitionEvent sound fx fires when grouped together. Make sure all are configured similarly as only one will play")]
	[Header("Settings")]
	[Space(5f)]
	public string GroupGUID;

	[Tooltip("If true, player speed will be reduced to allow the event to take place")]
	public bool LimitPlayerSpeed;

	[Tooltip("If the apparition needs to affect the environment through physics before spawning, make this false")]
	public bool DisableCollidersBeforeSpawn = true;

	[Tooltip("Warp the pitch for any nearby radio")]
	public MaintenanceRadio MaintRadio;

	[Tooltip("Extra particle systems to trigger during this event")]
	public ParticleSystem[] WorldlyParticles;

	[Tooltip("Lights to flicker along with the particle systems")]
	public Light[] WorldyLights;

	[Tooltip("Particle systems to play towards the end of the event")]
	public ParticleSystem[] PostWorldlyParticles;

	private Transform _transform;

	private ParticleSystem[] apparitionParticles;

	private SkinnedMeshRenderer[] apparitionRenderers;

	private Collider[] apparitionColliders;

	private Animator apparitionAnimator;

	private Renderer eyes;

	private GameDataManager gameDataManager;

	private PlayerAttributes playerAttributes;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private Transform player;

	private PlayerImageEffects playerImageEffects;

	private PhysicsFPSWalker physicsFPSWalker;

	private PlayerEventManager playerEventManager;

	private PlayerVocalAudio playerVocalAudio;

	private PlayerManager playerManager;

	private AudioSource apparitionAudio;

	private AudioSource apparitionVocal;

	private Camera apparitionCamera;

	private Transform apparitionCameraTransform;

	private AudioManager audioManager;

	private CullingManager cullingManager;

	private GameDataSerializable gameDataSerializable;

	private Light sovitenLight;

	private ShadowRenderManager shadowRenderManager;

	/// <summary>
	/// Built in Awake as the GameDataSerializable GUID plus "_primed", so the object must carry
	/// that component.
	/// </summary>
	private string primePDK;

	/// <summary>
	/// Loaded from saved data in Start, so a finished prime stage does not repeat after a reload.
	/// </summary>
	private bool didPrime;

	private bool doHandlePrime;

	/// <summary>
	/// Set in Start only when a light was found; it guards the flicker code in Update.
	/// </summary>
	private bool hasLight;

	/// <summary>
	/// Saved per game object through SetData and reloaded in Start; once true, Update never shows
	/// the apparition again.
	/// </summary>
	private bool shown;

	private float lightCounter;

	/// <summary>
	/// Flicker interval for sovitenLight, re-rolled at each flicker.
	/// </summary>
	private float lightCounterMax = 0.1f;

	/// <summary>
	/// Polling interval for the trigger checks in Update, re-rolled between 0.501 and 0.611
	/// seconds.
	/// </summary>
	private float counterMax = 0.5f;

	private float counter;

	private bool isHandlingPrime;

	/// <summary>
	/// Cullees currently inside the trigger collider; HandleAntiGravity pushes each of them.
	/// </summary>
	private List<Cullee> antiGravities = new List<Cullee>();

	/// <summary>
	/// True for the whole of ShowApparition; it blocks re-entry from Update and keeps the helper
	/// coroutines looping.
	/// </summary>
	private bool isShowing;

	public virtual void Awake()
	{
		_transform = base.transform;
		// If the "female_clothed_1" child exists, the glowing eyes come from a fixed path under
		// it; otherwise the renderer on this object is used.
		if ((bool)_transform.Find("female_clothed_1"))
		{
			eyes = (Renderer)_transform.Find("female_clothed_1/hips/spine/chest/neck/head/glowingeyes1").GetComponent(typeof(Renderer));
		}
		else
		{
			eyes = (Renderer)GetComponent(typeof(Renderer));
		}
		apparitionCamera = (Camera)GetComponentInChildren(typeof(Camera));
		if ((bool)apparitionCamera)
		{
			apparitionCameraTransform = apparitionCamera.transform;
			// The camera stays off until ShowApparition turns it on.
			apparitionCamera.enabled = false;
		}
		// Prefers a child named SovitenLight and falls back to the first Light in the children.
		Transform transform = _transform.Find("SovitenLight");
		if ((bool)transform)
		{
			sovitenLight = (Light)transform.GetComponent(typeof(Light));
		}
		else
		{
			sovitenLight = (Light)GetComponentInChildren(typeof(Light));
		}
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)GetComponent(typeof(GameDataSerializable));
		primePDK = RuntimeServices.op_Addition(gameDataSerializable.GUID, "_primed");
		if (!string.IsNullOrEmpty(OnTriggerPrimePDK))
		{
			doHandlePrime = true;
		}
		apparitionRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		apparitionParticles = GetComponentsInChildren<ParticleSystem>();
		apparitionColliders = GetComponentsInChildren<Collider>();
		apparitionAnimator = (Animator)GetComponent(typeof(Animator));
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		playerImageEffects = playerManager.GetPlayerImageEffects();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerEventManager = playerManager.GetPlayerEventManager();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		audioManager = AudioManager.GetInstance();
		// Two sources are used so the vocal can keep playing, and fade on its own, while the
		// appear and disappear clips take turns on apparitionAudio.
		apparitionAudio = audioManager.AddAudioSource(((Component)_transform).gameObject, LowPassFilterLayer.Narration, "_audio");
		apparitionAudio.spatialBlend = 0.3f;
		apparitionAudio.bypassEffects = true;
		apparitionAudio.bypassReverbZones = true;
		apparitionVocal = audioManager.AddAudioSource(((Component)_transform).gameObject, LowPassFilterLayer.Narration, "_vocal");
		apparitionVocal.spatialBlend = 0.3f;
		apparitionVocal.bypassEffects = true;
		apparitionVocal.bypassReverbZones = true;
		apparitionVocal.loop = ApparitionVocalSoundTilDisappearPDK;
		GameObject gameObject = GameObject.Find("CullingManager");
		if ((bool)gameObject)
		{
			shadowRenderManager = (ShadowRenderManager)gameObject.GetComponent(typeof(ShadowRenderManager));
		}
	}

	public virtual void Start()
	{
		// Reads the saved prime flag before any polling happens.
		didPrime = gameDataManager.HasPlayerDataValue(primePDK);
		counterMax = UnityEngine.Random.Range(0.501f, 0.611f);
		if (WorldlyParticles != null && WorldlyParticles.Length > 0)
		{
			int i = 0;
			for (ParticleSystem[] worldlyParticles = WorldlyParticles; i < worldlyParticles.Length; i++)
			{
				worldlyParticles[i].Stop();
			}
		}
		if (PostWorldlyParticles != null && PostWorldlyParticles.Length > 0)
		{
			int j = 0;
			for (ParticleSystem[] postWorldlyParticles = PostWorldlyParticles; j < postWorldlyParticles.Length; j++)
			{
				postWorldlyParticles[j].Stop();
			}
		}
		// Particles, renderers, eyes, light and animator all start hidden or frozen until
		// ShowApparition reveals them.
		if (apparitionParticles != null)
		{
			int k = 0;
			for (ParticleSystem[] array = apparitionParticles; k < array.Length; k++)
			{
				array[k].Stop();
			}
		}
		if (apparitionRenderers != null)
		{
			int l = 0;
			for (SkinnedMeshRenderer[] array2 = apparitionRenderers; l < array2.Length; l++)
			{
				array2[l].enabled = false;
			}
		}
		if ((bool)eyes)
		{
			eyes.enabled = false;
		}
		if ((bool)sovitenLight)
		{
			sovitenLight.enabled = false;
			hasLight = true;
		}
		if ((bool)apparitionAnimator)
		{
			apparitionAnimator.speed = 0f;
		}
		// Defaults to false when nothing was saved for this object.
		shown = gameDataManager.GetData(((Component)_transform).gameObject, false);
		// Example: DisableCollidersBeforeSpawn false and shown false returns here and keeps
		// colliders on; any other combination disables them.
		if (apparitionColliders == null || (!DisableCollidersBeforeSpawn && !shown))
		{
			return;
		}
		int m = 0;
		for (Collider[] array3 = apparitionColliders; m < array3.Length; m++)
		{
			array3[m].enabled = false;
		}
	}

	public virtual void Update()
	{
		// counter accumulates deltaTime and the checks run when it passes counterMax, so the keys
		// are read about twice a second rather than every frame.
		if (counter > counterMax)
		{
			counter = 0f;
			counterMax = UnityEngine.Random.Range(0.501f, 0.611f);
			// ShowApparition sets isShowing before its first yield, so the next poll cannot start
			// a second copy.
			if (!isShowing && !shown && gameDataManager.HasPlayerDataValue(OnTriggerPDK))
			{
				StartCoroutine(ShowApparition(ShowApparitionDuration));
			}
			// isHandlingPrime prevents overlapping prime runs while HandlePrime yields across
			// frames.
			if (doHandlePrime && !didPrime && !isHandlingPrime && gameDataManager.HasPlayerDataValue(OnTriggerPrimePDK))
			{
				StartCoroutine(HandlePrime());
			}
		}
		counter += Time.deltaTime;
		// Flicker only runs while the light is on, which is only during the visible phase.
		if (!hasLight || !sovitenLight.enabled)
		{
			return;
		}
		if (lightCounter > lightCounterMax)
		{
			lightCounter = 0f;
			lightCounterMax = UnityEngine.Random.Range(0.05f, 0.02f);
			// Each flicker picks a fresh intensity between 1 and 3 and a range between 25 and 33.
			sovitenLight.intensity = UnityEngine.Random.Range(1f, 3f);
			sovitenLight.range = UnityEngine.Random.Range(25f, 33f);
		}
		lightCounter += Time.deltaTime;
	}

	public virtual IEnumerator HandlePrime()
	{
		// Cleared only at the end of the coroutine, after every push and the optional vocal.
		isHandlingPrime = true;
		if ((bool)PrimeSoundFX)
		{
			PlaySoundEffects(PrimeSoundFX, "prime_sound_fx");
		}
		if (ForcePrimeObjects != null && ForcePrimeObjects.Length > 0)
		{
			int i = 0;
			Rigidbody[] forcePrimeObjects = ForcePrimeObjects;
			int length = forcePrimeObjects.Length;
			while (true)
			{
				if (i >= length)
				{
					break;
				}
				// A coin flip sends each body toward positive or negative x and z, always with an
				// upward impulse of 2.
				if (UnityEngine.Random.value <= 0.5f)
				{
					forcePrimeObjects[i].AddForce(new Vector3(UnityEngine.Random.Range(4f, 9f), 2f, UnityEngine.Random.Range(4f, 9f)), ForceMode.Impulse);
				}
				else
				{
					forcePrimeObjects[i].AddForce(new Vector3(UnityEngine.Random.Range(-4f, -9f), 2f, UnityEngine.Random.Range(-4f, -9f)), ForceMode.Impulse);
				}
				// One body is pushed per frame.
				yield return null;
				i++;
			}
		}
		if (PrimeVocalAudioType != PlayerVocalAudioType.None)
		{
			// The player's acknowledgement comes one second after the pushes.
			yield return new WaitForSeconds(1f);
			playerVocalAudio.PlayVocalAudioType(PrimeVocalAudioType);
		}
		didPrime = true;
		// Saved so the prime stage never runs again after a reload.
		gameDataManager.SetPlayerData(primePDK, didPrime);
		isHandlingPrime = false;
	}

	public virtual IEnumerator HandleRadiation()
	{
		// Adds up the radiation actually reported by each tick of 2.5 damage, taken every 4.5 to
		// 5.5 seconds while showing.
		float totalRadiation = default(float);
		while (isShowing)
		{
			HealthModification healthModification = playerAttributesFeedback.ApplyRadiationDamage(2.5f);
			totalRadiation += healthModification.radiation;
			yield return new WaitForSeconds(UnityEngine.Random.Range(4.5f, 5.5f));
		}
		// When showing ends, the negated total is applied. Example: three ticks reporting 2.5 each
		// give 7.5, so 7.5 is removed. The initial +10 from ShowApparition is not part of this
		// sum.
		HealthModification healthModification2 = default(HealthModification);
		healthModification2.radiation = -1f * totalRadiation;
		playerAttributes.ApplyHealthModification(healthModification2);
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (DoApparitionAntiGravity)
		{
			// Colliders are mapped to Cullees, and the Contains check keeps one entry per Cullee
			// even when several of its colliders enter.
			Cullee cullee = cullingManager.GetCullee(col);
			if ((bool)cullee && !antiGravities.Contains(cullee))
			{
				antiGravities.Add(cullee);
			}
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if (DoApparitionAntiGravity)
		{
			Cullee cullee = cullingManager.GetCullee(col);
			if ((bool)cullee && antiGravities.Contains(cullee))
			{
				antiGravities.Remove(cullee);
			}
		}
	}

	public virtual IEnumerator HandleAntiGravity()
	{
		while (isShowing)
		{
			// The whole list is walked once per physics step while the apparition shows.
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(antiGravities);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				if (!(current is Cullee))
				{
					current = RuntimeServices.Coerce(current, typeof(Cullee));
				}
				Cullee cullee = (Cullee)current;
				// One random torque per Cullee is shared by all of its rigidbodies.
				Vector3 torque = new Vector3(UnityEngine.Random.Range(-1.1f, 1.1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
				if (cullee.GetRigidbodies() == null)
				{
					continue;
				}
				int i = 0;
				Rigidbody[] rigidbodies = cullee.GetRigidbodies();
				// The loop's increment clause applies the torque after the force for each body.
				for (int length = rigidbodies.Length; i < length; rigidbodies[i].AddTorque(torque), i++)
				{
					// A force of 1.03 times gravity's vector, pointing against gravity, is applied
					// with the default force mode.
					rigidbodies[i].AddForce(Physics.gravity * -1.03f);
				}
			}
			// The player's rigidbody gets the same counter-gravity force.
			physicsFPSWalker.GetRigidbody().AddForce(Physics.gravity * -1.03f);
			// Waiting for FixedUpdate ties the pushes to physics steps instead of frames.
			yield return new WaitForFixedUpdate();
		}
	}

	public virtual IEnumerator HoldApparitionCamera()
	{
		// Captures the world position when showing begins and restores it every frame, so the
		// camera stays put even if its parent moves.
		Vector3 cameraPosition = apparitionCameraTransform.position;
		while (isShowing)
		{
			apparitionCameraTransform.position = cameraPosition;
			yield return null;
		}
	}

	public virtual IEnumerator ShowApparition(float duration)
	{
		// Claimed at once, before the optional delay, so Update's next poll sees it.
		isShowing = true;
		if (OnTriggerDelay > 0f)
		{
			yield return new WaitForSeconds(OnTriggerDelay);
		}
		isShowing = true;
		if ((bool)apparitionCamera)
		{
			apparitionCamera.enabled = true;
			StartCoroutine(HoldApparitionCamera());
		}
		playerAttributesFeedback.StartSovitenState();
		if (LimitPlayerSpeed)
		{
			// With LimitPlayerSpeed set, the player moves at a quarter of normal speed until
			// ResetEventSpeedModifier near the end.
			physicsFPSWalker.SetEventSpeedModifier(0.25f);
		}
		// Darkens the scene and holds the light state until the hold is released after the figure
		// vanishes.
		shadowRenderManager.DoDark();
		shadowRenderManager.SetHoldCurrentLightState(true);
		HealthModification healthModification = default(HealthModification);
		// Entering the event costs 20 stamina and adds 10 radiation; this entry hit is not
		// refunded by HandleRadiation.
		healthModification.stamina = -20f;
		healthModification.radiation = 10f;
		playerAttributes.ApplyHealthModification(healthModification);
		StartCoroutine(HandleRadiation());
		if (WorldlyParticles != null && WorldlyParticles.Length > 0)
		{
			int i = 0;
			for (ParticleSystem[] worldlyParticles = WorldlyParticles; i < worldlyParticles.Length; i++)
			{
				worldlyParticles[i].Play();
			}
		}
		yield return new WaitForSeconds(WaitToShowApparition);
		if (DoApparitionAntiGravity)
		{
			StartCoroutine(HandleAntiGravity());
		}
		apparitionAudio.clip = ApparitionAppearSound;
		PlaySoundEffects(apparitionAudio, "appear_sound");
		int j = 0;
		ParticleSystem[] array = apparitionParticles;
		for (int length = array.Length; j < length; j++)
		{
			array[j].Play();
		}
		// A 0.2 second gap between the particles starting and the figure appearing.
		yield return new WaitForSeconds(0.2f);
		if (ShowApparitionPhrase != PlayerVocalAudioType.None)
		{
			playerVocalAudio.PlayVocalAudioType(ShowApparitionPhrase);
		}
		if ((bool)ShowApparitionSebDialogue)
		{
			playerVocalAudio.PlaySebastianDialogue(ShowApparitionSebDialogue);
		}
		if (apparitionRenderers != null)
		{
			int k = 0;
			for (SkinnedMeshRenderer[] array2 = apparitionRenderers; k < array2.Length; k++)
			{
				array2[k].enabled = true;
			}
		}
		if (apparitionColliders != null)
		{
			int l = 0;
			for (Collider[] array3 = apparitionColliders; l < array3.Length; l++)
			{
				array3[l].enabled = true;
			}
		}
		if ((bool)eyes)
		{
			eyes.enabled = true;
		}
		if ((bool)sovitenLight)
		{
			sovitenLight.enabled = true;
		}
		if ((bool)ApparitionVocalSound)
		{
			apparitionVocal.clip = ApparitionVocalSound;
			PlaySoundEffects(apparitionVocal, "vocal");
		}
		if ((bool)apparitionAnimator)
		{
			apparitionAnimator.speed = ApparitionAnimationSpeed;
		}
		if ((bool)MaintRadio)
		{
			MaintRadio.TurnOn();
			StartCoroutine(MaintRadio.RandomlyWarpPitch(duration));
		}
		// Timeline with default values and no trigger delay: 1.5 + 0.2 + 3.75 + 0.2 + 0.15 puts
		// the flash at about 5.8 seconds.
		yield return new WaitForSeconds(duration);
		if (PostWorldlyParticles != null && PostWorldlyParticles.Length > 0)
		{
			int m = 0;
			for (ParticleSystem[] postWorldlyParticles = PostWorldlyParticles; m < postWorldlyParticles.Length; m++)
			{
				postWorldlyParticles[m].Play();
			}
		}
		yield return new WaitForSeconds(0.2f);
		if ((bool)ApparitionDisappearSound)
		{
			apparitionAudio.clip = ApparitionDisappearSound;
			PlaySoundEffects(apparitionAudio, "disappear");
		}
		yield return new WaitForSeconds(0.15f);
		// A white flash lasting 3.5 seconds plus blur covers the teleport and the hiding of the
		// figure.
		StartCoroutine(playerImageEffects.ShowScreenFlash(Color.white, 3.5f));
		playerImageEffects.SetBlurSize(10f);
		if ((bool)Respawn)
		{
			playerManager.ToSpawnPoint(Respawn, true);
			if ((bool)RespawnSound)
			{
				PlaySoundEffects(RespawnSound, "respawn");
			}
		}
		int n = 0;
		for (SkinnedMeshRenderer[] array4 = apparitionRenderers; n < array4.Length; n++)
		{
			array4[n].enabled = false;
		}
		int num = 0;
		for (Collider[] array5 = apparitionColliders; num < array5.Length; num++)
		{
			array5[num].enabled = false;
		}
		if ((bool)eyes)
		{
			eyes.enabled = false;
		}
		if ((bool)sovitenLight)
		{
			sovitenLight.enabled = false;
		}
		if (WorldlyParticles != null && WorldlyParticles.Length > 0)
		{
			int num2 = 0;
			for (ParticleSystem[] worldlyParticles2 = WorldlyParticles; num2 < worldlyParticles2.Length; num2++)
			{
				worldlyParticles2[num2].Stop();
			}
		}
		int num3 = 0;
		for (ParticleSystem[] array6 = apparitionParticles; num3 < array6.Length; num3++)
		{
			array6[num3].Stop();
		}
		// Saved so Start keeps the figure hidden and Update never shows it again.
		shown = true;
		gameDataManager.SetData(((Component)_transform).gameObject, shown);
		if ((bool)apparitionAnimator)
		{
			apparitionAnimator.speed = 0f;
		}
		if (LimitPlayerSpeed)
		{
			physicsFPSWalker.ResetEventSpeedModifier();
		}
		shadowRenderManager.SetHoldCurrentLightState(false);
		if (PostWorldlyParticles != null && PostWorldlyParticles.Length > 0)
		{
			// The post particles run for 2.5 more seconds before stopping.
			yield return new WaitForSeconds(2.5f);
			int num4 = 0;
			for (ParticleSystem[] postWorldlyParticles2 = PostWorldlyParticles; num4 < postWorldlyParticles2.Length; num4++)
			{
				postWorldlyParticles2[num4].Stop();
			}
		}
		if ((bool)MaintRadio)
		{
			MaintRadio.TurnOff();
		}
		if (!string.IsNullOrEmpty(OnDisappearPDK))
		{
			gameDataManager.SetPlayerData(OnDisappearPDK, true);
		}
		// Fades the vocal to 0 over 1.5 seconds and waits for the fade before stopping it.
		yield return StartCoroutine(audioManager.AdjustVolume(apparitionVocal, 0f, 1.5f));
		if (apparitionVocal.isPlaying)
		{
			apparitionVocal.Stop();
		}
		if ((bool)apparitionCamera)
		{
			apparitionCamera.enabled = false;
		}
		// Clearing the flag ends HoldApparitionCamera and HandleAntiGravity, and lets
		// HandleRadiation apply its refund.
		isShowing = false;
	}

	public virtual void PlaySoundEffects(AudioSource audioSource, string uniqueKey)
	{
		// With a group, the key is GroupGUID_uniqueKey (for example "g_appear_sound"). The first
		// instance to play writes it, and any later call with the same key is skipped, including
		// later sessions, because the key persists in player data.
		if (!string.IsNullOrEmpty(GroupGUID))
		{
			string text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(GroupGUID, "_"), uniqueKey);
			if (!gameDataManager.HasPlayerDataValue(text))
			{
				audioSource.Play();
				gameDataManager.SetPlayerData(text, true);
			}
		}
		else
		{
			// Without a group the sound plays on every call.
			audioSource.Play();
		}
	}

	public virtual void Main()
	{
	}
}
