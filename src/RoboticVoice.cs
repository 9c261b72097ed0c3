/*
 * Loads the Central AI's spoken statements and plays them through the player's helmet HUD.
 * LoadFromJSON builds a static table of RobotSpeechData keyed by statement key, taking each
 * subtitle in the current JSONManager language, then LoadAudioClips attaches the matching clip
 * from Resources. PlaySpeech looks up an entry and starts a PlayAudio coroutine, which waits for
 * the audio source, shows a subtitle, ducks music and schedules a player vocal reaction.
 * ShowSubtitle and ShowStatement put timed text on the HUD, and Update hides it when its time runs
 * out or the menu opens. DoAwake registers the listeners, and SetPlayerHelmet must run before any
 * show or hide method because it resolves every UI reference.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

/// <summary>
/// A MonoBehaviour on the player helmet side that owns subtitle, answer and full-screen text for
/// the Central AI voice.
/// </summary>
[Serializable]
public class RoboticVoice : MonoBehaviour
{
	/// <summary>
	/// Resolved in SetPlayerHelmet; IsConfigured treats a non-null value here as the sign that
	/// setup has run.
	/// </summary>
	private TextMeshProUGUI SubtitleText
	{
		get;
		set;
	}

	private TextMeshProUGUI AnswerText
	{
		get;
		set;
	}

	private TextMeshProUGUI FullScreenText
	{
		get;
		set;
	}

	private Image fullScreenTextBackground
	{
		get;
		set;
	}

	private TextMeshProUGUI AnswerTextInstruction
	{
		get;
		set;
	}

	private Transform _transform
	{
		get;
		set;
	}

	private JSONManager jsonManager
	{
		get;
		set;
	}

	private Transform subtitleTextTransform
	{
		get;
		set;
	}

	private PlayerHelmet playerHelmet
	{
		get;
		set;
	}

	private GameDataManager gameDataManager
	{
		get;
		set;
	}

	private GameMusicManager gameMusicManager
	{
		get;
		set;
	}

	private PlayerAudio playerAudio
	{
		get;
		set;
	}

	private PlayerImageEffects playerImageEffects
	{
		get;
		set;
	}

	private PlayerVocalAudio playerVocalAudio
	{
		get;
		set;
	}

	private GameTask gameTask
	{
		get;
		set;
	}

	private PlayerManager playerManager
	{
		get;
		set;
	}

	private Image subtitleTextBackground
	{
		get;
		set;
	}

	private PlayerTalk playerTalk
	{
		get;
		set;
	}

	/// <summary>
	/// Cleared in OnDestroy; the parameter of LoadFromJSON with the same name hides this field
	/// inside that method.
	/// </summary>
	[NonSerialized]
	private static JSONNode jsonData;

	/// <summary>
	/// Given a back-reference to this component in DoAwake and registered with the InputHandler
	/// there.
	/// </summary>
	private RoboticVoiceControllerDetectionListener roboticVoiceControllerDetectionListener;

	/// <summary>
	/// Registered with the JSONManager in DoAwake, with its roboticVoice field pointing back to
	/// this component.
	/// </summary>
	private RoboticVoiceJSON roboticVoiceJSON;

	private GameObject subtitleGameObject;

	private GameObject fullScreenGameObject;

	private GameObject answerGameObject;

	private Image answerTextGradient;

	private RectTransform answerTextGradientRectTransform;

	/// <summary>
	/// Captured in SetPlayerHelmet from the gradient's size as found in the scene.
	/// </summary>
	private Vector2 answerTextGradientDefaultSizeDelta;

	private Image fullScreenUpGradient;

	private Image fullScreenDownGradient;

	private RectTransform fullScreenUpGradientRect;

	private RectTransform fullScreenDownGradientRect;

	/// <summary>
	/// True only when SetPlayerHelmet found a PlayerManager on the player root; Update checks it
	/// before calling IsMenuVisible.
	/// </summary>
	private bool hasPlayerManager;

	/// <summary>
	/// Subtitle timer: Update hides the subtitle once Time.time minus the start reaches the length,
	/// e.g. start 10 and length 3 hide it on the first frame at or after 13.
	/// </summary>
	private bool showingSubtitles;

	private float currentSubtitleTime;

	private float currentSubtitleLength;

	/// <summary>
	/// Answer timer, checked by Update the same way as the subtitle timer.
	/// </summary>
	private float currentAnswerTime;

	private float currentAnswerLength;

	private bool showingAnswer;

	/// <summary>
	/// Phrases that ShowStatement wraps in a violet colour tag wherever they occur in a statement.
	/// </summary>
	private string[] importantPhrases;

	/// <summary>
	/// Length and start time of the last clip; IsPlayingAudio compares them with Time.time rather
	/// than asking the AudioSource.
	/// </summary>
	private float currentClipLength;

	private float currentClipPlayTime;

	/// <summary>
	/// Static, so every RoboticVoice instance shares one table, and OnDestroy on any instance
	/// empties it for all of them.
	/// </summary>
	[NonSerialized]
	private static System.Collections.Generic.Dictionary<string, RobotSpeechData> robotSpeech = new System.Collections.Generic.Dictionary<string, RobotSpeechData>();

	/// <summary>
	/// Set only by the array overload of PlaySpeech and cleared by Reset.
	/// </summary>
	private string currentAudioClipFilename;

	/// <summary>
	/// Runs when Unity creates the component, so the helpers exist before DoAwake wires them up.
	/// </summary>
	public RoboticVoice()
	{
		roboticVoiceControllerDetectionListener = new RoboticVoiceControllerDetectionListener();
		roboticVoiceJSON = new RoboticVoiceJSON();
		importantPhrases = new string[4]
		{
			"eight code fragments",
			"Secure Terminals",
			"Quadrant 7 and 8",
			"Q8 Lab"
		};
	}

	/// <summary>
	/// Clears only the recorded filename. Unity also sends a message of this name in the editor
	/// when the component is reset.
	/// </summary>
	public virtual void Reset()
	{
		currentAudioClipFilename = null;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown phrase; the clip stays null until LoadAudioClips
	/// has filled it in.
	/// </summary>
	public virtual AudioClip GetAudioClip(string phraseName)
	{
		RobotSpeechData robotSpeechData = robotSpeech[phraseName];
		return robotSpeechData.speech;
	}

	public virtual string GetText(string phraseName)
	{
		RobotSpeechData robotSpeechData = robotSpeech[phraseName];
		return robotSpeechData.subtitle;
	}

	/// <summary>
	/// Empties the shared table, so the next LoadFromJSON creates every entry again with the
	/// default actor.
	/// </summary>
	public virtual void ResetJSON()
	{
		robotSpeech.Clear();
	}

	public virtual void OnDestroy()
	{
		jsonData = null;
		robotSpeech.Clear();
	}

	/// <summary>
	/// Not Unity's Awake, so another caller must invoke it. It needs objects tagged GameDataManager
	/// and RewiredInputManager that carry JSONManager and InputHandler.
	/// </summary>
	public virtual void DoAwake()
	{
		_transform = ((Component)this).transform;
		gameDataManager = GameDataManager.GetInstance();
		gameTask = (GameTask)((Component)gameDataManager.GetTransform()).GetComponent(typeof(GameTask));
		jsonManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
		roboticVoiceJSON.roboticVoice = this;
		jsonManager.AddJSONListener(roboticVoiceJSON);
		roboticVoiceControllerDetectionListener.roboticVoice = this;
		InputHandler inputHandler = (InputHandler)GameObject.FindWithTag("RewiredInputManager").GetComponent(typeof(InputHandler));
		inputHandler.AddControllerDetectionListener(roboticVoiceControllerDetectionListener);
		((MonoBehaviour)this).StartCoroutine(WaitToUpdateInstructionText());
	}

	/// <summary>
	/// Clears the answer instruction text one second after DoAwake; UpdateInstructionTexts
	/// null-checks the field, so this is harmless if SetPlayerHelmet has not run yet.
	/// </summary>
	public virtual IEnumerator WaitToUpdateInstructionText()
	{
		yield return (object)new WaitForSeconds(1f);
		UpdateInstructionTexts(false);
	}

	/// <summary>
	/// Looks for HUDCanvas under the HelmetHUD sibling of the helmet and falls back to scene-wide
	/// searches by name. It then collects the text, background and gradient references, hides
	/// everything, and finds the player components three levels above the helmet.
	/// </summary>
	public virtual void SetPlayerHelmet(PlayerHelmet helmet)
	{
		Transform transform = ((Component)helmet).transform.parent.Find("HelmetHUD");
		Transform transform2 = transform.Find("HUDCanvas");
		if ((bool)transform2)
		{
			subtitleGameObject = ((Component)transform2.Find("SubtitleText")).gameObject;
			answerGameObject = ((Component)transform2.Find("PlayerTalkPanel/QuestionPanel/Answer Text")).gameObject;
			answerTextGradient = (Image)((Component)transform2.Find("Answer Text Gradient")).GetComponent(typeof(Image));
			answerTextGradientRectTransform = (RectTransform)((Component)((Component)answerTextGradient).transform).GetComponent(typeof(RectTransform));
			fullScreenGameObject = ((Component)transform2.Find("FullScreenText")).gameObject;
		}
		// When HUDCanvas is missing, the subtitle and full-screen objects are both taken from
		// global searches.
		if (!subtitleGameObject)
		{
			subtitleGameObject = GameObject.Find("SubtitleText").gameObject;
			fullScreenGameObject = GameObject.Find("FullScreenText").gameObject;
		}
		if (!answerGameObject)
		{
			answerGameObject = GameObject.Find("PlayerTalkPanel/QuestionPanel/Answer Text").gameObject;
			answerTextGradient = (Image)GameObject.Find("Answer Text Gradient").GetComponent(typeof(Image));
			answerTextGradientRectTransform = (RectTransform)((Component)((Component)answerTextGradient).transform).GetComponent(typeof(RectTransform));
		}
		// Read after either lookup path, so one of them must have set the gradient's
		// RectTransform.
		answerTextGradientDefaultSizeDelta = answerTextGradientRectTransform.sizeDelta;
		SubtitleText = (TextMeshProUGUI)subtitleGameObject.GetComponent(typeof(TextMeshProUGUI));
		FullScreenText = (TextMeshProUGUI)fullScreenGameObject.GetComponent(typeof(TextMeshProUGUI));
		fullScreenTextBackground = (Image)((Component)fullScreenGameObject.transform.parent.Find("FullScreenTextBackground")).GetComponent(typeof(Image));
		subtitleTextBackground = (Image)((Component)((TMP_Text)SubtitleText).transform.parent.Find("SubtitleTextBackground")).GetComponent(typeof(Image));
		fullScreenUpGradientRect = (RectTransform)((Component)fullScreenGameObject.transform.Find("UpGradient")).GetComponent(typeof(RectTransform));
		fullScreenDownGradientRect = (RectTransform)((Component)fullScreenGameObject.transform.Find("DownGradient")).GetComponent(typeof(RectTransform));
		// Collapses both full-screen gradients to zero width so ShowFullScreenText can grow them
		// to 0.75.
		float x2 = 0f;
		Vector3 localScale = ((Transform)fullScreenUpGradientRect).localScale;
		localScale.x = x2;
		((Transform)fullScreenUpGradientRect).localScale = localScale;
		float x3 = 0f;
		Vector3 localScale2 = ((Transform)fullScreenDownGradientRect).localScale;
		localScale2.x = x3;
		((Transform)fullScreenDownGradientRect).localScale = localScale2;
		fullScreenUpGradient = (Image)((Component)fullScreenUpGradientRect).GetComponent(typeof(Image));
		fullScreenDownGradient = (Image)((Component)fullScreenDownGradientRect).GetComponent(typeof(Image));
		((Behaviour)FullScreenText).enabled = false;
		((Behaviour)fullScreenUpGradient).enabled = false;
		((Behaviour)fullScreenDownGradient).enabled = false;
		((Behaviour)fullScreenTextBackground).enabled = false;
		subtitleTextTransform = (Transform)((Component)SubtitleText).GetComponent(typeof(Transform));
		AnswerText = (TextMeshProUGUI)answerGameObject.GetComponent(typeof(TextMeshProUGUI));
		((TMP_Text)AnswerText).text = string.Empty;
		((Behaviour)AnswerText).enabled = false;
		((Behaviour)answerTextGradient).enabled = false;
		// Rebuilds the text mesh at once so the emptied answer is not drawn until the next canvas
		// rebuild.
		AnswerText.ForceMeshUpdate();
		AnswerTextInstruction = (TextMeshProUGUI)((Component)((TMP_Text)AnswerText).transform.Find("AnswerTextInstruction")).GetComponent(typeof(TextMeshProUGUI));
		((Behaviour)AnswerTextInstruction).enabled = false;
		// playerImageEffects is not assigned until further down, so on a first call HideSubtitles
		// skips its image-effect call.
		HideSubtitles();
		playerHelmet = helmet;
		gameMusicManager = (GameMusicManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(GameMusicManager));
		// Three parents above the helmet is the player root that holds PlayerTalk, PlayerAudio,
		// PlayerManager and the named child objects.
		Transform transform3 = ((Component)playerHelmet).transform.parent.parent.parent;
		playerTalk = (PlayerTalk)((Component)transform3).GetComponent(typeof(PlayerTalk));
		playerAudio = (PlayerAudio)((Component)transform3).GetComponent(typeof(PlayerAudio));
		playerImageEffects = (PlayerImageEffects)((Component)transform3.Find("PlayerAttributesFeedback")).GetComponent(typeof(PlayerImageEffects));
		playerVocalAudio = (PlayerVocalAudio)((Component)transform3.Find("PlayerVocals")).GetComponent(typeof(PlayerVocalAudio));
		playerManager = (PlayerManager)((Component)transform3).GetComponent(typeof(PlayerManager));
		if ((bool)playerManager)
		{
			hasPlayerManager = true;
		}
	}

	/// <summary>
	/// Loads Resources "Audio/Dialogue/CentralAI/" plus each entry's key. The first missing clip
	/// throws a UnityException, and entries later in the table keep no clip.
	/// </summary>
	public virtual void LoadAudioClips()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(robotSpeech.Values);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is RobotSpeechData))
			{
				current = Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(RobotSpeechData));
			}
			RobotSpeechData robotSpeechData = (RobotSpeechData)current;
			AudioClip audioClip = Resources.Load(Boo.Lang.Runtime.RuntimeServices.op_Addition("Audio/Dialogue/CentralAI/", robotSpeechData.key)) as AudioClip;
			UnityRuntimeServices.Update(enumerator, (object)robotSpeechData);
			if (!audioClip)
			{
				throw new UnityException(Boo.Lang.Runtime.RuntimeServices.op_Addition("Not Found: Audio/Dialogue/CentralAI/", robotSpeechData.key));
			}
			robotSpeechData.speech = audioClip;
			UnityRuntimeServices.Update(enumerator, (object)robotSpeechData);
		}
	}

	/// <summary>
	/// Reads the object at CentralAI.statements and takes each entry's text for
	/// JSONManager.language. For example {"CentralAI":{"statements":{"k1":{"en":"Hello"}}}} with
	/// language "en" gives entry k1 with subtitle "Hello", actor "Central AI" and key "k1".
	/// </summary>
	public virtual void LoadFromJSON(JSONNode jsonData)
	{
		JSONNode jSONNode = jsonData["CentralAI"]["statements"];
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(jSONNode.Keys);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			string text;
			if (!(current is string))
			{
				object obj = current;
				text = (string)Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(string));
			}
			else
			{
				object obj2 = current;
				text = (string)obj2;
			}
			string key = text;
			RobotSpeechData robotSpeechData = null;
			// An existing entry keeps its actor, key and clip; only its subtitle is replaced, so a
			// language change reuses the same records.
			if (robotSpeech.ContainsKey(key))
			{
				robotSpeechData = robotSpeech[key];
				UnityRuntimeServices.Update(enumerator, (object)key);
				robotSpeechData.subtitle = (string)jSONNode[key][JSONManager.language];
				UnityRuntimeServices.Update(enumerator, (object)key);
			}
			else
			{
				robotSpeechData = new RobotSpeechData();
				robotSpeechData.actor = "Central AI";
				robotSpeechData.subtitle = (string)jSONNode[key][JSONManager.language];
				UnityRuntimeServices.Update(enumerator, (object)key);
				robotSpeechData.key = key;
				UnityRuntimeServices.Update(enumerator, (object)key);
				robotSpeech.Add(key, robotSpeechData);
				UnityRuntimeServices.Update(enumerator, (object)key);
			}
		}
		// Reloads clips for every entry, including entries that already had one.
		LoadAudioClips();
	}

	/// <summary>
	/// Runs every frame. Lapsed timers hide their text, and a visible menu hides both subtitle and
	/// answer regardless of time left.
	/// </summary>
	public virtual void Update()
	{
		if (showingSubtitles && !(Time.time - currentSubtitleTime < currentSubtitleLength))
		{
			HideSubtitles();
		}
		if (showingAnswer && !(Time.time - currentAnswerTime < currentAnswerLength))
		{
			HideAnswer();
		}
		if (hasPlayerManager && playerManager.IsMenuVisible())
		{
			if (HasSubtitles())
			{
				HideSubtitles();
			}
			if (IsAnswering())
			{
				HideAnswer();
			}
		}
	}

	/// <summary>
	/// Eases the x scale from its current value to targetVal using smootherstep 6t⁵−15t⁴+10t³. At a
	/// quarter of the duration the factor is about 0.10, and at half it is 0.5. Mathf.Lerp clamps
	/// the last overshooting step onto targetVal. A zero duration never enters the loop, so the
	/// scale stays unchanged.
	/// </summary>
	public virtual IEnumerator AdjustXScale(RectTransform rt, float targetVal, float duration)
	{
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = (float)0;
		float start = ((Transform)rt).localScale.x;
		float end = targetVal;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			float num2 = Mathf.Lerp(start, end, amount);
			Vector3 localScale = ((Transform)rt).localScale;
			localScale.x = num2;
			((Transform)rt).localScale = localScale;
			yield return null;
		}
	}

	/// <summary>
	/// Fades the text, background and gradients in over 0.5 s, holds, then fades them out over 0.5
	/// s and disables them. A duration of 3 gives 0.5 in, 2.3 held and 0.5 out, or 3.3 s in total.
	/// A duration below 0.7 gives a non-positive hold.
	/// </summary>
	public virtual IEnumerator ShowFullScreenText(string text, float duration)
	{
		Color transparent = Color.yellow;
		transparent.a = (float)0;
		Color full = Color.yellow;
		full.a = 0.75f;
		Color almostfull = Color.white;
		almostfull.a = 0.4f;
		Color background = Color.black;
		background.a = 0.7f;
		((TMP_Text)FullScreenText).color = transparent;
		((Behaviour)FullScreenText).enabled = true;
		((TMP_Text)FullScreenText).text = text;
		((Behaviour)fullScreenTextBackground).enabled = true;
		((Behaviour)fullScreenUpGradient).enabled = true;
		((Behaviour)fullScreenDownGradient).enabled = true;
		((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(fullScreenTextBackground, transparent, background, 0.5f));
		((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(fullScreenUpGradient, transparent, almostfull, 0.5f));
		((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(fullScreenDownGradient, transparent, almostfull, 0.5f));
		((MonoBehaviour)this).StartCoroutine(AdjustXScale(fullScreenUpGradientRect, 0.75f, 0.5f));
		((MonoBehaviour)this).StartCoroutine(AdjustXScale(fullScreenDownGradientRect, 0.75f, 0.5f));
		// Only the text fade is awaited; the other fades and scales run alongside it with the same
		// 0.5 s length.
		yield return (object)((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(FullScreenText, transparent, full, 0.5f));
		// The sound effect starts once the text is fully faded in.
		playerAudio.PlayFullScreenTextSoundFX();
		yield return (object)new WaitForSeconds(duration - 0.7f);
		((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(fullScreenUpGradient, almostfull, transparent, 0.5f));
		((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(fullScreenDownGradient, almostfull, transparent, 0.5f));
		((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(fullScreenTextBackground, background, transparent, 0.5f));
		((MonoBehaviour)this).StartCoroutine(AdjustXScale(fullScreenUpGradientRect, 0f, 0.5f));
		((MonoBehaviour)this).StartCoroutine(AdjustXScale(fullScreenDownGradientRect, 0f, 0.5f));
		yield return (object)((MonoBehaviour)this).StartCoroutine(UIUtility.ChangeColor(FullScreenText, full, transparent, 0.5f));
		((TMP_Text)FullScreenText).text = string.Empty;
		((Behaviour)FullScreenText).enabled = false;
		((Behaviour)fullScreenUpGradient).enabled = false;
		((Behaviour)fullScreenDownGradient).enabled = false;
		((Behaviour)fullScreenTextBackground).enabled = false;
	}

	/// <summary>
	/// Deactivates the whole subtitle object and clears its text so HasSubtitles reports false
	/// afterwards.
	/// </summary>
	public virtual void HideSubtitles()
	{
		subtitleGameObject.SetActive(false);
		((TMP_Text)SubtitleText).text = string.Empty;
		((Behaviour)SubtitleText).enabled = false;
		showingSubtitles = false;
		((Behaviour)subtitleTextBackground).enabled = false;
		if ((bool)playerImageEffects)
		{
			playerImageEffects.HandleSubtitles(false);
		}
	}

	/// <summary>
	/// Reads the enabled flag of AnswerText rather than showingAnswer; ShowStatement and HideAnswer
	/// set both together.
	/// </summary>
	public virtual bool IsAnswering()
	{
		return ((Behaviour)AnswerText).enabled;
	}

	public virtual void HideAnswer()
	{
		answerGameObject.SetActive(false);
		((Behaviour)answerTextGradient).enabled = false;
		((TMP_Text)AnswerText).text = string.Empty;
		((Behaviour)AnswerText).enabled = false;
		((Behaviour)AnswerTextInstruction).enabled = false;
		AnswerText.ForceMeshUpdate();
		showingAnswer = false;
	}

	/// <summary>
	/// False until SetPlayerHelmet has assigned SubtitleText.
	/// </summary>
	public virtual bool IsConfigured()
	{
		return SubtitleText != null;
	}

	public virtual bool HasSubtitles()
	{
		bool flag = IsConfigured();
		if (flag)
		{
			flag = ((Behaviour)SubtitleText).enabled;
		}
		return flag;
	}

	public virtual string GetSubtitleText()
	{
		return ((TMP_Text)SubtitleText).text;
	}

	public virtual Transform GetSubtitleTextTransform()
	{
		return subtitleTextTransform;
	}

	/// <summary>
	/// Does nothing while PlayerTalk is showing. Otherwise it starts the subtitle timer and shows
	/// the actor in orange above the subtitle in yellow.
	/// </summary>
	public virtual void ShowSubtitle(string subtitle, float duration, string actor)
	{
		if (!playerTalk.IsShowing())
		{
			showingSubtitles = true;
			currentSubtitleLength = duration;
			currentSubtitleTime = Time.time;
			// A subtitle containing the Edna marker is shown under the actor "Edna", and the
			// marker padded with spaces is removed from the text.
			if (subtitle.Contains("[Edna voice]"))
			{
				actor = "Edna";
				subtitle = subtitle.Replace(" [Edna voice] ", string.Empty);
			}
			UpdateInstructionTexts(false);
			subtitleGameObject.SetActive(true);
			System.Text.StringBuilder stringBuilder = StringUtility.GetStringBuilder("<color=orange>", actor, "</color>\n<color=yellow>", subtitle, "</color>");
			((TMP_Text)SubtitleText).text = stringBuilder.ToString();
			((Behaviour)SubtitleText).enabled = true;
			((Behaviour)subtitleTextBackground).enabled = true;
			playerImageEffects.HandleSubtitles(true);
		}
	}

	/// <summary>
	/// Shows the subtitle as given, with no actor line.
	/// </summary>
	public virtual void ShowSubtitle(string subtitle, float duration)
	{
		if (!playerTalk.IsShowing())
		{
			showingSubtitles = true;
			currentSubtitleLength = duration;
			currentSubtitleTime = Time.time;
			UpdateInstructionTexts(false);
			subtitleGameObject.SetActive(true);
			((TMP_Text)SubtitleText).text = subtitle;
			((Behaviour)SubtitleText).enabled = true;
			((Behaviour)subtitleTextBackground).enabled = true;
		}
		playerImageEffects.HandleSubtitles(true);
	}

	/// <summary>
	/// Shows nothing when the localization setting is "none". The subtitle stays 1.1 s longer than
	/// the clip, so a 4 s clip keeps it for 5.1 s. The clip must already be loaded.
	/// </summary>
	public virtual void ShowSubtitle(RobotSpeechData robotData)
	{
		if (DoShowSubtitles())
		{
			if (!string.IsNullOrEmpty(robotData.actor))
			{
				ShowSubtitle(robotData.subtitle, robotData.speech.length + 1.1f, robotData.actor);
			}
			else
			{
				ShowSubtitle(robotData.subtitle, robotData.speech.length + 1.1f);
			}
		}
	}

	/// <summary>
	/// With false, clears the instruction text; the null check allows calls before SetPlayerHelmet.
	/// </summary>
	public virtual void UpdateInstructionTexts(bool showSkipInstruction)
	{
		if (showSkipInstruction)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			if ((bool)AnswerTextInstruction)
			{
				((TMP_Text)AnswerTextInstruction).text = stringBuilder.ToString();
			}
		}
		else if ((bool)AnswerTextInstruction)
		{
			((TMP_Text)AnswerTextInstruction).text = string.Empty;
		}
	}

	public virtual bool IsShowingAnswer()
	{
		return showingAnswer;
	}

	/// <summary>
	/// A 0.1 s length makes Update hide the answer on the first frame after 0.1 s have passed since
	/// it was shown, which is usually the next frame.
	/// </summary>
	public virtual void ResetCurrentAnswerLength()
	{
		currentAnswerLength = 0.1f;
	}

	/// <summary>
	/// Unlike ShowSubtitle, the answer stays exactly as long as the clip, with no extra time.
	/// </summary>
	public virtual void ShowStatement(RobotSpeechData robotData)
	{
		Debug.Log((object)Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("RoboticVoice: showing statement for [", (object)robotData.speech), "] and subtitle ["), robotData.subtitle), "]"));
		ShowStatement(robotData.subtitle, robotData.speech.length, robotData.actor, robotData.showSkipInstruction);
	}

	/// <summary>
	/// Starts the answer timer and writes an optional orange "actor: " prefix, then the statement
	/// in yellow. Each important phrase is wrapped in violet wherever it occurs, e.g. "Find the
	/// eight code fragments" gets "eight code fragments" wrapped in a #EE82EE tag.
	/// </summary>
	public virtual void ShowStatement(string subtitle, float duration, string actor, bool showSkipInstruction)
	{
		Debug.Log((object)Boo.Lang.Runtime.RuntimeServices.op_Addition("RoboticVoice: showing statement ", subtitle));
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		showingAnswer = true;
		currentAnswerLength = duration;
		currentAnswerTime = Time.time;
		if (!string.IsNullOrEmpty(actor))
		{
			stringBuilder.Append("<color=orange>");
			stringBuilder.Append(actor);
			stringBuilder.Append("</color>");
			stringBuilder.Append(": ");
		}
		string[] array = importantPhrases;
		int i = 0;
		for (int num = array.Length; i < num; i++)
		{
			if (subtitle.Contains(array[i]))
			{
				System.Text.StringBuilder stringBuilder2 = new System.Text.StringBuilder();
				stringBuilder2.Append("<color=#EE82EE>");
				stringBuilder2.Append(array[i]);
				stringBuilder2.Append("</color>");
				subtitle = subtitle.Replace(array[i], stringBuilder2.ToString());
			}
		}
		stringBuilder.Append("<color=yellow>");
		stringBuilder.Append(subtitle);
		stringBuilder.Append("</color>");
		// Instruction text is set before the answer object is switched on.
		UpdateInstructionTexts(showSkipInstruction);
		((TMP_Text)AnswerText).text = stringBuilder.ToString();
		((Behaviour)AnswerText).enabled = true;
		answerGameObject.SetActive(true);
		AnswerText.ForceMeshUpdate();
		((Behaviour)answerTextGradient).enabled = true;
		((Behaviour)AnswerTextInstruction).enabled = true;
	}

	/// <summary>
	/// Waits the given time plus a random 2.5–3.25 s, so after a 4 s clip the vocal plays 6.5–7.25
	/// s later.
	/// </summary>
	public virtual IEnumerator HandlePlayerVocalAudioType(float wait, PlayerVocalAudioType pvat)
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(2.5f, 3.25f) + wait);
		playerVocalAudio.PlayVocalAudioType(pvat);
	}

	/// <summary>
	/// False before any clip has played, since both values start at zero.
	/// </summary>
	public virtual bool IsPlayingAudio()
	{
		return Time.time - currentClipPlayTime < currentClipLength;
	}

	/// <summary>
	/// Uses the first enabled source and does nothing if none is enabled, though the clip length is
	/// already recorded by then. After WaitUntilPlayed for that source, it shows the subtitle,
	/// ducks music and schedules the vocal reaction before the clip starts.
	/// </summary>
	private IEnumerator PlayAudio(RobotSpeechData clip, AudioSource[] audioSources, bool showSubtitles)
	{
		AudioSource foundAudioSource = null;
		if (audioSources != null && audioSources.Length > 0)
		{
			currentClipLength = clip.speech.length;
			int num = 0;
			AudioSource[] array = audioSources;
			int length = array.Length;
			while (num < length)
			{
				AudioSource audioSource = array[num];
				if (((Behaviour)audioSource).enabled)
				{
					foundAudioSource = audioSource;
					break;
				}
				num++;
			}
			if ((bool)foundAudioSource)
			{
				yield return (object)((MonoBehaviour)this).StartCoroutine(AudioManager.WaitUntilPlayed(foundAudioSource));
				// The clip named "LabAlarm" gets no subtitle and no music ducking.
				if (showSubtitles && clip.speech.name != "LabAlarm")
				{
					ShowSubtitle(clip);
				}
				if ((bool)gameMusicManager && clip.speech.name != "LabAlarm")
				{
					gameMusicManager.DuckMusic(currentClipLength);
				}
				if (clip.playerVocalAudioType != PlayerVocalAudioType.None)
				{
					((MonoBehaviour)this).StartCoroutine(HandlePlayerVocalAudioType(currentClipLength, clip.playerVocalAudioType));
				}
				currentClipPlayTime = Time.time;
				// A source that is still playing is stopped, and one frame passes before the new
				// clip is assigned.
				if (foundAudioSource.isPlaying)
				{
					foundAudioSource.Stop();
					yield return null;
				}
				foundAudioSource.clip = clip.speech;
				// Volume has a floor of 0.5: 0.2 becomes 0.5, while 0.8 is left unchanged.
				foundAudioSource.volume = Mathf.Max(0.5f, foundAudioSource.volume);
				foundAudioSource.Play();
			}
		}
	}

	/// <summary>
	/// Waits on the source first. Only an enabled source plays the clip, but subtitle, ducking,
	/// vocal reaction and timing happen either way.
	/// </summary>
	private IEnumerator PlayAudio(RobotSpeechData clip, AudioSource audioSource, bool showSubtitles)
	{
		if ((bool)audioSource)
		{
			yield return (object)((MonoBehaviour)this).StartCoroutine(AudioManager.WaitUntilPlayed(audioSource));
			currentClipLength = clip.speech.length;
			if (((Behaviour)audioSource).enabled)
			{
				audioSource.clip = clip.speech;
				audioSource.volume = Mathf.Max(0.5f, audioSource.volume);
				audioSource.Play();
			}
			if (showSubtitles && clip.speech.name != "LabAlarm")
			{
				ShowSubtitle(clip);
			}
			if ((bool)gameMusicManager && clip.speech.name != "LabAlarm")
			{
				gameMusicManager.DuckMusic(currentClipLength);
			}
			if (clip.playerVocalAudioType != PlayerVocalAudioType.None)
			{
				((MonoBehaviour)this).StartCoroutine(HandlePlayerVocalAudioType(currentClipLength, clip.playerVocalAudioType));
			}
			currentClipPlayTime = Time.time;
		}
	}

	/// <summary>
	/// Localization defaults to "en"; only the value "none" turns subtitles off.
	/// </summary>
	public virtual bool DoShowSubtitles()
	{
		string gameSettings = gameDataManager.GetGameSettings("settings_localization", "en");
		return gameSettings != "none";
	}

	/// <summary>
	/// Logs the missing name, then rethrows the lookup exception to the caller.
	/// </summary>
	public virtual RobotSpeechData GetRobotSpeechData(string audioClipName)
	{
		try
		{
			return robotSpeech[audioClipName];
		}
		catch (Exception ex)
		{
			Debug.Log((object)Boo.Lang.Runtime.RuntimeServices.op_Addition("RoboticVoie: missing robot speech data for audio clip ", audioClipName));
			throw ex;
		}
	}

	/// <summary>
	/// Plays without subtitles.
	/// </summary>
	public virtual void PlaySpeech(string filename, AudioSource[] audioSources)
	{
		PlaySpeech(filename, audioSources, false);
	}

	public virtual void PlaySpeech(string filename, AudioSource audioSource)
	{
		PlaySpeech(filename, audioSource, false);
	}

	/// <summary>
	/// Records the filename. An unknown name throws KeyNotFoundException before any coroutine
	/// starts.
	/// </summary>
	public virtual void PlaySpeech(string filename, AudioSource[] audioSources, bool showSubtitles)
	{
		currentAudioClipFilename = filename;
		RobotSpeechData clip = robotSpeech[filename];
		((MonoBehaviour)this).StartCoroutine(PlayAudio(clip, audioSources, showSubtitles));
	}

	/// <summary>
	/// Same lookup as the array version, but it does not record the filename.
	/// </summary>
	public virtual void PlaySpeech(string filename, AudioSource audioSource, bool showSubtitles)
	{
		RobotSpeechData clip = robotSpeech[filename];
		((MonoBehaviour)this).StartCoroutine(PlayAudio(clip, audioSource, showSubtitles));
	}
}
