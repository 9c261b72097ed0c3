/*
 * Shows a line of text on the helmet's left console when the player looks toward a point within
 * range or stands inside its collider, and can also play a player vocal line. Awake caches the
 * required components, throwing if GameDataSerializable or Cullee is missing. Start resolves the
 * player's parts through PlayerManager, decides whether the trigger is one-shot and loads its
 * saved noticed flag. Update runs a check at a randomized interval of about half a second;
 * WatchPlayerDirection then starts the HandleConsoleText coroutine, or stops text already shown
 * once the player leaves. Persistent flags go through GameDataManager under keys built from the
 * GameDataSerializable GUID. MonitorPlayerEvent forwards player positions to a SecurityBot.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;

[Serializable]
public class SebastianInteractionTrigger : MonoBehaviour
{
	[Tooltip("A required PDK to trigger the vocal.")]
	public string PrerequisitePDK;

	[Tooltip("Disable this when this PDK is set")]
	public string DisableOnPDK;

	[Space(5f)]
	[Tooltip("How close the player has to be for this to trigger")]
	public float TriggerDistance;

	[Tooltip("How on target the player has to be looking for this to trigger (as if staring at something)")]
	public float DirectionAccuracy;

	[Tooltip("Play a player vocal audio snippet when this is triggered. This triggers regardless of ConsoleText settings.")]
	public PlayerVocalAudioType OnTriggerPlayerVocalAudio;

	[Tooltip("Play a sebastian dialogue only once when this is triggered")]
	public AudioClip OnTriggerSebastianDialogue;

	[Tooltip("Check this if this should be triggered in a collider area")]
	public bool TriggerInColliderBounds;

	[Tooltip("Replaces [REWIRED_ACTION] with the description in the OnTriggerConsoleText. Automatically disables if this button is pressed.")]
	[Space(5f)]
	public int RewiredActionKeySwap;

	[TextArea(3,7), Tooltip("Text to display on the console when triggered")]
	public string OnTriggerConsoleText;

	[Tooltip("If set, overrides OnTriggerConsoleText and uses predefined logic to determine the console text")]
	public SebastianObservation OnTriggerObservationConsoleText;

	[Tooltip("If this PDK is true, then the value of MemoryValuePDK along with MemoryMessage will be displayed in the left console text overriding OnTriggerConsoleText")]
	public string MemoryPDK;

	[Tooltip("A PDK value to display with the MemoryMessage")]
	public string MemoryValuePDK;

	[Tooltip("Formatted as MemoryPDK value pre-appended to this message")]
	public string MemoryMessage;

	[Space(5f)]
	[Tooltip("If true, this will only be allowed to trigger once")]
	private bool onlyTriggerOnce;

	public bool DoDebug;

	[Tooltip("If this trigger is placed very close to objects that might block it, then use this to adjust the world position past those objects")]
	public Vector3 AdjustedWorldPosition;

	private GameDataManager gameDataManager;

	private ResourceManager resourceManager;

	private Transform playerCamera;

	private PlayerHelmet playerHelmet;

	private PlayerVocalAudio playerVocalAudio;

	private PlayerInventory playerInventory;

	private Transform _transform;

	private Transform player;

	private PlayerProfile playerProfile;

	/// <summary>
	/// For one-shot triggers this is loaded in Start and saved when the trigger fires, so a trigger
	/// already noticed stays silent in later sessions.
	/// </summary>
	private bool noticed;

	private GameDataSerializable gameDataSerializable;

	private GameTask gameTask;

	private PlayerManager playerManager;

	private Player replayer;

	private Collider playerCollider;

	private Collider _collider;

	private Cullee cullee;

	private bool isPuzzleClueAcuity;

	private LayerMask playerVisibilityLayer;

	private bool doWatchPlayer;

	private bool isPuzzleClueByProgressPDK;

	private bool _enabled;

	/// <summary>
	/// Update counts frame time in counter until it exceeds this limit. Start randomizes the first
	/// limit between 0.751 and 1.111, so the first check time varies per trigger; later limits fall
	/// between 0.5 and 0.6.
	/// </summary>
	private float counterLimit;

	private float counter;

	/// <summary>
	/// Set for the whole run of HandleConsoleText, so WatchPlayerDirection never starts a second
	/// copy while one is showing text.
	/// </summary>
	private bool isHandlingConsoleText;

	private ConsoleText _consoleText;

	private float lastTrigger;

	/// <summary>
	/// Not persisted, so the vocal line plays at most once for each lifetime of this component,
	/// even on repeatable triggers.
	/// </summary>
	private bool playedVocalAudioType;

	public SebastianInteractionTrigger()
	{
		TriggerDistance = 30f;
		DirectionAccuracy = 0.75f;
		RewiredActionKeySwap = -1;
		onlyTriggerOnce = true;
		_enabled = true;
		counterLimit = 1.1f;
	}

	public virtual void Awake()
	{
		_transform = this.transform;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		if(!((bool)gameDataSerializable)) throw new UnityException(RuntimeServices.op_Addition("Missing GameDataSerializable for ", _transform));
		cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		if(!((bool)cullee)) throw new UnityException("Missing Cullee for SebastianVocalTrigger");
		gameDataManager = GameDataManager.GetInstance();
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		gameTask = (GameTask)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(GameTask));
		replayer = ReInput.players.GetPlayer(0);
		playerVisibilityLayer = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Concrete") | 1 << LayerMask.NameToLayer("PlayerLayer");
	}

	public virtual Cullee GetCullee()
	{
		return cullee;
	}

	public virtual void Start()
	{
		player = GameObject.FindWithTag("Player").transform;
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerCamera = (Transform)playerManager.GetPlayerCamera().transform.GetComponent(typeof(Transform));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerProfile = playerManager.GetPlayerProfile();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerInventory = playerManager.GetPlayerInventory();
		playerCollider = playerManager.GetPlayerCollider();
		counterLimit = UnityEngine.Random.Range(0.751f,1.111f);
		onlyTriggerOnce = IsOnlyTriggerOnce();
		// The key is the GUID followed by "_noticed_pdkt", read with a default of false.
		if(onlyTriggerOnce) noticed = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID,"_noticed_pdkt"),false);
		// A trigger with no text and no observation fails at Start instead of firing silently.
		if(string.IsNullOrEmpty(OnTriggerConsoleText) && OnTriggerObservationConsoleText == SebastianObservation.None) throw new UnityException("Missing at least OnTriggerConsoleText on OnTriggerObservationConsoleText");
		// If DisableOnPDK already has a value at startup, the trigger begins disabled.
		if(!string.IsNullOrEmpty(DisableOnPDK)) _enabled = !gameDataManager.HasPlayerDataValue(DisableOnPDK);
	}

	public virtual bool IsOnlyTriggerOnce()
	{
		// Returns true only when MemoryPDK, MemoryValuePDK and MemoryMessage are all null or
		// empty. Any memory field makes the trigger repeatable, so the remembered value can be
		// shown more than once.
		return !(!string.IsNullOrEmpty(MemoryPDK) || !string.IsNullOrEmpty(MemoryValuePDK) || !string.IsNullOrEmpty(MemoryMessage));
	}

	public virtual float Dot(Vector3 forward, Vector3 direction)
	{
		return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
	}

	public virtual bool IsEnabled()
	{
		return _enabled;
	}

	public virtual bool HasPrequisites()
	{
		// An empty prerequisite counts as met.
		return string.IsNullOrEmpty(PrerequisitePDK) || gameDataManager.HasPlayerDataValue(PrerequisitePDK);
	}

	public virtual void Update()
	{
		SebastianInteractionTrigger __sebastian = this;
		if(!(counter <= counterLimit))
		{
			counter = 0;
			counterLimit = UnityEngine.Random.Range(0.5f,0.6f);
			if(_enabled)
			{
				if(onlyTriggerOnce)
				{
					// A one-shot trigger stops watching once noticed, while a repeatable one
					// checks on every tick that its prerequisite holds.
					if(!(noticed) && HasPrequisites()) __sebastian.WatchPlayerDirection();
				}
				else
				{
					if(HasPrequisites()) __sebastian.WatchPlayerDirection();
				}
			}
			// DisableOnPDK is read again on each tick, and text still on screen is stopped as soon
			// as the trigger becomes disabled.
			if(!string.IsNullOrEmpty(DisableOnPDK))
			{
				_enabled = !gameDataManager.HasPlayerDataValue(DisableOnPDK);
				if(!(_enabled) && _consoleText != null)
				{
					playerHelmet.StopLeftConsoleText(_consoleText);
					_consoleText = null;
				}
			}
		}
		// The button is polled every frame rather than only on the timed tick, so a press is not
		// missed between ticks.
		if(_enabled && RewiredActionKeySwap > -1 && replayer.GetButtonDown(RewiredActionKeySwap))
		{
			_enabled = false;
			if(!(_enabled) && _consoleText != null)
			{
				playerHelmet.StopLeftConsoleText(_consoleText);
				_consoleText = null;
			}
		}
		counter += Time.deltaTime;
	}

	public virtual Vector3 GetPosition()
	{
		// Fetches the transform lazily to cover calls made before Awake has cached it.
		if(!((bool)_transform)) _transform = this.transform;
		return _transform.position + AdjustedWorldPosition;
	}

	public virtual bool IsInPlayerView()
	{
		Vector3 facingTrigger = GetPosition();
		Vector3 targetDir = facingTrigger - playerCamera.position;
		Vector3 direction = targetDir.normalized;
		// Both vectors have unit length, so the dot product is the cosine of the angle between the
		// view and the target. With the default accuracy of 0.75, the point must lie within about
		// 41 degrees of the camera's forward direction.
		float dot = Dot(direction,playerCamera.forward);
		bool result = dot > DirectionAccuracy;
		if(result)
		{
			// The distance test compares squared distance with TriggerDistance squared, so the
			// default 30 allows 30 units.
			result = !(targetDir.sqrMagnitude > TriggerDistance * TriggerDistance);
		}
		return result;
	}

	private string GetShockingKeyPadConsoleText()
	{
		return "Pin entries can be circumvented";
	}

	private string GetRechargerConsoleText()
	{
		return null;
	}

	private string GetHackingPinEntryConsoleText()
	{
		string consoleText = "Pin entries can be circumvented";
		// The first inventory item that matches any of the prefixes decides the text. For example,
		// if a Defibrillator comes before a HackingDevice in the list, the result is "Pin entries
		// can be shorted".
		System.Collections.Generic.List<InventoryItem> items = playerInventory.GetInventoryItems();
		if(items != null)
		{
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(items);
			while(enumerator.MoveNext())
			{
				object o = enumerator.Current;
				// The enumerator is untyped, so elements that are not already InventoryItem are
				// coerced before the cast.
				if(!(o is InventoryItem)) o = RuntimeServices.Coerce(o, typeof(InventoryItem));
				InventoryItem item = (InventoryItem)o;
				if(item.GetTransform().name.StartsWith("HackingDevice2"))
				{
					consoleText = "Pin entries can be hacked";
					break;
				}
				if(item.GetTransform().name.StartsWith("HackingDevice"))
				{
					consoleText = "Pin entries can be hacked";
					break;
				}
				if(item.GetTransform().name.StartsWith("Defibrillator"))
				{
					consoleText = "Pin entries can be shorted";
					break;
				}
				if(item.GetTransform().name.StartsWith("ElectricSpanner"))
				{
					consoleText = "Pin entries can be shorted";
					break;
				}
			}
		}
		return consoleText;
	}

	private string GetPrivateLockerPinEntryConsoleText()
	{
		string consoleText = "Must be a key code around somewhere...";
		System.Collections.Generic.List<InventoryItem> items = playerInventory.GetInventoryItems();
		if(items != null)
		{
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(items);
			while(enumerator.MoveNext())
			{
				object o = enumerator.Current;
				if(!(o is InventoryItem)) o = RuntimeServices.Coerce(o, typeof(InventoryItem));
				InventoryItem item = (InventoryItem)o;
				if(item.GetTransform().name.StartsWith("EdnaTokenDongle"))
				{
					consoleText = "A key code dongle I have might work...";
					break;
				}
			}
		}
		return consoleText;
	}

	private string GetInvestigationInstruction()
	{
		// Builds the prompt from InputHandler's description of the bound input type, wrapped
		// between "Press " and the action phrase.
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition("Press ",InputHandler.GetInputTypeDescription(26)), " to view locations");
	}

	private string GetPutAwayItemInstruction()
	{
		// Returns null when nothing is equipped, and HandleConsoleText then shows no text.
		if(!playerManager.HasExamineObject() || !playerManager.GetExamineObject().IsItemEquipped())
		{
			return null;
		}
		return "Use the Quick Menu to inventory your weapon/device";
	}

	private string GetJumpConsoleText()
	{
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition("Press ",InputHandler.GetInputTypeDescription(10)), " to jump");
	}

	private string GetCrouchConsoleText()
	{
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition("Press ",InputHandler.GetInputTypeDescription(11)), " to crouch");
	}

	private string GetProneConsoleText()
	{
		// Uses the same input type as the crouch prompt, worded with "Hold".
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition("Hold ",InputHandler.GetInputTypeDescription(11))," to go prone");
	}

	public virtual System.Collections.IEnumerator HandleConsoleText()
	{
		isHandlingConsoleText = true;
		string consoleText = null;
		// An observation takes precedence; observation values not listed here fall back to
		// OnTriggerConsoleText. Without an observation, OnTriggerConsoleText is used unless
		// MemoryPDK has a value, in which case the memory text replaces it.
		if(OnTriggerObservationConsoleText != SebastianObservation.None)
		{
			SebastianObservation observation = OnTriggerObservationConsoleText;
			if(observation == SebastianObservation.Recharger) consoleText = GetRechargerConsoleText();
			else if(observation == SebastianObservation.ShockingKeyPad) consoleText = GetShockingKeyPadConsoleText();
			else if(observation == SebastianObservation.HackingPinEntry) consoleText = GetHackingPinEntryConsoleText();
			else if(observation == SebastianObservation.PrivateLockerPinEntry) consoleText = GetPrivateLockerPinEntryConsoleText();
			else if(observation == SebastianObservation.JumpInstruction) consoleText = GetJumpConsoleText();
			else if(observation == SebastianObservation.CrouchInstruction) consoleText = GetCrouchConsoleText();
			else if(observation == SebastianObservation.ProneInstruction) consoleText = GetProneConsoleText();
			else if(observation == SebastianObservation.InvestigationInstruction) consoleText = GetInvestigationInstruction();
			else if(observation == SebastianObservation.PutAwayItem) consoleText = GetPutAwayItemInstruction();
			else consoleText = OnTriggerConsoleText;
		}
		else if(!string.IsNullOrEmpty(OnTriggerConsoleText))
		{
			if(!string.IsNullOrEmpty(MemoryPDK))
			{
				// MemoryMessage and the stored value are joined with a space, and "--" stands in
				// for a missing value; for example, MemoryMessage "Code:" with no stored value
				// gives "Code: --".
				if(gameDataManager.HasPlayerDataValue(MemoryPDK)) consoleText = RuntimeServices.op_Addition(RuntimeServices.op_Addition(MemoryMessage," "),gameDataManager.GetPlayerData(MemoryValuePDK,"--"));
				else consoleText = OnTriggerConsoleText;
			}
			else consoleText = OnTriggerConsoleText;
		}
		else if(!string.IsNullOrEmpty(MemoryPDK) && gameDataManager.HasPlayerDataValue(MemoryPDK))
		{
			consoleText = RuntimeServices.op_Addition(RuntimeServices.op_Addition(MemoryMessage," "),gameDataManager.GetPlayerData(MemoryValuePDK,"--"));
		}

		// Empty text skips the display, and the coroutine only clears isHandlingConsoleText.
		if(!(string.IsNullOrEmpty(consoleText)))
		{
			if(DoDebug) Debug.Log(RuntimeServices.op_Addition("SebastianInteractionTrigger: found console text ",consoleText));
			// Replaces the placeholder with the description of the configured input, for example
			// "Press [REWIRED_ACTION]" becomes "Press " followed by that description.
			if(RewiredActionKeySwap > -1 && !string.IsNullOrEmpty(consoleText) && consoleText.Contains("[REWIRED_ACTION]")) consoleText = consoleText.Replace("[REWIRED_ACTION]",InputHandler.GetInputTypeDescription(RewiredActionKeySwap));
			_consoleText = new ConsoleText(consoleText,RuntimeServices.op_Addition(gameDataSerializable.GUID,"_console_text"),ConsoleTextSound.None);
			// Waits for the helmet's display coroutine, given 4.5, then clears _consoleText so
			// IsShowingConsoleText reports false.
			yield return StartCoroutine(playerHelmet.SetLeftConsoleText(_consoleText,4.5f));
			_consoleText = null;
		}

		isHandlingConsoleText = false;
	}

	public virtual bool IsShowingConsoleText()
	{
		return !RuntimeServices.EqualityOperator(_consoleText, null);
	}

	public virtual void OnDisable()
	{
		// Stops any text on screen when the component is disabled, so the helmet does not keep
		// showing it.
		if(_consoleText != null)
		{
			playerHelmet.StopLeftConsoleText(_consoleText);
			_consoleText = null;
		}
	}

	public virtual bool IsInTriggerZone()
	{
		bool result = TriggerInColliderBounds;
		if(result)
		{
			// Tests the collider's axis-aligned bounds against the player's pivot, so the test can
			// pass in corners a rotated or non-box collider does not cover. It needs a Collider on
			// this object.
			result = _collider.bounds.Contains(player.position);
		}
		return result;
	}

	private void WatchPlayerDirection()
	{
		if(IsInPlayerView() || IsInTriggerZone())
		{
			lastTrigger = Time.time;
			if(onlyTriggerOnce)
			{
				noticed = true;
				// Saved at once, so a one-shot trigger stays noticed even if its console text is
				// cut short.
				gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID,"_noticed_pdkt"),noticed);
			}
			if(OnTriggerPlayerVocalAudio != PlayerVocalAudioType.None && !(playedVocalAudioType))
			{
				playerVocalAudio.PlayVocalAudioType(OnTriggerPlayerVocalAudio);
				playedVocalAudioType = true;
			}
			if(DoDebug) Debug.Log(RuntimeServices.op_Addition("SebastianInteractionTrigger: player is in view, isHandlingConsoleText=",isHandlingConsoleText));
			// While the coroutine runs, later ticks in view only refresh the flags and do not
			// restart the text.
			if(!(isHandlingConsoleText)) StartCoroutine(HandleConsoleText());
		}
		else
		{
			// Leaving the view and the zone stops text still on screen before its duration ends.
			if(_consoleText != null)
			{
				if(DoDebug) Debug.Log(RuntimeServices.op_Addition("SebastianInteractionTrigger: player not in view, stopping started console text ",_consoleText));
				playerHelmet.StopLeftConsoleText(_consoleText);
				_consoleText = null;
			}
			else
			{
				if(DoDebug) Debug.Log("SebastianInteractionTrigger: player not in view");
			}
		}
	}

	public virtual void OnDrawGizmos()
	{
		// Draws the icon at the adjusted position, the same point that IsInPlayerView aims at.
		Gizmos.DrawIcon(this.transform.position + AdjustedWorldPosition, "SebastianInteractionTrigger.png", true);
	}

}

[Serializable]
public class MonitorPlayerEvent : PlayerTriggerEvent
{
	private SecurityBot securityBot;

	public MonitorPlayerEvent(SecurityBot sb)
	{
		securityBot = sb;
	}

	public virtual void HandleLastKnownPlayerPosition(Vector3 pos)
	{
		securityBot.UpdatePlayerPosition(pos);
	}

	public virtual void HandlePlayerExit()
	{
		// On exit the bot is sent Vector3.zero in place of a position.
		securityBot.UpdatePlayerPosition(Vector3.zero);
	}

	public virtual void HandlePlayerEnter()
	{
	}

}
