/*
 * Runs an in-world keypad with thirteen keys (A–F, 1–6 and an exit key) and four entry slots; a
 * full match with the code from KeyCodeManager unlocks it. Awake and Start cache the player's
 * managers, the key child transforms and the saved per-GUID unlock flag. Activate focuses the
 * player on the terminal and sets active; Update then reads input, moves the cursor through the
 * key maps and sends presses to ChooseKey. Unlock saves the flag, opens the culling doors and sets
 * optional player data, and MonitorHealth also calls it once the attached Health is dead. A
 * ComputerInterface can drive the keypad instead, and the active, isExiting and isHacking flags
 * gate each other's coroutines.
 */
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine;
using System.Collections;
using Rewired;

[System.Serializable]
public class PinEntry : MonoBehaviour
{
	public string PrerequsitePDK;

	public AudioClip NavigateMenuSound;

	public AudioClip ErrorSound;

	public AudioClip UnlockSound;

	public string FailedPinEntryPDK;

	public CullingDoorHandler[] CullingDoorHandlers;

	/// <summary>
	/// Start overwrites this with the code from KeyCodeManager, so the inspector value is not the
	/// one used.
	/// </summary>
	public string PassCode = "----";

	[Tooltip("A PDK to use for the memory key and to set when this has been unlocked")]
	public string UnlockPDK;

	[Tooltip("A PDK to make sure the vocal isn't triggered too soon")]
	public string PrerequisitePDKVocalAudioOnActivate;

	[Tooltip("A phrase for Seb to say when interacting with pin entry")]
	public PlayerVocalAudioType VocalAudioOnActivate;

	[Tooltip("The name of this pin entry to generate a random key for each playthrough")]
	public string PassCodeKeyName;

	private Transform _transform;

	private Player replayer;

	private PlayerUI playerUI;

	private bool active;

	private PlayerInteractiveRobot playerInteractiveRobot;

	private PlayerVocalAudio playerVocalAudio;

	private Health health;

	private GameDataManager gameDataManager;

	private Transform key1;

	private Transform key2;

	private Transform key3;

	private Transform key4;

	private Transform key5;

	private Transform key6;

	private Transform keyA;

	private Transform keyB;

	private Transform keyC;

	private Transform keyD;

	private Transform keyE;

	private Transform keyF;

	private Transform keyExit;

	private TMPro.TextMeshPro keyScreen;

	private Transform cursor;

	private AudioSource pinAudio;

	private PlayerManager playerManager;

	private bool unlocked;

	private PlayerHelmet playerHelmet;

	private GameDataSerializable gameDataSerializable;

	private Cullee cullee;

	private bool isShowingPinMemory;

	private bool hasComputerInterface;

	private bool isHacking;

	private bool cancelHacking;

	private bool isHacked;

	private ComputerInterface computerInterface;

	/// <summary>
	/// Index of the highlighted key: 0–5 are A–F, 6–11 are 1–6 and 12 is exit, the order used by
	/// GetCharacter and GetCharacterTransform.
	/// </summary>
	private int navIndex;

	/// <summary>
	/// Only written by Update, never read for navigation.
	/// </summary>
	private int lastNavIndex = -1;

	/// <summary>
	/// Each row is a pair: the key index the cursor is on, then the index it moves to. Keys form
	/// rows of three (A B C, D E F, 1 2 3, 4 5 6). Moving up from the top row goes to exit, and
	/// moving up from exit goes to 5 (index 10).
	/// </summary>
	private int[][] upKeyMap = new int[][]
	{
		new int[]{
			0,
			12
		}
		,
		new int[]{
			1,
			12
		}
		,
		new int[]{
			2,
			12
		}
		,
		new int[]{
			3,
			0
		}
		,
		new int[]{
			4,
			1
		}
		,
		new int[]{
			5,
			2
		}
		,
		new int[]{
			6,
			3
		}
		,
		new int[]{
			7,
			4
		}
		,
		new int[]{
			8,
			5
		}
		,
		new int[]{
			9,
			6
		}
		,
		new int[]{
			10,
			7
		}
		,
		new int[]{
			11,
			8
		}
		,
		new int[]{
			12,
			10
		}
	}	;

