/*
 * Flies this object along a list of world-space paths on a timer, playing its AudioSource and
 * ParticleSystem during each flight. Start stops the particles, waits DurationBetweenEvents, then
 * launches HandleProjectiles. That coroutine loops over TargetCoordinates forever, pausing
 * DurationBetweenEvents after each path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//helper class
[System.Serializable]
public class SkyCoordinate {
	public Vector3 FromPosition;
	public Vector3 ToPosition;
	public float duration = 5f;
}


//Handles projectiles as they fly through the sky
[System.Serializable]
public class SkyProjectile : MonoBehaviour {
	[Tooltip("Some world coordinates to have this object move to and from. Make sure these are outside the bounds of the map")]
	public SkyCoordinate[] TargetCoordinates;
	[Tooltip("The duration between each event")]
	public float DurationBetweenEvents = 75f;
	
	AudioSource skyAudio;
	ParticleSystem skyParticles;
	
	Transform _transform;
	
	public void Awake() {
		
		_transform = transform;
		skyAudio = _transform.GetComponent(typeof(AudioSource)) as AudioSource;
		skyParticles = _transform.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		
	}
	
	public IEnumerator Start() {
		skyParticles.Stop();		
		//wait until first action
		yield return new WaitForSeconds(DurationBetweenEvents);
		StartCoroutine(HandleProjectiles());
	}
	
	public IEnumerator HandleProjectiles() {
		while (true) {
			// An empty or null list ends the coroutine instead of looping without yielding.
			if (TargetCoordinates == null || TargetCoordinates.Length == 0)
				yield break;
			for (int i=0; i<TargetCoordinates.Length; i++) {
	
				//play sound and particles
				skyAudio.Play();
				skyParticles.Play();
				
				float duration = TargetCoordinates[i].duration;
				float startTime = Time.time;
				float timeDiff = Time.time - startTime;
				float amount = 0;
				Vector3 start = TargetCoordinates[i].FromPosition;
				Vector3 end = TargetCoordinates[i].ToPosition;
				
				while (timeDiff < duration) {
					timeDiff = Time.time - startTime;
					// Fraction of the flight elapsed: 2.5 s into a 5 s duration gives 0.5, the
					// midpoint. Vector3.Lerp clamps values past 1, so the last frame lands on
					// ToPosition.
					amount = timeDiff / duration;
					
					_transform.position = Vector3.Lerp(start, end, amount);
					yield return null;
				}
				
				skyParticles.Stop();
				yield return new WaitForSeconds(DurationBetweenEvents);
			}
		}
	}	
}
