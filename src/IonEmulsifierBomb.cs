/*
 * A throwable bomb that, once armed, explodes on hitting anything not tagged Player. Its armed and
 * exploded flags persist in GameDataManager under keys made from the object's GUID. Awake caches
 * the child effects and adds an audio source, and Start restores the saved flags, swapping in the
 * exploded mesh if needed. Activate toggles arming, and OnCollisionEnter starts the Explode
 * coroutine, which plays the effects and animates the light. Once exploded, the bomb can't be
 * armed or exploded again.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class IonEmulsifierBomb: MonoBehaviour
{
	public AudioClip ExplosionSound;
	public AudioClip ArmSound;
	public Mesh ExplodedMesh;
	private Transform _transform;
	private bool activated;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	private ParticleSystem explosionParticles;
	private ParticleSystem smokeParticles;
	private ParticleSystem ringParticles;
	private Light explosionLight;
	private Activatable activatable;
	private AudioSource iebAudio;
	private bool exploded;
	private MeshFilter bombMesh;
	private bool isExploding;
	
	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = ((GameDataSerializable)(_transform.GetComponent(typeof(GameDataSerializable))));
		bombMesh = ((MeshFilter)(_transform.GetComponent(typeof(MeshFilter))));
		// Child objects with these exact names must exist, since a missing one leaves Find
		// returning null and the GetComponent call throws.
		explosionParticles = ((ParticleSystem)(_transform.Find("ExplosionParticles").GetComponent(typeof(ParticleSystem))));
		smokeParticles = ((ParticleSystem)(_transform.Find("SmokeParticles").GetComponent(typeof(ParticleSystem))));
		ringParticles = ((ParticleSystem)(_transform.Find("RingParticles").GetComponent(typeof(ParticleSystem))));
		explosionLight = ((Light)(_transform.Find("ExplosionLight").GetComponent(typeof(Light))));
		explosionLight.enabled = false;
		activatable = ((Activatable)(_transform.GetComponent(typeof(Activatable))));
		Cullee cullee = ((Cullee)(_transform.GetComponent(typeof(Cullee))));
		AudioManager audioManager = AudioManager.GetInstance();
		// The source is registered through AudioManager with the Cullee, and a blend of 0.85 makes
		// it mostly 3D.
		iebAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_iebaudio", cullee);
		iebAudio.spatialBlend = 0.85f;
	}
	
	public virtual void Start()
	{
		explosionLight.enabled = false;
		// When no value is stored for GUID plus the suffix, both flags default to false.
		activated = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_activated"), false);
		exploded = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_exploded"), false);
		if (exploded)
		{
			bombMesh.mesh = ExplodedMesh;
		}
	}
	
	public virtual IEnumerator Activate()
	{
		// Once exploded, the bomb can't be armed again. Each call toggles the armed state;
		// arming starts the looping arm sound and disarming stops it.
		if (!exploded)
		{
			explosionLight.enabled = false;
			activated = !activated;
			gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_activated"), activated);
			if (activated)
			{
				iebAudio.clip = ArmSound;
				iebAudio.loop = true;
				iebAudio.Play();
			}
			else
			{
				iebAudio.Stop();
			}
		}
		yield return null;
	}
	
	public virtual void PickedUp()
	{
	}
	
	public virtual void OnCollisionEnter(Collision col)
	{
		// isExploding and exploded keep repeated contacts during one blast from starting a second
		// coroutine.
		if (activated && !exploded && !col.transform.CompareTag("Player") && !isExploding)
		{
			StartCoroutine(Explode());
		}
	}
	
	public virtual IEnumerator Explode()
	{
		isExploding = true;
		iebAudio.clip = ExplosionSound;
		iebAudio.loop = false;
		iebAudio.spatialBlend = 0.5f;
		iebAudio.Play();
		// The exploded flag is saved before the effects play, so a reload mid-blast still shows
		// the exploded mesh.
		exploded = true;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_exploded"), exploded);
		bombMesh.mesh = ExplodedMesh;
		// The light sits 2 units above the bomb and starts at range 0.
		explosionLight.transform.position = _transform.position + (Vector3.up * 2f);
		explosionParticles.transform.eulerAngles = new Vector3(-90f, 0, 0);
		smokeParticles.transform.eulerAngles = new Vector3(-90f, 0, 0);
		ringParticles.transform.eulerAngles = new Vector3(-90f, 0, 0);
		explosionLight.range = 0;
		explosionLight.enabled = true;
		explosionParticles.Play();
		smokeParticles.Play();
		ringParticles.Play();
		yield return new WaitForSeconds(0.5f);
		float lightMaxRange = 20f;
		while (smokeParticles.isPlaying)
		{
			// Range grows 15.5 per second up to 20, about 1.3 seconds from zero, while smoke and
			// then explosion particles keep playing.
			explosionLight.range = Mathf.Clamp(explosionLight.range + (Time.deltaTime * 15.5f), 0, lightMaxRange);
			yield return null;
		}
		while (explosionParticles.isPlaying)
		{
			explosionLight.range = Mathf.Clamp(explosionLight.range + (Time.deltaTime * 15.5f), 0, lightMaxRange);
			yield return null;
		}
		while (explosionLight.range > 0)
		{
			// Shrinking at 35.5 per second, a full range of 20 fades in about 0.56 seconds and may
			// end slightly below zero.
			explosionLight.range -= Time.deltaTime * 35.5f;
			yield return null;
		}
		explosionLight.enabled = false;
		isExploding = false;
	}
	
	public virtual void Main()
	{
	}
}
