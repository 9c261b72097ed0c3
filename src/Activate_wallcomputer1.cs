using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A wall computer that is switched on and off by interacting with it: the screen renderer and its
/// light follow the state, a sound plays, and the state is saved per object.
/// </summary>
[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_wallcomputer1 : MonoBehaviour
{
	public Renderer Screen;

	public Light ScreenLight;

	public AudioClip OnSound;

	public AudioClip OffSound;

	private Transform _transform;

	private Activatable _activatable;

	private GameDataManager gameDataManager;

	private AudioSource computerAudio;

	private bool isOn;

	public virtual void Awake()
	{
		_transform = transform;
		_activatable = (Activatable)_transform.GetComponent(typeof(Activatable));
		gameDataManager = GameDataManager.GetInstance();
		computerAudio = AudioManager.GetInstance().AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_wallcomputer");
	}

	public virtual void Start()
	{
		isOn = gameDataManager.GetData(_transform.gameObject, false);
		ShowState();
		_activatable.SetActivated(isOn);
	}

	public virtual IEnumerator Activate()
	{
		isOn = !isOn;
		gameDataManager.SetData(_transform.gameObject, isOn);
		ShowState();
		AudioClip clip = isOn ? OnSound : OffSound;
		if (clip)
		{
			computerAudio.clip = clip;
			computerAudio.Play();
			yield return new WaitForSeconds(clip.length);
		}
	}

	private void ShowState()
	{
		if (Screen)
			Screen.enabled = isOn;
		if (ScreenLight)
			ScreenLight.enabled = isOn;
	}
}