	/// <summary>
	/// Moving down from the bottom row (4 5 6) goes to exit, and moving down from exit goes to B
	/// (index 1).
	/// </summary>
	private int[][] downKeyMap = new int[][]
	{
		new int[]{
			0,
			3
		}
		,
		new int[]{
			1,
			4
		}
		,
		new int[]{
			2,
			5
		}
		,
		new int[]{
			3,
			6
		}
		,
		new int[]{
			4,
			7
		}
		,
		new int[]{
			5,
			8
		}
		,
		new int[]{
			6,
			9
		}
		,
		new int[]{
			7,
			10
		}
		,
		new int[]{
			8,
			11
		}
		,
		new int[]{
			9,
			12
		}
		,
		new int[]{
			10,
			12
		}
		,
		new int[]{
			11,
			12
		}
		,
		new int[]{
			12,
			1
		}
	}	;

	/// <summary>
	/// Left and right wrap within a row, e.g. left from A (0) goes to C (2); exit maps to itself.
	/// </summary>
	private int[][] leftKeyMap = new int[][]
	{
		new int[]{
			0,
			2
		}
		,
		new int[]{
			1,
			0
		}
		,
		new int[]{
			2,
			1
		}
		,
		new int[]{
			3,
			5
		}
		,
		new int[]{
			4,
			3
		}
		,
		new int[]{
			5,
			4
		}
		,
		new int[]{
			6,
			8
		}
		,
		new int[]{
			7,
			6
		}
		,
		new int[]{
			8,
			7
		}
		,
		new int[]{
			9,
			11
		}
		,
		new int[]{
			10,
			9
		}
		,
		new int[]{
			11,
			10
		}
		,
		new int[]{
			12,
			12
		}
	}	;

	private int[][] rightKeyMap = new int[][]
	{
		new int[]{
			0,
			1
		}
		,
		new int[]{
			1,
			2
		}
		,
		new int[]{
			2,
			0
		}
		,
		new int[]{
			3,
			4
		}
		,
		new int[]{
			4,
			5
		}
		,
		new int[]{
			5,
			3
		}
		,
		new int[]{
			6,
			7
		}
		,
		new int[]{
			7,
			8
		}
		,
		new int[]{
			8,
			6
		}
		,
		new int[]{
			9,
			10
		}
		,
		new int[]{
			10,
			11
		}
		,
		new int[]{
			11,
			9
		}
		,
		new int[]{
			12,
			12
		}
	}	;

	/// <summary>
	/// Set to 1 when input starts and raised on every navigation or choose; Update only accepts a
	/// choose press while it is above zero.
	/// </summary>
	private int charInputCount;

	private bool isExiting;

	/// <summary>
	/// A value of -1 means Exit has not run yet, which DidLogOutTimePass treats as "time has
	/// passed".
	/// </summary>
	private float lastExitTime = -1f;

	private bool isSettingInActive;

	private bool _isEnabled;

	/// <summary>
	/// The four entry slots; "-" marks an empty slot, and ChooseKey fills them left to right.
	/// </summary>
	private string[] inputText = new string[4];

	/// <summary>
	/// healthCounter accumulates frame time until it passes the randomly chosen healthCounterMax,
	/// and then the health check runs.
	/// </summary>
	private float healthCounter;

	private float healthCounterMax;

