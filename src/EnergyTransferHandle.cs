/*
 * Drives a lever that the player notches down to choose what share of energy moves between the
 * current level and the level selected on the dial, then animates and performs the transfer. Each
 * Activate call adds a quarter notch, moves the handle down and restarts the idle timer that
 * WatchHandle polls. When that timer runs out, ProcessTransfer springs the handle back, ticks a
 * simulated total, calls the resource manager's TransferEnergy with the accumulated percentage and
 * resets it. The busy flag and the dial's busy state are shared by these coroutines, so new
 * notches are refused while the handle moves or a transfer runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;
using Random = UnityEngine.Random;
using Component = UnityEngine.Component;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class EnergyTransferHandle : MonoBehaviour
{
	public EnergyTransferDial EnergyDial;
	public TextMeshPro TotalText;
	public TextMeshPro AutoText;
	public TextMeshPro TransferText;
	public AudioClip HandleFullSound;
	public AudioClip HandleNotchSound;
	public AudioClip EffectsSound;
	public float EffectsVolume;
	public AudioClip BeepSound;

	private Transform _transform;

	private LevelResource[] levelResources;
	
	private PlayerEventManager playerEventManager;
	private GameDataManager gameDataManager;
	private PlayerVocalAudio playerVocalAudio;
	
	private AudioSource handleAudio;
	private AudioSource fxAudio;
	
	[Header("PrerequisitePDKS")]
	[Tooltip("When set, do not trigger until exists")]
	public string[] PrerequisitePlayerDataKeys;
	
	/// <summary>
	/// Receive moves energy from the selected level into the current one and Send moves it the
	/// other way; the value also picks the "Sending - " or "Receiving - " prefix of the auto text.
	/// </summary>
	public EnergyFlowState FlowState = EnergyFlowState.Receive;
	
	/// <summary>
	/// Grows by 0.25 per accepted notch and wraps to 0 on the fourth; ProcessTransfer passes it to
	/// TransferEnergy and then clears it.
	/// </summary>
	private float percentage;
	private bool busy;
	
	/// <summary>
	/// Rest position recorded in Start; the end of a transfer and the fourth notch both return the
	/// handle here.
	/// </summary>
	private Vector3 startPosition;
	private bool watching;
	/// <summary>
	/// Time of the latest notch; WatchHandle measures idle time from it, so each notch postpones
	/// the transfer.
	/// </summary>
	private float lastActivated;
	
	public EnergyTransferHandle ()
	{
		EffectsVolume = 1.0f;
	}
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		gameDataManager = GameDataManager.GetInstance();
		
		var audioManager = AudioManager.GetInstance();
		
		handleAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_handle");
		handleAudio.priority = 50;
		fxAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_fxaudio");
		// Loops EffectsSound for the whole transfer until FadeOutAudioEffects turns it down and
		// stops it.
		fxAudio.loop = true;
		fxAudio.volume = EffectsVolume;
		fxAudio.clip = EffectsSound;
		fxAudio.priority = 50;
	}
	
	public virtual void Start ()
	{
		levelResources = EnergyDial.GetLevelResources();
		
		startPosition = _transform.localPosition;
		
		var playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		var playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
		
		playerEventManager = playerManager.GetPlayerEventManager();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		
		var currentLevelResource = EnergyDial.GetResourceManager().GetCurrentLevelResource();
		
		UpdateTotalText(currentLevelResource.GetTotalEnergy());
		
		TransferText.text = "Select Location";
	}
	
	public virtual void UpdateTotalText (float totalEnergy)
	{
		TotalText.text = StringUtility.GetStringBuilder(totalEnergy.ToString("f1"), " W").ToString();
	}
	
	private string GetFlowStateText ()
	{
		return (FlowState == EnergyFlowState.Send) ? "Sending - " : "Receiving - ";
	}
	
	public virtual void SetAutoOff ()
	{
		AutoText.text = GetFlowStateText() + "Auto  <color=red>X</color>";
	}
	
	public virtual void SetAutoOn ()
	{
		AutoText.text = GetFlowStateText() + "Auto  √";
	}
	
	public virtual bool IsBusy ()
	{
		return busy;
	}
	
	public virtual IEnumerator ProcessTransfer ()
	{
		busy = true;
		TransferText.text = "Transferring To:";
		EnergyDial.SetBusy(true);
		
		var duration = 3.0f;
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;
		var amount = 0.0f;
		
		var currentPosition = _transform.localPosition;
		var counter = 0.0f;
		
		playerEventManager.FlickerNearbyLights(4.5f);
		
		handleAudio.clip = HandleFullSound;
		handleAudio.Play();
		
		fxAudio.volume = EffectsVolume;
		fxAudio.Play();
		
		var thisLevelResource = EnergyDial.GetResourceManager().GetCurrentLevelResource();
		var totalEnergy = thisLevelResource.GetTotalEnergy();
		
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 eases in and out: t = 0.25 gives about 0.104 and t
			// = 0.5 gives 0.5. On the last frame t can pass 1, and Vector3.Lerp clamps it, so the
			// handle ends exactly at startPosition.
			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
			_transform.localPosition = Vector3.Lerp(currentPosition, startPosition, amount);
			
			// About every 0.2 seconds the shown total steps by a random 0.2 to 1.3 in the transfer
			// direction. When sending, the upper clamp is the current value, so the number only
			// falls and stops at 0. Only the text changes; the real total replaces it after the
			// transfer.
			if (counter > 0.2f)
			{
				if (FlowState == EnergyFlowState.Receive)
					totalEnergy = Mathf.Clamp(totalEnergy + Random.Range(0.2f, 1.3f), 0, totalEnergy * 2);
				else
					totalEnergy = Mathf.Clamp(totalEnergy - Random.Range(0.2f, 1.3f), 0, totalEnergy);
				
				UpdateTotalText(totalEnergy);
				
				counter = 0.0f;
			}
			
			counter += Time.deltaTime;
			
			yield return null;
		}
		
		// The transfer uses the dial's selection at the end of the animation, not at the first
		// notch.
		var transferLevelResource = EnergyDial.GetSelectedLevelResource();
		
		if (FlowState == EnergyFlowState.Receive)
			EnergyDial.GetResourceManager().TransferEnergy(transferLevelResource, thisLevelResource, percentage);
		else
			EnergyDial.GetResourceManager().TransferEnergy(thisLevelResource, transferLevelResource, percentage);
		
		StartCoroutine(GameDataManager.PostAnalytics(EventCategory.EnergyResource, "transfer_percentage", percentage.ToString()));
		
		UpdateTotalText(thisLevelResource.GetTotalEnergy());
		
		StartCoroutine(FadeOutAudioEffects());
		
		// Cleared so the next notch starts again from 0.25.
		percentage = 0;
		
		EnergyDial.SetBusy(false);
		
		TransferText.text = "Transfer Complete";
		
		yield return new WaitForSeconds(5.0f);
		
		TransferText.text = "Select Location";
		
		EnergyDial.ResetDialText();
		
		// The player-data flag makes this vocal line play only once per saved game.
		if (!gameDataManager.HasPlayerDataValue("said_used_transfer_panel"))
		{
			gameDataManager.SetPlayerData("said_used_transfer_panel", true);
			playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_used_transfer_panel, 2.0f);
		}
		
		// Cleared only after the 5 second message, so Activate stays blocked until then.
		busy = false;
	}
	
	public virtual IEnumerator FadeOutAudioEffects ()
	{
		yield return new WaitForSeconds(1.0f);
		
		handleAudio.clip = BeepSound;
		handleAudio.Play();
		
		// Volume drops by 0.1 every 0.1 seconds, so from 1.0 the fade takes about a second;
		// ProcessTransfer restores EffectsVolume before the next play.
		while (fxAudio.volume > 0)
		{
			fxAudio.volume -= 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		
		fxAudio.Stop();
	}
	
	public virtual IEnumerator WatchHandle ()
	{
		watching = true;
		
		var currentTime = Time.time - lastActivated;
		
		// The check runs once a second, so the transfer starts roughly 2.5 to 3.5 seconds after
		// the last notch. The watching flag in Activate keeps a single watcher, which simply reads
		// the newer lastActivated.
		while (currentTime <= 2.5f)
		{
			currentTime = Time.time - lastActivated;
			
			yield return new WaitForSeconds(1.0f);
		}
		
		// Waits for the whole transfer, including its 5 second completion message.
		yield return StartCoroutine(ProcessTransfer());
		
		if (!gameDataManager.HasPlayerDataKey("used_transfer_panel"))
			gameDataManager.SetPlayerData("used_transfer_panel", 1);
		
		EnergyDial.SetBusy(false);
		
		watching = false;
	}
	
	public virtual IEnumerator Activate ()
	{
		if (_hasAllPrerequisites())
		{
			if (!IsBusy() && EnergyDial.HasDestination())
			{
				EnergyDial.SetBusy(true);
				busy = true;
				
				lastActivated = Time.time;
				
				if (!watching)
					StartCoroutine(WatchHandle());
				
				var duration = 1.0f;
				var startTime = Time.time;
				var timeDiff = Time.time - startTime;
				var amount = 0.0f;
				
				var tmpPosition = _transform.localPosition;
				var dstPosition = startPosition;
				
				// From the handle's current position, notches move it down 0.053, then 0.106, then
				// 0.159, 0.319 in all. The fourth notch reaches 1.0, so percentage returns to 0
				// and the handle goes back to startPosition.
				percentage += 0.25f;
				
				if (percentage >= 0.99f)
					percentage = 0;
				else
					dstPosition = tmpPosition + Vector3.down * 0.85f * 0.25f * percentage;
				
				handleAudio.clip = HandleNotchSound;
				handleAudio.Play();
				
				while (timeDiff < duration)
				{
					timeDiff = Time.time - startTime;
					amount = timeDiff / duration;
					amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
					_transform.localPosition = Vector3.Lerp(tmpPosition, dstPosition, amount);
					yield return null;
				}
				
				// Only the 1 second notch animation is guarded here; the dial stays busy until
				// WatchHandle finishes.
				busy = false;
			}
		}
		else
		{
			// With prerequisites missing, the handle does not move; it plays the notch sound and
			// shows this text.
			AutoText.text = "Insufficient Power";
			handleAudio.clip = HandleNotchSound;
			handleAudio.Play();
		}
	}
	
	/// <summary>
	/// Returns true when no keys are set (null or empty); otherwise each listed key needs a
	/// player-data value.
	/// </summary>
	public virtual bool _hasAllPrerequisites ()
	{
		var hasAllPrerequisites = true;
		
		if (PrerequisitePlayerDataKeys != null && PrerequisitePlayerDataKeys.Length > 0)
		{
			for (var i = 0; i < PrerequisitePlayerDataKeys.Length; ++i)
			{
				if (!gameDataManager.HasPlayerDataValue(PrerequisitePlayerDataKeys[i]))
					hasAllPrerequisites = false;
			}
		}
		
		return hasAllPrerequisites;
	}
	public virtual void Main () {}
}
