using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Boo.Lang;

/// <summary>
/// Keeps playing SoundFX at this spot until the player looks at it or comes within range, then
/// stores that in the saved game so it stays silent on later loads.
/// </summary>
[Serializable()]
public class PlayerAudioTrigger : MonoBehaviour
{
    // audio assets
    [Tooltip("Sound effect to continuously trigger until stop")]
    public AudioClip SoundFX;
    public float SoundVolume = 0.75f;
    public float SoundPitch = 1f;
    public float SoundMinDistance = 1.5f;

    [Tooltip("Provide some visual feedback to go with the audio")]
    public DoorStatusLight StatusLight;

    [Tooltip("Distance used to stop audio if the PlayerAudioTriggerType is distance based")]
    public float TriggerStopDistance = 5f;
 
    // the way it's triggered
    public PlayerAudioTriggerType playerAudioTriggerType; 

    // transform references
    private Transform _transform;
    private Transform player;
	private Transform playerCamera;
    private AudioSource triggerAudio;

    // player options and saving
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private string guid;
 
    // check for visual feedback
    private bool hasDoorStatusLight;
 
    // when've we triggered
    private bool didTrigger;

    // no point in triggering every frame
    private float maxCounter = 1.002f;
    private float counter; 

    public virtual void Awake()
    {
		// refer back to this object
        _transform = transform;

		// set up the player component
        player = (GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform);

        // camera used for the sight check
        playerCamera = (GameObject.FindWithTag("MainCamera").GetComponent(typeof(Transform)) as Transform);
 
        // check the player prefs
        gameDataManager = GameDataManager.GetInstance();

        // save/load this object
        gameDataSerializable = (_transform.GetComponent(typeof(GameDataSerializable)) as GameDataSerializable);
        // The suffix keeps this flag apart from other saved data under the same object GUID.
        guid = gameDataSerializable.GUID + "_playeraudiotrigger";
 
        // get the central audio manager 
        AudioManager audioManager = AudioManager.GetInstance();
 
        // add the 3d audio source for the playing audio
        triggerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_soundfx");
 
        // set the audio properties
        triggerAudio.clip = SoundFX;
        triggerAudio.pitch = SoundPitch;
        triggerAudio.volume = SoundVolume;
        triggerAudio.minDistance = SoundMinDistance;
        // don't loop the source, Update restarts it until stopped
        triggerAudio.loop = false;
 
        if (StatusLight)
        {
            hasDoorStatusLight = true;
        }
    }
 
    public virtual IEnumerator Start()
    {
        // has the player already triggered this
        didTrigger = gameDataManager.GetPlayerData(guid,false);
 
        // give some time for the npc + game data + player info to sync
        yield return null;
 
        // update the light indicating its' status
        if (hasDoorStatusLight)
        {
            // A trigger already recorded in the save goes straight to Active without ever playing.
            if (!didTrigger)
            {
                StatusLight.UpdateLightState(StatusLightState.Waiting);
            }
            else
            {
                StatusLight.UpdateLightState(StatusLightState.Active);
            }
        }
    }
 
    // start chattering
    public virtual void Update()
    {
        if (didTrigger == false)
        {
            // The source does not loop, so the clip is restarted here each time it ends until
            // didTrigger is set.
            if (triggerAudio.isPlaying == false)
            {
                triggerAudio.Play();
            }

            // check to see if we need to trigger stopping
            if (counter > maxCounter)
            {
                counter = 0;
                // A random interval of 1.001 to 1.08 seconds keeps several triggers from all
                // checking on the same frame.
                maxCounter = UnityEngine.Random.Range(1.001f,1.08f);

                switch (playerAudioTriggerType)
                {
                    case PlayerAudioTriggerType.StopOnSight:

                        if (InSight())
                        {
                            DoStopAudio();
                        }

                        break;
       
                    case PlayerAudioTriggerType.StopOnDistance:

                        if (InDistance())
                        {
                            DoStopAudio();
                        }

                        break;

                    // Any other trigger type falls back to the distance check.
                    default:

			            if (InDistance())
                        {
                            DoStopAudio();
                        }

						break;
                }                
            }

            // Time keeps adding up between checks, so the first check comes once about 1.002
            // seconds have passed.
            counter = counter + Time.deltaTime;
        }
    }

    private void DoStopAudio()
    {
        // end audio
        didTrigger = true;
        // Saving the flag at once means a reload will not replay the sound, and Update stops
        // restarting it from the next frame.
        gameDataManager.SetPlayerData(guid,didTrigger);
        
        // change the light if needed
        if (hasDoorStatusLight)
        {
            StatusLight.UpdateLightState(StatusLightState.Active);
        }
    }

	// is the player in the distance to stop the audio
	private bool InDistance()
	{
		// The test is inclusive, so a player at exactly TriggerStopDistance counts as close.
		return Vector3.Distance(_transform.position, player.position) <= TriggerStopDistance;
	}
 
    // get this object's position
    private Vector3 GetPosition()
    {
        // Gets the transform again if _transform has not been set yet, for example when called
        // before Awake.
        if (!_transform)
        {
            _transform = transform;
        }
 
        return _transform.position;
    }
 
    // helper to calculate an angle
    private float Dot(Vector3 forward, Vector3 direction)
    {
        return forward.x*direction.x + forward.y*direction.y + forward.z*direction.z;
    }
 
    // is this component in sight of the main camera
    private bool InSight()
    {
        Vector3 position = GetPosition();

        Vector3 result = position - playerCamera.position;
        Vector3 normalized = result.normalized;
        float value = Dot(normalized, playerCamera.forward);
 
        // With both vectors of unit length this is the cosine of the angle, so 0.25 allows about
        // 75 degrees off the view axis. Walls are not tested for.
        if (value > 0.25f)
        {
            return true;
        }
 
        return false;
    }
 
    public virtual void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "PlayerAudioTrigger.png", true);
    }
}
