/*
 * Keeps a leak's particles and audio on or off to match a linked PipeValve. Awake finds the
 * ResourceManager on the object tagged PlayerDataManager and takes the ParticleSystem and
 * AudioSource on this object. Start fetches the level resource after one second. Update polls at
 * random intervals and calls StartWater or StopWater when what is playing differs from the valve
 * state.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WaterLeak : MonoBehaviour
{
	public PipeValve Valve;	
	private Transform _transform;
	private ResourceManager resourceManager;
	private LevelResource levelResource;
	private ParticleSystem waterParticles;
	private AudioSource waterAudio;
	
	/// <summary>
	/// The first check runs after 1.32 s, and each later interval is drawn between 1.11 and 1.52 s.
	/// </summary>
	private float counter, counterMax = 1.32f;
	
	public virtual void Awake(){
		_transform = transform;
		resourceManager = ((GameObject)GameObject.FindWithTag("PlayerDataManager")).GetComponent(typeof(ResourceManager)) as ResourceManager;
		waterParticles = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
		waterAudio = (AudioSource)_transform.GetComponent(typeof(AudioSource));
	}
	
	private bool HasWater(){
		return true;
	}
	
	public virtual IEnumerator Start(){
		yield return new WaitForSeconds(1);
		levelResource = resourceManager.GetCurrentLevelResource ();
		if (!HasWater())
			StopWater();
	}
	
	public virtual void Update(){
		if (counter > counterMax){
			counter = 0;
			counterMax = Random.Range(1.11f, 1.52f);
			if (!HasWater()){
				if (waterAudio.isPlaying || waterParticles.isPlaying)
					StopWater();
			} else if (Valve){
				if (Valve.IsOn()){
					// If either one has stopped, StartWater is called, and it plays only the part
					// that is not already playing.
					if (!waterAudio.isPlaying || !waterParticles.isPlaying)
						StartWater();
				} else {
					if (waterAudio.isPlaying || waterParticles.isPlaying)
						StopWater();
				}
			}
		}
		counter += Time.deltaTime;
	}
	
	public virtual void StartWater(){
		if (!waterParticles.isPlaying)
			waterParticles.Play();
		if (!waterAudio.isPlaying)
			waterAudio.Play();
	}
	
	public virtual void StopWater(){
		if (waterParticles.isPlaying)
			waterParticles.Stop();
		if (waterAudio.isPlaying)
			waterAudio.Stop();
	}
}