	/// <summary>
	/// Caches scene references; the player is found by the "Player" tag, so Awake throws if no such
	/// object exists.
	/// </summary>
	public virtual void  Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		replayer = ReInput.players.GetPlayer(0);
		AudioManager a = AudioManager.GetInstance();
		pinAudio = a.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_pin");
		cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		Transform b = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)b.GetComponent(typeof(PlayerManager));
		playerUI = playerManager.GetPlayerUI();
		playerHelmet = playerManager.GetPlayerHelmet();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		health = (Health)_transform.GetComponent(typeof(Health));
		// Health is required because MonitorHealth and CancelHacking use it without further
		// checks.
		if (!((UnityEngine.Object)health))
		{
			throw new UnityException("Missing Health component");
		}
	}

	/// <summary>
	/// Finds the cursor and key children by name. Any missing child makes Find return null and the
	/// GetComponent call throw.
	/// </summary>
	public virtual void  Start()
	{
		cursor = (Transform)_transform.Find("Cursor").GetComponent(typeof(Transform));
		key1 = (Transform)_transform.Find("Keypad1").GetComponent(typeof(Transform));
		key2 = (Transform)_transform.Find("Keypad2").GetComponent(typeof(Transform));
		key3 = (Transform)_transform.Find("Keypad3").GetComponent(typeof(Transform));
		key4 = (Transform)_transform.Find("Keypad4").GetComponent(typeof(Transform));
		key5 = (Transform)_transform.Find("Keypad5").GetComponent(typeof(Transform));
		key6 = (Transform)_transform.Find("Keypad6").GetComponent(typeof(Transform));
		keyA = (Transform)_transform.Find("KeypadA").GetComponent(typeof(Transform));
		keyB = (Transform)_transform.Find("KeypadB").GetComponent(typeof(Transform));
		keyC = (Transform)_transform.Find("KeypadC").GetComponent(typeof(Transform));
		keyD = (Transform)_transform.Find("KeypadD").GetComponent(typeof(Transform));
		keyE = (Transform)_transform.Find("KeypadE").GetComponent(typeof(Transform));
		keyF = (Transform)_transform.Find("KeypadF").GetComponent(typeof(Transform));
		keyExit = (Transform)_transform.Find("KeypadExit").GetComponent(typeof(Transform));
		keyScreen = (TMPro.TextMeshPro)_transform.Find("KeyScreen").GetComponent(typeof(TMPro.TextMeshPro));
		if (!((UnityEngine.Object)keyScreen))
		{
			throw new UnityException("keyScreen is null somehow!");
		}
		// Starts with every slot empty so the first ChooseKey writes into slot 0.
		inputText[0] = "-";
		inputText[1] = "-";
		inputText[2] = "-";
		inputText[3] = "-";
		GameObject a = new GameObject();
		a.name = _transform.name + " Person Position";
		PassCode = KeyCodeManager.GetPinCode(PassCodeKeyName,gameDataManager);
		// The unlock state is saved per object under its GUID, so a keypad unlocked in an earlier
		// session starts unlocked and can't be hit by raycasts.
		unlocked = gameDataManager.GetData(gameDataSerializable.GUID + "_pin_unlocked", false);
		if (unlocked)
		{
			keyScreen.text = "<color=green>" + PassCode + "</color>";
			_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		}
		else
		{
			keyScreen.text = "----";
		}
		// Doors stay locked exactly while the keypad is locked; Unlock runs the same loop after
		// setting unlocked.
		CullingDoorHandler ui;
		int b = 0;
		CullingDoorHandler[] c = CullingDoorHandlers;
		int d = c.Length;
		while (b < d)
		{
			ui = c[b];
			if (unlocked)
			{
				ui.LockDoor = false;
			}
			else
			{
				ui.LockDoor = true;
			}
			b++;
		}
	}

	/// <summary>
	/// Shows the code on the helmet console for 5 seconds, but only when the saved unlock flag is
	/// set; isShowingPinMemory stops Activate from starting a second copy.
	/// </summary>
	public virtual IEnumerator CheckShowPinMemory()
	{
		isShowingPinMemory = true;
		if (gameDataManager.GetData(gameDataSerializable.GUID + "_pin_unlocked", false))
		{
			ConsoleText ct = new ConsoleText("This pin is " + PassCode, gameDataSerializable.GUID + "_pin_memory", ConsoleTextSound.None);
			yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 5f));
		}
		isShowingPinMemory = false;
	}

	public virtual bool HasComputerInterface()
	{
		return hasComputerInterface;
	}

	public virtual ComputerInterface GetComputerInterface()
	{
		return computerInterface;
	}

	/// <summary>
	/// Only runs when the keypad is locked, idle, not being hacked and the player is not already
	/// examining or focused on a terminal. With no ComputerInterface the keypad takes input itself;
	/// otherwise the interface's own Activate runs.
	/// </summary>
	public virtual IEnumerator Activate()
	{
		if (!computerInterface && !unlocked && !active && !playerManager.IsShowingExamineCamera() && !playerManager.IsBusyFocussingOnTerminal() && !isHacking && !playerManager.IsFocussedOnTerminal())
		{
			// If the prerequisite is set but the player doesn't have it yet, only the error sound
			// plays and the keypad stays inactive.
			if (!string.IsNullOrEmpty(PrerequsitePDK) && !gameDataManager.HasPlayerDataValue(PrerequsitePDK))
			{
				pinAudio.clip = ErrorSound;
				pinAudio.Play();
				yield break;
			}
			// Waits for the camera focus to finish before turning input on, so key presses during
			// the move are ignored.
			yield return StartCoroutine(playerManager.FocusOnTerminal(_transform, null));
			if (!isShowingPinMemory)
			{
				StartCoroutine(CheckShowPinMemory());
			}
			if (VocalAudioOnActivate != PlayerVocalAudioType.None)
			{
				bool doVocalPhrase = true;
				if (!string.IsNullOrEmpty(PrerequisitePDKVocalAudioOnActivate))
				{
					doVocalPhrase = gameDataManager.HasPlayerDataValue(PrerequisitePDKVocalAudioOnActivate);
				}
				// The "said_" key makes each vocal type play only once across all keypads that
				// share it.
				if (doVocalPhrase && !gameDataManager.HasPlayerDataValue("said_" + VocalAudioOnActivate.ToString()))
				{
					gameDataManager.SetPlayerData("said_" + VocalAudioOnActivate.ToString(), true);
					playerVocalAudio.PlayVocalAudioType(VocalAudioOnActivate);
				}
			}

			DebugLogging.Log("PinEntry: setting active...");
			active = true;
			charInputCount = 1;
		}else{
			if (computerInterface && !unlocked && !active && !playerManager.IsShowingExamineCamera() && !playerManager.IsBusyFocussingOnTerminal() && !isHacking && !playerManager.IsFocussedOnTerminal())
			{
				Debug.Log("PinEntry: focussing on terminal now...");
				StartCoroutine(computerInterface.Activate());
			}
		}
	}

	public virtual void CompleteHack()
	{
		isHacked=true;
	}
	/// <summary>
	/// Restores 100 health and tells DoHackingAnimation to stop on its next 0.1 s step.
	/// </summary>
	public virtual void CancelHacking()
	{
		if ((bool)health)
			{
				health.Increase(100f);
			}
		cancelHacking=true;
	}
	/// <summary>
	/// Cycles four random characters on the screen every 0.1 s until CompleteHack or Unlock sets
	/// isHacked, or CancelHacking asks it to stop. While isHacking is set, Update ignores input and
	/// WaitToSetInactive keeps waiting.
	/// </summary>
	public virtual IEnumerator DoHackingAnimation(){
		isHacking=true;
		if(!keyScreen){
			throw new UnityException("keyScreen is null somehow!");
		}
		string[] _chars=new string[]{"A","B","C","D","E","F","G","1","2","3","4","5","6"};
		while(!isHacked){
			if(cancelHacking){
				break;
			}
			// Picks a random key index from 0 to 12 (the int Range excludes its upper bound).
			// Update doesn't move the cursor during hacking, so the cursor jumps there once input
			// resumes.
			navIndex=UnityEngine.Random.Range(0,upKeyMap.Length);
			keyScreen.text=_chars[UnityEngine.Random.Range(0,_chars.Length)]+
				_chars[UnityEngine.Random.Range(0,_chars.Length)]+
				_chars[UnityEngine.Random.Range(0,_chars.Length)]+
				_chars[UnityEngine.Random.Range(0,_chars.Length)];
			yield return new WaitForSeconds(0.1f);
		}
		// On cancel the screen and flag are reset for the next attempt; otherwise the real code is
		// shown in green.
		if(cancelHacking){
			keyScreen.text="----";
			cancelHacking=false;
		}else{
			keyScreen.text="<color=green>"+KeyCodeManager.GetPinCode(PassCodeKeyName,gameDataManager)+"</color>";
		}
		// Holds the final screen for a second before input and WaitToSetInactive can continue.
		yield return new WaitForSeconds(1f);
		isHacking=false;
	}

	/// <summary>
	/// Starts input without the focus and vocal steps of Activate. A non-null interface switches
	/// Activate and Exit to the interface paths.
	/// </summary>
	public virtual void SetActiveForInput(ComputerInterface ci)
	{
		Debug.Log("PinEntry: setting active for input");
		active = true;
		charInputCount = 1;
		computerInterface = ci;
		if (computerInterface)
		{
			hasComputerInterface = true;
		}
	}

	/// <summary>
	/// Looks up the current navIndex in the first column and returns the second, e.g. E (4) gives B
	/// (1). An index missing from the map gives 0 (A). The other three direction lookups work the
	/// same way.
	/// </summary>
	public virtual int GetUpNavIndex()
	{
		int a = 0;
		int returnVal;
		for (; a < upKeyMap.Length; a++)
		{
			if (upKeyMap[a][0] == navIndex)
			{
				returnVal = upKeyMap[a][1];
				return returnVal;
			}
		}
		returnVal = 0;
		System.Int32 yieldTypeVar = returnVal;
		return yieldTypeVar;
	}

	public virtual int GetDownNavIndex()
	{
		int a = 0;
		int returnVal;
		for (; a < downKeyMap.Length; a++)
		{
			if (downKeyMap[a][0] == navIndex)
			{
				returnVal = downKeyMap[a][1];
				return returnVal;
			}
		}
		returnVal = 0;
		System.Int32 yieldTypeVar = returnVal;
		return yieldTypeVar;
	}

	public virtual int GetLeftNavIndex()
	{
		int a = 0;
		int returnVal;
		for (; a < leftKeyMap.Length; a++)
		{
			if (leftKeyMap[a][0] == navIndex)
			{
				returnVal = leftKeyMap[a][1];
				return returnVal;
			}
		}
		returnVal = 0;
		System.Int32 yieldTypeVar = returnVal;
		return yieldTypeVar;
	}

	public virtual int GetRightNavIndex()
	{
		int a = 0;
		int returnVal;
		for (; a < rightKeyMap.Length; a++)
		{
			if (rightKeyMap[a][0] == navIndex)
			{
				returnVal = rightKeyMap[a][1];
				return returnVal;
			}
		}
		returnVal = 0;
		System.Int32 yieldTypeVar = returnVal;
		return yieldTypeVar;
	}

	/// <summary>
	/// Returns the key transform for a navIndex, used to place the cursor; any index outside 0–12
	/// returns null.
	/// </summary>
	public virtual Transform GetCharacterTransform(int index)
	{
		Transform a = null;
		int b = index;
		if (b == 0)
		{
			a = keyA;
		}
		else
		{
			if (b == 1)
			{
				a = keyB;
			}
			else
			{
				if (b == 2)
				{
					a = keyC;
				}
				else
				{
					if (b == 3)
					{
						a = keyD;
					}
					else
					{
						if (b == 4)
						{
							a = keyE;
						}
						else
						{
							if (b == 5)
							{
								a = keyF;
							}
							else
							{
								if (b == 6)
								{
									a = key1;
								}
								else
								{
									if (b == 7)
									{
										a = key2;
									}
									else
									{

										if (b == 8)
										{
											a = key3;
										}
										else
										{

											if (b == 9)
											{
												a = key4;
											}
											else
											{
												if (b == 10)
												{
													a = key5;
												}
												else
												{
													if (b == 11)
													{
														a = key6;
													}
													else
													{
														if (b == 12)
														{
															a = keyExit;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return a;
	}

	/// <summary>
	/// Same index order as GetCharacterTransform. Index 12 gives "X", but ChooseKey treats 12 as
	/// exit and never asks for it.
	/// </summary>
	public virtual string GetCharacter(int index)
	{
		string a = null;
		int b = index;
		if (b == 0)
		{
			a = "A";
		}
		else
		{
			if (b == 1)
			{
				a = "B";
			}
			else
			{
				if (b == 2)
				{
					a = "C";
				}
				else
				{
					if (b == 3)
					{
						a = "D";
					}
					else
					{
						if (b == 4)
						{
							a = "E";
						}
						else
						{
							if (b == 5)
							{
								a = "F";
							}
							else
							{
								if (b == 6)
								{
									a = "1";
								}
								else
								{
									if (b == 7)
									{
										a = "2";
									}
									else
									{

										if (b == 8)
										{
											a = "3";
										}
										else
										{

											if (b == 9)
											{
												a = "4";
											}
											else
											{
												if (b == 10)
												{
													a = "5";
												}
												else
												{
													if (b == 11)
													{
														a = "6";
													}
													else
													{
														if (b == 12)
														{
															a = "X";
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return a;
	}

	public virtual void ClearInput()
	{
		int a = 0;
		for (; a < inputText.Length; a++)
		{
			inputText[a] = "-";
		}
	}

	/// <summary>
	/// Resets the screen and slots and marks the time for DidLogOutTimePass. A tablet interface
	/// goes back to waiting, another interface logs out once, and without an interface the player
	/// is unfocused if asked.
	/// </summary>
	public virtual IEnumerator Exit(bool doUnfocus)
	{
		isExiting = true;
		ClearInput();
		keyScreen.text = "----";
		active = false;
		isHacking = false;
		lastExitTime = Time.time;
		if (computerInterface)
		{
			if (computerInterface.IsOtherTablet())
			{
				computerInterface.ResetToWaiting();
			}
			else
			{
				if (!computerInterface.IsLoggingOut())
				{
					StartCoroutine(computerInterface.LogOut(true));
				}
			}
		}
		else
		{
			if (doUnfocus && playerManager.IsFocussedOnTerminal())
			{
				StartCoroutine(playerManager.UnfocusOnTerminal());
			}
		}
		// Keeps isExiting set for one frame so ChooseKey and Update's out-of-view check don't
		// start a second Exit.
		yield return null;

		isExiting = false;
	}

	/// <summary>
	/// True if Exit never ran or ran more than one second ago; e.g. an exit at 10.0 s gives false
	/// at 10.5 s and true at 11.2 s.
	/// </summary>
	public virtual bool DidLogOutTimePass()
	{
		bool a = lastExitTime < 0;
		if (!a)
		{
			a = Time.time - lastExitTime > 1f;
		}
		return a;
	}

	public virtual bool IsSettingInactive()
	{
		return isSettingInActive;
	}

	/// <summary>
	/// Waits until any Exit or hacking coroutine has finished, then turns input off and hides the
	/// keypad's children.
	/// </summary>
	public virtual IEnumerator WaitToSetInactive()
	{
		isSettingInActive = true;
		while (isExiting || isHacking)
		{
			yield return null;
		}	
		isSettingInActive = false;
		active = false;
		EnableForInput(false);
	}

	public virtual bool IsEnabledForInput()
	{
		return _isEnabled;
	}

	/// <summary>
	/// Shows or hides every direct child of this transform (keys, cursor, screen) and records the
	/// state for IsEnabledForInput.
	/// </summary>
	public virtual void EnableForInput(bool b)
	{
		Transform a;
		IEnumerator c = UnityRuntimeServices.GetEnumerator(_transform);
		while (c.MoveNext())
		{
			object d = c.Current;
			if (!(d is Transform))
			{
				d = Boo.Lang.Runtime.RuntimeServices.Coerce(d, typeof(Transform));
			}
			a = (Transform)d;
			a.gameObject.SetActive(b);
			UnityRuntimeServices.Update(c, a);
		}
		_isEnabled = b;
	}

	/// <summary>
	/// A slot counts as filled only if it is non-empty and not "-".
	/// </summary>
	private bool IsValidChar(string c)
	{
		int a;
		if (!string.IsNullOrEmpty(c))
		{
			if (c == "-")
			{
				a = 0;
			}
			else
			{
				a = 1;
			}
		}
		else
		{
			a = 0;
		}
		return a != 0;
	}

	/// <summary>
	/// Index 12 exits. Any other key fills the first empty slot, and the four slots are joined,
	/// e.g. "A1--", then compared with the code.
	/// </summary>
	public virtual void ChooseKey(int index)
	{
		 PinEntry self_=this;
		if (index == 12)
		{
			if (!isExiting)
			{
				 StartCoroutine(Exit(true));
			}
		}
		else
		{
			int a = 0;
			for (; a < inputText.Length; a++)
			{
				// When all four slots are already filled nothing is written; normally this can't
				// happen, because a full wrong entry is cleared below.
				if (!self_.IsValidChar(inputText[a]))
				{
					inputText[a] = GetCharacter(index);
					break;
				}
			}
			int b;
			b = default(int);
			System.Text.StringBuilder c = new System.Text.StringBuilder();
			int d;
			for (d = 0; d < inputText.Length; d++)
			{
				c.Append(inputText[d]);
				if (self_.IsValidChar(inputText[d]))
				{
					b++;
				}
			}
			string e = c.ToString();
			// The code is fetched again on every press rather than taken from PassCode, e.g.
			// entering A, 1, F, 3 unlocks when that code is "A1F3".
			if (e == KeyCodeManager.GetPinCode(PassCodeKeyName,gameDataManager))
			{
				Unlock(true);
			}
			else
			{
				// Only a full four-character mismatch counts as a failure; shorter entries just
				// show the partial text.
				if (b == inputText.Length)
				{
					keyScreen.text = "<color=red>" + c.ToString() + "</color>";
					ClearInput();
					pinAudio.clip = ErrorSound;
					pinAudio.Play();
					// The failure key is written only once, on the first wrong full entry.
					if (!string.IsNullOrEmpty(FailedPinEntryPDK) && !gameDataManager.HasPlayerDataKey(FailedPinEntryPDK))
					{
						gameDataManager.SetPlayerData(FailedPinEntryPDK, true);
					}
				}
				else
				{
					keyScreen.text = c.ToString();
				}
			}
		}
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	/// <summary>
	/// Also sets isHacked, which ends a running DoHackingAnimation. With an interface the interface
	/// handles the unlock; without one the player is unfocused only if doUnfocusOnTerminal is true.
	/// </summary>
	public virtual void Unlock(bool doUnfocusOnTerminal)
	{
		keyScreen.text = "<color=green>" + PassCode + "</color>";
		isHacked = true;
		if (computerInterface)
		{
			computerInterface.UnlockPin();
		}
		else
		{
			if (doUnfocusOnTerminal && playerManager.IsFocussedOnTerminal())
			{
				StartCoroutine(playerManager.UnfocusOnTerminal());
			}
		}
		active = false;
		pinAudio.clip = UnlockSound;
		pinAudio.Play();
		unlocked = true;
		// Saves under the same GUID key that Start and IsUnlocked read, so the unlock persists.
		gameDataManager.SetData(gameDataSerializable.GUID + "_pin_unlocked", unlocked);
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		CullingDoorHandler ui;
		int a = 0;
		CullingDoorHandler[] b = CullingDoorHandlers;
		int c = b.Length;
		while (a < c)
		{
			ui = b[a];
			if (unlocked)
			{
				ui.LockDoor = false;
			}
			else
			{
				ui.LockDoor = true;
			}
			a++;
		}
		if (!string.IsNullOrEmpty(UnlockPDK))
		{
			gameDataManager.SetPlayerData(UnlockPDK, true);
		}
	}

	public virtual bool IsActive()
	{
		return active;
	}

	public virtual bool IsUnlocked()
	{
		return gameDataManager.GetData(gameDataSerializable.GUID + "_pin_unlocked", false);
	}

	/// <summary>
	/// Runs the health check every 0.8–1 s instead of every frame. Both values start at 0, so the
	/// first call only adds deltaTime and the check first runs on the second call, when a new
	/// interval is drawn.
	/// </summary>
	public virtual void MonitorHealth(float deltaTime)
	{
		if (!(healthCounter <= healthCounterMax))
		{
			healthCounter = 0;
			healthCounterMax = UnityEngine.Random.Range(0.8f, 1f);
			// Being destroyed unlocks the keypad without unfocusing the player.
			if (health.IsDead() && !IsUnlocked())
			{
				Unlock(false);
			}
		}
		healthCounter += deltaTime;
	}

	public virtual Health GetHealth()
	{
		return health;
	}

	/// <summary>
	/// Health is checked every frame, even when the keypad is inactive or input is blocked.
	/// </summary>
	public virtual void Update()
	{
		MonitorHealth(Time.deltaTime);
		if (active && !isHacking)
		{
			// Skipping the frame while UI key input is disabled or the robot is speaking means no
			// navigation, no choose and no out-of-view exit for that frame.
			if (playerManager.DisabledPlayerUIKeyInput() || playerInteractiveRobot.IsPlayingAudioClip())
			{
				return;
			}
			bool a;
			a = default(bool);
			bool b;
			b = default(bool);
			bool c;
			c = default(bool);
			bool d;
			d = default(bool);
			bool e;
			e = default(bool);
			// Keyboard reads separate actions for each direction. Controllers read the two ends of
			// two axis actions, negative or positive. a, b, c and d become left, right, up and
			// down below, and e is choose.
			if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			{
				a = replayer.GetButtonDown(32);
				b = replayer.GetButtonDown(33);
				c = replayer.GetButtonDown(30);
				d = replayer.GetButtonDown(31);
				e = replayer.GetButtonDown(1);
			}
			else
			{
				a = replayer.GetNegativeButtonDown(15);
				b = replayer.GetButtonDown(15);
				c = replayer.GetButtonDown(14);
				d = replayer.GetNegativeButtonDown(14);
				e = replayer.GetButtonDown(1);
			}
			// Only one input is handled per frame, in the order up, down, left, right, choose.
			if (c)
			{
				pinAudio.clip = NavigateMenuSound;
				pinAudio.Play();
				navIndex = GetUpNavIndex();
				charInputCount++;
			}
			else
			{
				if (d)
				{
					pinAudio.clip = NavigateMenuSound;
					pinAudio.Play();
					navIndex = GetDownNavIndex();
					charInputCount++;
				}
				else
				{
					if (a)
					{
						pinAudio.clip = NavigateMenuSound;
						pinAudio.Play();
						navIndex = GetLeftNavIndex();
						charInputCount++;
					}
					else
					{
						if (b)
						{
							pinAudio.clip = NavigateMenuSound;
							pinAudio.Play();
							navIndex = GetRightNavIndex();
							charInputCount++;
						}
						else
						{
							if (e && charInputCount > 0)
							{
								ChooseKey(navIndex);
								charInputCount++;
							}
						}
					}
				}
			}
			// Runs every active frame, so the cursor always sits on the current key; an index
			// outside 0–12 would give null here and throw.
			cursor.localPosition = GetCharacterTransform(navIndex).localPosition;
			if (lastNavIndex != navIndex)
			{
				lastNavIndex = navIndex;
			}
			// Without an interface, the keypad exits once it leaves the player's camera view,
			// unless an Exit is already running.
			if (!computerInterface && !PhysicsUtility.IsPositionInView(playerManager.GetTransform(), _transform.position, playerManager.GetPlayerGameCamera().fieldOfView) && !isExiting)
			{
				StartCoroutine(Exit(true));
			}
		}
	}

	public virtual void Main()
	{
	}

}
