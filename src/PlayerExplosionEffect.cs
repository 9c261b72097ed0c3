/*
 * Plays a blast just ahead of the player and throws nearby loose rigidbodies with random impulses
 * spread over physics steps. DoExplosion moves the effect, starts the push coroutine, and plays
 * the sound and particles set up in Awake.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerExplosionEffect : MonoBehaviour {
	private Transform _transform;
	private Transform player;

	private ParticleSystem explosionParticles;
	private AudioSource explosionAudio;

	public AudioClip ExplosionSound;
	public float ExplosionForceModifier = 50f;

	public void Awake() {
		_transform = GetComponent<Transform>();
		player = GameObject.FindWithTag("Player").GetComponent<Transform>();
		explosionParticles = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));

		AudioManager am = AudioManager.GetInstance();
		explosionAudio = am.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_explosion");
		// Mixes 2D and 3D positioning equally.
		explosionAudio.spatialBlend = 0.5f;
		explosionAudio.clip = ExplosionSound;
	}

	public void DoExplosion() {
		// player.forward has unit length, so the blast sits one unit in front of the player.
		_transform.position = player.position + player.forward;
		StartCoroutine(ExplodeNearbyObjects());
		explosionAudio.Play();
		explosionParticles.Play();
	}

	public IEnumerator ExplodeNearbyObjects () {
		// Radius 15 around the new position; only bodies on the collider's own object that are
		// active, non-kinematic and use gravity are pushed.
		Collider[] hitColliders = Physics.OverlapSphere(_transform.position, 15f);
		foreach (Collider c in hitColliders) {
			Rigidbody r = (Rigidbody)c.transform.GetComponent(typeof(Rigidbody));
			if (r && r.gameObject.activeInHierarchy && !r.isKinematic && r.useGravity) {
				// Sideways parts range from -M to M and the vertical part from 0.7M to M, so with
				// the default 50 each push rises by 35 to 50.
				Vector3 force = new Vector3(
					Random.Range(ExplosionForceModifier*-1, ExplosionForceModifier),
					Random.Range(ExplosionForceModifier*0.7f, ExplosionForceModifier),
					Random.Range(ExplosionForceModifier*-1, ExplosionForceModifier));
				r.AddForce(force, ForceMode.Impulse);
				// Waits one physics step after each pushed body.
				yield return new WaitForFixedUpdate();
			}
		}
	}
}
