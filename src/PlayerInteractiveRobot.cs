/*
 * Runs the player's conversations with interactive robots. It watches local trigger zones and
 * starts a conversation when one becomes active, then fills the player-talk menu with a robot's
 * active questions. It plays the answer to the chosen question, and afterwards either reopens the
 * menu with follow-up keys or quits. Answers play out loud through the robot's own audio source
 * when the robot counts as nearby, otherwise through the right in-ear helmet speaker with a
 * subtitle, and the main-quarters robot found by name in each scene stands in whenever no current
 * robot is set. Coroutines share the busy flags isPlayingAudioClip, isAnsweringQuestion,
 * isWaitingToShowPlayerTalk and isWaitingToQuit, and Update triggers the next talk action only
 * when those flags, the robotic voice and the current robot are all idle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;
using Boo.Lang.Runtime;

[System.Serializable]
public class PlayerInteractiveRobot : MonoBehaviour {
	public TextMeshProUGUI MQIcon;
	public float MQIconSizeRate = 5.0f;
	public float MQIconSizeModifier = 3.0f;

	[Tooltip("The sound of the conversation question selection")]
	public AudioClip SelectSound; // sound of the conversation question selection
	[Tooltip("The sound of quitting the conversation")]
	public AudioClip QuitSound; // sound of quitting the conversation

    [Tooltip("Place to see the progress of the hold action for Talk to MQ")]
    public PowerMeter HoldButtonMeter; // where to see the progress of the hold action for Talk to MQ

    private int questionIndex;

    private Transform _transform;

    /// <summary>
    /// Robot in the current conversation; Quit sets it back to null, and most callers fall back to
    /// mqInteractiveRobot when it is missing.
    /// </summary>
    private InteractiveRobot currentInteractiveRobot;
    /// <summary>
    /// Main-quarters robot, located by FindMQInteractiveRobot in Start and again after each
    /// playable scene load.
    /// </summary>
    private InteractiveRobot mqInteractiveRobot;

    private JSONManager jsonManager;
    private GameDataManager gameDataManager;
    private PlayerUI playerUI;
    private PlayerTalk playerTalk;
    private PlayerHelmet playerHelmet;
    private RoboticVoice roboticVoice;
    private PlayerManager playerManager;
    private PlayerImageEffects playerImageEffects;
    private MenuUIHandler menuUIHandler;
    private PlayerDatagraph playerDatagraph;
    private PhysicsFPSWalker physicsFPSWalker;
    private AudioSource robotAudio;
    private PlayerVocalAudio playerVocalAudio;
    /// <summary>
    /// Loaded once in Awake and swapped in for the speech clip when IsRadioInterference returns
    /// true.
    /// </summary>
    private AudioClip staticInterferenceClip;
    /// <summary>
    /// Rewired player 0, fetched again after each playable scene load.
    /// </summary>
    private Player replayer;

	private Color mqIconDefaultColor;
	private Color mqIconHiddenColor;

    /// <summary>
    /// Mask of the Default, Concrete, Clues and PlayerLayer layers, passed to
    /// PhysicsUtility.IsPlayerVisible for the line-of-sight check in IsInteractiveRobotNearby.
    /// </summary>
    private LayerMask playerVisibilityLayer;

	private RectTransform mqIconRectTransform;
	private InteractiveRobot[] levelInteractiveRobots;
	/// <summary>
	/// Dialogue volume multiplier set by HandleGameSettings: 0.5 for quiet, 1.5 for loud, 1.0 for
	/// normal or any other value.
	/// </summary>
	private float volumeModifier = 1.0f;
    
	private PlayerLocalTriggerZoneListener playerLocalTriggerZoneListener = new PlayerLocalTriggerZoneListener();
	
	/// <summary>
	/// Key of the question the conversation opens with, taken from the active trigger zone and
	/// cleared on quit; HandleUIAction opens the menu only while it is non-empty.
	/// </summary>
	private string playerTalkPDK;
	private string playerTalkItemName;
	private InteractiveRobotQuestion currentInteractiveRobotQuestion;

	/// <summary>
	/// Zone driving the current conversation; while it is set, HandleLocalTriggerZones looks for no
	/// other zone, and Quit clears it.
	/// </summary>
	private LocalTriggerZone localTriggerZone;
	private LocalTriggerZone[] localTriggerZones;
	/// <summary>
	/// Zone delay passed only to the first playerTalk.Show of a conversation, because
	/// ShowPlayerTalk resets it to 0 after use.
	/// </summary>
	private float playerTalkMenuDelay;

	private PlayerInteractiveRobotExamineListener examineCameraListener = new PlayerInteractiveRobotExamineListener();
	private MQIconMenuUIListener mqIconMenuUIListener = new MQIconMenuUIListener();

    private bool isDream;
    /// <summary>
    /// Last key given to SetInteractiveRobot, or -1 after it was cleared.
    /// </summary>
    private float lastKey;

    private PlayerInteractiveRobotSettingsHandler playerInteractiveRobotSettingsHandler = new PlayerInteractiveRobotSettingsHandler();

    private bool isWaitingToShowPlayerTalk;
    private InteractiveRobotQuestion[] activeQuestions;

    /// <summary>
    /// Idle until a TalkToMQ action opens the menu, then ShowingQuestions until Quit sets it back
    /// to Idle.
    /// </summary>
    private InteractiveRobotState state = InteractiveRobotState.Idle;
    /// <summary>
    /// True while PlaySebastianQuestion audio may keep playing; PlayQuestion clears it to cut that
    /// audio short.
    /// </summary>
    private bool playSebastianQuestion = false;

    /// <summary>
    /// Question keys asked of the main-quarters robot, saved to player data under MQ_asked_keys
    /// each time a new one is added.
    /// </summary>
    private List<string> mqAskedKeys = new List<string>();
    /// <summary>
    /// Follow-up keys for the next menu: the threaded keys for the last asked question, followed by
    /// earlier offered keys the robot has not asked yet.
    /// </summary>
    private string[] nextAskedKeys;
    private bool isWaitingToQuit;

    private bool isInitializingLocalTriggerZone;
	private bool isHandlingZoneEnter;

	/// <summary>
	/// Seconds since the last trigger-zone poll; a poll runs once this exceeds 0.15.
	/// </summary>
	private float triggerZoneCounter;

    public bool DoDebug;

    private float skipAnswerCounter;
    private float lastAnswerSkip = -1;
    /// <summary>
    /// Time.time at the end of the last answer, or -1 before any answer; Update waits 0.6 seconds
    /// past it before handling another action.
    /// </summary>
    private float lastAnswerTime = -1;

    private bool startedAnswer;
    /// <summary>
    /// Set by PlaySebastianQuestion when its audio is nearly done; Update consumes it to send the
    /// next talk action without a button press.
    /// </summary>
    private bool startNextDialogue;

    private Transform examineCameraFocusTransform;

    /// <summary>
    /// Item slot actions shown before the talk menu replaced them, kept only while an unequipped
    /// object is examined so Quit can put them back.
    /// </summary>
    private ItemSlotAction[] prePlayerTalkItemSlotActions;

    private bool isAnsweringQuestion;
    /// <summary>
    /// Busy flag shared by every playback coroutine; Update, HandleUIAction and
    /// WaitUntilNotListening all wait on it.
    /// </summary>
    private bool isPlayingAudioClip;
    
    /// <summary>
    /// Returns the first robot in levelInteractiveRobots, in array order, whose handler has the
    /// named dialogue, or the main-quarters robot when none has it or the array is null or empty.
    /// </summary>
    private InteractiveRobot FindBestInteractiveRobotByStatement(string audioFilename)
    {
        if (levelInteractiveRobots != null && levelInteractiveRobots.Length > 0)
        {
            for (int index = 0; index < levelInteractiveRobots.Length; index++)
            {
                InteractiveRobot ir = levelInteractiveRobots[index];
                if (ir.GetInteractiveRobotHandler().HasDialogue(audioFilename))
                {
                    return ir;
                }
            }
        }

        return mqInteractiveRobot;
    }

    // returns the best interactive robot by the key provided
    private InteractiveRobot FindBestInteractiveRobotByQuestion(string[] pdks)
    {
        // Robots are checked in array order and each robot against every key in turn, so the first
        // robot holding any of the keys wins. Example: with pdks {a, b}, a first robot holding
        // only b is returned ahead of a second robot holding a.
        if (levelInteractiveRobots != null && levelInteractiveRobots.Length > 0)
        {
            for (int index = 0; index < levelInteractiveRobots.Length; index++)
            {
                InteractiveRobot ir = levelInteractiveRobots[index];
                if (pdks != null && pdks.Length > 0)
                {
                    for (int pdkIndex = 0; pdkIndex < pdks.Length; pdkIndex++)
                    {
                        if (ir.GetInteractiveRobotHandler().HasInteractiveRobotQuestion(pdks[pdkIndex]))
                        {
                            return ir;
                        }
                    }
                }
            }
        }

        return mqInteractiveRobot;
    }

	public virtual void UpdateInstructionText()
	{
		UpdateInstructionText(currentInteractiveRobot);
	}
	
	/// <summary>
	/// Only the settings_dialogue_volume key is handled; other keys leave volumeModifier unchanged.
	/// </summary>
	public virtual void HandleGameSettings(string key, string val)
	{
		if (key == "settings_dialogue_volume")
		{
			switch(val)
			{
			case "normal":
				volumeModifier = 1.0f;
				break;
			case "quiet":
				volumeModifier = 0.5f;
				break;
			case "loud":
				volumeModifier = 1.5f;
				break;
			default:
				volumeModifier = 1.0f;
				break;
			}
		}
	}
	
	public virtual void UpdateInstructionText(InteractiveRobot interactiveRobot)
	{
		// Clears the icon text up front so no earlier text survives, whichever branch runs.
		MQIcon.text = string.Empty;
		
		if (menuUIHandler.IsMenuVisible())
		{
			MQIcon.text = string.Empty;
        }
		else if (!string.IsNullOrEmpty(playerTalkPDK) && interactiveRobot && !IsPlayingAudioClip())
		{
            string talkText = null;
            
            if (!string.IsNullOrEmpty(playerTalkItemName)) 
            {
                talkText = playerTalkItemName;
            }
		}
		else
		{
			MQIcon.text = string.Empty;
		}
	}
	
	public virtual void Awake()
	{
		// Cached transform whose position is used in the distance check of
		// IsInteractiveRobotNearby.
		_transform = transform;
		
		// PlayerManager must sit on the same GameObject, because every player component below is
		// obtained through it.
		playerManager = (PlayerManager)_transform.GetComponent(typeof(PlayerManager));
		playerTalk = playerManager.GetPlayerTalk();
		playerUI = playerManager.GetPlayerUI();
		menuUIHandler = playerManager.GetMenuUIHandler();
        playerDatagraph = playerManager.GetPlayerDatagraph();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
        playerImageEffects = playerManager.GetPlayerImageEffects();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();

        AudioManager am = AudioManager.GetInstance();
        // Separate source for the select and quit sounds, placed on the Narration low-pass layer.
        robotAudio = am.AddAudioSource(gameObject, LowPassFilterLayer.Narration, "_ui_sound_fx");
        // Each term shifts 1 left by a layer index; ORing them selects the four layers in one
        // mask.
        playerVisibilityLayer = (1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Concrete") | 1 << LayerMask.NameToLayer("Clues") | 1 << LayerMask.NameToLayer("PlayerLayer"));

		playerHelmet = (PlayerHelmet)_transform.Find("Neck/PlayerCamera/PlayerHelmet").GetComponent(typeof(PlayerHelmet));
		gameDataManager = GameDataManager.GetInstance();
		jsonManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
		roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));

		// pre-load staticInterferenceClip
		staticInterferenceClip = Resources.Load("Audio/Dialogue/MainQuartersRobot/StaticInterference") as AudioClip;
		
		// MQ Icon
		mqIconDefaultColor = MQIcon.color;
		mqIconHiddenColor = mqIconDefaultColor;
		mqIconHiddenColor.a = 0;
		mqIconRectTransform = (RectTransform)MQIcon.GetComponent(typeof(RectTransform));
		
		replayer = ReInput.players.GetPlayer(0);
		
		// Snapshot of the robots present at wake time; OnSceneLoaded refreshes it for playable
		// scenes.
		levelInteractiveRobots = (InteractiveRobot[])FindObjectsOfType(typeof(InteractiveRobot));
		
		// Meter starts hidden and empty, the same state that PlayQuestion and Quit return it to.
		HoldButtonMeter.Initialize();
		HoldButtonMeter.Hide();
		HoldButtonMeter.ResetMeter();
		
		// Subscribed once here; OnSceneLoaded unsubscribes again when the Death, ExitGame or
		// EscapeLoadGame scene loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual bool IsPlayerTalkShowing()
	{
		return playerTalk.IsShowing();
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Drops any pending auto-advance so it cannot fire in the newly loaded scene.
		startNextDialogue = false;

        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			// prevent duplication on load from start scene
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // For every playable scene (anything but Death, ExitGame, Introduction and EscapeLoadGame)
        // the conversation state is rebuilt from the new scene's objects.
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction"
            && loadedScene.name != "EscapeLoadGame") 
        {

            replayer = ReInput.players.GetPlayer(0);
			
			// StopAllCoroutines halts only this component's coroutines, so the busy flags below
			// are reset by hand: the coroutines that would clear them at their end no longer run.
			StopAllCoroutines();
			isAnsweringQuestion = false;
			isPlayingAudioClip = false;
			isInitializingLocalTriggerZone = false;
			isWaitingToShowPlayerTalk = false;
			isWaitingToQuit = false;
            
            // Robots are found again from the new scene; FindMQInteractiveRobot throws when
            // neither expected main-quarters object exists.
            levelInteractiveRobots = (InteractiveRobot[])FindObjectsOfType(typeof(InteractiveRobot));
            mqInteractiveRobot = FindMQInteractiveRobot();
            
            // Attaches the shared listener to every zone found in the new scene.
            LoadLocalTriggerZones();
		}

		// Runs for every scene, including the exit-type ones skipped above.
		isDream = loadedScene.name == "Dream";
	}

	/// <summary>
	/// Tracks only a key; the robot argument decides nothing beyond whether the key is cleared.
	/// Trace: with lastKey 5, a null robot and key 5 sets -1, a null robot and key 6 sets 6, and
	/// any non-null robot stores the key given.
	/// </summary>
	public virtual void SetInteractiveRobot(InteractiveRobot ir, float key)
	{
		if (!ir && lastKey == key)
		{
			lastKey = -1;
		}
		else
		{
			lastKey = key;
		}
	}

	/// <summary>
	/// Looks for the local object first and then the remote one, and throws UnityException when
	/// both are absent, so every playable scene must contain one of them.
	/// </summary>
	public virtual InteractiveRobot FindMQInteractiveRobot()
	{
		GameObject mqGO = GameObject.Find("InteractiveRobotMainQuarters");
		
		if (!mqGO)
		{
			mqGO = GameObject.Find("InteractiveRobotMainQuartersRemote");
		}
		
		if (!mqGO)
		{
			throw new UnityException("At least InteractiveRobotMainQuarters or InteractiveRobotMainQuartersRemote should exist in a playable scene");
		}
		
		return (InteractiveRobot)mqGO.GetComponent(typeof(InteractiveRobot));
	}
	
	/// <summary>
	/// Start sets isDream from the active scene; OnSceneLoaded sets it again on later loads.
	/// </summary>
	public virtual void Start()
	{
        if (SceneManager.GetActiveScene().name == "Dream")
        {
			isDream = true;
		}
		else
		{
			isDream = false;
		}

		// setup game settings support
		playerInteractiveRobotSettingsHandler.playerInteractiveRobot = this;
		// The handler is pointed at this instance before it is registered, so its callbacks can
		// reach this component.
		gameDataManager.AddGameSettingsListener(playerInteractiveRobotSettingsHandler);

        // The current list is passed as the default for when no saved value exists.
        mqAskedKeys = gameDataManager.GetPlayerData("MQ_asked_keys", mqAskedKeys);

		mqIconMenuUIListener.playerInteractiveRobot = this;
		menuUIHandler.AddMenuUIListener(mqIconMenuUIListener);

		// Must be set before any zone or question handling, since all of it falls back to this
		// robot.
		mqInteractiveRobot = FindMQInteractiveRobot();

		examineCameraListener.playerInteractiveRobot = this;
		playerManager.AddExamineCameraListener(examineCameraListener);

		MQIcon.enabled = true;
		MQIcon.text = string.Empty;
		
		playerLocalTriggerZoneListener.playerInteractiveRobot = this;
		// The listener is pointed at this instance before it is attached to the zones.
		LoadLocalTriggerZones();
	}

	/// <summary>
	/// Finds the active LocalTriggerZone objects and attaches the shared listener to each;
	/// GetActiveLocalTriggerZone later scans this same array.
	/// </summary>
	public virtual void LoadLocalTriggerZones()
	{
		localTriggerZones = (LocalTriggerZone[])FindObjectsOfType(typeof(LocalTriggerZone));

        if (localTriggerZones != null && localTriggerZones.Length > 0)
		{
			for (int index = 0; index < localTriggerZones.Length; index++)
			{
				localTriggerZones[index].AddLocalTriggerZoneListener(playerLocalTriggerZoneListener);
			}
		}
	}

	/// <summary>
	/// Fetches the active questions for the given keys from the current robot, or from the
	/// main-quarters robot when none is set, and shows them; with no questions it quits instead.
	/// The list is cached in activeQuestions, which PlayQuestion and PlaySebastianQuestion index by
	/// the menu's question index.
	/// </summary>
	private void ShowPlayerTalk(string[] onlyPDKs)
	{
        Debug.Log("PlayerInteractiveRobot: showing player talk using onlyPDKs " + onlyPDKs);

        // use the current interactive robot (fallback to the MQ interactive robot)
        InteractiveRobot bestIR = currentInteractiveRobot;
        if (!bestIR)
        {
            bestIR = mqInteractiveRobot;
        }

        // Other menus are disabled before the talk menu opens.
        playerManager.DisableMenus();
        
        activeQuestions = bestIR.GetInteractiveRobotHandler().GetActiveQuestions(onlyPDKs);
		if (activeQuestions != null && activeQuestions.Length > 0) 
        {
            Debug.Log("PlayerInteractiveRobot: showing player talk starting with activeQuestions " + activeQuestions[0].question + " and question count " + activeQuestions.Length);
            StartCoroutine(playerTalk.Show(activeQuestions, bestIR.GetInteractiveRobotHandler().GetPlayerTalkParticipant(), examineCameraFocusTransform, this, playerTalkMenuDelay));

            // Runs alongside the menu and plays the spoken question for the selected entry, if the
            // robot has one.
            StartCoroutine(PlaySebastianQuestion());

			playerTalk.EnableQuestions();
            // The zone delay applies only to the first menu of a conversation.
            playerTalkMenuDelay = 0;
            playerUI.SetPlayerInteractiveRobotExamineListener(this);

		} else 
        {
            Debug.Log("PlayerInteractiveRobot: no active questions to use, quitting...");
            Quit();
		}
	}

    public virtual bool IsValidUIAction(UIAction action)
    {
        return action == UIAction.TalkToMQ;
    }

	/// <summary>
	/// Two-step state machine: the first TalkToMQ in Idle opens the menu, and later ones in
	/// ShowingQuestions play the selected question. Example: a zone sets playerTalkPDK and
	/// ShowPlayerTalkMenu sends TalkToMQ, so state becomes ShowingQuestions and
	/// WaitToShowPlayerTalk opens the menu; the next press, once nothing is playing, starts
	/// PlayQuestion.
	/// </summary>
	public virtual void HandleUIAction(UIAction action)
	{
        if (playerTalk.IsLoadingQuestions())
        {
            // don't handle an action, still preparing data
            return;
        }

        if (action == UIAction.TalkToMQ)
        {
            if (state == InteractiveRobotState.Idle)
            {
                // State changes even when no key is set, in which case no menu opens.
                state = InteractiveRobotState.ShowingQuestions;

                if (!string.IsNullOrEmpty(playerTalkPDK) && !isWaitingToShowPlayerTalk)
                {
                    Debug.Log("PlayerInteractiveRobot: <color=yellow>*** show player talk with " + playerTalkPDK + " ***</color>");
                    StartCoroutine(WaitToShowPlayerTalk(new [] { playerTalkPDK }));

                }
            }
            else if (state == InteractiveRobotState.ShowingQuestions)
            {
                // Every playback source must be idle; if one is not, the press is ignored, not
                // queued.
                if (!IsPlayingAudioClip()
                    && !IsAnsweringQuestion()
                    && !roboticVoice.IsAnswering()
                    && currentInteractiveRobot
                    && !currentInteractiveRobot.IsPlayingAudioClip()
                    )
                {
                    Debug.Log("PlayerInteractiveRobot: <color=yellow>*** play question ***</color>");
                    StartCoroutine(PlayQuestion());
                }
			}
		}
	}
	
	public virtual InteractiveRobotState GetInteractiveRobotState()
	{
		return state;
	}

	/// <summary>
	/// Reads from the current robot, so a conversation must be in progress.
	/// </summary>
	public virtual InteractiveRobotQuestion GetInteractiveRobotQuestion(string key)
	{
		return currentInteractiveRobot.GetInteractiveRobotHandler().GetInteractiveRobotQuestion(key);
	}
	
	/// <summary>
	/// Reports only the right in-ear helmet speaker, not out-loud playback.
	/// </summary>
	public virtual bool IsPlaying()
	{
		return playerHelmet.GetInEarRightAudioSpeaker().isPlaying;
	}

    /// <summary>
    /// Keeps the previously offered keys that are neither the key just picked nor already asked of
    /// the robot, in their original order. Example: lastNextKeys {a, b, c}, picked b, robot already
    /// asked a, result {c}. With a null robot or no earlier keys the result is empty.
    /// </summary>
    private string[] GetDiffAskedKeys(string userPickedKey, string[] lastNextKeys, InteractiveRobot _interactiveRobot)
    {
        List<string> askedKeys = new List<string>();
        if (lastNextKeys != null && lastNextKeys.Length > 0)
        {
            foreach (string key in lastNextKeys)
            {
                if (_interactiveRobot && !_interactiveRobot.GetInteractiveRobotKeyHandler().GetAskedKeys().Contains(key) && key != userPickedKey)
                {
                    askedKeys.Add(key);
                }
            }
        }

        return askedKeys.ToArray();
    }
    
    public virtual InteractiveRobotQuestion GetInteractiveRobotQuestion(int questionIndex)
	{
	    return activeQuestions[questionIndex];
    }

    /// <summary>
    /// Plays the spoken question for the selected menu entry and then sets startNextDialogue, so
    /// Update advances the conversation on its own. Nothing happens when the index is past the end
    /// of activeQuestions or the robot has no audio for that key.
    /// </summary>
    public virtual IEnumerator PlaySebastianQuestion()
    {
        // handle related sebastian question
        int questionIndex = playerTalk.GetQuestionIndex();
        if (questionIndex < activeQuestions.Length)
        {
            InteractiveRobotQuestion robotQuestion = activeQuestions[questionIndex];

            string pdk = robotQuestion.playerDataKey;
            
            InteractiveRobot _currentInteractiveRobot = currentInteractiveRobot;

            if (!_currentInteractiveRobot)
            {
                _currentInteractiveRobot = mqInteractiveRobot;
            }
            
            AudioClip sebDialogue = _currentInteractiveRobot.GetInteractiveRobotHandler().GetSebastianDialogue(pdk);
            if (sebDialogue)
            {
                playSebastianQuestion = true;

                Debug.Log("PlayerInteractiveRobot: playing sebastian question for pdk " + pdk);
                playerVocalAudio.PlaySebastianDialogue(sebDialogue);
                
                yield return new WaitForSeconds(0.25f); // give time to get cached state set for IsHandlingSpeech()
                while (playerVocalAudio.IsHandlingSpeech())
                {
                    if (!playSebastianQuestion)
                    {
                        // sebastian question played was stopped
                        playerVocalAudio.StopPlayerVocalAudio();
                        break;
                    }
                    
                    yield return null;
                }

                yield return new WaitForSeconds(0.2f); // go to next dialogue before sebastian audio is truly done (just about done)

                startNextDialogue = true;
                // Cleared so a later PlayQuestion has nothing left to stop.
                playSebastianQuestion = false;
            }
        }
    }

	/// <summary>
	/// Plays the answer to the selected question and decides what follows. A bye question ends the
	/// conversation; otherwise the menu reopens with follow-up keys, or, when none remain and the
	/// robot does not keep the menu open, the conversation quits once the robotic voice is done. A
	/// key that was already asked is skipped without audio, and both busy flags stay true for the
	/// whole coroutine.
	/// </summary>
	private IEnumerator PlayQuestion() 
    {
        HoldButtonMeter.Hide();
        HoldButtonMeter.ResetMeter();
        startedAnswer = false;
        // Stops any question audio still running from PlaySebastianQuestion.
        playSebastianQuestion = false;

        isPlayingAudioClip = true;
        isAnsweringQuestion = true;

        robotAudio.clip = SelectSound;
        // Raises the volume to at least 0.5 but never lowers it.
        robotAudio.volume = Mathf.Max(0.5f, robotAudio.volume);
        robotAudio.Play();

		int questionIndex = playerTalk.GetQuestionIndex();

		// Marks the entry as active; it is reset to -1 at the end whichever branch runs.
		playerTalk.SetActiveQuestionIndex(questionIndex);
		
		currentInteractiveRobotQuestion = activeQuestions[questionIndex];
		InteractiveRobotQuestion _currentInteractiveRobotQuestion = currentInteractiveRobotQuestion;
		
		playerTalkPDK = _currentInteractiveRobotQuestion.playerDataKey;

        InteractiveRobot _currentInteractiveRobot = currentInteractiveRobot;
        if (!_currentInteractiveRobot)
		{
			// handle playing interactive robot as a question
            _currentInteractiveRobot = mqInteractiveRobot;
		}

		// The key is recorded as asked before anything plays, so another press on the same entry
		// takes the skip branch.
		if (!string.IsNullOrEmpty(playerTalkPDK) && !_currentInteractiveRobot.GetInteractiveRobotKeyHandler().AlreadyAskedPDK(playerTalkPDK))
		{
            _currentInteractiveRobot.GetInteractiveRobotKeyHandler().HandleAskedKey(playerTalkPDK);

            Debug.Log("PlayerInteractiveRobot: handling not already asked key " + playerTalkPDK + " at questionIndex " + questionIndex);
			string[] diffKeys = GetDiffAskedKeys(playerTalkPDK, nextAskedKeys, _currentInteractiveRobot);
            string[] threadedKeys = _currentInteractiveRobot.GetInteractiveRobotHandler().HandleThreadedDialogueForKey(playerTalkPDK);
			// Threaded keys come first, then the still-unasked keys from the previous menu.
			// Example: threaded {x} and diff {c} give {x, c}.
			nextAskedKeys = RuntimeServices.AddArrays(typeof(System.String), threadedKeys, diffKeys) as string[];

			playerTalk.UpdateSelectionText(_currentInteractiveRobotQuestion);

			// Answer audio is looked up by the question's audioName, not by its key.
			RobotSpeechData rsd = _currentInteractiveRobot.GetInteractiveRobotHandler().GetDialogue()[_currentInteractiveRobotQuestion.audioName];
			
			// check for interference conditions
			if (_currentInteractiveRobot && 
				(_currentInteractiveRobot == mqInteractiveRobot) && 
				IsRadioInterference())
			{
				// static is now the clip to play
				rsd.speech = staticInterferenceClip;
				rsd.subtitle = "[Static Noise]";
            }
			
			AudioClip ac = rsd.speech;
			
			AudioSource helmetSpeaker = playerHelmet.GetInEarRightAudioSpeaker();

			// Stops in-ear audio already playing so the answer does not overlap it.
			if (helmetSpeaker.isPlaying)
			{
				Debug.Log("PlayerInteractiveRobot: stopping helmet audio source");
				helmetSpeaker.Stop();
			}

            // Only keys asked of the main-quarters robot go into persistent player data.
            if (_currentInteractiveRobot.IsMQ() && !mqAskedKeys.Contains(playerTalkPDK))
            {
                mqAskedKeys.Add(playerTalkPDK);
                gameDataManager.SetPlayerData("MQ_asked_keys", mqAskedKeys);
            }

            _currentInteractiveRobot.StartSpeechLight();
            // When DoPlayQuestionAudio returns false no answer audio plays, but the follow-up
            // logic below still runs.
            if (_currentInteractiveRobot.GetSelectionQuestionHandler().DoPlayQuestionAudio(questionIndex))
            {
                playerTalk.DisableQuestions(0.7f);
                // Near robots speak out loud through PlayAudioClip; far ones use the helmet
                // speaker with a statement shown for the clip's length.
                if (IsInteractiveRobotNearby(_currentInteractiveRobot))
                {
                    yield return StartCoroutine(PlayAudioClip(ac.name, _currentInteractiveRobot));
                }
                else
                {
                    roboticVoice.ShowStatement(_currentInteractiveRobotQuestion.answer, ac.length, InteractiveRobot.GetActorName(_currentInteractiveRobot.JSONKeyName), true);
                    playerHelmet.DoDisplaySoundIcon();
                    helmetSpeaker.clip = ac;
                    helmetSpeaker.volume = GetSpeakerVolume(_currentInteractiveRobot);
                    helmetSpeaker.Play();

                    yield return StartCoroutine(AudioManager.WaitUntilPlayed(helmetSpeaker));

                    if (helmetSpeaker.isPlaying)
                    {
                        Debug.Log("PlayerInteractiveRobot: stopping helmet speaker audio source");
                        helmetSpeaker.Stop();
                    }
                }
            }

            _currentInteractiveRobot.StopSpeechLight();
            _currentInteractiveRobot.SetTimeLastDialogue(Time.time);

            // show player talk			
            if (_currentInteractiveRobotQuestion.isBye)
            {
                // Keys are cleared first, and the zone's post-talk statement runs to completion
                // before Quit.
                playerTalkPDK = null;
                playerTalkItemName = null;
                
                if (localTriggerZone)
                {
                    yield return StartCoroutine(localTriggerZone.HandlePostPlayerTalkStatement());
                }

                Quit();
            }
            else
            {
                if (!string.IsNullOrEmpty(playerTalkPDK))
                {
                    _currentInteractiveRobot.GetInteractiveRobotKeyHandler().RemoveTriggeredKey(playerTalkPDK);
                }
                _currentInteractiveRobot.GetInteractiveRobotKeyHandler().RemoveTriggeredKey(_currentInteractiveRobotQuestion.playerDataKey);

                // && binds tighter than ||, so the menu reopens when follow-up keys exist or when
                // the robot asks to keep it open.
                if (nextAskedKeys != null && nextAskedKeys.Length > 0 || _currentInteractiveRobot.DoKeepPlayerTalkMenuOpen())
                {
                    // show another player talk menu
                    if (!isWaitingToShowPlayerTalk)
                    {
                        // The guard flag keeps at most one waiting coroutine running.
                        StartCoroutine(WaitToShowPlayerTalk(nextAskedKeys));
                    }
                }
                else
                {
                    // quit since no other options available
                    if (!isWaitingToQuit)
                    {
                        StartCoroutine(WaitToQuit());
                    }
                }
                
                if (playerUI.IsVisible() && state == InteractiveRobotState.ShowingQuestions)
                {
                    playerTalk.UpdateText();
                }
            }
		}
		else
		{
			Debug.Log("PlayerInteractiveRobot: skipping asked key " + playerTalkPDK + " at questionIndex " + questionIndex);
		}

		// Clears the active entry whether or not the question was played.
		playerTalk.SetActiveQuestionIndex(-1);

        HoldButtonMeter.Hide();
        HoldButtonMeter.ResetMeter();

        // Starts the 0.6 second cooldown that Update checks.
        lastAnswerTime = Time.time;

        isAnsweringQuestion = false;
        isPlayingAudioClip = false;
    }
	
	/// <summary>
	/// Polls each frame until the player's vocal audio has neither a subtitle nor speech, then
	/// opens the menu; the flag stops HandleUIAction and PlayQuestion from starting a second
	/// waiter.
	/// </summary>
	public virtual IEnumerator WaitToShowPlayerTalk(string[] keys)
	{
		isWaitingToShowPlayerTalk = true;
		
		while (playerVocalAudio.IsShowingSubtitle() || playerVocalAudio.IsHandlingSpeech())
		{
			yield return null;
		}
		
		ShowPlayerTalk(keys);
		
		isWaitingToShowPlayerTalk = false;
	}

	// makes sure robotic voice is done before quitting
	public virtual IEnumerator WaitToQuit()
	{
		// The flag stops PlayQuestion from starting a second quit while this one waits for the
		// answer to finish.
		isWaitingToQuit = true;
		
		while (roboticVoice.IsShowingAnswer())
		{
			yield return null;
		}
		
		playerTalkPDK = null;
		playerTalkItemName = null;
		
		if (localTriggerZone)
		{
			yield return StartCoroutine(localTriggerZone.HandlePostPlayerTalkStatement());
		}
		
		Quit();
		
		isWaitingToQuit = false;
	}
	
	/// <summary>
	/// Returns the first zone, in array order, that has been entered, has not completed its talk,
	/// has valid prerequisites, is compatible with player talk and holds a rank-1 question, or null
	/// when none qualifies. Destroyed zones fail the Unity null check and are skipped.
	/// </summary>
	private LocalTriggerZone GetActiveLocalTriggerZone()
	{
		for (int index = 0; index < localTriggerZones.Length; index++)
		{
			if (localTriggerZones[index] &&
                localTriggerZones[index].OnEnterTriggered() && 
			    !localTriggerZones[index].IsPlayerTalkCompleted() && 
			    localTriggerZones[index].ArePrerequisitePDKsValid() && 
			    localTriggerZones[index].IsPlayerTalkCompatible() &&
			    localTriggerZones[index].IsRank1Question())
			{
				return localTriggerZones[index];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Waits for the zone's robot statement to mostly finish, applies the zone delay, then loads
	/// the zone's key, menu name and menu delay, and opens the talk menu when the question is rank
	/// 1. The flag stops HandleLocalTriggerZones from starting another zone in the meantime.
	/// </summary>
	private IEnumerator InitializeLocalTriggerZone(LocalTriggerZone ltz, InteractiveRobot ir)
	{
		isInitializingLocalTriggerZone = true;

		if (ltz)
		{
			// let zone say its thing
			if (ir && !string.IsNullOrEmpty(ltz.InteractiveBotStatement))
			{
				float counter = 0;
				// Waits 90% of the statement length: a 4 second statement gives 3.6 seconds before
				// the zone delay starts.
				float totalDuration = ir.GetAudioDuration(ltz.InteractiveBotStatement) * 0.9f;
				
				while (counter < totalDuration)
				{
					counter += Time.deltaTime;
					yield return null;
				}
			}
			
			yield return new WaitForSeconds(ltz.InteractiveBotStatementDelay);
			while (ltz.IsHandlingInteractiveBotStatement())
			{
				yield return null;
			}
			
			playerTalkPDK = ltz.PlayerDataKey;
			playerTalkItemName = ltz.PlayerTalkMenuName;
			playerTalkMenuDelay = ltz.PlayerDataKeyDelay;


			if (string.IsNullOrEmpty(playerTalkItemName))
			{
				// Placeholder menu label for when the zone provides none.
				playerTalkItemName = "...";
			}
			currentInteractiveRobotQuestion = ir.GetInteractiveRobotHandler().GetInteractiveRobotQuestion(playerTalkPDK);

			// rank 1 means main conversation, rank 2+ means subquestions asked after answering the main one
			if (currentInteractiveRobotQuestion.rank == 1 )
			{
				ShowPlayerTalkMenu(ir);
			}
		}
		else
		{
			playerTalkPDK = null;
			playerTalkItemName = null;
		}
		
		isInitializingLocalTriggerZone = false;
	}

	/// <summary>
	/// Only a zone with a key that is talk-compatible and not completed sets the robot key and
	/// camera focus; the zone's own focus transform takes precedence over the robot's transform.
	/// </summary>
	private void HandleZoneEnter(LocalTriggerZone ltz)
	{
		isHandlingZoneEnter = true;
		
		if (!string.IsNullOrEmpty(ltz.PlayerDataKey) && ltz.IsPlayerTalkCompatible() && !ltz.IsPlayerTalkCompleted())
		{
			// show a player talk menu item
			ltz.SetLastInteractiveRobotKey(Time.time);
			
			// Stamps the zone with the current time and passes that as the key, so each entry gets
			// a new key.
			SetInteractiveRobot(ltz.InteractiveBot, ltz.GetLastInteractiveRobotKey());
			
			// set examine camera target
			if (ltz.ExamineCameraFocus)
			{
				SetExamineCameraFocus(ltz.ExamineCameraFocus);
			}
			else if (ltz.InteractiveBot)
			{
				SetExamineCameraFocus(ltz.InteractiveBot.transform);
			}
		}
		
		isHandlingZoneEnter = false;
	}
	
	/// <summary>
	/// Polls for an active zone once the counter passes 0.15 seconds, roughly every tenth frame at
	/// 60 fps, and only when no zone is running, the previous one has finished initializing and the
	/// examine camera is off.
	/// </summary>
	private void HandleLocalTriggerZones(float deltaTime)
	{
        if (triggerZoneCounter > 0.15f)
		{
			triggerZoneCounter = 0;
			if (!localTriggerZone)
			{
				LocalTriggerZone activeZone = GetActiveLocalTriggerZone();

				if (activeZone && activeZone.IsRank1Question() && !isInitializingLocalTriggerZone && !playerManager.IsShowingExamineCamera())
				{ 
					localTriggerZone = activeZone;
					// The zone's statement starts in parallel with InitializeLocalTriggerZone,
					// which waits for it to finish.
					if (!string.IsNullOrEmpty(localTriggerZone.InteractiveBotStatement))
					{
						StartCoroutine(localTriggerZone.HandleInteractiveBotStatement());
					}
					
					playerManager.StartInteractiveRobotConversation();
					playerUI.HideFromView();
					
					currentInteractiveRobot = localTriggerZone.InteractiveBot;
					if (!currentInteractiveRobot)
					{
						currentInteractiveRobot = mqInteractiveRobot;
					}

					StartCoroutine(InitializeLocalTriggerZone(localTriggerZone, currentInteractiveRobot));
					
					// The coroutine started above yields at least once, on the zone delay, before
					// it opens the menu, so the camera focus set here is in place by then.
					HandleZoneEnter(localTriggerZone);
				}
			}
		}
		
		triggerZoneCounter += deltaTime;
	}
	
	/// <summary>
	/// Polls zones every frame. When no menu is open and the robotic voice shows no answer, it
	/// handles a press of Rewired button 18 while the talk menu shows, or a pending
	/// startNextDialogue.
	/// </summary>
	public virtual void Update()
	{
		HandleLocalTriggerZones(Time.deltaTime);

		// Menu logic
		if (!menuUIHandler.IsMenuVisible())
		{
			if (roboticVoice.IsShowingAnswer())
			{
				// don't show player talk menu
				return;
            }
            else if (playerTalk.IsShowing() && replayer.GetButtonDown(18) || startNextDialogue)
			{
				// Because && binds tighter than ||, startNextDialogue alone reaches this point
				// even when the menu is hidden; the request is dropped, not retried, when anything
				// is still playing.
				if (!roboticVoice.IsAnswering() && !IsPlayingAudioClip() && currentInteractiveRobot && !currentInteractiveRobot.IsPlayingAudioClip())
                {
					// Example: an answer that ended at 10.0 blocks actions until Time.time passes
					// 10.6.
					if (lastAnswerTime < 0 || (Time.time - lastAnswerTime > 0.6f))
					{
						Debug.Log("PlayerInteractiveRobot: <color=green>***** handling UI Action... *****</color>");
						HandleUIAction(UIAction.TalkToMQ);
					}
				}

				startNextDialogue = false;
			}
		}
	}

	public virtual void SetExamineCameraFocus(Transform t)
	{
		examineCameraFocusTransform = t;
	}

	/// <summary>
	/// Starts a conversation: it replaces the item slots with a single TalkToMQ action, shows the
	/// UI and sends TalkToMQ at once, which opens the menu when a key is set.
	/// </summary>
	public virtual void ShowPlayerTalkMenu(InteractiveRobot ir)
	{
        if (!ir)
        {
            // fallback
            ir = mqInteractiveRobot;
        }

        currentInteractiveRobot = ir;

        if (!playerManager.DisabledPlayerUIKeyInput())
        {
			playerManager.StartInteractiveRobotConversation();
		}

		// Previous slots are saved only for an examined object that is not equipped; Quit uses
		// them to restore the examine panel.
		if (playerManager.HasExamineObject() && !playerManager.GetExamineObject().IsItemEquipped())
        { 
			prePlayerTalkItemSlotActions = playerUI.GetItemSlotActions();			
		}
			
		List<ItemSlotAction> itemSlotActions = new List<ItemSlotAction>();
		itemSlotActions.Add(new ItemSlotAction(UIAction.TalkToMQ));
	
		playerUI.ResetIsFromOption();
		playerUI.SetItemSlotActions(itemSlotActions.ToArray());
		playerUI.ShowInView();
		playerUI.Show();
		// auto talk since "Talk to MQ" is first item
		HandleUIAction(UIAction.TalkToMQ);
			
		playerUI.SetPlayerInteractiveRobotExamineListener(this);
		playerUI.HideFromView();
	}

	/// <summary>
	/// Waits for playback to end, then for player UI key input to be enabled again.
	/// </summary>
	public virtual IEnumerator WaitUntilNotBusy()
	{
		yield return StartCoroutine(WaitUntilNotListening());
		while (playerManager.DisabledPlayerUIKeyInput())
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits first on the busy flag, then on the helmet speaker; past 30 seconds in either loop it
	/// logs a critical message every frame but keeps waiting.
	/// </summary>
	public virtual IEnumerator WaitUntilNotListening()
	{
		float duration = 0;
		
		while (IsPlayingAudioClip())
		{
			duration += Time.deltaTime;
			if (duration > 30) DebugLogging.Log("PlayerInteractiveRobot: waiting until not listening is taking too long...", DebugLevel.CRITICAL);
			yield return null;
		}
		
		duration = 0;
		while (IsPlaying())
		{
			duration += Time.deltaTime;
			if (duration > 30) DebugLogging.Log("PlayerInteractiveRobot: waiting until not listening is taking too long...", DebugLevel.CRITICAL);
			yield return null;
		}
	}
	
	public virtual PlayerTalk GetPlayerTalk()
	{
		return playerTalk;
	}

	public virtual PlayerTalkParticipant GetCurrentPlayerTalkParticipant()
	{
		return playerTalk.GetCurrentPlayerTalkParticipant();
	}
	
	/// <summary>
	/// Example with a default helmet volume of 1.0 and the quiet setting (0.5): a robot whose name
	/// has the checked prefix gets 1.25, a zone override of 0.8 gives 0.8 regardless of the
	/// setting, and anything else gets 0.5.
	/// </summary>
	public virtual float GetSpeakerVolume(InteractiveRobot ir)
	{
		if (ir && !string.IsNullOrEmpty(ir.JSONKeyName) && ir.JSONKeyName.StartsWith("Rothskind"))
        {
			// louder in the Rothskind transcribe room
			return playerHelmet.GetDefaultVolume() * 2.5f * volumeModifier;
        }
        else if (localTriggerZone && localTriggerZone.OverridePlayerTalkVolume > 0)
        {
            return localTriggerZone.OverridePlayerTalkVolume ;
		} else {
			// use the helmet's volume modifier
            return playerHelmet.GetDefaultVolume() * volumeModifier;
        }
    }

	/// <summary>
	/// Ends the conversation. It lets the zone handle the quit, clears the keys and zone, plays the
	/// quit sound, hides the answer and the menu, restores the item slots, quits the robot and sets
	/// the state back to Idle. PlayQuestion, ShowPlayerTalk and WaitToQuit call it.
	/// </summary>
	public virtual void Quit()
	{
		Debug.Log("PlayerInteractiveRobot: quitting player interactive robot");

        if (localTriggerZone)
        {
            localTriggerZone.HandlePlayerTalkQuit();
        }

        localTriggerZone = null;
		playerTalkPDK = null;
		playerTalkItemName = null;

		MQIcon.text = string.Empty;
		robotAudio.clip = QuitSound;
		robotAudio.volume = Mathf.Max(0.5f, robotAudio.volume);
        robotAudio.Play();
		roboticVoice.HideAnswer();
		
		state = InteractiveRobotState.Idle;

        InteractiveRobot bestIR = currentInteractiveRobot;
        if (!bestIR)
        {
            bestIR = mqInteractiveRobot;
        }

        playerTalk.Hide(bestIR.GetInteractiveRobotHandler().GetPlayerTalkParticipant());

		playerUI.SetPlayerInteractiveRobotExamineListener(null);

		// Saved slots are restored only while an unequipped object is still examined; every other
		// case resets the option UI.
		if (!playerManager.HasExamineObject())
		{
			playerUI.ResetFromOption();
		} 
        else if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItemEquipped())
		{
			playerUI.ResetFromOption();
		} 
        else if (prePlayerTalkItemSlotActions != null && prePlayerTalkItemSlotActions.Length > 0)
        {
			playerUI.ResetIsFromOption();
			playerUI.ResetExamineScreenPanel(true);
			playerUI.SetItemSlotActions(prePlayerTalkItemSlotActions);
        } 
        else
		{
			playerUI.ResetFromOption();
		}

        // Cleared so a later conversation cannot restore these slots.
        prePlayerTalkItemSlotActions = null;

        bestIR.Quit();

		if (currentInteractiveRobot)
		{
			currentInteractiveRobot = null;
		}
		
		playerManager.EndInteractiveRobotConversation();
		// Runs after currentInteractiveRobot is cleared, so the icon text ends empty.
		UpdateInstructionText();
		
		HoldButtonMeter.Hide();
		HoldButtonMeter.ResetMeter();

        currentInteractiveRobotQuestion = null;
        activeQuestions = null; // clear out cached questions
    }

    /// <summary>
    /// Ignores both arguments: it sets exit_strategy to true once either checked value exists and
    /// the key is not yet present, so repeated calls write it at most once.
    /// </summary>
    public virtual void HandleKey(string key, bool v)
	{
		if (gameDataManager.HasPlayerDataValue("noticed_missing_hibernation_pod")
            || gameDataManager.HasPlayerDataValue("enabled_beacon"))
		{
			if (!gameDataManager.HasPlayerDataKey("exit_strategy"))
			{
				gameDataManager.SetPlayerData("exit_strategy", true);
			}
		}
	}

	/// <summary>
	/// Forwards to the bool overload; the int value is not used.
	/// </summary>
	public virtual void HandleKey(string key, int v)
	{
		HandleKey(key, true);
	}

	public virtual InteractiveRobotPlayerDataKeyHandler GetMQInteractiveRobotKeyHandler()
	{
		return mqInteractiveRobot.GetInteractiveRobotKeyHandler();
	}

	public virtual InteractiveRobot GetMQInteractiveRobot()
	{
		return mqInteractiveRobot;
	}
    
    /// <summary>
    /// Needs a current robot; plays one random greeting through PlayAudioClip, which chooses
    /// out-loud or in-ear playback.
    /// </summary>
    public virtual void HandleGreeting()
    {
        RobotSpeechData rsd = currentInteractiveRobot.GetInteractiveRobotHandler().GetRandomHello();
        StartCoroutine(PlayAudioClip(rsd.speech.name));
    }
	
	/// <summary>
	/// Clip length plus 1.1 seconds, so a 3.0 second clip yields 4.1.
	/// </summary>
	public virtual float GetAudioDuration(string audioFilename)
    {
		RobotSpeechData rsd = currentInteractiveRobot.GetInteractiveRobotHandler().GetDialogue()[audioFilename];
		return rsd.speech.length + 1.1f;
	}
	
	public virtual bool HasDialogue(string audioFilename)
	{
		return currentInteractiveRobot.GetInteractiveRobotHandler().HasDialogue(audioFilename);
	}

	public virtual bool IsHandlingLocalTriggerZone()
	{
		return (localTriggerZone) ? true : false;
	}

	public virtual bool IsHandlingLocalTriggerZone(LocalTriggerZone ltz)
	{
		return (localTriggerZone && ltz && localTriggerZone == ltz);
	}

	public virtual bool IsPlayingAudioClip()
	{
		return isPlayingAudioClip;
	}
    
    /// <summary>
    /// AlwaysNearby wins outright; otherwise the robot must be enabled. The main-quarters robot
    /// counts as nearby only while the player has no inventory_mq_head value, and any other robot
    /// must be within 40 units and pass the visibility check on playerVisibilityLayer. A null robot
    /// is never nearby.
    /// </summary>
    public virtual bool IsInteractiveRobotNearby(InteractiveRobot irobot)
    {
        return (irobot && irobot.AlwaysNearby)
            || (irobot && irobot.enabled &&
                (irobot.IsMQ()
                    ? !gameDataManager.HasPlayerDataValue("inventory_mq_head")
                    : (Vector3.Distance(irobot.GetTransform().position, _transform.position) < 40) && PhysicsUtility.IsPlayerVisible(irobot.GetTransform().position, _transform.position, playerVisibilityLayer)));
    }
	
	/// <summary>
	/// A null current robot is never nearby, so it takes the in-ear branch with the main-quarters
	/// fallback.
	/// </summary>
	public virtual IEnumerator PlayAudioClip(string audioFilename) 
    {
        bool isNearby = IsInteractiveRobotNearby(currentInteractiveRobot);

		if (isNearby)
        {
			// outloud voice playback
			yield return StartCoroutine(PlayAudioClip(audioFilename, currentInteractiveRobot));
		} 
        else 
        {
			// in ear (far away) playback
			yield return StartCoroutine(PlayAudioClipInEar(audioFilename, currentInteractiveRobot ? currentInteractiveRobot : mqInteractiveRobot));
		}
	}
	
	public virtual bool HasDialogueData(string audioFilename, InteractiveRobot interactiveRobot)
	{
		return (interactiveRobot.GetInteractiveRobotHandler().GetDialogue().ContainsKey(audioFilename));
	}
	
	/// <summary>
	/// True only when the dialogue entry has a speech clip.
	/// </summary>
	public virtual bool HasAudioClip(string audioFilename, InteractiveRobot interactiveRobot)
	{
		RobotSpeechData rsd = interactiveRobot.GetInteractiveRobotHandler().GetDialogue()[audioFilename];
		return (rsd.speech) ? true : false;
	}
	
	public virtual IEnumerator PlayAudioClip(string audioFilename, InteractiveRobot interactiveRobot)
	{
		yield return StartCoroutine(PlayAudioClip(audioFilename, interactiveRobot, true, null));
	}

	public virtual IEnumerator PlayAudioClip(string audioFilename, InteractiveRobot interactiveRobot, string inEarPDK)
	{
		yield return StartCoroutine(PlayAudioClip(audioFilename, interactiveRobot, true, inEarPDK));
	}

	/// <summary>
	/// Swaps in static for the main-quarters robot when IsRadioInterference is true, then hands the
	/// entry to the RobotSpeechData overload.
	/// </summary>
	public virtual IEnumerator PlayAudioClip(string audioFilename, InteractiveRobot interactiveRobot, bool showSkipInstruction, string inEarPDK)
	{
        if (!interactiveRobot.GetInteractiveRobotHandler().GetDialogue().ContainsKey(audioFilename)) Debug.Log("PlayerInteractiveRobot: <color=red>missing dialogue</color> " + audioFilename);
		RobotSpeechData rsd = interactiveRobot.GetInteractiveRobotHandler().GetDialogue()[audioFilename];
		
		// check for interference conditions
		if (interactiveRobot && 
			(interactiveRobot == mqInteractiveRobot) && 
			IsRadioInterference())
		{
			rsd.speech = staticInterferenceClip; // static is now the clip to play
			rsd.subtitle = "[Static Noise]";
			rsd.showSkipInstruction = showSkipInstruction;
		}
		
		yield return StartCoroutine(PlayAudioClip(rsd, interactiveRobot, inEarPDK));
	}

	public virtual IEnumerator PlayAudioClip(RobotSpeechData rsd, InteractiveRobot interactiveRobot)
	{
		yield return StartCoroutine(PlayAudioClip(rsd, interactiveRobot, null));
	}

	/// <summary>
	/// Plays the entry out loud through the robot's dialogue source when the robot is nearby,
	/// otherwise in-ear. When inEarPDK is given but the player has no value for it, nothing plays.
	/// Example: robot far away, inEarPDK set, value absent: the speech light only turns on and off.
	/// </summary>
	public virtual IEnumerator PlayAudioClip(RobotSpeechData rsd, InteractiveRobot interactiveRobot, string inEarPDK)
	{
        if (HoldButtonMeter.IsVisible())
		{
			HoldButtonMeter.ResetMeter();
		}

        bool isNearby = IsInteractiveRobotNearby(interactiveRobot);

		// override
		if (rsd.key == "can_you_test_my_proximity_earphone")
        {
			// this converstion requires MQ to play in ear
			isNearby = false;
		}

		interactiveRobot.StartSpeechLight();
        if (isNearby) 
		{
            isPlayingAudioClip = true;

            // Robot-side handling runs in parallel, and the clip starts 0.1 seconds after it.
            StartCoroutine(interactiveRobot.HandlePlayingAudioClip(rsd, isAnsweringQuestion));
			yield return new WaitForSeconds(0.1f);
			
			AudioSource outloud = interactiveRobot.GetDialogueAudioSource();
			if (outloud)
			{
				outloud.clip = rsd.speech;

                // Out-loud volume is volumeModifier alone, without the helmet default.
                outloud.volume = volumeModifier;

                outloud.Play();
                
                yield return StartCoroutine(AudioManager.WaitUntilPlayed(outloud));
				
				if (outloud.isPlaying)
				{
					Debug.Log("PlayerInteractiveRobot: stopping outloud audio source");
					outloud.Stop();
				}
			}
			
			isPlayingAudioClip = false;
        } 
        else if (!string.IsNullOrEmpty(inEarPDK)) 
        {
			if (gameDataManager.HasPlayerDataValue(inEarPDK))
			{
				// play audio in ear since IR is too far away
				yield return StartCoroutine(PlayAudioClipInEar(rsd, interactiveRobot));
			}
		} else 
        {
			// play audio in ear since IR is too far away
			yield return StartCoroutine(PlayAudioClipInEar(rsd, interactiveRobot));
		}
		
		interactiveRobot.StopSpeechLight();
	}

	private IEnumerator PlayAudioClipInEar(string audioFilename, InteractiveRobot interactiveRobot)
	{
		RobotSpeechData rsd = interactiveRobot.GetInteractiveRobotHandler().GetDialogue()[audioFilename];
		yield return StartCoroutine(PlayAudioClipInEar(rsd, interactiveRobot));
	}

	/// <summary>
	/// Waits in 0.25 second steps for the helmet speaker to be free, then shows the statement with
	/// a skip hint and plays the clip at GetSpeakerVolume.
	/// </summary>
	private IEnumerator PlayAudioClipInEar(RobotSpeechData rsd, InteractiveRobot interactiveRobot)
	{
		isPlayingAudioClip = true;

        AudioSource helmetSpeaker = playerHelmet.GetInEarRightAudioSpeaker();
		while (helmetSpeaker.isPlaying)
		{
			yield return new WaitForSeconds(0.25f);
		}
		
		AudioClip ac = rsd.speech;

		rsd.showSkipInstruction = true;
		roboticVoice.ShowStatement(rsd);
		playerHelmet.DoDisplaySoundIcon();
		helmetSpeaker.clip = ac;
		helmetSpeaker.volume = GetSpeakerVolume(interactiveRobot);
        helmetSpeaker.Play();

        yield return StartCoroutine(AudioManager.WaitUntilPlayed(helmetSpeaker));
		
		if (helmetSpeaker.isPlaying)
		{
			Debug.Log("PlayerInteractiveRobot: stopping helmet audio source");
			helmetSpeaker.Stop();
		}

		isPlayingAudioClip = false;
    }

	public virtual InteractiveRobotQuestion GetMQInteractiveRobotQuestion(string key)
	{
		return mqInteractiveRobot.GetInteractiveRobotHandler().GetInteractiveRobotQuestion(key);
	}
	
	public virtual bool HasMQInteractiveRobotQuestion(string key)
	{
		return mqInteractiveRobot.GetInteractiveRobotHandler().HasInteractiveRobotQuestion(key);
	}
    
    /// <summary>
    /// Returns the live list, so changes made by callers also end up in what PlayQuestion saves.
    /// </summary>
    public virtual List<string> GetMQAskedKeys()
    {
        return mqAskedKeys;
    }
	
	public virtual bool IsAnsweringQuestion()
    {
		return isAnsweringQuestion;
	}
    
    public virtual InteractiveRobotHandler GetMQInteractiveRobotHandler()
    {
        return mqInteractiveRobot.GetInteractiveRobotHandler();
    }
    
    public virtual bool HasMQDialogue(string audioFilename)
    {
        return mqInteractiveRobot.GetInteractiveRobotHandler().HasDialogue(audioFilename);
    }
    
    /// <summary>
    /// Returns false, so every static-interference branch is skipped.
    /// </summary>
    public virtual bool IsRadioInterference()
    {
        return false;
    }
	
	/// <summary>
	/// Waits for any current playback to end before playing a main-quarters line.
	/// </summary>
	public virtual IEnumerator WaitPlayMQAudioClip(string audioFilename)
	{
		yield return StartCoroutine(WaitUntilNotListening());
		yield return StartCoroutine(PlayMQAudioClip(audioFilename));
	}

	/// <summary>
	/// Plays nothing unless the player has an inventory_mq_head value. With that value set,
	/// IsInteractiveRobotNearby treats the main-quarters robot as nearby only when AlwaysNearby is
	/// on, so the in-ear branch is the usual one.
	/// </summary>
	private IEnumerator PlayMQAudioClip(string audioFilename)
	{
		if (!gameDataManager.HasPlayerDataValue("inventory_mq_head"))
		{
			yield break;
		}
        
        isPlayingAudioClip = true;

        if (IsInteractiveRobotNearby(mqInteractiveRobot))
        {
            yield return StartCoroutine(PlayAudioClip(audioFilename, mqInteractiveRobot));
        }
        else
        {
            yield return StartCoroutine(PlayMQAudioClipInEar(audioFilename));
        }

        isPlayingAudioClip = false;
	}

	public virtual IEnumerator WaitPlayMQAudioClipInEar(string audioFilename)
	{
		yield return StartCoroutine(WaitUntilNotListening());
		yield return StartCoroutine(PlayMQAudioClipInEar(audioFilename));
	}

	/// <summary>
	/// Same gate as PlayMQAudioClip. The volume is the helmet default times volumeModifier, so zone
	/// overrides and the name-prefix boost in GetSpeakerVolume do not apply here.
	/// </summary>
	private IEnumerator PlayMQAudioClipInEar(string audioFilename)
	{
		if (!gameDataManager.HasPlayerDataValue("inventory_mq_head"))
		{
			yield break;
		}
        
        isPlayingAudioClip = true;

        AudioSource helmetSpeaker = playerHelmet.GetInEarRightAudioSpeaker();
		
		// mq talks
		mqInteractiveRobot.StartSpeechLight();
		RobotSpeechData rsd = mqInteractiveRobot.GetInteractiveRobotHandler().GetDialogue()[audioFilename];
		AudioClip ac = rsd.speech;

		// check for interference conditions
		if (IsRadioInterference())
		{
			ac = staticInterferenceClip; // static is now the clip to play
			rsd.speech = staticInterferenceClip;
			rsd.subtitle = "[Static Noise]";
		}

		rsd.showSkipInstruction = true;
		roboticVoice.ShowStatement(rsd);
		playerHelmet.DoDisplaySoundIcon();
		helmetSpeaker.clip = ac;
		helmetSpeaker.volume = playerHelmet.GetDefaultVolume() * volumeModifier;

        helmetSpeaker.Play();

        yield return StartCoroutine(AudioManager.WaitUntilPlayed(helmetSpeaker));
		
		if (helmetSpeaker.isPlaying)
		{
			Debug.Log("PlayerInteractiveRobot: stopping mq helmet audio source");
			helmetSpeaker.Stop();
		}
		mqInteractiveRobot.StopSpeechLight();

        isPlayingAudioClip = false;
	}
}
