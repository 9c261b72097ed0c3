/*
 * PuzzleCamera is a secondary camera that briefly takes over the view for a puzzle cutscene. Awake
 * caches the camera, an audio source, the culling manager and the player's image effects and audio
 * listeners. SetDestination places the camera, then the Show coroutine runs the shot. Show adds
 * black bars and reveals the indoor culling areas around the camera. It switches audio to this
 * camera and dollies it one unit forward with eased motion over the given duration. It then
 * restores the player's view and hides the revealed areas again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PuzzleCamera : MonoBehaviour
{
	public AudioClip CameraEnableSoundFX;
	public float CameraEnableSoundFXPitch = 1.0f;
	public float CameraEnableSoundFXVolume = 1.0f;
	
	[Tooltip("A PDK to set when the camera is enabled - to help trigger certain effects")]
	public String CameraEnableSetPDK;
	
	private Transform _transform;
	private Camera _camera;
	
	private AudioSource cameraAudio;
	private CullingManager cullingManager;
	
	private Transform player;
	private PlayerImageEffects playerImageEffects;
	private AudioListener playerAudioListener;
	private AudioListener puzzleAudioListener;
	
	private GameDataManager gameDataManager;
	
	public virtual void Awake(){
		_transform = transform;
		_camera = (Camera)_transform.GetComponent(typeof(Camera));
		// A depth of 200 draws this camera over cameras with lower depth while it is enabled.
		_camera.depth = 200.0f;
		
		gameDataManager = GameDataManager.GetInstance();
		AudioManager audioManager = AudioManager.GetInstance();
		cameraAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_camerafx");
		cameraAudio.pitch = CameraEnableSoundFXPitch;
		cameraAudio.volume = CameraEnableSoundFXVolume;
		
		cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerImageEffects = playerManager.GetPlayerImageEffects();
		playerAudioListener = (AudioListener)playerManager.GetPlayerGameCamera().transform.GetComponent(typeof(AudioListener));
		// GetComponentInChildren also searches this object itself, so the listener may sit on the
		// camera or on a child.
		puzzleAudioListener = (AudioListener)_transform.GetComponentInChildren(typeof(AudioListener));
	}
	
	public virtual void SetDestination(Transform t){
		_transform.position = t.position;
		_transform.rotation = t.rotation;
	}
	
	/// <summary>
	/// Show starts this only when the key is non-empty; it sets the flag 1.3 seconds after the
	/// camera appears.
	/// </summary>
	public virtual IEnumerator SetCameraEnableSetPDK(){
		yield return new WaitForSeconds(1.3f);
		gameDataManager.SetPlayerData(CameraEnableSetPDK, true);
	}
	
	public virtual IEnumerator Show(float duration){
	
		Debug.Log("PuzzleCamera: attempting to show puzzle camera for duration " + duration);
		
		//handle culling areas
		
		CullingArea playerCullingArea = cullingManager.FindInCullingArea(player.position);
		CullingArea currentCullingArea = cullingManager.FindInCullingArea(_transform.position);
		
		playerImageEffects.EnableBlackBars();
		
		// Stays null unless the camera is indoors; the hide step checks the same indoor condition,
		// so a null list is never walked.
		List<CullingArea> showCullingAreas = null;
		if(currentCullingArea && currentCullingArea.Indoors){
			showCullingAreas = new List<CullingArea>();
			foreach(CullingDoorHandler cdh in (CullingDoorHandler[])FindObjectsOfType(typeof(CullingDoorHandler))){
				if(Array.IndexOf(cdh.InclusiveIndoorCullingAreas, currentCullingArea) != -1){
					foreach(CullingArea ca in cdh.InclusiveIndoorCullingAreas){
						if(!showCullingAreas.Contains(ca)){
							showCullingAreas.Add(ca);
						}
					}
					// Only the first door handler that lists the camera's area contributes, and
					// duplicate areas are skipped.
					break;
				}
			}
			
			foreach(CullingArea ca in showCullingAreas){
				ca.SetCullingAreaState(CullingAreaState.Show);
			}
		}

		// Waits one frame after revealing the areas before the camera is enabled.
		yield return null;
		
		if(!String.IsNullOrEmpty(CameraEnableSetPDK)){
			StartCoroutine(SetCameraEnableSetPDK());
		}
		
		// Exactly one of the two listeners is enabled at any time.
		playerAudioListener.enabled = false;
		puzzleAudioListener.enabled = true;
		
		_camera.enabled = true;

		cameraAudio.clip = CameraEnableSoundFX;
		cameraAudio.Play();
		float startTime = Time.time;
		// timeDiff starts at 0, so any positive duration runs the loop at least once. A duration
		// of 0 or less skips the move, and the camera turns off in the same frame it turned on.
		float timeDiff = (Time.time - startTime);
		float amount = 0;

		Vector3 start = _transform.position;
		Vector3 end = _transform.position + _transform.forward;
		
		while(timeDiff < duration){
			timeDiff = (Time.time - startTime);
			amount = timeDiff / duration;
			// Smootherstep easing, 6t^5 - 15t^4 + 10t^3. For example, t = 0.25 gives about 0.10
			// and t = 0.5 gives 0.5. On the last frame t may pass 1, but Vector3.Lerp clamps the
			// result to the end point.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_transform.position = Vector3.Lerp(start, end, amount);
			yield return null;
		}
		

		_camera.enabled = false;
		
		playerAudioListener.enabled = true;
		puzzleAudioListener.enabled = false;
		
		playerImageEffects.DisableBlackBars();
		
		//hide culling areas
		if(currentCullingArea && currentCullingArea.Indoors && playerCullingArea && (currentCullingArea != playerCullingArea)){			
			foreach(CullingArea ca in showCullingAreas){
				ca.SetCullingAreaState(CullingAreaState.Hide);
			}
		}
	}
}
