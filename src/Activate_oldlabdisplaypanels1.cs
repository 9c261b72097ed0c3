/*
 * Shows one entry of Displays on two child panel renderers, a light and a looping speaker sound,
 * and steps to the next entry each time Activate is called. The chosen index is saved under the
 * object's GUID with "_saved_index" appended, so Start can restore it when the scene loads again.
 * Once per second, Update checks the level's total energy, or else the power consumer, and turns
 * the panels, light and speaker on or off. While powered, it also scrolls the second panel's
 * texture. Awake sets up the audio before Start uses it, and Start must find the panel renderers
 * before any SetDisplay call.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityScript.Lang;

[Serializable]
public class DisplayPanel
{
	public Texture panel1;

	public Texture panel2;

	public Color lightColor;

	public AudioClip sound;
}

[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_oldlabdisplaypanels1 : MonoBehaviour
{
	private Transform displayPanel1;

	private Transform displayPanel2;

	private Renderer displayPanel2Renderer;

	private Renderer displayPanel1Renderer;

	private AudioSource displayAudio;

	private AudioSource switchAudio;

	private AudioSource speakerAudio;

	public AudioClip SwitchSound;

	public bool InMainMenu;

	public bool IgnoreKeyInput;

	[Tooltip("The index of the Displays to start with each time")]
	public int StartingIndex;

	private Transform _transform;

	private Player replayer;

	private float backgroundModifier;

	private float foregroundModifier;

	private GameDataManager gameDataManager;

	private GameDataSerializable gameDataSerializable;

	private PowerConsumer powerConsumer;

	private LevelResource levelResource;

	private Transform player;

	private CullingArea currentCullingArea;

	public DisplayPanel[] Displays;

	public Light DisplayLight;

	private int index;

	private bool canChangeDisplay;

	private float timeCounter;

	private float secondCounter;

	private bool hasPower;

	public Activate_oldlabdisplaypanels1()
	{
		backgroundModifier = 0.008f;
		foregroundModifier = 0.003f;
		// This default of 2 is overwritten in Awake for two scene names and again in Start, from
		// saved data or StartingIndex.
		index = 2;
		hasPower = true;
	}

	public virtual void Awake()
	{
		_transform = transform;
		replayer = ReInput.players.GetPlayer(0);
		gameDataManager = GameDataManager.GetInstance();
		powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		AudioManager instance = AudioManager.GetInstance();
		displayAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_display");
		switchAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_switch");
		speakerAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_speaker");
		speakerAudio.playOnAwake = false;
		speakerAudio.volume = 0.5f;
		speakerAudio.dopplerLevel = 0.1f;
		speakerAudio.minDistance = 1.8f;
		switchAudio.playOnAwake = false;
		displayAudio.playOnAwake = false;
		// This scene-based index only picks which entry Start shows first. Start then replaces it
		// with the saved index or StartingIndex.
		if (SceneManager.GetActiveScene().name == "Introduction")
		{
			index = 0;
		}
		else if (SceneManager.GetActiveScene().name == "Hibernation")
		{
			index = 1;
		}
	}

	public virtual IEnumerator Activate()
	{
		switchAudio.clip = SwitchSound;
		switchAudio.Play();
		index++;
		// Wraps around, so with three displays the index goes 2 → 0.
		if (index > Displays.Length - 1)
		{
			index = 0;
		}
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_saved_index"), index);
		SetDisplay(index);
		yield return null;
	}

	public virtual void SetDisplay(int i)
	{
		speakerAudio.Stop();
		// There is no bounds check here, and Activate and Start keep the index within Displays
		// before calling.
		displayPanel1Renderer.material.mainTexture = Displays[i].panel1;
		displayPanel2Renderer.material.mainTexture = Displays[i].panel2;
		if ((bool)DisplayLight)
		{
			DisplayLight.color = Displays[i].lightColor;
		}
		speakerAudio.clip = Displays[i].sound;
		// Stop has just run, so this branch always restarts the speaker with the new clip.
		if (!speakerAudio.isPlaying)
		{
			speakerAudio.Play();
		}
	}

	public virtual void Start()
	{
		displayPanel1 = _transform.Find("DisplayPanel1");
		displayPanel2 = _transform.Find("DisplayPanel2");
		displayPanel1Renderer = (Renderer)displayPanel1.GetComponent(typeof(Renderer));
		displayPanel2Renderer = (Renderer)displayPanel2.GetComponent(typeof(Renderer));
		// Clamps the index from Awake or the constructor so this first texture assignment stays
		// within Displays.
		if (index > Displays.Length - 1)
		{
			index = 0;
		}
		displayPanel1Renderer.material.mainTexture = Displays[index].panel1;
		displayPanel2Renderer.material.mainTexture = Displays[index].panel2;
		if ((bool)DisplayLight)
		{
			DisplayLight.color = Displays[index].lightColor;
		}
		speakerAudio.clip = Displays[index].sound;
		currentCullingArea = GetCurrentCullingArea();
		GameObject gameObject = GameObject.FindWithTag("PlayerDataManager");
		ResourceManager resourceManager = null;
		if ((bool)gameObject)
		{
			resourceManager = (ResourceManager)gameObject.GetComponent(typeof(ResourceManager));
		}
		if ((bool)resourceManager)
		{
			levelResource = resourceManager.GetCurrentLevelResource();
			// An energy of 0.01 or less counts as no power, the same threshold Update uses.
			if (!(levelResource.GetTotalEnergy() <= 0.01f))
			{
				HandleHasPower();
			}
			else
			{
				HandleNoPower();
			}
		}
		// A GUID with no saved index falls back to StartingIndex. A saved index larger than the
		// current Displays array is reset to 0 below.
		if (!gameDataManager.HasData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_saved_index"), -1))
		{
			index = StartingIndex;
		}
		else
		{
			index = (int)gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_saved_index"), index);
		}
		if (index > Displays.Length - 1)
		{
			index = 0;
		}
		SetDisplay(index);
	}

	public virtual CullingArea GetCurrentCullingArea()
	{
		// The area is looked up from the Cullee component once and cached for later calls.
		if (!currentCullingArea)
		{
			Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
			currentCullingArea = cullee.GetCullingArea();
		}
		return currentCullingArea;
	}

	public virtual void HandleHasPower()
	{
		powerConsumer.UsePowerPerSecond();
		if (!speakerAudio.isPlaying)
		{
			speakerAudio.Play();
		}
		// The panels and light are re-enabled only when a light is assigned and currently off.
		// Without a light, the renderers keep their current state.
		if ((bool)DisplayLight && !DisplayLight.enabled)
		{
			displayPanel1Renderer.enabled = true;
			displayPanel2Renderer.enabled = true;
			DisplayLight.enabled = true;
			speakerAudio.Play();
		}
	}

	public virtual void HandleNoPower()
	{
		// This does nothing when no light is assigned or the light is already off, so the speaker
		// is only stopped on the first transition to no power.
		if ((bool)DisplayLight && DisplayLight.enabled)
		{
			displayPanel1Renderer.enabled = false;
			displayPanel2Renderer.enabled = false;
			DisplayLight.enabled = false;
			if (speakerAudio.isPlaying)
			{
				speakerAudio.Stop();
			}
		}
	}

	public virtual void Update()
	{
		// The power check runs at most once per second of accumulated frame time.
		if (!(secondCounter < 1f))
		{
			secondCounter = 0;
			hasPower = powerConsumer.HasPower();
			if (levelResource != null)
			{
				// When a level resource was found in Start, its total energy replaces the power
				// consumer's answer.
				hasPower = levelResource.GetTotalEnergy() > 0.01f;
			}
			if (hasPower)
			{
				HandleHasPower();
			}
			else
			{
				HandleNoPower();
			}
		}
		if (hasPower)
		{
			// The texture offset grows with elapsed time, so after 10 s it is 0.08 along v.
			displayPanel2Renderer.material.SetTextureOffset("_MainTex", new Vector2(0f, timeCounter * backgroundModifier));
		}
		// In the main menu, button 1 only plays the switch sound and does not change the display.
		if (InMainMenu && !IgnoreKeyInput && replayer != null && replayer.GetButtonDown(1) && (bool)SwitchSound)
		{
			switchAudio.clip = SwitchSound;
			switchAudio.Play();
		}
		timeCounter += Time.deltaTime;
		secondCounter += Time.deltaTime;
	}

	public virtual void Main()
	{
	}
}
