/*
 * Runs the opening sequence. It fades in a black panel and the music, applies saved or default
 * resolution and quality from PlayerPrefs, and shows a series of quote texts, advancing each time
 * the player confirms. After the quotes it plays an animated title text, glides the introduction
 * camera to a final pose, fades to black and loads the main menu scene asynchronously. Update
 * reads Rewired player 0 each frame; the numSelectionsChosen stage counter and the shared
 * selectionIndex decide whether input drives the resolution list, the quality list or the quotes.
 * The busy, loadingMainMenu and loadingPresaved flags make Update ignore input while a fade or the
 * closing sequence runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Rewired;

/// <summary>
/// Awake needs an AudioSource on this object for the navigate and select clips, and an object
/// tagged RewiredInputManager that carries an InputHandler.
/// </summary>
[System.Serializable]
public class InputDetection : MonoBehaviour
{
	public string MainMenuSceneName = "Introduction";
	public TextMeshProUGUI ResolutionText;
	public TextMeshProUGUI QualityText;
	public TextMeshProUGUI QuoteText;
	public TextMeshProUGUI InstructionText;
	public TextMeshProUGUI QuoteTextOGER;
	public SceneChangeAudio BackgroundMusic;
	public SceneChangeAudio OGERSoundFX;
	/// <summary>
	/// Assigned to OGERSoundFX just before it plays in LoadMainMenu.
	/// </summary>
	public float OGERSoundFXVolume = 0.5f;
	public float OGERTextFadeDuration = 2.7f;
	public AudioClip NavigateSound;
	public AudioClip SelectSound;
	public Image FadePanelImage;
	/// <summary>
	/// Its inspector volume is the level FadeIn rises to; FadeOut takes it from its current volume
	/// back to zero.
	/// </summary>
	public AudioSource FadeSpaceSound;
	public Transform IntroductionCamera;
	/// <summary>
	/// Only its pose at the moment MoveCamera starts is used.
	/// </summary>
	public Transform FinalCameraPosition;
	public float FinalCameraMoveDuration = 5f;
	public AudioClip EndMeterSoundFX;
	/// <summary>
	/// Shown in array order, one at a time. An empty array goes straight to the closing sequence
	/// after ShowQuote's one-second wait.
	/// </summary>
	[TextArea(3,7)]
	public string[] TitleTextDefaults = new string[] {"\"Before humanity knew what to do with the stars... Adventurers and pioneers struggled at the edge of what was possible, as the rest of the world debated its future.\"\n\n<i>Dr. Mars\n2068, Europa</i>"};
	public PowerMeter WaitResetPowerMeter;
	/// <summary>
	/// Set in Start before its first yield, so it is ready by the first Update.
	/// </summary>
	Rewired.Player replayer;
	Transform _transform;
	AudioSource _audioSource;
	InputHandler inputHandler;
	/// <summary>
	/// Static, so it is built once and then shared by every instance and by later scenes. It holds
	/// one entry per distinct width and height.
	/// </summary>
	[NonSerialized] public static Resolution[] Resolutions;
	/// <summary>
	/// Index i is quality level i, which lets ChooseQuality pass selectionIndex straight to
	/// SetQualityLevel.
	/// </summary>
	string[] qualities;
	bool isInitializing = true;
	/// <summary>
	/// Shared by the resolution and quality lists; ChooseQuality resets it to 0.
	/// </summary>
	int selectionIndex;
	/// <summary>
	/// While true, Update ignores all input and the instruction text shows the change-settings
	/// prompt.
	/// </summary>
	bool loadingPresaved;
	bool loadedDefaultMessage;
	/// <summary>
	/// ShowQuote sets this to true for each quote and waits; Update clears it on confirm to move to
	/// the next quote.
	/// </summary>
	bool isLoadingTitleTextDefaults;
	bool isShowingQuote;
	bool skipTitleTexts;
	bool busy;
	/// <summary>
	/// Stage counter: 0 is the resolution list, 1 is the quality list, and 2 or more is the quote
	/// stage.
	/// </summary>
	int numSelectionsChosen;
	bool altKeyDown;
	/// <summary>
	/// Seconds since Update last rebuilt the instruction text.
	/// </summary>
	float instructionCounter;
	bool loaded;
	bool loadingMainMenu;

	public virtual void Awake()
	{
		_transform = transform;
		_audioSource = (AudioSource)_transform.GetComponent(typeof(AudioSource)); 

		GameObject rewiredInputManager = GameObject.FindWithTag("RewiredInputManager");
		Debug.Log(("InputDetection: rewired input manager is [" + rewiredInputManager) + "]");
		
		inputHandler = (InputHandler)rewiredInputManager.GetComponent(typeof(InputHandler));	

		// Each text stays hidden until its stage turns it on.
		ResolutionText.enabled = false;
		QualityText.enabled = false;
		QuoteText.enabled = false;
		QuoteTextOGER.enabled = false;
		InstructionText.text = string.Empty;

		InitializeResolutions();
	}
	
	public static void InitializeResolutions()
	{
		// Only the first call builds the list; later instances reuse it.
		if (Resolutions == null)
		{
			Resolutions = GetResolutions();
		}
	}
	
	static Resolution[] GetResolutions()
	{
		var filteredList = new List<Resolution>();
		var resolutionList = new List<string>();
		
		// If 1920x1080 is listed at two refresh rates, both give the key "1920x1080", so only the
		// first entry is kept. Unity's order is preserved.
		for (int i = 0; i < Screen.resolutions.Length; i++)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Screen.resolutions[i].width);
			sb.Append("x");
			sb.Append(Screen.resolutions[i].height);
			string res = sb.ToString();
			if (!resolutionList.Contains(res))
			{
				resolutionList.Add(res);
				filteredList.Add(Screen.resolutions[i]);
			}
		}

		return filteredList.ToArray();
	}
	
	public virtual IEnumerator FadeIn()
	{
		// Read before the volume is zeroed so the fade can rise back to it.
		var origvolume = BackgroundMusic.GetVolume();
		BackgroundMusic.SetVolume(0);
		BackgroundMusic.PlayAudio();

		float duration = 2.25f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		// The panel goes from opaque black to fully transparent black.
		Color start = Color.black;
		Color end = Color.black;
		end.a = 0;

		float startV = 0;
		// Read before the first frame, which sets the volume to 0.
		float endV = FadeSpaceSound.volume;
		
		// The last frame can push amount past 1, but Lerp clamps t, so the fade always ends
		// exactly at the target values.
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			//ease
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			FadePanelImage.color = Color.Lerp(start, end, amount);
			FadeSpaceSound.volume = Mathf.Lerp(startV, endV, amount);
			BackgroundMusic.SetVolume(Mathf.Lerp(0, origvolume, amount));
			yield return null;
		}
	}
	
	public virtual IEnumerator FadeOut()
	{
		// Mirrors FadeIn with the panel and space sound reversed; the music is left as it is.
		float duration = 2.25f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		Color start = Color.black;
		Color end = Color.black;
		end.a = 0;

		float startV = 0;
		float endV = FadeSpaceSound.volume;
		
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			//ease
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			FadePanelImage.color = Color.Lerp(end, start, amount);
			FadeSpaceSound.volume = Mathf.Lerp(endV, startV, amount);
			yield return null;
		}
	}
	
	public virtual IEnumerator Start()
	{
		// Set first so that the Screen.fullScreen arguments below pass true.
		Screen.fullScreen = true;
		qualities = QualitySettings.names;

		WaitResetPowerMeter.Value = 0;
		WaitResetPowerMeter.HideImages();

		// Not awaited, so the fade runs alongside the rest of Start.
		StartCoroutine(FadeIn());

		Cursor.visible = false;
		
		// The cursor is confined to the window only in builds.
		if (!Application.isEditor)
		{
			Cursor.lockState = CursorLockMode.Confined;
		}
		
		isInitializing = true;
		replayer = ReInput.players.GetPlayer(0);

		// With no saved keys, 1280x720 is applied and written, so later runs take the saved
		// branch.
		if (HasSavedResolutions())
		{
			int resWidth = PlayerPrefs.GetInt("game_settings_resolution_width");
			int resHeight = PlayerPrefs.GetInt("game_settings_resolution_height");
			Screen.SetResolution(resWidth, resHeight, Screen.fullScreen);
		}
		else
		{
			Screen.SetResolution(1280, 720, Screen.fullScreen);
			PlayerPrefs.SetInt("game_settings_resolution_width", 1280);
			PlayerPrefs.SetInt("game_settings_resolution_height", 720);
		}

		if (HasSavedQuality())
		{
			int quality = PlayerPrefs.GetInt("game_settings_quality");
			QualitySettings.SetQualityLevel(quality);
		}
		else
		{
			// Quality level 1, which is entry 1 of QualitySettings.names.
			QualitySettings.SetQualityLevel(1);
			PlayerPrefs.SetInt("game_settings_quality", 1);
		}
		
		// Stage 2 skips both setting lists, so Update uses only the quote branches.
		numSelectionsChosen = 2;
		// ShowQuote starts LoadMainMenu without waiting for it, so isInitializing is cleared as
		// the closing sequence begins.
		yield return StartCoroutine(ShowQuote());
		
		UpdateInstructionText();
		isInitializing = false;
	}

	/// <summary>
	/// The ratio is rounded to two decimals before comparing. 1920x1080 gives 1.7778, rounded to
	/// 1.78, so {16,9}; 1280x800 gives 1.6, so {16,10}; 1280x1024 gives 1.25, so {-1,-1}.
	/// </summary>
	public static int[] GetValidAspectRatio(int width, int height)
	{
		float widthF = (width * 1f);
		float heightF = (height * 1f);
		float ratio = Mathf.Round((widthF / heightF) * 100f) / 100f;
		if (Mathf.Approximately(ratio, 1.78f))
		{
			return new int[] { 16, 9 };
		}
		else if (Mathf.Approximately(ratio, 1.6f))
		{
			return new int[] { 16, 10 };
		}
		else
		{
			return new int[] { -1, -1 };
		}
	}

	public virtual bool HasSavedQuality()
	{
		return PlayerPrefs.HasKey("game_settings_quality");
	}
	
	public virtual bool HasSavedResolutions()
	{
		return PlayerPrefs.HasKey("game_settings_resolution_width") && PlayerPrefs.HasKey("game_settings_resolution_height");
	}
	
	/// <summary>
	/// Forces the text to white at alpha 0 and enables it. With a duration of 0 the loop never
	/// runs, so the text stays enabled but invisible.
	/// </summary>
	public virtual IEnumerator FadeInText(TextMeshProUGUI tmp, float duration)
	{
		// Update ignores input while this is true.
		busy = true;
		Color startColor = Color.white;
		startColor.a = 0;
		tmp.color = startColor;
		tmp.enabled = true;
		
		Color endColor = Color.white;
		endColor.a = 1;
		
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			//ease
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			tmp.color = Color.Lerp(startColor, endColor, amount);
			yield return null;
		}
		
		busy = false;
	}
	
	/// <summary>
	/// Always starts from opaque white whatever the current color is, and disables the text at the
	/// end.
	/// </summary>
	public virtual IEnumerator FadeOutText(TextMeshProUGUI tmp, float duration)
	{
		busy = true;
		Color startColor = Color.white;
		startColor.a = 1;
		
		Color endColor = Color.white;
		endColor.a = 0;

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			//ease
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			tmp.color = Color.Lerp(startColor, endColor, amount);
			yield return null;
		}
		
		tmp.enabled = false;
		busy = false;
	}
	
	/// <summary>
	/// The selected row gets a red "&gt;" marker and the others are indented three spaces. For
	/// example, with index 1 of [1280x720, 1920x1080] the list reads "   1280x720" then "&gt;
	/// 1920x1080".
	/// </summary>
	public virtual void UpdateResolutionText()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Choose Your Resolution:\n\n");
		for (int i = 0; i < Resolutions.Length; i++)
		{
			Resolution res = Resolutions[i];
			if (selectionIndex == i)
			{
				sb.Append("<color=red>></color> " + res.width + "x" + res.height);
			}
			else
			{
				sb.Append("   " + res.width + "x" + res.height);
			}
			sb.Append("\n");
		}
		ResolutionText.text = sb.ToString();
	}
	
	/// <summary>
	/// Same layout, but the selected entry is also colored orange to mark a confirmed choice.
	/// </summary>
	public virtual void UpdateSelectedResolutionText()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Choose Your Resolution:\n\n");
		for (int i = 0; i < Resolutions.Length; i++)
		{
			Resolution res = Resolutions[i];
			if (selectionIndex == i)
			{
				sb.Append("<color=red>></color> <color=orange>" + res.width + "x" + res.height + "</color>");
			}
			else
			{
				sb.Append("   " + res.width + "x" + res.height);
			}
			sb.Append("\n");
		}
		ResolutionText.text = sb.ToString();
	}
	
	public virtual void ShowResolutionSelection()
	{
		UpdateResolutionText();
		ResolutionText.enabled = true;
		QualityText.enabled = false;
		QuoteText.enabled = false;
		
		// During Start the instruction text is left for Start itself to set.
		if (!isInitializing)
		{
			UpdateInstructionText();
		}
	}
	
	public virtual void UpdateQualityText()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Choose Your Quality:\n\n");
		for (int i = 0; i < qualities.Length; i++)
		{
			if (selectionIndex == i)
			{
				sb.Append("<color=red>></color> " + qualities[i]);
			}
			else
			{
				sb.Append("   " + qualities[i]);
			}
			sb.Append("\n");
		}
		QualityText.text = sb.ToString();
	}
	
	public virtual void UpdateSelectedQualityText()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Choose Your Quality:\n\n");
		for (int i = 0; i < qualities.Length; i++)
		{
			if (selectionIndex == i)
			{
				sb.Append("<color=red>></color> <color=orange>" + qualities[i] + "</color>");
			}
			else
			{
				sb.Append("   " + qualities[i]);
			}
			sb.Append("\n");
		}
		QualityText.text = sb.ToString();
	}
	
	public virtual void ShowQualitySelection()
	{
		UpdateQualityText();
		ResolutionText.enabled = false;
		QuoteText.enabled = false;
		UpdateInstructionText();
	}
	
	/// <summary>
	/// The level is applied and saved, then the stage advances. selectionIndex is reset before the
	/// fade so the next list starts at its top row, and FadeOutText sets busy so input is ignored
	/// until the quote step starts.
	/// </summary>
	public virtual IEnumerator ChooseQuality()
	{
		UpdateSelectedQualityText();
		QualitySettings.SetQualityLevel(selectionIndex);
		numSelectionsChosen++;
		
		PlayerPrefs.SetInt("game_settings_quality", selectionIndex);
		
		selectionIndex = 0;
		yield return StartCoroutine(FadeOutText(QualityText, 1.2f));
		ShowQuoteSelection();
	}
	
	public virtual void ShowQuoteSelection()
	{
		ResolutionText.enabled = false;
		QualityText.enabled = false;
		InstructionText.text = string.Empty;
		// Not awaited, so this returns at once.
		StartCoroutine(ShowQuote());
	}
	
	/// <summary>
	/// The numeric arguments are action ids shared with Update and ShowQuote: 1 is the confirm
	/// button, 2 the navigation axis, and 8 one of the skip buttons.
	/// </summary>
	public virtual void UpdateInstructionText()
	{
		StringBuilder sb = new StringBuilder();
		if (loadingPresaved)
		{
			sb.Append("Press ");
			sb.Append(InputHandler.GetInputTypeDescription(1));
			sb.Append(" to change settings...");
		}
		else
		{
			if (numSelectionsChosen < 2)
			{
				sb.Append(InputHandler.GetInputTypeDescription(2));
				sb.Append(" Navigate");
				sb.Append("\n");
			}
			sb.Append(InputHandler.GetInputTypeDescription(1));
			if (numSelectionsChosen < 2)
			{
				sb.Append(" Choose Option");
			}
			else
			{
				sb.Append(" Continue");
				// GetInt returns 0 for a missing key, so the skip hint appears only after a
				// previous run reached the end of LoadMainMenu.
				if (PlayerPrefs.GetInt("game_prologue_loaded") > 0)
				{
					sb.Append(" ");
					sb.Append(InputHandler.GetInputTypeDescription(8));
					sb.Append(" Skip");
				}
			}
		}

		InstructionText.text = sb.ToString();
	}
	
	public virtual IEnumerator ShowQuote()
	{
		yield return new WaitForSeconds(1f);
		// Until this is set, about one second after the call, Update ignores confirm presses in
		// the quote stage.
		isShowingQuote = true;
		
		foreach (var textToShow in TitleTextDefaults)
		{
			isLoadingTitleTextDefaults = true;
			QuoteText.text = textToShow;
			// Each quote fades in from transparent over the previous one, with no fade-out between
			// them.
			yield return StartCoroutine(FadeInText(QuoteText, 1.3f));
			UpdateInstructionText();
			while (isLoadingTitleTextDefaults) 
			{
				// Skipping works only once the prologue flag is set; otherwise the press is
				// ignored and waiting continues.
				if (replayer.GetButtonDown(10) || replayer.GetButtonDown(8))
				{
					if (PlayerPrefs.GetInt("game_prologue_loaded") > 0)
					{
						skipTitleTexts = true;
						// This leaves only the while loop; the check below also leaves the
						// foreach.
						break;
					}
				}
				yield return null;
			}
			if (skipTitleTexts)
			{
				break;
			}
		}
		
		isShowingQuote = false;
		UpdateInstructionText();
		loadedDefaultMessage = true;
		// Not awaited, so ShowQuote ends as the closing sequence starts.
		StartCoroutine(LoadMainMenu());
	}
	
	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			altKeyDown = true;
		}
		else if (Input.GetKeyUp(KeyCode.LeftShift))
		{
			altKeyDown = false;
		}
		
		// Editor only: Left Shift plus Delete wipes PlayerPrefs. The next Start writes the
		// defaults again, and the skip option disappears until the sequence is finished again.
		if (Application.isEditor && altKeyDown && Input.GetKeyDown(KeyCode.Delete))
		{
			Debug.Log("InputDetection: deleting all player prefs!");
			PlayerPrefs.DeleteAll();
		}
		
		// All menu input waits while a fade, the closing sequence or the presaved prompt is
		// active.
		if (!busy && !loadingMainMenu && !loadingPresaved)
		{
			// About once a second the instruction text is rebuilt, re-reading the input
			// descriptions.
			if (instructionCounter > 1)
			{
				instructionCounter = 0;
				UpdateInstructionText();
			}
			instructionCounter += Time.deltaTime;
			
			if (numSelectionsChosen < 1)
			{
				// The negative direction moves down the list and wraps. With 3 entries, index 2
				// goes to 0; the positive direction at 0 goes to 2.
				if (replayer.GetNegativeButtonDown(2))
				{
					selectionIndex++;
					if (selectionIndex > Resolutions.Length - 1)
					{
						selectionIndex = 0;
					}
					ShowResolutionSelection();
					_audioSource.clip = NavigateSound;
					_audioSource.Play();
				}
				else if (replayer.GetButtonDown(2))
				{
					selectionIndex--;
					if (selectionIndex < 0)
					{
						selectionIndex = Resolutions.Length - 1;
					}
					ShowResolutionSelection();	
					_audioSource.clip = NavigateSound;
					_audioSource.Play();
				}
				else if (replayer.GetButtonDown(1))
				{
					// In this stage confirm only plays a sound; the stage counter does not advance
					// here.
					_audioSource.clip = SelectSound;
					_audioSource.Play();
				}
			}
			else if (numSelectionsChosen < 2)
			{
				if (replayer.GetNegativeButtonDown(2))
				{
					selectionIndex++;
					if (selectionIndex > qualities.Length - 1)
					{
						selectionIndex = 0;
					}
					ShowQualitySelection();	
					_audioSource.clip = NavigateSound;
					_audioSource.Play();
				}
				else if (replayer.GetButtonDown(2))
				{
					selectionIndex--;
					if (selectionIndex < 0)
					{
						selectionIndex = qualities.Length - 1;
					}
					ShowQualitySelection();
					_audioSource.clip = NavigateSound;
					_audioSource.Play();
				}
				else if (replayer.GetButtonDown(1))
				{
					// ChooseQuality raises the stage to 2 and starts the quote sequence.
					StartCoroutine(ChooseQuality());
					_audioSource.clip = SelectSound;
					_audioSource.Play();
				}
			}
			else if (isShowingQuote && replayer.GetButtonDown(1)) 
			{
				// Ends ShowQuote's wait for the current quote.
				isLoadingTitleTextDefaults = false;
				_audioSource.clip = SelectSound;
				_audioSource.Play();
			}
			else if (loadedDefaultMessage && replayer.GetButtonDown(1))
			{
				_audioSource.clip = SelectSound;
				_audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Start and end poses are taken once, at the start. With a duration of 0 the loop never runs
	/// and the camera does not move.
	/// </summary>
	IEnumerator MoveCamera()
	{			
		float duration = FinalCameraMoveDuration;	
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		Vector3 startPos = IntroductionCamera.position;
		Quaternion startRot = IntroductionCamera.rotation;
		Vector3 endPos = FinalCameraPosition.position;
		Quaternion endRot = FinalCameraPosition.rotation;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			//ease
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			IntroductionCamera.position = Vector3.Lerp(startPos, endPos, amount);
			IntroductionCamera.rotation = Quaternion.Lerp(startRot, endRot, amount);
			yield return null;
		}
	}

	IEnumerator LoadMainMenu()
	{
		// Neither flag is cleared here, so Update ignores input from now until the scene is
		// replaced.
		busy = true;
		loadingMainMenu = true;

		// The camera move runs in parallel with everything below.
		StartCoroutine(MoveCamera());

		InstructionText.enabled = false;
		if (!skipTitleTexts)
		{
			// Keeps the inspector color for later and builds a white version at the same alpha,
			// plus transparent versions of both colors for the fades.
			Color defaultOgerC = QuoteTextOGER.color;
			Color whiteColor = Color.white;
			whiteColor.a = defaultOgerC.a;
			QuoteTextOGER.color = whiteColor;
			Color whiteC = QuoteTextOGER.color;
			whiteC.a = 0;
			Color redC = defaultOgerC;
			redC.a = 0;

			// The quote fades out in the background, and the title text appears 0.5 seconds in
			// while it is still fading.
			StartCoroutine(FadeOutText(QuoteText, 1.2f));
			yield return new WaitForSeconds(0.5f);
			QuoteTextOGER.enabled = true;
			yield return StartCoroutine(UIUtility.ChangeColor(QuoteTextOGER, whiteC, whiteColor, 0.8f));
			yield return new WaitForSeconds(0.7f);
			yield return StartCoroutine(UIUtility.FlickerColor(QuoteTextOGER, whiteColor, 0.4f, false));
			OGERSoundFX.Volume = OGERSoundFXVolume;
			OGERSoundFX.PlayAudio();
			// Returns to the inspector color, starts the background scale, then waits for the fade
			// to the transparent version of that same color.
			QuoteTextOGER.color = defaultOgerC;
			StartCoroutine(UIUtility.Scale(QuoteTextOGER, new Vector3(1.4f, 1.4f, 1.4f), 5f));
			yield return StartCoroutine(UIUtility.ChangeColor(QuoteTextOGER, defaultOgerC, redC, OGERTextFadeDuration));
		}
		else
		{
			// When skipping, the quote is hidden at once with no title text.
			QuoteText.enabled = false;
		}

		yield return StartCoroutine(FadeOut());

		// From now on, later runs offer the skip in ShowQuote and the instruction text.
		PlayerPrefs.SetInt("game_prologue_loaded", 1);
		
		AsyncOperation async = SceneManager.LoadSceneAsync(MainMenuSceneName);
		// Waits for the loading phase, which Unity reports as progress up to 0.9, before allowing
		// activation; the next loop waits until the scene is fully loaded.
		while (async.progress < 0.9f)
		{
			yield return null;
		}
		async.allowSceneActivation = true;
		while (!async.isDone)
		{
			yield return null;
		}
		
		loaded = true;
	}
	
	public virtual void Main()
	{
	}
}
