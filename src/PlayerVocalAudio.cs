/*
 * Drives the player character's voice: a continuous inhale/exhale breathing loop, one-shot vocal
 * reactions, spoken phrases with timed subtitles, and a visible-breath particle effect. Awake
 * loads every clip set from Resources and creates the single AudioSource that all of them share.
 * Update then ticks breath visibility, the breath and vocal state machine, and colour-LUT zone
 * tracking, unless muted. Callers either queue a one-shot sound into the preferredClip slot or
 * switch which inhale and exhale arrays the loop draws from, and HandleNextVocalBreath decides
 * every 0.1 s what plays next. Spoken phrases go through HandleSpeech and ShowSubtitle, which wait
 * on the isHandlingSpeech and isShowingSubtitle flags so only one line and one subtitle run at a
 * time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using SimpleJSON;
using System;

[System.Serializable]
public class PlayerVocalAudio : MonoBehaviour
{
	public bool DoDebug = false;
	private AudioClip[] InhaleSoft;
	private AudioClip[] InhaleShort;
	private AudioClip[] InhaleMedium;
	private AudioClip[] InhaleChoke;
	private AudioClip[] InhaleInjured;
	private AudioClip[] InhaleExercise;
	private AudioClip[] InhaleCold;
	private AudioClip[] InhaleUpset;
	private AudioClip[] InhaleScared;
	private AudioClip[] ExhaleSoft;
	private AudioClip[] ExhaleShort;
	private AudioClip[] ExhaleMedium;
	private AudioClip[] ExhaleChoke;
	private AudioClip[] ExhaleInjured;
	private AudioClip[] ExhaleExercise;
	private AudioClip[] ExhaleCold;
	private AudioClip[] ExhaleUpset;
	private AudioClip[] ExhaleScared;
	private AudioClip[] Exertion;
	private AudioClip[] Cough;
	private AudioClip[] Hurt;
	private AudioClip[] ThrowBreath;
	private AudioClip[] Sleeping;
	private AudioClip[] ClueRecognition;
	private AudioClip[] Injured;
	private AudioClip[] Frustrated;
	private AudioClip[] Interjection;
	private AudioClip[] Attacked;
	private AudioClip[] Attacking;
	private AudioClip[] Cold;
	private AudioClip[] Dying;
	private AudioClip[] Burning;
	private AudioClip[] Landing;
	private AudioClip[] Crap;
	private AudioClip[] Damn;
	private AudioClip[] Whoa;
	private AudioClip[] Choke;
	private AudioClip[] ColdBlast;
	private AudioClip[] No;
	private AudioClip[] Scared;
	private AudioClip[] Sneeze;
	private AudioClip[] Tired;
	private AudioClip[] BigWhoa;
	private AudioClip[] BigCrap;
	public ParticleSystem VisibleBreath;
	/// <summary>
	/// Base volume for clips. The breath loop and speech multiply it by volumeModifier each time
	/// they start a clip or tick.
	/// </summary>
	public float DefaultVolume = 1f;
	private AudioSource playerAudio;
	private Transform _transform;
	private bool showVisibleBreath;
	private PlayerAttributes playerAttributes;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerHelmet playerHelmet;
	private MenuUIHandler menuHandler;
	private GameTime gameTime;
	private GameDataManager gameDataManager;
	private TextMeshProUGUI sebastianSubtitleText;
	private Image sebastianSubtitleTextBackground;
	private Color defaultSubtitleColor;
	private float defaultPitch = 1f;
	private AudioManager audioManager;
	/// <summary>
	/// Subtitle text keyed by dialogue key, which is either a phrase enum name or an AudioClip
	/// name. The first value added for a key wins, and ResetJSON empties the dictionary.
	/// </summary>
	private Dictionary<string, string> subtitles = new Dictionary<string, string>();
	private PlayerVocalAudioJSON playerVocalAudioJSON = new PlayerVocalAudioJSON();
	/// <summary>
	/// Rotation position into the matching array of playerVocalAudioTypeClips. Only the phrase
	/// types registered in InitializePlayerVocalAudioClips have entries, and SetPhrase ignores any
	/// type missing here.
	/// </summary>
	private Dictionary<PlayerVocalAudioType, int> playerVocalAudioTypeCounts = new Dictionary<PlayerVocalAudioType, int>();
	private Dictionary<PlayerVocalAudioType, AudioClip[]> playerVocalAudioTypeClips = new Dictionary<PlayerVocalAudioType, AudioClip[]>();
	/// <summary>
	/// True while HandleSpeech is playing a spoken clip. Queued phrases wait on it, and while it is
	/// set the breath loop will not stop the source to switch to a one-shot reaction.
	/// </summary>
	private bool isHandlingSpeech;
	/// <summary>
	/// True from the start of ShowSubtitle until its fade-out ends, which is about 0.9 s longer
	/// than the clip. Queued speech waits on this flag as well.
	/// </summary>
	private bool isShowingSubtitle;
	private PlayerVocalsSettingsHandler playerVocalsSettingsHandler = new PlayerVocalsSettingsHandler();
	private Renderer visibleBreathRenderer;
	/// <summary>
	/// When set, Update skips every per-frame handler, so breath visibility and zone tracking
	/// freeze too. HardMute also stops the current clip.
	/// </summary>
	private bool muted;
	private float runningLength;
	private float targetVolume = 1f;
	/// <summary>
	/// One-slot queue filled by Speech(clip). The breath loop plays it on its next idle tick at
	/// default pitch, without subtitles.
	/// </summary>
	private AudioClip speechClip;
	private int exertionIndex;
	private int attackedIndex;
	private int attackingIndex;
	private int burningIndex;
	private int coldIndex;
	private int dyingIndex;
	private int landingIndex;
	private int throwBreathIndex;
	private int hurtIndex;
	private int tiredHurtIndex;
	private int clueIndex;
	private int frustratedIndex;
	private int interjectionIndex;
	private int crapIndex;
	private int damnIndex;
	private int whoaIndex;
	private int chokeIndex;
	private int coldBlastIndex;
	private int noIndex;
	private int scaredIndex;
	private int sneezeIndex;
	private int tiredIndex;
	private int bigWhoaIndex;
	private int bigCrapIndex;
	private int coughIndex;
	private int gruntCount;
	private float breathCounter;
	private bool isCaveLevel;
	private bool isOutdoorLevel;
	private bool isHibernationLevel;
	private bool isBioreserveLevel;
	private ColorLUTZone[] colorLUTZones;
	private bool isCold;
	private bool isInColorLUTZone;
	private float colorLutZoneCounter;
	private bool isColdArea;
	/// <summary>
	/// Interval before the next breath-visibility check. It starts at 2.5 s and is re-rolled
	/// between 2.25 and 2.86 s after each check.
	/// </summary>
	private float maxBreathCounter = 2.5f;
	private ColorLUTZone currentColorLUTZone;
	/// <summary>
	/// Counts SetNextAudioClip calls made while overrideInhaleExhale is set. The override lapses
	/// once the count reaches 3.
	/// </summary>
	private int overrideInhaleExhaleCount;
	private bool overrideInhaleExhale;
	/// <summary>
	/// Arrays the breath loop alternates between. SetNextAudioClip or the breath-pattern setters
	/// reassign them, and Start seeds both with the medium sets.
	/// </summary>
	private AudioClip[] currentInhale;
	private AudioClip[] currentExhale;
	/// <summary>
	/// Time.time of the last injured-breathing pattern switch. SetNextAudioClip uses it as a
	/// health-dependent cooldown.
	/// </summary>
	private float lastNonStandardBreathTime;
	private int runCounter;
	private bool enabledForApparition;
	private bool inLab;
	private int inhaleIndex;
	private int exhaleIndex;
	private float coughCounter;
	private float hurtCounter;
	/// <summary>
	/// Flips after each breath clip so that inhale and exhale alternate.
	/// </summary>
	private bool inhaling = true;
	private float lastPlayHurt = -1f;
	private float vocalCounter;
	/// <summary>
	/// Tick interval of HandleNextVocalBreath. It is also the fixed amount passed to
	/// SetNextAudioClip, and so added to coughCounter on each breath selection.
	/// </summary>
	private float breathDurationCheck = 0.1f;
	/// <summary>
	/// One-slot queue for one-shot reactions. Each reaction setter fills it only when it is empty,
	/// so a second request made before playback is dropped without advancing its index.
	/// </summary>
	private AudioClip preferredClip;
	private float preferredPitch = 1f;
	private float preferredVolume = 1f;
	/// <summary>
	/// Character-volume setting factor, set to 0.5, 1 or 1.5 by HandleGameSettings.
	/// </summary>
	private float volumeModifier = 1f;
	/// <summary>
	/// State of the shared source. Preferred marks that a one-shot reaction owns it, and the breath
	/// loop returns to Inhale only after that clip finishes.
	/// </summary>
	private PlayerAudioType playerAudioType = PlayerAudioType.Inhale;
	
	/// <summary>
	/// Needs a PlayerManager on the parent transform and a VisibleBreath particle system with a
	/// Renderer. It throws during clip loading if any clip set is missing from Resources.
	/// </summary>
	public virtual void Awake()
	{
		this._transform = base.transform;
		
		this.audioManager = AudioManager.GetInstance();
		Transform transform = this._transform.parent;
		PlayerManager playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
		this.playerAttributes = playerManager.GetPlayerAttributes();
		this.physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		this.playerHelmet = playerManager.GetPlayerHelmet();
		this.menuHandler = playerManager.GetMenuUIHandler();
		this.visibleBreathRenderer = (Renderer)this.VisibleBreath.GetComponent(typeof(Renderer));
		
		// spatialBlend 0 makes the voice play as 2D, and doppler is disabled. Because the source
		// is created here, every other method can assume playerAudio exists.
		this.playerAudio = this.audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Helmet, "_player");
		this.playerAudio.dopplerLevel = 0f;
		this.playerAudio.spatialBlend = 0f;
		this.playerAudio.reverbZoneMix = 0.5f;
		// Captured once so that speech and breaths can restore the pitch after a reaction was
		// played at a random pitch.
		this.defaultPitch = this.playerAudio.pitch;
		
		this.gameDataManager = GameDataManager.GetInstance();
		this.gameTime = (GameTime)this.gameDataManager.transform.GetComponent(typeof(GameTime));
		// Removed again in OnSceneLoaded when one of the terminal scenes loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
		this.InitializePlayerVocalAudioClips();
	}
	
	public virtual void OnDestroy()
	{
	}
	
	/// <summary>
	/// Only the character-volume key is handled. Any unrecognised value falls back to a modifier of
	/// 1, so "loud" gives DefaultVolume × 1.5.
	/// </summary>
	public virtual void HandleGameSettings(string key, string val)
	{
		if (key == "settings_character_volume") {
			if ("normal" == val) {
				this.volumeModifier = 1f;
			} else if ("quiet" == val) {
				this.volumeModifier = 0.5f;
			} else if ("loud" == val) {
				this.volumeModifier = 1.5f;
			} else {
				this.volumeModifier = 1f;
			}
		}
	}
	
	/// <summary>
	/// Builds every named clip array plus one array per phrase enum value.
	/// LoadAudioClipsByFilenameFilter throws if a filter matches nothing, so one missing asset
	/// aborts Awake.
	/// </summary>
	public virtual void InitializePlayerVocalAudioClips()
	{
		this.InhaleSoft = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Soft");
		this.InhaleShort = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Short");
		this.InhaleMedium = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Medium");
		this.InhaleChoke = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Choke");
		this.InhaleInjured = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Injured");
		this.InhaleExercise = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Exercise");
		this.InhaleCold = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Cold");
		this.InhaleScared = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Scared");
		this.InhaleUpset = this.LoadAudioClipsByFilenameFilter("Inhale", "Inhale Upset");
		
		this.ExhaleSoft = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Soft");
		this.ExhaleShort = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Short");
		this.ExhaleMedium = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Medium");
		this.ExhaleChoke = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Choke");
		this.ExhaleInjured = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Injured");
		this.ExhaleExercise = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Exercise");
		this.ExhaleCold = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Cold");
		this.ExhaleScared = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Scared");
		this.ExhaleUpset = this.LoadAudioClipsByFilenameFilter("Exhale", "Exhale Upset");
		
		this.Exertion = this.LoadAudioClipsByFilenameFilter("Exertion", "Exertion");
		
		this.Cough = this.LoadAudioClipsByFilenameFilter("Other", "Cough");
		// Hurt and Injured use the same "Player Hurt" prefix and so hold the same clips, but they
		// are used differently: Hurt as a one-shot reaction, Injured as the breath arrays in
		// SetInjuredLong.
		this.Hurt = this.LoadAudioClipsByFilenameFilter("Other", "Player Hurt");
		this.ThrowBreath = this.LoadAudioClipsByFilenameFilter("Other", "Player Throw Breath");
		this.Sleeping = this.LoadAudioClipsByFilenameFilter("Other", "Player Snore");
		this.ClueRecognition = this.LoadAudioClipsByFilenameFilter("Other", "Vox Clue Hmm");
		this.Injured = this.LoadAudioClipsByFilenameFilter("Other", "Player Hurt");
		this.Frustrated = this.LoadAudioClipsByFilenameFilter("Other", "Player Frustrated");
		this.Interjection = this.LoadAudioClipsByFilenameFilter("Other", "Player Interjection");
		this.Attacked = this.LoadAudioClipsByFilenameFilter("Other", "Attacked");
		this.Attacking = this.LoadAudioClipsByFilenameFilter("Other", "Attacking");
		this.Cold = this.LoadAudioClipsByFilenameFilter("Other", "Cold");
		this.Dying = this.LoadAudioClipsByFilenameFilter("Other", "Dying");
		this.Burning = this.LoadAudioClipsByFilenameFilter("Other", "Burn");
		this.Landing = this.LoadAudioClipsByFilenameFilter("Other", "Landing");
		this.Crap = this.LoadAudioClipsByFilenameFilter("Other", "Crap");
		this.Damn = this.LoadAudioClipsByFilenameFilter("Other", "Damn");
		this.Whoa = this.LoadAudioClipsByFilenameFilter("Other", "Whoa");
		this.Choke = this.LoadAudioClipsByFilenameFilter("Other", "Choke");
		this.ColdBlast = this.LoadAudioClipsByFilenameFilter("Other", "Alt Cold Blast");
		this.No = this.LoadAudioClipsByFilenameFilter("Other", "No");
		this.Scared = this.LoadAudioClipsByFilenameFilter("Other", "Scared");
		this.Sneeze = this.LoadAudioClipsByFilenameFilter("Other", "Sneeze");
		this.Tired = this.LoadAudioClipsByFilenameFilter("Other", "Tired");
		this.BigWhoa = this.LoadAudioClipsByFilenameFilter("Other", "Big Whoa");
		this.BigCrap = this.LoadAudioClipsByFilenameFilter("Other", "Big Crap");
		
		int i;
		i = 0;
		// Enum.GetValues returns values sorted by underlying value. The counter i is that
		// position, and only positions above 26 other than 79 and 80 get a rotation counter and a
		// clip array.
		foreach(PlayerVocalAudioType playerVocalAudioType in Enum.GetValues(typeof(PlayerVocalAudioType))) {
			if (i > 26 && i != 79 && i != 80)
			{
				this.playerVocalAudioTypeCounts.Add(playerVocalAudioType, 0);
			
				// Drops the first seven characters of the enum name to get the clip prefix. For
				// example, Phrase_TiredHurt becomes "TiredHurt", which is then matched in the
				// Phrases directory.
				String directory = playerVocalAudioType.ToString().Substring(7);
				AudioClip[] audioClips = this.LoadAudioClipsByFilenameFilter("Phrases", directory);
				this.playerVocalAudioTypeClips.Add(playerVocalAudioType, audioClips);
			}
			i++;
		}
	}
	
	public virtual void ResetJSON()
	{
		this.subtitles.Clear();
	}
	
	public virtual void LoadSebastianDialogueFromJSON(JSONNode jsonNode)
	{
		this.ParseSebastianDialogues(jsonNode);
	}
	
	public virtual void LoadFromJSON(JSONNode jsonNode)
	{
		this.ParseDialogues(jsonNode);
	}
	
	/// <summary>
	/// Adds one subtitle per statement key in the language JSONManager.language selects. Keys
	/// already present are skipped, so the first loaded source wins until ResetJSON.
	/// </summary>
	public virtual void ParseSebastianDialogues(JSONNode jsonData)
	{
		JSONNode jsonNode = jsonData["Sebastian"]["statements"];
	
		if (null != jsonNode)
		{
			foreach (string key in jsonNode.Keys)
			{
				if (!this.subtitles.ContainsKey(key))
				{
					this.subtitles.Add(key, jsonNode[key][JSONManager.language]);
				}
			}
		}
	}

	/// <summary>
	/// Reads the "text" field of each statement and shares the subtitles dictionary with
	/// ParseSebastianDialogues, with the same rule that the first key wins.
	/// </summary>
	public virtual void ParseDialogues(JSONNode jsonData)
	{
		JSONNode jsonNode = jsonData["SebastianCharacterDialogue"]["statements"];
		
		foreach (string key in jsonNode.Keys)
		{
			JSONNode node = jsonNode[key];
			
			if (null != node)
			{
				if (!this.subtitles.ContainsKey(key))
				{
					this.subtitles.Add(key, node["text"]);
				}
			}
		}
	}
	
	/// <summary>
	/// Even with a zero wait, WaitForSeconds(0) in the coroutine defers the sound to a later frame.
	/// </summary>
	public virtual void PlayVocalAudioType(PlayerVocalAudioType type)
	{
		StartCoroutine(this.WaitPlayVocalAudioType(type, 0));
	}
	
	public virtual void PlayVocalAudioType(PlayerVocalAudioType type, float wait)
	{
		StartCoroutine(this.WaitPlayVocalAudioType(type, wait));
	}
	
	/// <summary>
	/// Waits the delay, then waits for any speech and then any subtitle to finish. This keeps a
	/// queued reaction or phrase from cutting into a line in progress.
	/// </summary>
	IEnumerator WaitPlayVocalAudioType(PlayerVocalAudioType type, float wait)
	{
		yield return new WaitForSeconds(wait);
		
		while (this.isHandlingSpeech)
		{
			yield return null;
		}
		
		while (this.isShowingSubtitle)
		{
			yield return null;
		}
		
		this.HandleVocalAudioType(type);
	}
	
	/// <summary>
	/// Most cases queue a one-shot clip into preferredClip. Sleeping, Injured, IEUpset and IEScared
	/// instead switch the breath arrays for the next three breaths, and every other value is
	/// treated as a phrase.
	/// </summary>
	private void HandleVocalAudioType(PlayerVocalAudioType type)
	{
		switch (type)
		{
			case PlayerVocalAudioType.Cough:
				this.SetCough();
				break;
			case PlayerVocalAudioType.Hurt:
				this.SetHurt();
				break;
			case PlayerVocalAudioType.ThrowBreath:
				this.SetThrowBreath();
				break;
			case PlayerVocalAudioType.Sleeping:
				this.SetSleeping();
				break;
			case PlayerVocalAudioType.ClueRecognition:
				this.SetClueRecognition();
				break;
			case PlayerVocalAudioType.Injured:
				this.SetInjured();
				break;
			case PlayerVocalAudioType.Frustrated:
				this.SetFrustrated();
				break;
			case PlayerVocalAudioType.Interjection:
				this.SetInterjection();
				break;
			case PlayerVocalAudioType.Attacked:
				this.SetAttacked();
				break;
			case PlayerVocalAudioType.Attacking:
				this.SetAttacking();
				break;
			case PlayerVocalAudioType.Cold:
				this.SetCold();
				break;
			case PlayerVocalAudioType.Dying:
				this.SetDying();
				break;
			case PlayerVocalAudioType.Burning:
				this.SetBurning();
				break;
			case PlayerVocalAudioType.Landing:
				this.SetLanding();
				break;
			case PlayerVocalAudioType.Crap:
				this.SetCrap();
				break;
			case PlayerVocalAudioType.Damn:
				this.SetDamn();
				break;
			case PlayerVocalAudioType.Whoa:
				this.SetWhoa();
				break;
			case PlayerVocalAudioType.Choke:
				this.SetChoke();
				break;
			case PlayerVocalAudioType.ColdBlast:
				this.SetColdBlast();
				break;
			case PlayerVocalAudioType.No:
				this.SetNo();
				break;
			case PlayerVocalAudioType.Scared:
				this.SetScared();
				break;
			case PlayerVocalAudioType.Sneeze:
				this.SetSneeze();
				break;
			case PlayerVocalAudioType.Tired:
				this.SetTired();
				break;
			case PlayerVocalAudioType.BigWhoa:
				this.SetBigWhoa();
				break;
			case PlayerVocalAudioType.BigCrap:
				this.SetBigCrap();
				break;
			case PlayerVocalAudioType.IEUpset:
				this.SetUpset();
				break;
			case PlayerVocalAudioType.IEScared:
				this.SetIEScared();
				break;
			case PlayerVocalAudioType.Grunt:
				this.SetGrunt();
				break;
			case PlayerVocalAudioType.Exertion:
				this.SetExertion();
				break;
			default:
				this.SetPhrase(type);
				break;
		}
	}
	
	public virtual bool IsHandlingSpeech()
	{
		return this.isHandlingSpeech;
	}
	
	public virtual bool IsShowingSubtitle()
	{
		return this.isShowingSubtitle;
	}
	
	/// <summary>
	/// Spoken-line pipeline. It waits until no speech or subtitle is active, claims
	/// isHandlingSpeech, and waits for AudioManager.AdjustVolume on the source with arguments 0 and
	/// 0.3 before stopping whatever is playing. It then plays the clip at default volume and pitch,
	/// starts the subtitle if the key has text, and releases the flag after clip.length seconds.
	/// </summary>
	private IEnumerator HandleSpeech(AudioClip clip, string key)
	{
		Debug.Log("PlayerVocalAudio: handle speech... isHandlingSpeech=" + this.isHandlingSpeech + ", isShowingSubtitle=" + this.isShowingSubtitle + ", playing " + clip + ", with key " + key + ", has subtitles = " + this.subtitles.ContainsKey(key));
		
		while (this.isHandlingSpeech)
		{
			yield return null;
		}
		
		while (this.isShowingSubtitle)
		{
			yield return null;
		}
		
		this.isHandlingSpeech = true;
		
		yield return StartCoroutine(this.audioManager.AdjustVolume(this.playerAudio, 0, 0.3f));
		
		if (this.playerAudio.isPlaying)
		{
			this.playerAudio.Stop();
		}
		
		// One frame between Stop and assigning the new clip.
		yield return null;
		
		this.playerAudio.clip = clip;
		this.playerAudio.volume = this.DefaultVolume * this.volumeModifier;
		this.playerAudio.pitch = this.defaultPitch;
		this.playerAudio.Play();
		
		// The isShowingSubtitle check is a guard; after the waits above it is normally false, so
		// any key with subtitle text gets shown.
		if (this.subtitles.ContainsKey(key) && !this.isShowingSubtitle)
		{
			StartCoroutine(this.ShowSubtitle(key, clip.length));
		}
		
		// Holding the flag for the full clip length keeps other phrases queued behind this one;
		// the subtitle may stay up longer and keeps them waiting on its own flag.
		yield return new WaitForSeconds(clip.length);
		
		this.isHandlingSpeech = false;
	}
	
	public virtual bool HasSubtitles(string key)
	{
		return this.subtitles.ContainsKey(key);
	}
	
	/// <summary>
	/// Uses the clip's asset name as the subtitle key, so the subtitle JSON keys must match clip
	/// names exactly.
	/// </summary>
	public virtual void PlaySebastianDialogue(AudioClip sebDialogue)
	{
		StartCoroutine(this.HandleSpeech(sebDialogue, sebDialogue.name));
	}
	
	/// <summary>
	/// Plays the phrase clips of a type in order and wraps around. For example, with 3 clips and a
	/// counter of 2, it plays index 2, the counter becomes 3, which is more than 2, and so resets
	/// to 0. The enum name is the subtitle key, and types without a registered counter are ignored.
	/// </summary>
	public virtual void SetPhrase(PlayerVocalAudioType pvat)
	{
		if (this.playerVocalAudioTypeCounts.ContainsKey(pvat)) {
			int i = this.playerVocalAudioTypeCounts[pvat];
			AudioClip[] audioClips = this.playerVocalAudioTypeClips[pvat];
			AudioClip ac = audioClips[i];
			String key = pvat.ToString();
			i = i + 1;
			if (i > audioClips.Length - 1) {
				i = 0;
			}
			playerVocalAudioTypeCounts[pvat] = i;
		
			StartCoroutine(this.HandleSpeech(ac, key));
		}
	}
	
	/// <summary>
	/// Waits 0.3 s, then fades the text and background from transparent to the captured default
	/// colour over 0.3 s. It holds for the given duration and fades out over 0.3 s, so the whole
	/// run takes about duration + 0.9 s.
	/// </summary>
	private IEnumerator ShowSubtitle(string key, float duration)
	{
		this.isShowingSubtitle = true;
		
		yield return new WaitForSeconds(0.3f);
		
		Color defaultColor = this.defaultSubtitleColor;
		Color transparent = this.sebastianSubtitleText.color;
		transparent.a = 0;
		
		this.sebastianSubtitleText.enabled = true;
		this.sebastianSubtitleText.text = "<color=orange>Sebastian: </color><color=yellow> " + this.subtitles[key] + "</color>";
		this.sebastianSubtitleTextBackground.enabled = true;
		
		StartCoroutine(UIUtility.ChangeColor(this.sebastianSubtitleTextBackground, transparent, defaultColor, 0.3f));
		yield return StartCoroutine(UIUtility.ChangeColor(this.sebastianSubtitleText, transparent, defaultColor, 0.3f));
		
		// Time is counted with deltaTime even while a menu is open. The subtitle is only made
		// transparent during that time, not paused, so it can expire behind the menu.
		for (float counter = 0; counter < duration; )
		{
			if (this.menuHandler.IsMenuActive())
			{
				this.sebastianSubtitleTextBackground.color = transparent;
				this.sebastianSubtitleText.color = transparent;
			}
			else
			{
				this.sebastianSubtitleTextBackground.color = defaultColor;
				this.sebastianSubtitleText.color = defaultColor;
			}
			
			counter += Time.deltaTime;
			
			yield return null;
		}
		
		StartCoroutine(UIUtility.ChangeColor(this.sebastianSubtitleTextBackground, defaultColor, transparent, 0.3f));
		yield return StartCoroutine(UIUtility.ChangeColor(this.sebastianSubtitleText, defaultColor, transparent, 0.3f));
		
		this.sebastianSubtitleText.enabled = false;
		this.sebastianSubtitleText.text = String.Empty;
		this.sebastianSubtitleTextBackground.enabled = false;
		this.isShowingSubtitle = false;
	}
	
	/// <summary>
	/// Loads every AudioClip under Audio/PlayerVocalAudio/&lt;directoryName&gt; on each call and
	/// keeps those whose name starts with the given prefix. It throws if the directory yields
	/// nothing or no clip matches, so it never returns an empty array.
	/// </summary>
	public virtual AudioClip[] LoadAudioClipsByFilenameFilter(string directoryName, string name)
	{
		List<AudioClip> clips = new List<AudioClip>();
		
		object[] obj = Resources.LoadAll("Audio/PlayerVocalAudio/" + directoryName, typeof(AudioClip));
		
		if (null == obj || obj.Length == 0)
		{
			throw new UnityException("No AudioClips loaded for directory " + directoryName);
		}
		
		foreach(object clip in obj)
		{
			// Prefix matching means a short filter such as "No" or "Cold" also picks up any other
			// clip in the directory whose name begins with it.
			if (((AudioClip)clip).name.StartsWith(name))
			{
				clips.Add((AudioClip)clip);
			}
		}
		
		if (0 == clips.Count)
		{
			throw new UnityException("No AudioClips filtered for " + directoryName + "/" + name);
		}
		
		return clips.ToArray();
	}

	/// <summary>
	/// Runs after Awake, so the clip arrays and the source already exist. It registers the settings
	/// and JSON listeners, seeds the breath arrays and finds the subtitle UI.
	/// </summary>
	public virtual void Start()
	{
		this.playerVocalsSettingsHandler.playerVocalAudio = this;
		this.gameDataManager.AddGameSettingsListener(this.playerVocalsSettingsHandler);
		
		// Starting silent; the first breath tick in HandleNextVocalBreath sets the volume back to
		// DefaultVolume × volumeModifier.
		this.playerAudio.volume = 0;
		this.currentInhale = this.InhaleMedium;
		this.currentExhale = this.ExhaleMedium;
		this.InitializeBreathVisibilityFactors();
		this.CheckInLab();
		
		JSONManager gameDataJSONManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
		this.playerVocalAudioJSON.playerVocalAudio = this;
		gameDataJSONManager.AddJSONListener(playerVocalAudioJSON);
		
		// Requires an object named HelmetHUD in the scene, since GetComponent is called on the
		// Find result directly.
		Transform helmetHUD = (Transform)GameObject.Find("HelmetHUD").GetComponent(typeof(Transform));
		Transform hudCanvasTransform = helmetHUD.Find("HUDCanvas");
		GameObject subTextObj = null;
		GameObject bgImgObj = null;
		
		if (hudCanvasTransform)
		{
			subTextObj = hudCanvasTransform.Find("SebastianSubtitleText")?.gameObject;
			bgImgObj = hudCanvasTransform.Find("SebastianSubtitleTextBackground")?.gameObject;
		}
		
		// Fallback when the subtitle text is not under HelmetHUD/HUDCanvas: it searches the whole
		// scene by name. Both objects then must exist, or the GetComponent calls below fail.
		if (!(bool)subTextObj)
		{
			GameObject hudCanvasObj = GameObject.Find("HUDCanvas").gameObject;
			subTextObj = GameObject.Find("SebastianSubtitleText").gameObject;
			bgImgObj = GameObject.Find("SebastianSubtitleTextBackground").gameObject;
		}
		
		this.sebastianSubtitleText = (TextMeshProUGUI)subTextObj.GetComponent(typeof(TextMeshProUGUI));
		this.sebastianSubtitleTextBackground = (Image)bgImgObj.GetComponent(typeof(Image));
		// The text colour at startup becomes the fade target for every subtitle and is reused for
		// the background.
		this.defaultSubtitleColor = this.sebastianSubtitleText.color;
		
		this.sebastianSubtitleText.enabled = false;
		this.sebastianSubtitleTextBackground.enabled = false;
	}
	
	/// <summary>
	/// Only disables the two UI components. isShowingSubtitle is untouched, so queued speech still
	/// waits for a running ShowSubtitle to finish.
	/// </summary>
	public virtual void HideSubtitles()
	{
		this.sebastianSubtitleText.enabled = false;
		this.sebastianSubtitleTextBackground.enabled = false;
	}
	
	/// <summary>
	/// Reports whether the subtitle background is currently enabled. This is not whether text
	/// exists for a key, which the string overload checks.
	/// </summary>
	public virtual bool HasSubtitles()
	{
		return this.sebastianSubtitleTextBackground && this.sebastianSubtitleTextBackground.enabled;
	}
	
	/// <summary>
	/// inLab shortens the cough interval in GetCoughRate from 55–75 to 5–12.
	/// </summary>
	public virtual void CheckInLab()
	{
		if (SceneManager.GetActiveScene().name == "Lab1")
		{
			this.inLab = true;
		}
		else
		{
			this.inLab = false;
		}
	}
	
	public virtual bool IsPlaying()
	{
		return this.playerAudio.isPlaying;
	}
	
	public virtual void StopPlayerVocalAudio()
	{
		this.playerAudio.Stop();
	}
	
	public virtual bool IsInhaling()
	{
		return this.inhaling;
	}
	
	/// <summary>
	/// Turning breath off stops and clears the particles and hides the renderer. The renderer's
	/// enabled state is later read by SetNextAudioClip to choose cold breathing clips, so this also
	/// changes the breath sounds.
	/// </summary>
	public virtual void ShowVisibleBreath(bool v)
	{
		this.showVisibleBreath = v;
		
		if (!this.showVisibleBreath)
		{
			this.VisibleBreath.Stop();
			this.VisibleBreath.Clear();
			this.visibleBreathRenderer.enabled = false;
		}
		else
		{
			this.VisibleBreath.Play();
			this.visibleBreathRenderer.enabled = true;
		}
	}
	
	/// <summary>
	/// After unsubscribing on the terminal scenes it returns early, and it also returns for
	/// Introduction. Otherwise it refreshes level flags, LUT zones and the lab check for the new
	/// scene, then queues at most one scene-entry phrase.
	/// </summary>
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "Introduction" || loadedScene.name == "EscapeLoadGame")
		{
			return;
		}
		
		this.InitializeBreathVisibilityFactors();
		this.CheckInLab();
		
		// The dream phrase plays only once, guarded by handled_dream_phrase. The load-from-menu
		// phrase is checked only when the dream branch does not apply, and its flag is cleared
		// after queuing.
		if (this.gameDataManager.HasPlayerDataValue("handled_dream") && !this.gameDataManager.HasPlayerDataValue("handled_dream_phrase"))
		{
			StartCoroutine(this.HandleScenePhrase(PlayerVocalAudioType.Phrase_WhatTheHellAmIDoingHere));
			
			if (this.playerHelmet.HasHelmet() && this.playerHelmet.IsOpen())
			{
				StartCoroutine(this.playerHelmet.Close());
			}
			
			this.gameDataManager.SetPlayerData("handled_dream_phrase", true);
		}
		else if (this.gameDataManager.HasPlayerDataValue("loaded_save_from_main_menu"))
		{
			StartCoroutine(this.HandleScenePhrase(PlayerVocalAudioType.Phrase_WhyDoesThisAlwaysHappenToMe));
			this.gameDataManager.SetPlayerData("loaded_save_from_main_menu", false);
		}
	}
	
	/// <summary>
	/// The 6 s delay comes before SetPhrase. HandleSpeech still waits for any active speech or
	/// subtitle, so the line may start later.
	/// </summary>
	private IEnumerator HandleScenePhrase(PlayerVocalAudioType phrase)
	{
		yield return new WaitForSeconds(6f);
		
		this.SetPhrase(phrase);
	}
	
	public virtual void HardMute()
	{
		this.muted = true;
		this.playerAudio.Stop();
	}
	
	public virtual void Mute()
	{
		this.muted = true;
	}
	
	public virtual void Unmute()
	{
		this.muted = false;
	}
	
	/// <summary>
	/// Stops the current clip and queues the new one for the breath loop. Unlike HandleSpeech, it
	/// shows no subtitle and does not set isHandlingSpeech.
	/// </summary>
	public virtual void Speech(AudioClip clip)
	{
		if (this.playerAudio.isPlaying)
		{
			this.playerAudio.Stop();
		}
		
		this.speechClip = clip;
	}
	
	public virtual bool IsShowingVisibleBreath()
	{
		return this.showVisibleBreath;
	}
	
	/// <summary>
	/// An iterator method, so the caller must pass it to StartCoroutine; calling it directly does
	/// nothing.
	/// </summary>
	public virtual IEnumerator Speech(AudioClip clip, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		this.Speech(clip);
	}
	
	/// <summary>
	/// Each breath-pattern setter swaps currentInhale and currentExhale and sets the override.
	/// SetNextAudioClip then keeps them for the next three breath clips before choosing by health
	/// and activity again.
	/// </summary>
	public virtual void SetPassingOut()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleShort;
		this.currentExhale = this.ExhaleChoke;
	}
	
	/// <summary>
	/// The Sleeping clips are used as the inhale half, alternating with medium exhales.
	/// </summary>
	public virtual void SetSleeping()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.Sleeping;
		this.currentExhale = this.ExhaleMedium;
	}
	
	public virtual void SetInjured()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleInjured;
		this.currentExhale = this.ExhaleInjured;
	}
	
	public virtual void SetPanic()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleShort;
		this.currentExhale = this.ExhaleShort;
	}
	
	public virtual void SetIEScared()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleScared;
		this.currentExhale = this.ExhaleScared;
	}
	
	public virtual void SetUpset()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleUpset;
		this.currentExhale = this.ExhaleUpset;
	}
	
	public virtual void SetExhausted()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleInjured;
		this.currentExhale = this.ExhaleMedium;
	}
	
	public virtual void SetChoking()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleChoke;
		this.currentExhale = this.ExhaleChoke;
	}
	
	public virtual void SetAnxious()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleMedium;
		this.currentExhale = this.ExhaleExercise;
	}
	
	/// <summary>
	/// Uses the hurt clips for both halves of the cycle.
	/// </summary>
	public virtual void SetInjuredLong()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.Injured;
		this.currentExhale = this.Injured;
	}
	
	public virtual void SetExercising()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleExercise;
		this.currentExhale = this.ExhaleExercise;
	}
	
	public virtual void SetDeepBreaths()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleExercise;
		this.currentExhale = this.ExhaleMedium;
	}
	
	public virtual void SetBreath()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleMedium;
		this.currentExhale = this.ExhaleMedium;
	}
	
	public virtual void SetSoft()
	{
		this.overrideInhaleExhale = true;
		this.currentInhale = this.InhaleSoft;
		this.currentExhale = this.ExhaleSoft;
	}
	
	/// <summary>
	/// Each one-shot reaction setter copies the next clip of its own array into preferredClip and
	/// advances a private index that wraps to 0. For example, with a length of 2 the order is 0, 1,
	/// 0. If a reaction is already pending, nothing happens.
	/// </summary>
	public virtual void SetExertion()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Exertion[this.exertionIndex];
			this.exertionIndex++;
			
			if (this.exertionIndex > this.Exertion.Length - 1)
			{
				this.exertionIndex = 0;
			}
		}
	}
	
	public virtual void SetAttacked()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Attacked[this.attackedIndex];
			this.attackedIndex++;
			
			if (this.attackedIndex > this.Attacked.Length - 1)
			{
				this.attackedIndex = 0;
			}
		}
	}
	
	public virtual void SetAttacking()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Attacking[this.attackingIndex];
			this.attackingIndex++;
			
			if (this.attackingIndex > this.Attacking.Length - 1)
			{
				this.attackingIndex = 0;
			}
		}
	}
	
	public virtual void SetBurning()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Burning[this.burningIndex];
			this.burningIndex++;
			
			if (this.burningIndex > this.Burning.Length - 1)
			{
				this.burningIndex = 0;
			}
		}
	}
	
	public virtual void SetCold()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Cold[this.coldIndex];
			this.coldIndex++;
			
			if (this.coldIndex > this.Cold.Length - 1)
			{
				this.coldIndex = 0;
			}
		}
	}
	
	public virtual void SetDying()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Dying[this.dyingIndex];
			this.dyingIndex++;
			
			if (this.dyingIndex > this.Dying.Length - 1)
			{
				this.dyingIndex = 0;
			}
		}
	}
	
	public virtual void SetLanding()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Landing[this.landingIndex];
			this.landingIndex++;
			
			if (this.landingIndex > this.Landing.Length - 1)
			{
				this.landingIndex = 0;
			}
		}
	}
	
	public virtual void SetThrowBreath()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.ThrowBreath[this.throwBreathIndex];
			this.throwBreathIndex++;
			
			if (this.throwBreathIndex > this.ThrowBreath.Length - 1)
			{
				this.throwBreathIndex = 0;
			}
		}
	}
	
	public virtual void SetHurt()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Hurt[this.hurtIndex];
			this.hurtIndex++;
			
			if (this.hurtIndex > this.Hurt.Length - 1)
			{
				this.hurtIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Reads the Phrase_TiredHurt array built in InitializePlayerVocalAudioClips rather than a
	/// named field. The dictionary indexer throws if that enum value was not registered there.
	/// </summary>
	public virtual void SetTiredHurt()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.playerVocalAudioTypeClips[PlayerVocalAudioType.Phrase_TiredHurt][this.tiredHurtIndex];
			this.tiredHurtIndex++;
			
			if (this.tiredHurtIndex > this.playerVocalAudioTypeClips[PlayerVocalAudioType.Phrase_TiredHurt].Length - 1)
			{
				this.tiredHurtIndex = 0;
			}
		}
	}
	
	public virtual void SetClueRecognition()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.ClueRecognition[this.clueIndex];
			this.clueIndex++;
			
			if (this.clueIndex > this.ClueRecognition.Length - 1)
			{
				this.clueIndex = 0;
			}
		}
	}
	
	public virtual void SetFrustrated()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Frustrated[this.frustratedIndex];
			this.frustratedIndex++;
			
			if (this.frustratedIndex > this.Frustrated.Length - 1)
			{
				this.frustratedIndex = 0;
			}
		}
	}
	
	public virtual void SetInterjection()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Interjection[this.interjectionIndex];
			this.interjectionIndex++;
			
			if (this.interjectionIndex > this.Interjection.Length - 1)
			{
				this.interjectionIndex = 0;
			}
		}
	}
	
	public virtual void SetCrap()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Crap[this.crapIndex];
			this.crapIndex++;
			
			if (this.crapIndex > this.Crap.Length - 1)
			{
				this.crapIndex = 0;
			}
		}
	}
	
	public virtual void SetDamn()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Damn[this.damnIndex];
			this.damnIndex++;
			
			if (this.damnIndex > this.Damn.Length - 1)
			{
				this.damnIndex = 0;
			}
		}
	}
	
	public virtual void SetWhoa()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Whoa[this.whoaIndex];
			this.whoaIndex++;
			
			if (this.whoaIndex > this.Whoa.Length - 1)
			{
				this.whoaIndex = 0;
			}
		}
	}
	
	public virtual void SetChoke()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Choke[this.chokeIndex];
			this.chokeIndex++;
			
			if (this.chokeIndex > this.Choke.Length - 1)
			{
				this.chokeIndex = 0;
			}
		}
	}
	
	public virtual void SetColdBlast()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.ColdBlast[this.coldBlastIndex];
			this.coldBlastIndex++;
			
			if (this.coldBlastIndex > this.ColdBlast.Length - 1)
			{
				this.coldBlastIndex = 0;
			}
		}
	}
	
	public virtual void SetNo()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.No[this.noIndex];
			this.noIndex++;
			
			if (this.noIndex > this.No.Length - 1)
			{
				this.noIndex = 0;
			}
		}
	}
	
	public virtual void SetScared()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Scared[this.scaredIndex];
			this.scaredIndex++;
			
			if (this.scaredIndex > this.Scared.Length - 1)
			{
				this.scaredIndex = 0;
			}
		}
	}
	
	public virtual void SetSneeze()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Sneeze[this.sneezeIndex];
			this.sneezeIndex++;
			
			if (this.sneezeIndex > this.Sneeze.Length - 1)
			{
				this.sneezeIndex = 0;
			}
		}
	}
	
	public virtual void SetTired()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Tired[this.tiredIndex];
			this.tiredIndex++;
			
			if (this.tiredIndex > this.Tired.Length - 1)
			{
				this.tiredIndex = 0;
			}
		}
	}
	
	public virtual void SetBigWhoa()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.BigWhoa[this.bigWhoaIndex];
			this.bigWhoaIndex++;
			
			if (this.bigWhoaIndex > this.BigWhoa.Length - 1)
			{
				this.bigWhoaIndex = 0;
			}
		}
	}
	
	public virtual void SetBigCrap()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.BigCrap[this.bigCrapIndex];
			this.bigCrapIndex++;
			
			if (this.bigCrapIndex > this.BigCrap.Length - 1)
			{
				this.bigCrapIndex = 0;
			}
		}
	}
	
	public virtual void SetCough()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.Cough[this.coughIndex];
			this.coughIndex++;
			
			if (this.coughIndex > this.Cough.Length - 1)
			{
				this.coughIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Uses the ExhaleExercise breath clips as one-shot grunts, with its own counter separate from
	/// the breath loop's exhaleIndex.
	/// </summary>
	public virtual void SetGrunt()
	{
		if (!(bool)this.preferredClip)
		{
			this.preferredClip = this.ExhaleExercise[this.gruntCount];
			this.gruntCount++;
			
			if (this.gruntCount > this.ExhaleExercise.Length - 1)
			{
				this.gruntCount = 0;
			}
		}
	}
	
	public virtual bool IsCaveLevel()
	{
		return this.isCaveLevel;
	}
	
	/// <summary>
	/// Derives the level flags from the active scene name. Cave and Bioreserve match any name
	/// containing them, while Canyon, LandingSite and Hibernation must match exactly. LUT zones are
	/// reloaded because they belong to the scene.
	/// </summary>
	public virtual void InitializeBreathVisibilityFactors()
	{
		this.isCaveLevel = SceneManager.GetActiveScene().name.Contains("Cave");
		this.isOutdoorLevel = SceneManager.GetActiveScene().name == "Canyon" || SceneManager.GetActiveScene().name == "LandingSite";
		this.isHibernationLevel = SceneManager.GetActiveScene().name == "Hibernation";
		this.isBioreserveLevel = SceneManager.GetActiveScene().name.Contains("Bioreserve");
		
		this.LoadColorLUTZones();
	}
	
	public virtual void LoadColorLUTZones()
	{
		this.colorLUTZones = UnityEngine.Object.FindObjectsOfType(typeof(ColorLUTZone)) as ColorLUTZone[];
	}
	
	/// <summary>
	/// Returns the first zone, in FindObjectsOfType order, that contains the player. A zone gated
	/// by DoEnableOnPDK counts only if EnabledOnPDK is true; otherwise the search moves on to the
	/// next zone. It returns null when there are no zones or none match.
	/// </summary>
	private ColorLUTZone FindColorLUTZone()
	{
		if (null != this.colorLUTZones && this.colorLUTZones.Length > 0)
		{
			ColorLUTZone[] arr = this.colorLUTZones;
			
			foreach(ColorLUTZone zone in arr)
			{
				if (zone.IsPlayerInZone())
				{
					if (zone.DoEnableOnPDK())
					{
						if (zone.EnabledOnPDK())
						{
							return zone;
						}
					}
					else
					{
						return zone;
					}
				}
			}
		}
		
		return null;
	}
	
	public virtual ColorLUTZone GetCurrentColorLUTZone()
	{
		return this.currentColorLUTZone;
	}
	
	public virtual bool IsCold()
	{
		return this.isCold;
	}
	
	public virtual bool IsInColorLUTZone()
	{
		return this.isInColorLUTZone;
	}
	
	/// <summary>
	/// Re-checks the zone about every 0.48 s rather than every frame. A cold zone only ever sets
	/// isCold to true here; HandleBreathVisibility is what recomputes it and can set it back to
	/// false on its own interval.
	/// </summary>
	public virtual void HandleColorLUTZone(float deltaTime)
	{
		if (this.colorLutZoneCounter > 0.48f)
		{
			this.colorLutZoneCounter = 0f;
			this.currentColorLUTZone = this.FindColorLUTZone();
			
			if (this.currentColorLUTZone)
			{
				this.isInColorLUTZone = true;
				
				if (this.currentColorLUTZone.IsColdZone())
				{
					this.isCold = true;
				}
			}
			else
			{
				this.isInColorLUTZone = false;
			}
		}
		
		this.colorLutZoneCounter += deltaTime;
	}
	
	public virtual void SetColdArea(bool c)
	{
		this.isColdArea = c;
	}
	
	/// <summary>
	/// On each check, isCold becomes true for a flagged cold area, cave or bioreserve levels, or
	/// outdoor levels at night. A closed helmet overrides all of these. The result turns the breath
	/// particles on or off.
	/// </summary>
	public virtual void HandleBreathVisibility(float deltaTime)
	{
		if (this.breathCounter > this.maxBreathCounter)
		{
			this.breathCounter = 0f;
			this.maxBreathCounter = UnityEngine.Random.Range(2.25f, 2.86f);
			
			this.isCold = this.isColdArea || this.isCaveLevel || this.isBioreserveLevel || (this.isOutdoorLevel && this.gameTime.IsNight());
			
			if (this.playerHelmet.HasHelmet() && this.playerHelmet.IsClosed())
			{
				this.isCold = false;
			}
			
			this.ShowVisibleBreath(this.isCold);
		}
		
		this.breathCounter += deltaTime;
	}
	
	/// <summary>
	/// Chooses the arrays for the next breath clip. An active override is consumed first, one call
	/// per clip, three in all. After that, injured health picks a laboured pattern with cooldowns,
	/// and otherwise running, cold, helmet and indoor state decide the pattern.
	/// </summary>
	public virtual void SetNextAudioClip(float deltaTime)
	{
		if (this.overrideInhaleExhale)
		{
			this.overrideInhaleExhaleCount++;
			
			if (this.overrideInhaleExhaleCount >= 3)
			{
				this.overrideInhaleExhaleCount = 0;
				this.overrideInhaleExhale = false;
			}
			
			return;
		}
		
		float hp = this.playerAttributes.GetHealth();

		// The injured tiers fall through in order, so a lower tier can fire while a higher one is
		// cooling down. For example, with hp 35 and 7 s since the last switch, the hp>30 tier
		// needs 10 s and the hp>20 tier needs 8 s, but the hp>10 tier needs only 6 s, so injured
		// clips are chosen and the timer restarts. When no cooldown has passed, the medium clips
		// are used.
		if (hp <= this.playerAttributes.GetHealthInjuredThreshold())
		{
			if (hp > 50f && Time.time - this.lastNonStandardBreathTime > 15f)
			{
				this.currentInhale = this.InhaleMedium;
				this.currentExhale = this.ExhaleExercise;
				this.lastNonStandardBreathTime = Time.time;
			}
			else if (hp > 40f && Time.time - this.lastNonStandardBreathTime > 12f)
			{
				this.currentInhale = this.InhaleMedium;
				this.currentExhale = this.ExhaleExercise;
				this.lastNonStandardBreathTime = Time.time;
			}
			else if (hp > 30f && Time.time - this.lastNonStandardBreathTime > 10f)
			{
				this.currentInhale = this.InhaleShort;
				this.currentExhale = this.ExhaleExercise;
				this.lastNonStandardBreathTime = Time.time;
			}
			else if (hp > 20f && Time.time - this.lastNonStandardBreathTime > 8f)
			{
				this.currentInhale = this.InhaleMedium;
				this.currentExhale = this.ExhaleInjured;
				this.lastNonStandardBreathTime = Time.time;
			}
			else if (hp > 10f && Time.time - this.lastNonStandardBreathTime > 6f)
			{
				this.currentInhale = this.InhaleInjured;
				this.currentExhale = this.ExhaleInjured;
				this.lastNonStandardBreathTime = Time.time;
			}
			else if (Time.time - this.lastNonStandardBreathTime > 4f)
			{
				this.currentInhale = this.InhaleChoke;
				this.currentExhale = this.ExhaleChoke;
				this.lastNonStandardBreathTime = Time.time;
			}
			else
			{
				this.currentInhale = this.InhaleMedium;
				this.currentExhale = this.ExhaleMedium;
			}
		}
		else 
		{
			// Exercise clips are chosen only once runCounter exceeds 5; otherwise the counter is
			// zeroed and the soft clips are used.
			if (this.physicsFPSWalker.IsRunning())
			{
				this.runCounter++;
				
				if (this.runCounter > 5)
				{
					this.currentInhale = this.InhaleExercise;
					this.currentExhale = this.ExhaleExercise;
				}
				else
				{
					this.runCounter = 0;
					this.currentInhale = this.InhaleSoft;
					this.currentExhale = this.ExhaleSoft;
				}
			}
			else
			{
				this.runCounter = 0;
				
				// Visible breath, or the apparition flag, takes priority. Next, a helmet that
				// cannot supply air, or being outdoors without a helmet, gives the medium/short
				// pattern; all other cases breathe softly.
				if (this.visibleBreathRenderer.enabled || this.enabledForApparition)
				{
					this.currentInhale = this.InhaleCold;
					this.currentExhale = this.ExhaleCold;
				}
				else if (this.playerHelmet.HasHelmet())
				{
					if (this.playerHelmet.CanBreath())
					{
						this.currentInhale = this.InhaleSoft;
						this.currentExhale = this.ExhaleSoft;
					}
					else
					{
						this.currentInhale = this.InhaleMedium;
						this.currentExhale = this.ExhaleShort;
					}
				}
				else
				{
					if (this.playerHelmet.IsIndoors())
					{
						this.currentInhale = this.InhaleSoft;
						this.currentExhale = this.ExhaleSoft;
					}
					else
					{
						this.currentInhale = this.InhaleMedium;
						this.currentExhale = this.ExhaleShort;
					}
				}
				
				// GetCoughRate is rolled again at every comparison. The counter grows by 0.1 per
				// standing breath selection, not by real time: outside the lab, 55–75 means
				// roughly 550–750 selections between coughs. A cough is queued only if there is no
				// helmet or the helmet is open.
				if (this.coughCounter > this.GetCoughRate())
				{
					this.coughCounter = 0f;
					
					if (!this.playerHelmet.HasHelmet())
					{
						this.SetCough();
					}
					else
					{
						if (this.playerHelmet.IsOpen())
						{
							this.SetCough();
						}
					}
				}
				
				this.coughCounter += deltaTime;
			}
		}
	}
	
	public virtual void EnableForApparition()
	{
		this.enabledForApparition = true;
	}
	
	public virtual void DisableForApparition()
	{
		this.enabledForApparition = false;
	}
	
	/// <summary>
	/// Random interval in the units of coughCounter. It is much shorter in Lab1 than in other
	/// scenes.
	/// </summary>
	public virtual float GetCoughRate()
	{
		if (this.inLab)
		{
			return UnityEngine.Random.Range(5f, 12f);
		}
		
		return UnityEngine.Random.Range(55f, 75f);
	}
	
	public virtual float GetVocalRate()
	{
		return UnityEngine.Random.Range(0.4f, 0.8f);
	}
	
	/// <summary>
	/// Runs its state machine once every breathDurationCheck seconds. A pending reaction takes over
	/// the source: the first tick switches to Preferred and stops the current clip unless speech
	/// holds it, and a later tick plays the reaction. When that clip ends the state returns to
	/// Inhale. Otherwise a queued Speech clip plays, or the next inhale or exhale starts.
	/// </summary>
	public virtual void HandleNextVocalBreath(float deltaTime)
	{
		if (this.vocalCounter > this.breathDurationCheck)
		{
			this.vocalCounter = 0f;
			// Resets the volume on every tick. This also restores the volume after Start's silence
			// and after a reaction's random volume.
			this.playerAudio.volume = this.DefaultVolume * this.volumeModifier;
			
			if ((bool)this.preferredClip)
			{
				if (this.playerAudioType == PlayerAudioType.Preferred)
				{
					if (!this.playerAudio.isPlaying)
					{
						this.playerAudio.clip = this.preferredClip;
						// Reactions vary by up to 10 % in volume and pitch. The breath and speech
						// branches restore defaultPitch afterwards.
						this.playerAudio.volume = this.DefaultVolume * this.volumeModifier * UnityEngine.Random.Range(0.9f, 1f);
						this.playerAudio.pitch = UnityEngine.Random.Range(0.9f, 1f);
						this.playerAudio.Play();
						this.preferredClip = null;
					}
				}
				else if (this.playerAudioType != PlayerAudioType.Preferred)
				{
					this.playerAudioType = PlayerAudioType.Preferred;
					
					if (!this.isHandlingSpeech)
					{
						this.playerAudio.Stop();
					}
				}
			}
			else if (this.playerAudioType == PlayerAudioType.Preferred)
			{
				if (!this.playerAudio.isPlaying)
				{
					this.playerAudioType = PlayerAudioType.Inhale;
				}
			}
			else if (!this.playerAudio.isPlaying && (bool)this.speechClip)
			{
				this.playerAudio.clip = this.speechClip;
				this.playerAudioType = PlayerAudioType.Speech;
				this.playerAudio.volume = this.DefaultVolume * this.volumeModifier;
				this.playerAudio.pitch = this.defaultPitch;
				this.playerAudio.Play();
				this.speechClip = null;
			}
			else if (!this.playerAudio.isPlaying)
			{
				if (this.inhaling)
				{
					// The arrays are chosen just before each clip, so any pattern change takes
					// effect on the next breath.
					this.SetNextAudioClip(breathDurationCheck);
					
					// Once the index runs past the end of the current array, a random start is
					// picked. For example, with a length of 3 and an index of 3, Random.Range(0,
					// 3) gives 0–2, and the index then increments from there. This also covers a
					// switch to a shorter array.
					if (this.inhaleIndex > this.currentInhale.Length - 1)
					{
						this.inhaleIndex = UnityEngine.Random.Range(0, this.currentInhale.Length);
					}
					else if (this.inhaleIndex >= this.currentInhale.Length)
					{
						this.inhaleIndex = 0;
					}
					
					AudioClip audioClip2 = this.currentInhale[this.inhaleIndex];
					this.playerAudio.clip = audioClip2;
					this.playerAudioType = PlayerAudioType.Inhale;
					this.playerAudio.volume = this.DefaultVolume * this.volumeModifier;
					this.playerAudio.pitch = this.defaultPitch;
					this.playerAudio.Play();
					this.inhaling = false;
					this.inhaleIndex++;
				}
				else
				{
					this.SetNextAudioClip(breathDurationCheck);
					
					if (this.exhaleIndex > this.currentExhale.Length - 1)
					{
						this.exhaleIndex = UnityEngine.Random.Range(0, this.currentExhale.Length);
					}
					else if (this.exhaleIndex >= this.currentExhale.Length)
					{
						this.exhaleIndex = 0;
					}
					
					// One particle is emitted with each exhale, only while visible breath is on
					// and the system is not already playing.
					if (this.showVisibleBreath && !this.VisibleBreath.isPlaying)
					{
						this.VisibleBreath.enableEmission = true;
						this.VisibleBreath.Emit(1);
					}
					
					AudioClip audioClip3 = this.currentExhale[this.exhaleIndex];
					this.playerAudio.clip = audioClip3;
					this.playerAudioType = PlayerAudioType.Exhale;
					this.playerAudio.volume = this.DefaultVolume * this.volumeModifier;
					this.playerAudio.pitch = this.defaultPitch;
					this.playerAudio.Play();
					this.inhaling = true;
					this.exhaleIndex++;
				}
			}
		}

		this.vocalCounter += deltaTime;
	}
	
	/// <summary>
	/// Visibility is updated first so that the breath loop reads the current renderer state when
	/// choosing cold clips. Zone tracking runs last and is not read until the next frame.
	/// </summary>
	public virtual void Update()
	{
		if (!this.muted)
		{
			this.HandleBreathVisibility(Time.deltaTime);
			this.HandleNextVocalBreath(Time.deltaTime);
			this.HandleColorLUTZone(Time.deltaTime);
		}
	}
}
