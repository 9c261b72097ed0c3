/*
 * Runs a one-time hold sequence once the player stands inside this trigger and the EnableOnPDK
 * player-data key exists. The sequence starts particles, dizziness and looping audio and sets
 * player-data keys at its start, halfway point and end. It then either moves HoldPlayerObject out
 * and back (or to a break position) or focuses the player on Target for HoldDuration. Completion
 * is saved under the serializable GUID plus "_heldplayer" and reloaded in Start, which stops
 * Update and OnTriggerEnter from starting the sequence again. The busy flag spans from HoldPlayer
 * until UnholdPlayer finishes, so runs cannot overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using Rewired;

[System.Serializable]
public class PlayerHoldTrigger : MonoBehaviour
{
	public Transform Target;
	public float TargetRate;
	public float HoldDuration;
	public string EnableOnPDK;
	[Tooltip("Sets a PDK at the start of the hold")]
	public string SetPDKOnStartHold;
	[Tooltip("Sets a PDK after the initial hold starts")]
	public string SetPDKOnHold;
	[Tooltip("Sets a PDK when the entire hold is complete")]
	public string SetPDKOnComplete;
	public ParticleSystem HoldParticles;
	public AudioClip HoldLoopSoundFX;
	public bool DoDizzyEffect;
	public bool DoEndApparitionState;
	public Transform HoldPlayerObject;
	public Transform HoldPlayerObjectDest;
	public ElectricalSpark Spark;
	[Tooltip("If provided the object will basically break and remain there")]
	public Transform HoldPlayerObjectBreakDest;
	public AudioSource HoldPlayerObjectBreakSoundFX;
	[Tooltip("Set a PDK when the break happens")]
	public string HoldPlayerBreakPDK;
	/// <summary>
	/// Enabled only while MoveHoldPlayerObject is moving the object.
	/// </summary>
	private Collider holdPlayerObjectCollider;
	private Transform _transform;
	private Transform player;
	private Collider playerCollider;
	private PlayerManager playerManager;
	private PlayerImageEffects playerImageEffects;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerialable;
	private AudioSource holdAudio;
	/// <summary>
	/// Set only by the player's own collider, compared by reference.
	/// </summary>
	private bool inTrigger;
	private float counter;
	private bool holdPlayer;
	private bool heldPlayer;
	private bool busy;
	/// <summary>
	/// Seconds in the trigger since the last key check, used to throttle the check.
	/// </summary>
	private float pdkCounter;

	public PlayerHoldTrigger()
	{
		this.TargetRate = 10f;
		this.HoldDuration = 10f;
	}

	public virtual void Awake()
	{
		this._transform = this.transform;
		// Awake needs an object tagged Player that has a PlayerManager, and later callbacks
		// compare against the collider it supplies.
		this.player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		this.playerManager = (PlayerManager)this.player.GetComponent(typeof(PlayerManager));
		this.playerCollider = this.playerManager.GetPlayerCollider();
		this.playerImageEffects = this.playerManager.GetPlayerImageEffects();
		this.playerAttributesFeedback = this.playerManager.GetPlayerAttributesFeedback();
		this.gameDataManager = GameDataManager.GetInstance();
		this.gameDataSerialable = (GameDataSerializable)this._transform.GetComponent(typeof(GameDataSerializable));
		AudioManager audioManager = AudioManager.GetInstance();
		// A dedicated source on this object plays the hold loop, so it can be stopped without
		// affecting other audio.
		this.holdAudio = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_hold");
		if ((bool)this.HoldPlayerObject)
		{
			this.holdPlayerObjectCollider = (Collider)this.HoldPlayerObject.GetComponent(typeof(Collider));
			this.holdPlayerObjectCollider.enabled = false;
		}
	}

	public virtual void Start()
	{
		// Missing data defaults to false, so the hold is available until it has been completed
		// once.
		this.heldPlayer = this.gameDataManager.GetData(RuntimeServices.op_Addition(this.gameDataSerialable.GUID, "_heldplayer"), false);
		if ((bool)this.HoldParticles)
		{
			this.HoldParticles.Stop();
		}
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (!this.heldPlayer && col.CompareTag("Player") && this.playerCollider == col)
		{
			this.inTrigger = true;
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Player") && this.playerCollider == col)
		{
			this.inTrigger = false;
		}
	}

	public virtual void Update()
	{
		if (!this.heldPlayer && this.inTrigger && !this.busy)
		{
			// The key check runs only after more than one second has built up. At 60 fps that is
			// about every 61 frames, after which the counter resets. The counter is not cleared on
			// exit, so the check may run at once on re-entry.
			if (!(this.pdkCounter <= 1f))
			{
				this.pdkCounter = 0;
				if (!string.IsNullOrEmpty(this.EnableOnPDK) && this.gameDataManager.HasPlayerDataValue(this.EnableOnPDK))
				{
					this.StartCoroutine(this.HoldPlayer());
				}
			}
			this.pdkCounter += Time.deltaTime;
		}
	}

	public virtual IEnumerator HoldPlayer()
	{
		// The busy flag is set below, before the first yield, so a second call in the same frame
		// is still turned away.
		if (this.busy)
		{
			yield break;
		}
		if (this.DoDizzyEffect)
		{
			this.playerImageEffects.EnableDizzyEffect();
		}
		if (this.DoEndApparitionState)
		{
			this.playerAttributesFeedback.StopSovitenState();
		}
		if ((bool)this.HoldParticles)
		{
			this.HoldParticles.Play();
		}
		if ((bool)this.HoldLoopSoundFX)
		{
			this.holdAudio.clip = this.HoldLoopSoundFX;
			this.holdAudio.loop = true;
			this.holdAudio.Play();
		}
		this.busy = true;
		this.holdPlayer = true;
		if (!string.IsNullOrEmpty(this.SetPDKOnStartHold))
		{
			this.gameDataManager.SetPlayerData(this.SetPDKOnStartHold, true);
		}
		// Runs alongside the hold and fires at HoldDuration * 0.5 on either path.
		this.StartCoroutine(this.WaitToSetPDKOnHold());
		if ((bool)this.HoldPlayerObject)
		{
			// With an object, the hold lasts for its two half-duration moves, and the player is
			// never focused on Target.
			yield return this.StartCoroutine(this.MoveHoldPlayerObject());
		}
		else
		{
			this.StartCoroutine(this.playerManager.FocusOnTerminal(this.Target, null));
			yield return new WaitForSeconds(this.HoldDuration);
		}
		this.heldPlayer = true;
		// Saved before unholding, so Update cannot restart the sequence even after busy clears.
		this.gameDataManager.SetData(RuntimeServices.op_Addition(this.gameDataSerialable.GUID, "_heldplayer"), this.heldPlayer);
		yield return this.StartCoroutine(this.UnholdPlayer());
	}

	public virtual IEnumerator WaitToSetPDKOnHold()
	{
		yield return new WaitForSeconds(this.HoldDuration * 0.5f);
		if (!string.IsNullOrEmpty(this.SetPDKOnHold))
		{
			this.gameDataManager.SetPlayerData(this.SetPDKOnHold, true);
		}
	}

	public virtual IEnumerator MoveHoldPlayerObject()
	{
		this.holdPlayerObjectCollider.enabled = true;
		Vector3 startPosition = this.HoldPlayerObject.position;
		float duration = this.HoldDuration * 0.5f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Vector3 start = this.HoldPlayerObject.position;
		Vector3 dest = this.HoldPlayerObjectDest.position;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep easing: 0.25 maps to about 0.10 and 0.5 to 0.5. On the last frame
			// timeDiff may pass duration, but Lerp clamps, so the object ends exactly on dest.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			this.HoldPlayerObject.position = Vector3.Lerp(start, dest, amount);
			yield return null;
		}
		// Without a break destination the object returns to where it began.
		Vector3 newDest = startPosition;
		if ((bool)this.HoldPlayerObjectBreakDest)
		{
			newDest = this.HoldPlayerObjectBreakDest.position;
		}
		duration = this.HoldDuration * 0.5f;
		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		start = this.HoldPlayerObject.position;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Slerp treats the positions as vectors from the world origin, so the path can curve
			// rather than run straight. Its clamped t still ends the move on newDest.
			this.HoldPlayerObject.position = Vector3.Slerp(start, newDest, amount);
			yield return null;
		}
		// Break effects need both a break destination and a sound, and the break key is written
		// only if it is not already present.
		if ((bool)this.HoldPlayerObjectBreakDest && (bool)this.HoldPlayerObjectBreakSoundFX)
		{
			this.HoldPlayerObjectBreakSoundFX.Play();
			if ((bool)this.Spark)
			{
				this.StartCoroutine(this.Spark.Activate());
			}
			if (!string.IsNullOrEmpty(this.HoldPlayerBreakPDK) && !this.gameDataManager.HasPlayerDataValue(this.HoldPlayerBreakPDK))
			{
				this.gameDataManager.SetPlayerData(this.HoldPlayerBreakPDK, true);
			}
		}
		this.holdPlayerObjectCollider.enabled = false;
	}

	public virtual IEnumerator UnholdPlayer()
	{
		if ((bool)this.HoldPlayerObject)
		{
			// With an object there is no terminal focus to undo, so this waits just one frame.
			yield return null;
		}
		else
		{
			yield return this.StartCoroutine(this.playerManager.UnfocusOnTerminal());
		}
		if (!string.IsNullOrEmpty(this.SetPDKOnComplete))
		{
			this.gameDataManager.SetPlayerData(this.SetPDKOnComplete, true);
		}
		if (this.DoDizzyEffect)
		{
			this.playerImageEffects.DisableDizzyEffect();
		}
		if ((bool)this.HoldParticles)
		{
			this.HoldParticles.Stop();
		}
		if ((bool)this.HoldLoopSoundFX)
		{
			this.holdAudio.Stop();
		}
		// Cleared last, after all the effects have been reversed.
		this.busy = false;
	}

	public virtual void Main()
	{
	}
}
