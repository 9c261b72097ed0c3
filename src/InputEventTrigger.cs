/*
 * When the player's collider enters this trigger, shows a one-time input prompt and holds the
 * player until the configured action is pressed. Awake caches the player's components through
 * PlayerManager and builds a player-data key from this object's GUID. Start reads that key, so a
 * prompt already completed in the loaded save stays inert. OnTriggerEnter starts StartInstruction,
 * which freezes the player, blurs the screen, plays the attached audio, shows the prompt, waits
 * for the press, then undoes all of it and writes the key. isShowingInstruction keeps a second
 * entry from starting a parallel coroutine while one is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using Boo.Lang;

[Serializable]
public class InputEventTrigger : MonoBehaviour
{
	//Set in editor
	[Tooltip("If provided, this trigger won't take effect until this PDK exists")]
	public string PrerequisitePDK;
	/// <summary>
	/// Polled every half second by StartInstruction before anything is shown; the trigger has
	/// already fired by then, so the prompt appears as soon as this key exists.
	/// </summary>
	[Tooltip("If provided, this will trigger and wait for the prerequisite pdk before firing")]
	public string WaitForPrerequisitePDK;
	[Tooltip("Text to show before the key icon")]
	public string PreHoldInstruction = "Press";

	[Tooltip("An instruction to display to the player until the HoldInputKey is pressed")]
	public string HoldInstruction;
	/// <summary>
	/// Used when the last active device is keyboard or mouse, because GetControllerType reports a
	/// mouse as Keyboard.
	/// </summary>
	[Tooltip("Maps to the RewiredActions constants")]
	public int HoldInputKey;
	/// <summary>
	/// Used for every other device type.
	/// </summary>
	[Tooltip("Maps to the RewiredActions as specified for controller use")]
	public int HoldInputKeyController;
	[TextArea(3, 7)]
	[Tooltip("Explain what the hold key does in more detail")]
	public string HoldInputKeyDescription;

	private Transform _transform;
	private Transform player;
	private Collider playerCollider;

	private PlayerHelmet playerHelmet;

	/// <summary>
	/// One key per trigger object, for example "&lt;GUID&gt;_showed_instruction", so each trigger
	/// remembers its own completion.
	/// </summary>
	private string showedInstructionPDK;
	private bool showedInstruction;

	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;

	private PlayerAudio playerAudio;
	private PlayerManager playerManager;
	private MouseController cameraMouseController;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerImageEffects playerImageEffects;
	private PlayerProfile playerProfile;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerUI playerUI;

	private AudioSource _audioSource;

	private Player replayer;

	/// <summary>
	/// Set at the very start of the coroutine and cleared at its end, spanning every wait in
	/// between.
	/// </summary>
	private bool isShowingInstruction = false;

	public virtual void Awake()
	{
		_transform = transform;
		// Requires an object tagged "Player" with a PlayerManager to exist when this component
		// wakes.
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));

		playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
		playerCollider = playerManager.GetPlayerCollider();
		cameraMouseController = playerManager.GetMouseController();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerImageEffects = playerManager.GetPlayerImageEffects();
		playerProfile = playerManager.GetPlayerProfile();
		playerUI = playerManager.GetPlayerUI();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();

		_audioSource = (AudioSource) _transform.GetComponent(typeof(AudioSource));

		playerHelmet = playerManager.GetPlayerHelmet();

		playerAudio = playerManager.GetPlayerAudio();

		gameDataManager = GameDataManager.GetInstance();
		// The GameDataSerializable must sit on this same object; its GUID names the saved flag.
		gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
		showedInstructionPDK = gameDataSerializable.GUID + "_showed_instruction";

		// Rewired player 0 is the only player read for the hold key.
		replayer = ReInput.players.GetPlayer(0);
	}

	public virtual void Start()
	{
		showedInstruction = gameDataManager.HasPlayerDataValue(showedInstructionPDK);
	}

	private bool HasPrerequisites()
	{
		// A null or empty prerequisite counts as met.
		return string.IsNullOrEmpty(PrerequisitePDK) || gameDataManager.HasPlayerDataValue(PrerequisitePDK);
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// The collider is compared by reference with the cached player collider, so other
		// colliders are ignored.
		if (!showedInstruction && col == playerCollider && HasPrerequisites() && !isShowingInstruction)
		{
			StartCoroutine(StartInstruction());
		}
	}

	/// <summary>
	/// Making the rigidbody kinematic stops physics from moving the player while SetControllable
	/// blocks walking input. The blur enabled here is turned off in StartInstruction, not in
	/// UnfreezePlayer.
	/// </summary>
	public virtual void FreezePlayer()
	{
		playerManager.DisablePlayerUI();
		playerManager.SetHoldMouseControls(true);
		cameraMouseController.SetCanControl(false);
		physicsFPSWalker.GetRigidbody().isKinematic = true;
		physicsFPSWalker.SetControllable(false);
		playerImageEffects.EnableBlurEffects();
		playerUI.Hide();
	}

	public virtual void UnfreezePlayer()
	{
		playerManager.EnablePlayerUI();
		// The camera targets are reset to the player's current facing before control returns.
		cameraMouseController.SetTargetCharacterDirection(player.localRotation.eulerAngles);
		cameraMouseController.ResetTargets();
		playerManager.SetHoldMouseControls(false);
		physicsFPSWalker.SetControllable(true);
		physicsFPSWalker.GetRigidbody().isKinematic = false;
		cameraMouseController.SetCanControl(true);
		playerManager.UnfreezeMouse();
	}

	public virtual IEnumerator StartInstruction()
	{
		// Set before the first yield, so re-entering the trigger during the waits below is
		// rejected.
		isShowingInstruction = true;

		if (!string.IsNullOrEmpty(WaitForPrerequisitePDK))
		{
			while (!gameDataManager.HasPlayerDataValue(WaitForPrerequisitePDK))
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		// Waits for any notification to finish, then one extra frame, so the prompt does not
		// overlap it.
		while (playerProfile.IsShowingNotification())
		{
			yield return null;
		}
		yield return null;

		_audioSource.Play();
		FreezePlayer();

		// The prompt is rich text: the action's sprite tag sits between PreHoldInstruction and
		// HoldInstruction, with the description on a smaller second line. A null description
		// concatenates as an empty string.
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			playerProfile.ShowInstruction("<size=80%>" + PreHoldInstruction + " " + InputHandler.GetInputTypeDescription(HoldInputKey) + " " + HoldInstruction + "</size>\n<size=70%><font=\"ProFont SDF\">" + HoldInputKeyDescription +  "</font></size>");
		}
		else
		{
			playerProfile.ShowInstruction("<size=80%>" + PreHoldInstruction + " " + InputHandler.GetInputTypeDescription(HoldInputKeyController) + " " + HoldInstruction + "</size>\n<size=70%><font=\"ProFont SDF\">" + HoldInputKeyDescription + "</font></size>");
		}
		// GetButtonDown is true only on the frame of the press. The device type is re-read every
		// frame, so switching devices mid-prompt changes which action ends the wait.
		while (true)
		{
			if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			{
				if (replayer.GetButtonDown(HoldInputKey))
				{
					break;
				}
			}
			else if (replayer.GetButtonDown(HoldInputKeyController))
			{
				break;
			}
			yield return null;
		}

		playerImageEffects.DisableBlurEffects();
		playerProfile.HideInstruction();
		UnfreezePlayer();

		// The audio may already have ended on its own, so it is stopped only if still playing.
		if (_audioSource.isPlaying) _audioSource.Stop();

		showedInstruction = true;
		// Persisting the flag keeps the prompt from showing again in this save after a reload.
		gameDataManager.SetPlayerData(showedInstructionPDK, showedInstruction);
		isShowingInstruction = false;
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "InputEventTrigger.png", true);
	}
}
