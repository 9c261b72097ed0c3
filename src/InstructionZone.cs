/*
 * Watches a set of InstructionalTalkZones and, once every one reports its task complete, sets a
 * completion flag, disables listed objects and after a delay plays a completion statement. Update
 * polls about once a second while the zone's saved finished state is false. It may also play a
 * one-time warning when a player data value is present, and it repeats a reminder statement on a
 * timer. Reward stores the finished state through GameDataManager keyed by this GameObject, and
 * Start reads it back so a finished zone stays idle. Every statement goes through PlayStatement,
 * which picks a broadcast, the assigned robot or the player's robot.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class InstructionZone : MonoBehaviour
{
	[Header("Set when InstructionalTalkZones are complete")]
	public string InstructionCompletePDK;

	[Header("ITZ to include in zone")]
	public InstructionalTalkZone[] InstructionalTalkZones;

	[Header("On Complete Stmt")]
	public string InstructionCompleteStmt;

	[Header("Error/Incomplete Stmt")]
	public string InstructionIncompleteStmt;
	public string IncompletePDK;

	[Header("If True the audio will be broadcast")]
	public bool DoBroadcastMessage;
	public InteractiveRobot InteractiveBot;
	public GameObject[] DisableOnComplete;

	/// <summary>
	/// Seconds between completion checks; Update runs a check once counter exceeds it.
	/// </summary>
	private float checkTriggerDelay;

	/// <summary>
	/// Seconds Reward waits before playing InstructionCompleteStmt.
	/// </summary>
	public int NarrativeTriggerDelay;
	/// <summary>
	/// Seconds between reminder statements while the zone is unfinished.
	/// </summary>
	public int RemindPlayer;
	public string RemindPlayerStmt;

	private bool _isComplete;
	/// <summary>
	/// Set when Reward starts and never cleared, so at most one Reward coroutine runs and no
	/// warning starts during or after it.
	/// </summary>
	private bool _isRewarding;
	private bool _isWarning;
	private bool _playerRewarded;
	private bool _playerWarned;

	private Transform _transform;
	private SphereCollider _collider;

	private GameDataManager gameDataManager;
	private ResourceManager resourceManager;
	private PlayerInteractiveRobot playerInteractiveRobot;

	private float remindPlayerCounter;

	private float counter;
	private bool orientationComplete;


	/// <summary>
	/// Defaults: checks run about every 1.01 seconds, the completion statement waits 5 seconds and
	/// the reminder repeats every 60 seconds.
	/// </summary>
	public InstructionZone ()
	{
		float n = 5.0f;
		this.checkTriggerDelay = 1.010000f;
		this.NarrativeTriggerDelay = ((int)(n));
		this.RemindPlayer = 60;
	}

	public virtual void Awake ()
	{
		this._transform = this.transform;
		
		GameObject obj = this._transform.gameObject;
		// Moves the zone onto the built-in Ignore Raycast layer so its collider is left out of
		// default raycasts.
		obj.layer = LayerMask.NameToLayer("Ignore Raycast");
		this.gameDataManager = GameDataManager.GetInstance();
		this.resourceManager = (((GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager)))) as ResourceManager);
	}

	public virtual void Start ()
	{
		Transform transform = (((GameObject.FindWithTag("Player").GetComponent(typeof(Transform))))as Transform);
		this.playerInteractiveRobot = (((transform.GetComponent(typeof(PlayerInteractiveRobot)))) as PlayerInteractiveRobot);
		this._collider = ((((GameObject.Find("" + this._transform.name)).GetComponent(typeof(SphereCollider)))) as SphereCollider);

		// Restores whether this zone was already finished, defaulting to false; if true, Update
		// does nothing.
		this.orientationComplete = this.gameDataManager.GetData(((Component)this._transform).gameObject, false);
	}

	public virtual void Update ()
	{
		InstructionalTalkZone ui;
		if(!orientationComplete) {
			// A check runs only once counter passes checkTriggerDelay; with the default 1.01 at 60
			// frames per second, that is about every 61st frame.
			if (!(this.counter <= this.checkTriggerDelay))
			{
				this.counter = 0;

				// Warn fires at most once, only when IncompletePDK is set and that player value
				// exists, and never while a reward is under way.
				if (!this._playerWarned && !string.IsNullOrEmpty(this.IncompletePDK) && !this._isWarning && !this._isRewarding && this.gameDataManager.HasPlayerDataValue(this.IncompletePDK))
				{
					this.Warn();
				}

				if (!this._playerRewarded)
				{
					if (this._isComplete && !this._isRewarding)
					{
						this.StartCoroutine(this.Reward());
					}
					else if (!this._isRewarding)
					{
						// Assume complete, then clear the flag at the first zone whose task isn't
						// done; an empty array counts as complete.
						this._isComplete = true;
						int index = 0;
						InstructionalTalkZone[] instructionalTalkZones = this.InstructionalTalkZones;
						int length = (((System.Array)(instructionalTalkZones))).Length;
						while (index < length)
						{
							ui = instructionalTalkZones[index];
							if (!ui.IsTaskComplete())
							{
								this._isComplete = false;
								break;
							}
							index++;
						}
						if (this._isComplete && !this._isRewarding)
						{
							this.StartCoroutine(this.Reward());
						}
					}
				}
			}
			this.counter += Time.deltaTime;
    
			// The reminder timer runs apart from the checks; with the default 60 it plays
			// RemindPlayerStmt about once a minute until the zone is finished.
			if (this.remindPlayerCounter > this.RemindPlayer)
			{
				this.remindPlayerCounter = 0;
				if (!string.IsNullOrEmpty(this.RemindPlayerStmt))
				{
					this.PlayStatement(this.RemindPlayerStmt);
				}
			}
    
			this.remindPlayerCounter += Time.deltaTime;
		}
	}

	public virtual IEnumerator Reward ()
	{
		// Set before the wait so Update's polling cannot start a second Reward during the delay.
		this._isRewarding = true;
		UnityEngine.Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("_isComplete ", this._isComplete));
		// Objects in DisableOnComplete are turned off only when InstructionCompletePDK is set.
		if (!string.IsNullOrEmpty(this.InstructionCompletePDK))
		{
			this.gameDataManager.SetPlayerData(this.InstructionCompletePDK, true);
			int index = 0;
			GameObject[] disableOnComplete = this.DisableOnComplete;
			int length = (((System.Array)(disableOnComplete))).Length;
			while (index < length)
			{
				disableOnComplete[index].SetActive(false);
				index++;
			}
		}
		
		yield return new WaitForSeconds(this.NarrativeTriggerDelay);
    
		this.PlayStatement(this.InstructionCompleteStmt);
    
		// Marks the zone finished and saves that keyed by this GameObject, which stops Update's
		// work now and on later Start calls.
		this._playerRewarded = true;
		this.orientationComplete = true;
		this.gameDataManager.SetData(((Component)this._transform).gameObject, this.orientationComplete);
	}

	public virtual void Warn ()
	{
		this._isWarning = true;
		this.PlayStatement(this.InstructionIncompleteStmt);
		this._playerWarned = true;
	}

	public virtual IEnumerator HandlePlayAudioClip (RobotSpeechData statement, InteractiveRobot interactiveRobot)
	{
		// Waits for the player's robot to stop speaking so this statement follows the current one;
		// the clip coroutine is then started, not awaited.
		yield return this.StartCoroutine(this.playerInteractiveRobot.WaitUntilNotBusy());
    
		// With no robot given, the statement is dropped.
		if (interactiveRobot)
		{
			this.StartCoroutine(this.playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
		}
	}

	public virtual IEnumerator HandlePlayAudioClip (string statement, InteractiveRobot interactiveRobot)
	{
		yield return this.StartCoroutine(this.playerInteractiveRobot.WaitUntilNotBusy());
    
		if (interactiveRobot)
		{
			this.StartCoroutine(this.playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
		}
	}

	public virtual IEnumerator HandlePlayAudioClip (string statement)
	{
		yield return this.StartCoroutine(this.playerInteractiveRobot.WaitUntilNotBusy());
    
		this.StartCoroutine(this.playerInteractiveRobot.PlayAudioClip(statement));
	}

	public virtual void PlayStatement (string stmt)
	{
		// Broadcast comes first; otherwise the assigned robot is used if it is present and
		// enabled, else the player's own robot.
		if (this.DoBroadcastMessage)
		{
			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(stmt));
		}
		else if (this.InteractiveBot && this.InteractiveBot.enabled)
		{
			this.StartCoroutine(this.HandlePlayAudioClip(stmt, this.InteractiveBot));
		}
		else
		{
			this.StartCoroutine(this.HandlePlayAudioClip(stmt));
		}
	}

	public virtual void OnDrawGizmos ()
	{
		Gizmos.DrawIcon(((Component)this).transform.position, "InstructionZone.png", true);
	}

	public virtual void Main ()
	{
	}
}
