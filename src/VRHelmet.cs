/*
 * Runs a helmet menu in which the player cycles between two games and holds a button to fade out,
 * record the current scene, load the chosen game scene, open the helmet and play an intro clip.
 * Holding the same button inside the game loads the recorded scene again. Restart is a per-frame
 * polling loop that runs while isActive and ends through Stop. isBusy shuts out input while a load
 * coroutine runs, and inVR picks which branch reads it. After most scene loads, Refresh restarts
 * the loop, but only when the active scene is the recorded one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

[System.Serializable]
public class VRHelmet : MonoBehaviour
{
	public AudioClip EquipHelmetSound;
	AudioClip quarterbackSimulatorIntro;
	AudioClip ninesSimulatorIntro;
	public Text VRMenuText;
	public AudioClip MenuSound;
	
	private Transform _transform;
	private Renderer _renderer;

	private SceneManagerHelper sceneManagerHelper;
	private PlayerManager playerManager;
	private GameDataManager gameDataManager;
	/// <summary>
	/// Rewired player 0; it is fetched again after each scene load that triggers a refresh.
	/// </summary>
	private Player replayer;
	private PlayerHelmet playerHelmet;
	private VisualTransition visualTransition;
	/// <summary>
	/// Chooses the loop branch: false offers the game menu while the helmet is closed, true offers
	/// the return trip.
	/// </summary>
	private bool inVR;
	
	private AudioSource vrAudio;
	private bool isActive;
	/// <summary>
	/// True while a load coroutine runs; the loop ignores all input meanwhile, so a held button
	/// can't start a second load.
	/// </summary>
	private bool isBusy;
	/// <summary>
	/// Selected game, 0 or 1; it picks both the scene to load and the intro clip.
	/// </summary>
	private int gameIndex;
	
	/// <summary>
	/// Scene left when entering a game; it stays null until LoadVRScene sets it, so Refresh does
	/// nothing before then.
	/// </summary>
	private string currentScene;
	
	public virtual void Awake()
	{
		_transform = transform;
		_renderer = _transform.GetComponent<Renderer>() as Renderer;
		
		replayer = ReInput.players.GetPlayer(0);
		
		gameDataManager = GameDataManager.GetInstance();
		
		// Assumes this object sits four levels below the object holding SceneManagerHelper and
		// PlayerManager, and directly under the helmet object.
		sceneManagerHelper = _transform.parent.parent.parent.parent.GetComponent<SceneManagerHelper>() as SceneManagerHelper;
		playerManager = _transform.parent.parent.parent.parent.GetComponent<PlayerManager>() as PlayerManager;
		
		playerHelmet = _transform.parent.GetComponent<PlayerHelmet>() as PlayerHelmet;
		visualTransition = _transform.parent.GetComponent<VisualTransition>() as VisualTransition;
		
		AudioManager audioManager = AudioManager.GetInstance();
		vrAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Helmet, "_vrhelmet");
		vrAudio.bypassReverbZones = true;
		
		quarterbackSimulatorIntro = Resources.Load("Audio/Dialogue/GameHostBot/WelcomeToQuarterbackSimulator") as AudioClip;
		ninesSimulatorIntro = Resources.Load("Audio/Dialogue/GameHostBot/WelcomeToNinesSimulator") as AudioClip;
		
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	
	public virtual void Stop()
	{
		isActive = false;
	}
	
	public virtual IEnumerator Restart()
	{
		UpdateVRGameMenu();
		isActive = true;
		// Seconds button 1 has been held; releasing resets it, and reaching 1.1 starts a load,
		// about 66 frames at 60 frames per second.
		float keyDownTime = 0;
		
		while(isActive)
		{
			if(enabled && !isBusy && !playerManager.IsPlayerInMenu())
			{
				if(inVR)
				{
					if(replayer.GetButton(1))
					{
						keyDownTime += Time.deltaTime;
					}
					else if(replayer.GetButtonUp(1))
					{
						keyDownTime = 0;
					}
					
					if(keyDownTime >= 1.1f)
					{
						StartCoroutine(LoadLastScene());
						keyDownTime = 0;
					}
				}
				else if(playerHelmet.IsClosed())
				{
					if(replayer.GetButtonDown(0))
					{
						vrAudio.clip = MenuSound;
						vrAudio.Play();
						
						// Wraps the selection, so 0 becomes 1 and 1 returns to 0.
						gameIndex++;
						
						if(gameIndex > 1)
						{
							gameIndex = 0;
						}
						
						UpdateVRGameMenu();
					}
					
					if(replayer.GetButton(1))
					{
						keyDownTime += Time.deltaTime;
					}
					else if(replayer.GetButtonUp(1))
					{
						keyDownTime = 0;
					}
					
					if(keyDownTime >= 1.1f)
					{
						StartCoroutine(LoadVRScene());
						keyDownTime = 0;
					}
				}
			}
			
			yield return null;
		}
	}
	
	public virtual void UpdateVRGameMenu()
	{
		string menuTxt = "Tomo® VR Menu:\n";
		
		if(gameIndex == 0)
		{
			menuTxt += "<color=red><alpha=#FF>></color>Two Minute QB\nNines";
		}
		else if(gameIndex == 1)
		{
			menuTxt += "Two Minute QB\n<color=red><alpha=#FF>></color>Nines";
		}
		
		menuTxt += "\n[<color=orange>Tab</color>] to Select\nHold [<color=orange>E</color>] to Start";
		
		VRMenuText.text = menuTxt;
	}
	
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Stops listening once a Death or ExitGame scene loads; Introduction loads are ignored
		// without unsubscribing.
		if(loadedScene.name == "Death" || loadedScene.name == "ExitGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		if(loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
		{
			StartCoroutine(Refresh());
			replayer = ReInput.players.GetPlayer(0);
		}
	}
	
	public virtual IEnumerator Refresh()
	{
		if(SceneManager.GetActiveScene().name == currentScene)
		{
			Stop();
			
			// The pause lets the old loop see isActive false and exit before Restart sets it true
			// again; without it, two loops would poll input.
			yield return new WaitForSeconds(0.25f);
			
			StartCoroutine(Restart());
		}
	}
	
	public virtual IEnumerator LoadLastScene()
	{
		isBusy = true;
		
		// The helmet close runs alongside the fade and is not awaited.
		StartCoroutine(playerHelmet.Close());
		
		yield return StartCoroutine(visualTransition.FadeOut(0.1f, true, VisualTransitionColor.Black));
		
		_renderer.enabled = true;
		sceneManagerHelper.LoadLevel(currentScene);
		Stop();
		inVR = false;
		
		isBusy = false;
	}
	
	public virtual IEnumerator LoadVRScene()
	{
		isBusy = true;
		
		vrAudio.clip = EquipHelmetSound;
		vrAudio.Play();
		
		yield return StartCoroutine(visualTransition.FadeOut(0.1f, true, VisualTransitionColor.Black));
		
		int chkCounter = 0;
		// Waits for the equip sound in half-second steps, giving up after 31 checks, about 15.5
		// seconds.
		while(vrAudio.isPlaying)
		{
			yield return new WaitForSeconds(0.5f);
			
			chkCounter++;
			
			if(chkCounter > 30)
			{
				break;
			}
		}
		
		// Recorded before loading so LoadLastScene and Refresh know where to return.
		currentScene = SceneManager.GetActiveScene().name;
		
		StartCoroutine(GameDataManager.PostAnalytics(EventCategory.Interaction, "vr_helmet_game", gameIndex.ToString()));
        
        gameDataManager.SetPositionAndEulerAnglesForLevel(playerManager.transform, SceneManager.GetActiveScene().name);
		if(gameIndex == 0)
		{
			sceneManagerHelper.LoadLevel("VR1");
			yield return new WaitForSeconds(5);
		}
		else if(gameIndex == 1)
		{
			sceneManagerHelper.LoadLevel("VR2");
			yield return new WaitForSeconds(5);
		}
		
		_renderer.enabled = false;
		yield return StartCoroutine(playerHelmet.Open());
		
		StartCoroutine(PlayMessage());
		
		inVR = true;
		
		isBusy = false;
	}
	
	public virtual IEnumerator Start()
	{
		if(SceneManager.GetActiveScene().name.Contains("VR") && playerHelmet)
		{
			yield return new WaitForSeconds(2);
			
			StartCoroutine(playerHelmet.Open());
		}
	}
	
	public virtual IEnumerator PlayMessage()
	{
		yield return new WaitForSeconds(0.25f);
		if(gameIndex == 0)
			vrAudio.clip = quarterbackSimulatorIntro;
		else if(gameIndex == 1)
			vrAudio.clip = ninesSimulatorIntro;
		vrAudio.Play();
	}
}
