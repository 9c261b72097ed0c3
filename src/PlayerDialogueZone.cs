/*
 * Runs a code-entry dialogue in which the player steps through a row of characters and picks them
 * one at a time until the entry matches Answer or they leave. Activate is the entry point: it
 * checks player-data keys through GameDataManager and, when allowed, runs HandleDialogue.
 * HandleDialogue focuses the player on this terminal, shows the UI and reads input once per frame.
 * A correct code stores toldEdnaPDK, so later activations only show a console message.
 */
using System.Text;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using TMPro;

[System.Serializable]
public class PlayerDialogueZone : MonoBehaviour {
	private Transform _transform;
	private Canvas _canvas;
	private Player replayer;
	private Transform player;
	private PlayerManager playerManager;
	private PlayerHelmet playerHelmet;
	private GameDataManager gameDataManager;
	private PlayerVocalAudio playerVocalAudio;
	private Activatable activatable;

	[Tooltip("Don't let this dialogue happen until this PDK is set")]
	public string PrerequisitePDK;

	[Tooltip("Gradient background")]
	public Image Background;

	[Tooltip("The instructions text")]
	public TextMeshProUGUI Instructions;

	[Tooltip("If the player selects an answer, the selected option shows up here")]
	public TextMeshProUGUI SelectAnswersText;

	[Tooltip("The question presented to the player")]
	public TextMeshProUGUI QuestionText;

	[Tooltip("All of the possible options to this question")]
	public TextMeshProUGUI[] AnswerTextOptions;

	[Space(5)]
	[Tooltip("The question to ask the player - whats the code yo?!")]
	public string Question;

	[Tooltip("The answer the player needs to get")]
	public string[] Answer;

	[Tooltip("Each character the player can select")]
	public string[] AnswerOptions;

	[Tooltip("Each character voiced that maps to the AnswerOptions")]
	public AudioClip[] AnswerOptionVocals;

	/// <summary>
	/// One slot per selectable character, excluding the final option, which acts as exit; "-" marks
	/// an empty slot.
	/// </summary>
	private string[] selectedAnswers;
	private string toldEdnaPDK = "told_edna_naic29_data_packet_code";

	/// <summary>
	/// Set for the whole of HandleDialogue, so Activate ignores calls made during a session.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Index into AnswerOptions of the highlighted option; it wraps at both ends and is not reset
	/// between sessions.
	/// </summary>
	private int navIndex;
	/// <summary>
	/// Next slot of selectedAnswers to fill; after a wrong code it is set to -1, so the increment
	/// at the end of the enter branch brings it back to 0.
	/// </summary>
	private int selectActiveIndex;

	public void Awake () {
		_transform = GetComponent<Transform>();
		_canvas = GetComponent<Canvas>();

		player = GameObject.FindWithTag("Player").GetComponent<Transform>();
		playerManager = player.GetComponent<PlayerManager>();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerHelmet = playerManager.GetPlayerHelmet();

		activatable = GetComponent<Activatable>();
		gameDataManager = GameDataManager.GetInstance();

		replayer = ReInput.players.GetPlayer(0);

		// The last AnswerOptions entry is the exit option, so it gets no slot; 11 options give 10
		// slots. Answer must be no longer than this, because HandleDialogue writes slots up to
		// index Answer.Length - 1.
		selectedAnswers = new string[AnswerOptions.Length - 1];
		for (int i = 0; i < selectedAnswers.Length; i++)
			selectedAnswers[i] = "-";

		DisableDialogue();
	}

