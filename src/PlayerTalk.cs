/*
 * Runs an on-screen list of conversation questions for the player. Show, a coroutine, writes the
 * input hints, moves the examine camera through PlayerManager, marks the participant active, can
 * play a short dot animation, then fades the list in. While that participant stays active and
 * PlayerUI is visible, Update moves questionIndex with Rewired vertical navigation, rebuilds the
 * rich-text list every frame and pulses the panel edge color. When the participant is set inactive
 * while the text is still enabled, Update closes everything through Hide and Quit. Awake must
 * cache components before Start hides the panels.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Rewired;
using UnityEngine.UI;

[Serializable]
public class PlayerTalkParticipant {
	public bool active = false;
	public Transform participantTransform;
	public string participantName;
}

[Serializable]
public class PlayerTalk : MonoBehaviour {

    /// <summary>
    /// Action id passed to the Rewired button queries in Update.
    /// </summary>
    private const int NavigateVerticalActionId = 2;

    [Tooltip("The entire panel above the answer text area. This can change it's y position to allow for room for questions")]
    public RectTransform QuestionPanel;

    [Tooltip("The instructions text for how to use PlayerTalk")]
    public TextMeshProUGUI TalkTextInstructions;

    [Tooltip("The question text area where questions are shown")]
    public TextMeshProUGUI TalkText;

    [Tooltip("The background behind the question text")]
    public RectTransform TalkTextBackgroundPanel;

    [Tooltip("The height above the answer area that the question panel should be adjusted")]
    public float QuestionPanelHeightAdjustment = 45.0f;

    [Tooltip("To help with fading in and out the talk menu menu stuff")]
    public GUIFade TalkTextGUIFade;

    private Image talkTextBackgroundNamePanelEdge;
    private float answerAnchoredYPosition;
    private RectTransform talkTextInstructionTransform;
    private Vector2[] talkTextInstructionPositions;
    private int questionIndex;
    /// <summary>
    /// -1 means no active question. SetActiveQuestionIndex sets it and Quit resets it.
    /// </summary>
    private int activeQuestionIndex = -1;

    private InteractiveRobotQuestion[] questions;
    private PlayerUI playerUI;
    private PhysicsFPSWalker physicsFPSWalker;
    private PlayerManager playerManager;
    private Transform _transform;
    private Player replayer;
    private JSONManager jsonManager;
    /// <summary>
    /// A default inactive instance, so Update can read active before Show has ever run.
    /// </summary>
    private PlayerTalkParticipant playerTalkParticipant = new PlayerTalkParticipant();

    /// <summary>
    /// True from the start of Show until its questions are assigned.
    /// </summary>
    private bool isLoadingQuetsions;
    private float lastShowTime;

    private Color startPanelEdgeColor;

    public void Awake() {
        _transform = transform;

        TalkText.text = " ";
        TalkText.enabled = false;
        TalkTextInstructions.enabled = false;
        // Kept so HandleEnable and HandleDisable can toggle the instructions' GameObject as well
        // as the text component.
        talkTextInstructionTransform = (RectTransform)TalkTextInstructions.GetComponent(typeof(RectTransform));
        // Holds the original anchored position and one 25 units lower, for example (0,10) and
        // (0,-15).
        talkTextInstructionPositions = new[] {
            talkTextInstructionTransform.anchoredPosition, 
            talkTextInstructionTransform.anchoredPosition + new Vector2(0, -25)
        };

        answerAnchoredYPosition = ((RectTransform)TalkText.transform.GetComponent(typeof(RectTransform))).anchoredPosition.y;

        // The child path is relative to QuestionPanel. If it is missing, Find returns null and
        // GetComponent throws.
        talkTextBackgroundNamePanelEdge = (Image)QuestionPanel.Find("TalkTextBackgroundPanel/TalkTextBackgroundPanelEdge").GetComponent(typeof(Image));
        // The starting edge color is one of the two targets in Update's pulse.
        startPanelEdgeColor = talkTextBackgroundNamePanelEdge.color;

        replayer = ReInput.players.GetPlayer(0);

        playerUI = (PlayerUI)_transform.GetComponent(typeof(PlayerUI));
        playerManager = (PlayerManager)_transform.GetComponent(typeof(PlayerManager));
        physicsFPSWalker = (PhysicsFPSWalker)_transform.GetComponent(typeof(PhysicsFPSWalker));
        // Requires a GameObject tagged "GameDataManager" that has a JSONManager.
        jsonManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));

        // The handler re-fetches the Rewired player after scene loads. OnSceneLoaded removes it
        // again.
        SceneManager.sceneLoaded += OnSceneLoaded;

    }

    public void Start() {
        // Starts with every talk element hidden until Show enables them.
        HandleDisable();
    }

    public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
        // Loading any of these three scenes unsubscribes, so later loads no longer refresh
        // replayer.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // Introduction keeps the subscription but skips the re-fetch.
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" &&
            loadedScene.name != "EscapeLoadGame") {
            replayer = ReInput.players.GetPlayer(0);
        }
    }

    private float GetTalkTextBackgroundHeight() {
        // Uses 20 units per line, for example 3 lines give 60. lineCount is only current after
        // ForceMeshUpdate.
        return TalkText.textInfo.lineCount * 20f;
    }

    public bool IsShowing() {
        return TalkText.enabled;
    }

    /// <summary>
    /// Undoes Show. It unlocks the UI focus that Show locked, restores the normal view, deactivates
    /// the participant and resets both indices.
    /// </summary>
    public void Quit() {
        Debug.Log("PlayerTalk: quitting player talk");
        TalkText.text = " ";
        talkTextBackgroundNamePanelEdge.enabled = false;
        TalkText.enabled = false;
        playerUI.UnlockFocusUIAction();
        playerUI.ShowInView(true);
        playerTalkParticipant.active = false;
        TalkTextInstructions.enabled = false;
        HandleDisable();
        questionIndex = 0;
        activeQuestionIndex = -1;
    }

    private void Hide() {
        Quit();
    }

    public PlayerTalkParticipant GetCurrentPlayerTalkParticipant() {
        return playerTalkParticipant;
    }

    public void Hide(PlayerTalkParticipant participant) {
        // Reference comparison, so only the exact instance Show stored can close the menu.
        if (playerTalkParticipant != null && participant != null && participant == playerTalkParticipant) {
            Hide();
        }
    }

    public bool AreQuestionsVisible() {
        // If the fade reports visible, the result is true. Otherwise it is the inverse of the
        // panel's activeInHierarchy.
        var visible = TalkTextGUIFade.IsVisible();
        if (!visible) {
            visible = !QuestionPanel.gameObject.activeInHierarchy;
        }

        return visible;
    }

    public void DisableQuestions(float duration) {
        // Turns the elements on, then starts a 0.15-second fade-out through GUIFade.
        HandleEnable();
        TalkTextGUIFade.FadeOut(0.15f);
    }

    public void DisableQuestions() {
        // Hides at once, with no fade.
        HandleDisable();
    }

    public void EnableQuestions() {
        HandleEnable();
        // Refreshes text layout before the 0.3-second fade-in starts.
        TalkText.ForceMeshUpdate();
        TalkTextGUIFade.FadeIn(0.3f);
    }

    public void HandleEnable() {
        TalkText.enabled = true;
        TalkTextInstructions.enabled = true;
        TalkTextBackgroundPanel.gameObject.SetActive(true);
        talkTextBackgroundNamePanelEdge.enabled = true;
        talkTextInstructionTransform.gameObject.SetActive(true);
    }

    public void HandleDisable() {
        TalkText.enabled = false;
        TalkTextInstructions.enabled = false;
        TalkTextBackgroundPanel.gameObject.SetActive(false);
        talkTextBackgroundNamePanelEdge.enabled = false;
        talkTextInstructionTransform.gameObject.SetActive(false);
    }

    public bool IsEnabled() {
        return TalkText.enabled;
    }

    public bool IsLoadingQuestions() {
        return isLoadingQuetsions;
    }

    /// <summary>
    /// Must be run with StartCoroutine, since it yields during the optional delay.
    /// </summary>
    public IEnumerator Show(InteractiveRobotQuestion[] q, PlayerTalkParticipant participant, Transform examineFocus, PlayerInteractiveRobot playerInteractiveRobot, float delayVisibleQuestions) {
        Debug.Log("PlayerTalk: showing player talk...");

        isLoadingQuetsions = true;
        // Cleared so Update skips navigation and redraws while loading.
        questions = null;
        playerUI.LockFocusUIAction();

        var sb = new StringBuilder();
        // A single question shows only the Select hint. Several questions add a Navigate hint
        // first.
        if (q.Length == 1) {
            sb.Append(InputHandler.GetInputTypeDescription(InputAction.Select));
            sb.Append(" Skip");
        } else {
            sb.Append(InputHandler.GetInputTypeDescription(InputAction.Navigate));
            sb.Append(" Navigate ");
            sb.Append(InputHandler.GetInputTypeDescription(InputAction.Select));
            sb.Append(" Skip");
        }

        TalkTextInstructions.text = sb.ToString();
        TalkTextInstructions.enabled = true;

        // When the participant's transform is assigned, it replaces the examineFocus argument.
        if (participant.participantTransform) {
            examineFocus = participant.participantTransform;
        }

        // With one question, a conversation starts unless key input is disabled. In that case it
        // only restarts when the current focus is a different transform. With several questions,
        // the examine camera opens, or moves if it is focused elsewhere.
        if (q.Length == 1) {
            if (!playerManager.DisabledPlayerUIKeyInput()) {
                playerManager.StartInteractiveRobotConversation();
            } else {
                if (playerManager.GetExamineFocusTransform() &&
                    playerManager.GetExamineFocusTransform() != examineFocus) {
                    playerManager.StartInteractiveRobotConversation();
                }
            }
        } else if (!playerManager.IsShowingExamineCamera()) {
            playerManager.ShowExamineCamera(examineFocus, null);
        } else if (playerManager.GetExamineFocusTransform() &&
                   playerManager.GetExamineFocusTransform() != examineFocus) {
            playerManager.ShowExamineCamera(examineFocus, null);
        }

        // From here Update treats this participant as active.
        playerTalkParticipant = participant;
        playerTalkParticipant.active = true;

        TalkText.enabled = true;
        talkTextBackgroundNamePanelEdge.enabled = true;

        HandleEnable();

        playerUI.HideFromView();
        playerUI.ResetFromOption();
        
        // Any positive delay plays the dot animation, one dot per 0.1-second wait while counter
        // stays under 0.3. The size of the delay does not change the waits.
        if (delayVisibleQuestions > 0) {
            var delayWaitTime = delayVisibleQuestions / 3;
            var stb = new StringBuilder();
            TalkText.ForceMeshUpdate();
            for (var counter = 0f; counter < 0.3f; counter += 0.1f) {
                stb.Append(".");
                TalkText.text = stb.ToString();
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        EnableQuestions();

        // Questions are assigned only after the fade-in starts, and UpdateText then draws them.
        questions = q;
        UpdateText();

        // Update redraws with this index on its next frame.
        questionIndex = 0;

        isLoadingQuetsions = false;
        
        lastShowTime = Time.time;
    }

    public int GetQuestionIndex() {
        return questionIndex;
    }

    private Color nextPanelEdgeColor;
    public float PanelEdgeColorSpeedModifier = 10.0f;
    /// <summary>
    /// Seconds between flips of the pulse target.
    /// </summary>
    public float PanelEdgeColorFadeDuration = 0.75f;
    private float panelEdgeColorCounter;
    
    public void Update() {
        if (playerTalkParticipant.active) {

            if (playerUI.IsVisible()) {
                if (questions != null && questions.Length > 0) {
                    // The negative direction moves down the list and wraps. With 3 questions,
                    // index 2 becomes 0, and moving up from 0 gives 2.
                    if (replayer.GetNegativeButtonDown(NavigateVerticalActionId)) {
                        questionIndex++;
                        if (questionIndex > questions.Length - 1) {
                            questionIndex = 0;
                        }
                    } else if (replayer.GetButtonDown(NavigateVerticalActionId)) {
                        questionIndex--;
                        if (questionIndex < 0) {
                            questionIndex = questions.Length - 1;
                        }
                    }

                    // Rebuilt every frame, so the marker follows navigation at once.
                    UpdateText();

                    if (talkTextBackgroundNamePanelEdge.enabled && AreQuestionsVisible()) {
                        // Each time the counter passes the duration, the target flips.
                        // nextPanelEdgeColor starts at the default all-zero color, so the first
                        // flip picks the start color. After that it alternates with a transparent
                        // copy of it.
                        if (panelEdgeColorCounter > PanelEdgeColorFadeDuration) {
                            if (nextPanelEdgeColor == startPanelEdgeColor) {
                                nextPanelEdgeColor.a = 0;
                            } else {
                                nextPanelEdgeColor = startPanelEdgeColor;
                            }

                            panelEdgeColorCounter = 0;
                        }

                        // At 60 fps, t is about 0.167, so each frame covers roughly a sixth of the
                        // remaining gap, which eases the color toward its target.
                        talkTextBackgroundNamePanelEdge.color = Color.Lerp(talkTextBackgroundNamePanelEdge.color,
                            nextPanelEdgeColor,
                            Time.deltaTime * PanelEdgeColorSpeedModifier);

                        panelEdgeColorCounter += Time.deltaTime;
                    }
                }
            }
        } else if (IsEnabled()) {
            // The participant was deactivated elsewhere while the text was still shown, so close
            // everything.
            Hide();
        }
    }

    public void SetActiveQuestionIndex(int index) {
        activeQuestionIndex = index;
    }

    /// <summary>
    /// Builds the same list as UpdateText. The irq match and the important flag choose branches
    /// that emit the same yellow markup.
    /// </summary>
    public void UpdateSelectionText(InteractiveRobotQuestion irq) {
        if (questions != null && questions.Length > 0) {

            var sb = new StringBuilder();
            var count = 0;
            // count only advances for non-null entries, so questionIndex counts visible rows. For
            // example, [A, null, B] with index 1 marks B.
            foreach (var q in questions) {
                if (q != null) {
                    if (q.horizontalRuleAbove) {
                        // A TextMeshPro rule at 75% line height: a strikethrough runs to an
                        // invisible dash placed at 94% width.
                        sb.Append("<line-height=75%><s>      <pos=94%><color=white><alpha=#00>-</color></s></line-height>\n");
                    }

                    if (questionIndex == count) {
                        // The selected row gets a red ">" marker. Other rows get two spaces.
                        sb.Append("<color=red><alpha=#FF>></color>");
                    } else {
                        sb.Append("  ");
                    }

                    var color = "yellow";
                    if (q == irq) {
                        if (q.important) {
                            sb.Append("<indent=3%><color=" + color + ">");
                            sb.Append(q.question);
                            sb.Append("</color></indent>");
                        } else {
                            sb.Append("<indent=3%><color=" + color +
                                ">");
                            sb.Append(q.question);
                            sb.Append("</color></indent>");
                        }
                    } else {
                        sb.Append("<indent=3%><color=" + color +
                            ">");
                        sb.Append(q.question);
                        sb.Append("</color></indent>");
                    }

                    sb.Append("\n");

                    if (q.horizontalRuleBelow) {
                        sb.Append("<line-height=75%><s>      <pos=94%><color=white><alpha=#00>-</color></s></line-height>\n");
                    }

                    count++;
                }
            }

            TalkText.text = sb.ToString();
        } else {
            // With no questions, the text becomes a single space.
            TalkText.text = " ";
        }

        // Refreshes textInfo so line counts match the new text in the same frame.
        TalkText.ForceMeshUpdate();
    }
    
    /// <summary>
    /// Called from Show and on every active frame of Update. It holds the selection state only
    /// through questionIndex.
    /// </summary>
    public void UpdateText() {
        if (questions != null && questions.Length > 0) {

            var sb = new StringBuilder();
            var count = 0;
            foreach (var q in questions) {
                if (q != null) {
                    if (q.horizontalRuleAbove) {
                        sb.Append("<line-height=75%><s>      <pos=94%><color=white><alpha=#00>-</color></s></line-height>\n");
                    }

                    // Uses the same visible-row counting as UpdateSelectionText.
                    if (questionIndex == count) {
                        sb.Append("<color=red><alpha=#FF>></color>");
                    } else {
                        sb.Append("  ");
                    }

                    var color = "yellow";
                    if (q.important) {
                        sb.Append("<indent=3%><color=" + color + ">");
                        sb.Append(q.question);
                        sb.Append("</color></indent>");
                    } else {
                        sb.Append("<indent=3%><color=" + color +
                            ">");
                        sb.Append(q.question);
                        sb.Append("</color></indent>");
                    }

                    sb.Append("\n");

                    if (q.horizontalRuleBelow) {
                        sb.Append("<line-height=75%><s>      <pos=94%><color=white><alpha=#00>-</color></s></line-height>\n");
                    }

                    count++;
                }
            }

            TalkText.text = sb.ToString();
        } else {
            TalkText.text = " ";
        }

        // Keeps GetTalkTextBackgroundHeight accurate right after the text changes.
        TalkText.ForceMeshUpdate();
    }
}
