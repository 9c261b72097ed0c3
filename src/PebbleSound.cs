/*
 * Plays random pebble sounds near the player, using one of two endless coroutines chosen in Awake.
 * If there is a ParticleSystem, it stays stopped until the player comes close, then plays
 * alongside one clip every Duration seconds. Without one, the object itself is moved behind the
 * player every Duration seconds and a clip is played there.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PebbleSound : MonoBehaviour
{
	public float Duration = 30f;

	private Transform _transform;

	private AudioSource pebbleAudio;

	private Transform player;

	public AudioClip[] PebbleSounds;

	public float MinDistance = 1.8f;

	private ParticleSystem fallingRockParticles;

	public virtual void Awake()
	{
		this._transform = transform;
		this.fallingRockParticles = (ParticleSystem) _transform.GetComponent(typeof(ParticleSystem));
		this.player = GameObject.FindGameObjectWithTag("Player").transform;
		AudioManager audioManager = AudioManager.GetInstance();
		this.pebbleAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_pebble");
		this.pebbleAudio.priority = 50;
		this.pebbleAudio.minDistance = MinDistance;
		this.pebbleAudio.playOnAwake = false;

		if (!fallingRockParticles)
		{
			StartCoroutine(Play());
		}
		else
		{
			fallingRockParticles.Stop();
			StartCoroutine(HandleFallingRockParticles());
		}
		
	}

	public virtual IEnumerator HandleFallingRockParticles()
	{
		float distance = 0;

		while (true)
		{
			distance = (_transform.position - this.player.position).sqrMagnitude;
			// 250 is a squared distance, so this means within about 15.8 units.
			if (distance < 250f)
			{
				this.fallingRockParticles.Play();

				yield return new WaitForSeconds(0.1f);

				this.pebbleAudio.clip = this.PebbleSounds[Random.Range(0, this.PebbleSounds.Length)];
				this.pebbleAudio.Play();

				// The particles stop only after the clip finishes, and then the loop waits another
				// full Duration.
				yield return StartCoroutine(AudioManager.WaitUntilPlayed(this.pebbleAudio));

				this.fallingRockParticles.Stop();
			}

			yield return new WaitForSeconds(this.Duration);
		}
	}

	public virtual IEnumerator Play()
	{
		Transform _transform = this._transform;
		while(true)
		{
			yield return new WaitForSeconds(this.Duration);

			// Places the sound 2.9 to 4.1 units along world back from the player, regardless of
			// which way the player faces.
			_transform.position = this.player.position + Vector3.back * Random.Range(2.9f, 4.1f);
			this.pebbleAudio.clip = this.PebbleSounds[Random.Range(0, this.PebbleSounds.Length)];
			this.pebbleAudio.Play();
		}
	}
}
