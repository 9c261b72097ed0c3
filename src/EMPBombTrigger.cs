/*
 * Toggles whether the child EMPBomb is armed, saves that state under the object's GUID and plays
 * an on or off sound. Activate flips the flag, clears the bomb's enemy scan so an older result
 * cannot set it off, and saves. Start restores the flag, and EMPBomb polls it through IsActivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EMPBombTrigger : MonoBehaviour
{
    public AudioClip SoundOn;
	public AudioClip SoundOff;

    private Transform _transform;
	private bool activated; // If activated, EMP Bomb will damage robots
	private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private EMPBomb empBomb;
	private AudioSource triggerAudio;

    public void Awake()
    {
        _transform = transform;
		gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		// Expects a child named EMPTrigger carrying the EMPBomb.
		empBomb = (EMPBomb)_transform.Find("EMPTrigger").GetComponent(typeof(EMPBomb));

		AudioManager audioManager = AudioManager.GetInstance();
		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		

		triggerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_trigger", cullee);
		triggerAudio.volume = 0.2f;
	}

    public void Start() 
    {
		activated = gameDataManager.GetData(gameDataSerializable.GUID + "_activated", false);
	}

	public IEnumerator Activate()
	{
		activated = !activated;
		empBomb.ResetEnemies();
		gameDataManager.SetData(gameDataSerializable.GUID + "_activated", activated);

		// A toggle while a clip is still playing changes state without a sound.
		if (!triggerAudio.isPlaying)
		{
			if (activated)
			{
				triggerAudio.clip = SoundOn;
				triggerAudio.Play();
			}
			else
			{
				triggerAudio.clip = SoundOff;
				triggerAudio.Play();
			}
		}

		yield return null;
	}

	public bool IsActivated()
	{
		return activated;
	}
}
