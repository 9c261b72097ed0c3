/*
 * Plays a random clip from AmbientSounds on an audio source created through AudioManager,
 * attempting a play each time a random interval between MinDuration and MaxDuration elapses. The
 * source settings are copied from the public fields at every attempt, so inspector changes take
 * effect at the next one. In non-loop mode the object can be repositioned along RandomAxisMovement
 * before each clip.
 */
using UnityEngine;

[System.Serializable]
public class AmbientAudioFXLooper : MonoBehaviour {
	
	public AudioClip[] AmbientSounds;
	
	public float MinDistance = 1f;
	
	public float Pitch = 1.0f;
	
	[Tooltip("Loop the sound fx, without any min/max durations")]
	[Space(5)]
	public bool Loop;
	
	[Tooltip("Min duration between each loop")]
	public float MinDuration = 45.0f;
	
	[Tooltip("Max duration between each loop")]
	public float MaxDuration = 120.0f;
	
	public Vector3 RandomAxisMovement = Vector3.zero;
	public float RandomAxisMaxDistance = 20f;
	
	private Transform _transform;
	
	private AudioSource ambientAudio;
	
	private PlayerAttributes playerAttributes;
	
	private float counter;
	private float rand = 10f;	//	We want to start pretty quick
	
	public virtual void Awake () {
		
		_transform = transform;
		
		AudioManager am = AudioManager.GetInstance();
		ambientAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Ambient, "_ambient");
		
		ambientAudio.minDistance = MinDistance;
		ambientAudio.pitch = Pitch;
		ambientAudio.loop = Loop;
		
		GameObject player = GameObject.FindWithTag("Player");
		if (player) playerAttributes = (PlayerAttributes)player.GetComponent(typeof(PlayerAttributes));
		
	}
	
	public virtual AudioSource GetAudioSource () {
		
		return ambientAudio;
		
	}
	
	public virtual void Start () {
		
		// Replaces the initial 10 so even the first play waits a random interval.
		rand = Random.Range(MinDuration, MaxDuration);
		
	}
	
	public virtual void Update () {
		
		if (counter > rand) {
			
			counter = 0;
			rand = Random.Range(MinDuration, MaxDuration);
			
			// Re-applied at every attempt so edits to the public fields are picked up while
			// running.
			ambientAudio.minDistance = MinDistance;
			ambientAudio.pitch = Pitch;
			ambientAudio.loop = Loop;
			
			if (!Loop) {
				
				if (!ambientAudio.isPlaying) {
					
					// Sets, not offsets, the local position: with RandomAxisMovement (1, 0, 0) and
					// max distance 20, x lands anywhere from -20 to 20 and y and z become 0.
					if (RandomAxisMovement != Vector3.zero) _transform.localPosition = RandomAxisMovement * Random.Range(RandomAxisMaxDistance * -1, RandomAxisMaxDistance);
					
					if (ambientAudio.enabled) {
						
						ambientAudio.clip = AmbientSounds[Random.Range(0, AmbientSounds.Length)];
						ambientAudio.Play();
						
					}
					
				}
				
			} else {
				
				// With looping on, a playing clip keeps repeating itself; a new clip is chosen
				// only if the source has stopped.
				if (!ambientAudio.isPlaying && ambientAudio.enabled) {
				
					ambientAudio.clip = AmbientSounds[Random.Range(0, AmbientSounds.Length)];
					ambientAudio.Play();
					
				}
				
			}
			
		}
		
		counter += Time.deltaTime;
		
	}
	
	public virtual void OnDrawGizmos () {
		
		Gizmos.DrawIcon(transform.position, "AmbientAudioFXLooper.png", true);
		
	}
}
