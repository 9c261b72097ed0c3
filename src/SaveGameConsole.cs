/*
 * A three-entry save/load/exit menu shown as rich text on a console screen. Activate captures the
 * equipped shooter and tool GUIDs from player data, puts away an equipped tool or shooter the
 * player is holding, waits for the camera to focus on the console, and only then marks it active.
 * While active, Update reads player 0's Rewired input to move `navIndex` around the menu and
 * passes the chosen entry to ChooseKey. ChooseKey saves the game (writing the captured GUIDs back
 * first), starts DoLoadGame, or calls Exit. Update also exits when the console leaves the camera
 * view or cancel is pressed, and while inactive it keeps restarting the idle clip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using TMPro;
using Rewired;

// Save Game Console

[Serializable]
public class SaveGameConsole : MonoBehaviour
{
    /// <summary>
    /// Rewired action ids passed to player 0's button queries in Update; they must match the action
    /// ids defined in the Rewired input setup.
    /// </summary>
    private const int ActionActivate = 1;
    private const int ActionNavigateVertical = 14;
    private const int ActionPlayerCancel = 18;
    private const int ActionNavigateDownMenu = 30;
    private const int ActionNavigateUpMenu = 31;

    public AudioClip NavigateMenuSound;
    public AudioClip SaveSound;
	public AudioClip LoadSound;
	public AudioClip IdleSound;

    private Transform _transform;
	private TextMeshProUGUI screenText;
	private Rewired.Player replayer;
	private bool active;
	private PlayerInteractiveRobot playerInteractiveRobot;
	private PlayerVocalAudio playerVocalAudio;
	private Health health;
	private GameDataManager gameDataManager;
	private SceneManagerHelper sceneManagerHelper;
	private AudioSource saveAudio;
	private PlayerManager playerManager;
    /// <summary>
    /// Empty when nothing was equipped at activation time; ChooseKey writes only non-empty values
    /// back, so an empty capture never overwrites stored player data.
    /// </summary>
    private string itemShooterEquippedGUID;
	private string itemToolEquippedGUID;  
	/// <summary>
	/// 0 is Save, 1 is Load, 2 is Exit; Update keeps it within 0..2, and both UpdateScreenText and
	/// ChooseKey switch on it.
	/// </summary>
	private int navIndex;
	/// <summary>
	/// Set for the whole DoLoadGame wait, so pressing Load again during the load sound does not
	/// start a second load.
	/// </summary>
	private bool isLoadingGame;

    public void Awake()
	{
        _transform = transform;

        gameDataManager = GameDataManager.GetInstance();

		replayer = ReInput.players.GetPlayer(0);

        AudioManager audioManager = AudioManager.GetInstance();
		// One shared source plays the navigate, save, load and idle clips, so each Play replaces
		// whatever clip was sounding.
		saveAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_savegame");
		saveAudio.minDistance = 1.5f;

		// Requires a Player-tagged object with a PlayerManager to exist when Awake runs; every
		// later call goes through the references taken here.
		Transform t = GameObject.FindWithTag("Player").GetComponent<Transform>();
		playerManager = t.GetComponent<PlayerManager>();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		sceneManagerHelper = playerManager.GetSceneManagerHelper();

		screenText = (TextMeshProUGUI)_transform.GetComponentInChildren(typeof(TextMeshProUGUI));
	}

	public void Start()
	{
		UpdateScreenText();
	}

    public IEnumerator Activate()
    {
        // Ignores activation while already active or while the player is examining, or is focusing
        // or focused on a terminal, so focus is not restarted.
        if (!active && !playerManager.IsShowingExamineCamera() && !playerManager.IsBusyFocussingOnTerminal() && !playerManager.IsFocussedOnTerminal())
        {
			// Read before any held item is put away below; these captured values are what the save
			// in ChooseKey writes back.
			itemShooterEquippedGUID = gameDataManager.GetPlayerData("item_shooter_equipped", string.Empty);
			itemToolEquippedGUID = gameDataManager.GetPlayerData("item_tool_equipped", string.Empty);

			if (playerManager.HasExamineObject())
			{
				Debug.Log("SaveGameConsole: player has examine object " + playerManager.GetExamineObject());

				ExamineObject examineObject = playerManager.GetExamineObject();
				// Only an equipped tool or shooter is stowed, and it is recorded as the last held
				// object first; any other examine object stays in hand.
				if (examineObject.IsItemTool() && examineObject.IsItemEquipped())
				{
					Debug.Log("SaveGameConsole: player inventory item tool");

					playerManager.SetLastHeldExamineObject(examineObject);
					playerManager.InventoryExamineObject();
				}
				else if (examineObject.IsItemShooter() && examineObject.IsItemEquipped())
				{
					Debug.Log("SaveGameConsole: player inventory item shooter");

					playerManager.SetLastHeldExamineObject(examineObject);
					playerManager.InventoryExamineObject();
				}
			}
			else
			{
				Debug.Log("SaveGameConsole: player does not have examine object");
			}	
            
            // The coroutine is awaited so that `active` turns true only after focusing finishes,
            // keeping Update from reading menu input during the camera move.
            yield return StartCoroutine(playerManager.FocusOnTerminal(_transform, (InventoryItem)null));
            active = true;

            navIndex = 0;
            UpdateScreenText();
        }
	}

	/// <summary>
	/// Resets the menu to Save with the "----" status line. Passing false leaves the camera focus
	/// as it is, and the unfocus coroutine is not awaited, so `active` becomes false at once.
	/// </summary>
	public void Exit(bool doUnfocus)
	{
		navIndex = 0;
		UpdateScreenText();

		if (doUnfocus)
		{
			if (playerManager.IsFocussedOnTerminal())
			{
				StartCoroutine(playerManager.UnfocusOnTerminal());
			}
		}

		active = false;
	}

	public bool IsActive()
    {
        return active;
    }

    /// <summary>
    /// Rebuilds the whole text on each call. A null or empty `currentAction` shows "----". For
    /// example, `navIndex` 1 puts the red marker before "Load Game"; any value outside 0..2 prints
    /// no menu lines.
    /// </summary>
    public void UpdateScreenText(string currentAction = null)
	{
		var sb = new StringBuilder();

		sb.Append("<size=60%>Interactive Console V.1b</size>\n\n<size=60%>");

		if (!string.IsNullOrEmpty(currentAction))
		{
			sb.Append(currentAction);
			sb.Append("\n\n");
		} else 
		{
			sb.Append("----");
			sb.Append("\n\n");
		}

		sb.Append("</size>");
		
        switch (navIndex)
        {
            case 0:
                sb.Append("<color=red>></color> Save Game");
                sb.Append("\n");
                sb.Append("Load Game");
                sb.Append("\n");
                sb.Append("Exit");
                break;
            case 1:
                sb.Append("Save Game");
                sb.Append("\n");
                sb.Append("<color=red>></color> Load Game");
                sb.Append("\n");
                sb.Append("Exit");
                break;
            case 2:
                sb.Append("Save Game");
                sb.Append("\n");
                sb.Append("Load Game");
                sb.Append("\n");
                sb.Append("<color=red>></color> Exit");
                break;
        }

        sb.Append("\n\n<size=50%>For Use By Nomoni Employees</size>");

		screenText.text = sb.ToString();

    }

    public void ChooseKey(int index)
    {
        switch (index)
        {
            // SAVE
            case 0:
				saveAudio.clip = SaveSound;
				saveAudio.Play();

				// Since we removed weapon and item carry over we should save the sate
				if (!string.IsNullOrEmpty(itemShooterEquippedGUID))
				{
					// Both coroutines below are started without waiting, so the session id appears
					// on screen before Save has finished.
					gameDataManager.SetPlayerData("item_shooter_equipped", itemShooterEquippedGUID);
				}

				if (!string.IsNullOrEmpty(itemToolEquippedGUID))
				{
					gameDataManager.SetPlayerData("item_tool_equipped", itemToolEquippedGUID);
				}

				StartCoroutine(sceneManagerHelper.ShowSavingVisual());
                StartCoroutine(gameDataManager.Save());
				UpdateScreenText("Game session saved: <size=50%>" + gameDataManager.GetSessionId() + "</size>");
                break;
            // LOAD
            case 1:
				if (!isLoadingGame)
				{
					StartCoroutine(DoLoadGame()); // Hold on load until after animation is finished
				}
                break;
			// EXIT
			case 2:
				Exit(true);
                break;

            default:
                break;
        }
    }

	/// <summary>
	/// Waits the full length of LoadSound before loading the "EscapeLoadGame" scene; the flag
	/// clears only after LoadLevel returns.
	/// </summary>
	public IEnumerator DoLoadGame()
	{
		isLoadingGame = true;

		UpdateScreenText("Loading Game...");
		saveAudio.clip = LoadSound;
		saveAudio.Play();

		yield return new WaitForSeconds(LoadSound.length);
        sceneManagerHelper.LoadLevel("EscapeLoadGame");

        isLoadingGame = false;
	}

	public void Update()
	{
		if (active)
		{
			// This early return also skips the view/cancel exit check below, so the console stays
			// active while input is disabled or the robot is speaking.
			if (playerManager.DisabledPlayerUIKeyInput() || playerInteractiveRobot.IsPlayingAudioClip())
			{
				return;
			}

			bool up;
			bool down;

			// Handle interact input
			bool interact = replayer.GetButtonDown(ActionActivate);

			// Keyboards use two separate menu actions; other controllers use the negative and
			// positive directions of one vertical axis action.
			if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			{
				down = replayer.GetButtonDown(ActionNavigateUpMenu);
				up = replayer.GetButtonDown(ActionNavigateDownMenu);
			}
			else
			{
				down = replayer.GetNegativeButtonDown(ActionNavigateVertical);
				up = replayer.GetButtonDown(ActionNavigateVertical);
			}

			// At most one of up, down and interact is handled per frame, in that order. Example:
			// at index 0, up gives -1, which wraps to 2 (Exit).
			if (up)
			{
				saveAudio.clip = NavigateMenuSound;
				saveAudio.Play();

				navIndex--;

				if (navIndex < 0)
				{
					navIndex = 2;
				}

				UpdateScreenText();
			} else if (down)
			{
				saveAudio.clip = NavigateMenuSound;
				saveAudio.Play();

				navIndex++;

				if (navIndex > 2)
				{
					navIndex = 0;
				}

				UpdateScreenText();
			} else if (interact)
			{
				ChooseKey(navIndex);
			}

			// Runs after the menu handling in the same frame: leaving the player camera's field of
			// view or pressing cancel exits and unfocuses.
			if (!PhysicsUtility.IsPositionInView(playerManager.GetTransform(), _transform.position, playerManager.GetPlayerGameCamera().fieldOfView) 
			    || replayer.GetButtonDown(ActionPlayerCancel))
			{
				Exit(true);
			}

		} else
		{
			// Whenever the shared source falls silent, including after a navigate or save clip
			// ends, the idle clip starts again.
			if (!saveAudio.isPlaying)
			{
                saveAudio.clip = IdleSound;
				saveAudio.Play();
			}
		}
	}
}
