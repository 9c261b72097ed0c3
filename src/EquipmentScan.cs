/*
 * Checks the player's gear when they enter a trigger. If the helmet, either shoe or the suit is
 * missing, it flashes a light and broadcasts a safety message on the scanner's audio source. Scans
 * run at most once per 30 seconds, and a playing message blocks another for 5 seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;

[Serializable]
public class EquipmentScan : MonoBehaviour
{
	public Transform EquipmentScanner;
	public Light ScanLight;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;
	
	private AudioSource equipmentAudio;
	
	private PlayerInventory playerInventory;
	private MenuUIHandler menuUIHandler;
	
	private float lastScan = 0.0f;
	private List<EquipmentScanMessage> scanMessages = new List<EquipmentScanMessage>();
	
	private bool isPlaying;
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		var playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		var playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
		
		playerInventory = playerManager.GetPlayerInventory();
		menuUIHandler = playerManager.GetMenuUIHandler();
		
		gameDataManager = GameDataManager.GetInstance();
		
		var audioManager = AudioManager.GetInstance();
		
		equipmentAudio = audioManager.AddAudioSource(EquipmentScanner.gameObject, LowPassFilterLayer.Default, "_equipment");
		equipmentAudio.priority = 50;
	}
	
	public virtual void OnTriggerEnter (Collider col)
	{
		if (col.CompareTag("Player"))
		{
			// lastScan of 0 means no scan has run, so the first entry always scans. It is updated
			// even when nothing is missing, which restarts the cooldown.
			if (Time.time - lastScan > 30.0f || Mathf.Approximately(lastScan, 0.0f))
			{
				scanMessages.Clear();
				
				if (!playerInventory.GetHelmet() || !playerInventory.GetLeftShoe() || !playerInventory.GetRightShoe() || !playerInventory.GetSuit())
					scanMessages.Add(EquipmentScanMessage.ForYourSafetyYouShouldEquip);
				
				if (!isPlaying && scanMessages.Count > 0)
				{
					StartCoroutine(Flash());
					StartCoroutine(PlayMessages());
				}
				
				lastScan = Time.time;
			}
		}
	}
	
	public virtual IEnumerator Flash ()
	{
		for (int i = 0; i < 5; ++i)
		{
			// Five toggles 0.1 seconds apart make the flicker, and the light is then forced on
			// whatever its starting state.
			ScanLight.enabled = !ScanLight.enabled;
			yield return new WaitForSeconds(0.1f);
		}
		
		ScanLight.enabled = true;
	}
	
	public virtual IEnumerator PlayMessages ()
	{
		isPlaying = true;
		
		foreach (EquipmentScanMessage hsm in scanMessages)
		{
			// The broadcast is keyed by the enum value's name.
			var fbm = new FacilityBroadcastMessage(hsm.ToString());
			
			fbm.audioSources = new AudioSource[]{equipmentAudio};
			
			ResourceManager.BroadcastFacilityMessage(fbm);
		}
		
		yield return new WaitForSeconds(5.0f);
		
		// Cleared after a fixed 5 seconds, not when the broadcast audio ends.
		isPlaying = false;
	}
	
	public virtual void Main () {}
}