	public IEnumerator Activate() {
		// Returns without effect while a session runs or while the player is busy with the examine
		// camera or a terminal.
		if (busy || playerManager.IsShowingExamineCamera() || playerManager.IsBusyFocussingOnTerminal() || playerManager.IsFocussedOnTerminal())
			yield break;

		Debug.Log("PlayerDialogueZone: activating...");

		// Once the code has been given, every later activation only shows the completion message
		// for 3.75 seconds.
		if (!gameDataManager.HasPlayerDataValue(toldEdnaPDK)) {
			if (!string.IsNullOrEmpty(PrerequisitePDK)) {
				if (gameDataManager.HasPlayerDataValue(PrerequisitePDK)) {
					yield return StartCoroutine(HandleDialogue());
				} else {
					// The prerequisite key is missing, so the player sounds frustrated and a
					// helmet console message is shown instead of the dialogue.
					playerVocalAudio.SetFrustrated();
					ConsoleText ct = new ConsoleText("Find all Naic-29 data packets before talking with Edna", "naic29_data_packets", ConsoleTextSound.None);
					yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.75f));
				}
			} else {
				// No prereq set, good to go
				yield return StartCoroutine(HandleDialogue());
			}
		} else {
			ConsoleText ctdone = new ConsoleText("You've already given Edna the code from the data packets. Find LUCIE on the surface!", "naic29_data_packets_said_code", ConsoleTextSound.None);
			yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ctdone, 3.75f));
		}
	}

	/// <summary>
	/// Joins the slots in order, so an empty three-slot entry reads "---".
	/// </summary>
	public string GetSelectAnswersText() {
		var sb = new StringBuilder();

		for (int i = 0; i < selectedAnswers.Length; i++)
			sb.Append(selectedAnswers[i]);

		return sb.ToString();
	}

	/// <summary>
	/// Counts positions that match, so the answer is correct only when selectedAnswers and Answer
	/// agree at every index of Answer; selectedAnswers must be at least as long as Answer.
	/// </summary>
	public bool IsAnswerCorrect() {
		int correct = 0;

		for (int i = 0; i < selectedAnswers.Length && i < Answer.Length; i++) {
			if (selectedAnswers[i] == Answer[i])
				correct++;
		}

		return correct == Answer.Length;
	}

	public void UpdateInstructions() {
		var sb = new StringBuilder();

		sb.Append(InputHandler.GetInputTypeDescription(InputType.Move));
		sb.Append(" Navigate Left/Right  ");
		sb.Append(InputHandler.GetInputTypeDescription(InputType.Activate));
		sb.Append(" Choose Character");

		Instructions.text = sb.ToString();
	}

	/// <summary>
	/// Wraps the highlighted option in underline, 125% size and orange rich-text tags and restores
	/// plain text on the rest; AnswerOptions needs at least as many entries as AnswerTextOptions.
	/// </summary>
	public void HighlightAnswerOptions() {
		for (int i = 0; i < AnswerTextOptions.Length; i++) {
			if (i == navIndex) {
				AnswerTextOptions[i].text = "<u><size=125%><color=#FFA500>" + AnswerOptions[i] + "</color></size></u>";
			} else {
				AnswerTextOptions[i].text = AnswerOptions[i];
			}
		}
	}

	/// <summary>
	/// Besides hiding the UI, this resets every slot to "-", so the next session starts with an
	/// empty entry.
	/// </summary>
	public void DisableDialogue() {
		Background.enabled = false;
		SelectAnswersText.enabled = false;
		QuestionText.enabled = false;
		Instructions.enabled = false;

		for (int i = 0; i < AnswerTextOptions.Length; i++)
			AnswerTextOptions[i].enabled = false;

		for (int i = 0; i < selectedAnswers.Length; i++)
			selectedAnswers[i] = "-";
	}

	public IEnumerator HandleDialogue() {
		busy = true;
		selectActiveIndex = 0;
		// Waits for the camera focus to finish before any UI is shown or input is read.
		yield return StartCoroutine(playerManager.FocusOnTerminal(_transform, null));

		Background.enabled = true;
		SelectAnswersText.text = GetSelectAnswersText();
		SelectAnswersText.enabled = true;

		QuestionText.text = Question;
		QuestionText.enabled = true;

		Instructions.enabled = true;
		UpdateInstructions();

		{
			int i=0;
			// Fills the labels by position, so AnswerTextOptions needs at least as many entries as
			// AnswerOptions.
			foreach (string question in AnswerOptions) {
				AnswerTextOptions[i].text = question;
				AnswerTextOptions[i].enabled = true;

				++i;
			}
		}
		
		HighlightAnswerOptions();

		while (true) {
			bool navRight = replayer.GetButtonDown(InputType.Move);
			bool navLeft = replayer.GetNegativeButtonDown(InputType.Move);
			bool enter = replayer.GetButtonDown(InputType.Activate);
			bool help = replayer.GetButtonDown(InputType.Help);

			// Both directions wrap: with 5 options, right from index 4 goes to 0 and left from 0
			// goes to 4.
			if (navRight) {
				navIndex++;
				if (navIndex >= AnswerOptions.Length)
					navIndex = 0;
				HighlightAnswerOptions();
				UpdateInstructions();
			} else if (navLeft) {
				navIndex--;
				if (navIndex < 0)
					navIndex = AnswerOptions.Length - 1;
				HighlightAnswerOptions();
				UpdateInstructions();
			}

			if (help) {
				Debug.Log("Escape by help button");
				DisableDialogue();
				break;
			} else if (enter) {
				if (navIndex == AnswerOptions.Length - 1) {
					Debug.Log("Last one is exit");
					DisableDialogue();
					break;
				} else {
					if (selectActiveIndex < Answer.Length) {
						if (navIndex < AnswerOptions.Length) {
							// Stores the chosen character, plays the clip at the same index in
							// AnswerOptionVocals and calls ResetStartTime on the Activatable.
							selectedAnswers[selectActiveIndex] = AnswerOptions[navIndex];
							playerVocalAudio.PlaySebastianDialogue(AnswerOptionVocals[navIndex]);
							activatable.ResetStartTime();
						}
						SelectAnswersText.text = GetSelectAnswersText();

						// The code is checked only once the slot for the last character of Answer
						// is filled; with a 4-character Answer that is slot 3.
						if (selectActiveIndex == Answer.Length - 1) {
							if (IsAnswerCorrect()) {
								UpdateInstructions();
								QuestionText.text = "Excellent!";

								if (!gameDataManager.HasPlayerDataValue(toldEdnaPDK))
									gameDataManager.SetPlayerData(toldEdnaPDK, true);

								Debug.Log("Got it");
								break;
							} else {
								playerVocalAudio.SetCrap();
								UpdateInstructions();

								// Picks one of four retry lines: 0.7 and up (30%), 0.5 to 0.7
								// (20%), 0.2 to 0.5 (30%), below 0.2 (20%).
								var rand = Random.value;
								if (rand >= 0.7f)
									QuestionText.text = "[<color=orange>Edna</color>] That's not it! Try another code...";
								else if (rand >= 0.5f)
									QuestionText.text = "[<color=orange>Edna</color>] It's not working! Must be something else...";
								else if (rand >= 0.2f)
									QuestionText.text = "[<color=orange>Edna</color>] That one isn't working. Try again...";
								else
									QuestionText.text = "[<color=orange>Edna</color>] Doesn't seem to work! Try a different code...";

								Debug.Log("Bad code");
								// Records that a wrong code was tried, then empties all slots so
								// entry restarts from the first.
								gameDataManager.SetPlayerData("told_edna_invalid_naic29_data_packet_code", true);
								selectActiveIndex = -1;
								for (int i = 0; i < selectedAnswers.Length; i++)
									selectedAnswers[i] = "-";
							}
						}
					} else {
						Debug.Log("All done");
						break;
					}

					selectActiveIndex += 1;
				}
			}

			// Yields one frame so that each button press is read only once.
			yield return null;
		}

		// Every exit path ends here; the player is released only if still focused on the terminal,
		// and busy is cleared so Activate works again.
		if (playerManager.IsFocussedOnTerminal()) {
			StartCoroutine(playerManager.UnfocusOnTerminal());
			DisableDialogue();
		}
		busy = false;
	}

	public void OnDrawGizmos () {
		Gizmos.DrawIcon(transform.position, "PlayerDialogueZone.png", true);
	}
}
