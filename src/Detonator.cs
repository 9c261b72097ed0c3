/*
 * Plays a trigger sound when Activate runs. The first time only, and only if a LaboratoryExplosion
 * was found, it starts that explosion two seconds later. The used state is saved per object
 * through GameDataManager, and a player-level flag is set when the explosion begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Detonator : MonoBehaviour
{
	public AudioClip TriggerSound;
	Transform _transform;
	LaboratoryExplosion labExplosion;
	GameDataManager gameDataManager;
	bool triggered;
	AudioSource detonatorAudio;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		var a_ = AudioManager.GetInstance();
		detonatorAudio = a_.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_detonator");
		detonatorAudio.priority = 10;
		detonatorAudio.clip = TriggerSound;
	}

	public virtual void Start()
	{
		FindLaboratoryExplosion();
		triggered = gameDataManager.GetData(_transform.gameObject, false);
	}

	public virtual void FindLaboratoryExplosion()
	{
		// Names are tried in order, and the first object carrying a LaboratoryExplosion wins. If
		// none match, labExplosion stays unset and Activate only plays the sound.
		var _names = new[]
		{
			"ExplosionFinal1",
			"ExplosionFinal2",
			"ExplosionFinal3",
			"LaboratoryExplosion",
			"LaboratoryExplosionDistance"
		};
		GameObject go;
		foreach (var _name_1 in _names)
		{
			go = GameObject.Find(_name_1);
			if (go)
			{
				labExplosion = (LaboratoryExplosion) go.GetComponent(typeof(LaboratoryExplosion));
				if (labExplosion)
					return;
			}
		}
	}

	public virtual IEnumerator Activate()
	{
		// Ignored while the sound is still playing, so rapid repeat activations do not restart it.
		if (!detonatorAudio.isPlaying)
		{
			detonatorAudio.Play();
			if (!triggered && labExplosion)
			{
				StartCoroutine(WaitExplosion());
				triggered = true;
				gameDataManager.SetData(_transform.gameObject, triggered);
			}
		}
		yield return null;
	}
	
	public virtual IEnumerator WaitExplosion()
	{
		yield return new WaitForSeconds(2);
		StartCoroutine(labExplosion.SimulateExplosion());
		gameDataManager.SetPlayerData("triggered_explosion", true);
	}
	public virtual void Main()
	{ }
}
