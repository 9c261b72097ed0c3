/*
 * Gives the boss model its sounds and camera shake. Awake creates separate audio sources for
 * stomp, attack and footsteps, and finds the Headbob on the player's Neck. Each public method sets
 * its clip and plays it, and a stomp also shakes the player's view.
 */
using UnityEngine;

public class AlienBossFlyInner : MonoBehaviour {
  
  public bool DoDebug = false;
  public AudioClip AttackAudio = null;
  public AudioClip StompAudio = null;
  public AudioClip LeftFootstepAudio = null;
  public AudioClip RightFootstepAudio = null;
  public float CombatParticleEmitRate = 5f;
  public float HeadbobShakeDuration = 1f;
  public float HeadbobShakeForce = 1f;

	private Transform _transform;
  private AudioSource stompAudioSource = null;
  private AudioSource attackAudioSource = null;
  private AudioSource footstepAudioSource = null;
  private CombatParticleSystem combatParticleSystem = null;
  private Transform player = null;
  private Headbob headbob = null;
	 
	public void Awake () {
	  _transform = transform;
		player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		// This requires the player to have a child named Neck with a Headbob component.
		headbob = (Headbob)player.Find ("Neck").GetComponent (typeof(Headbob));

    AudioManager audioUtils = AudioManager.GetInstance ();
    stompAudioSource = audioUtils.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_stompAudio");
    stompAudioSource.priority = 100;
    stompAudioSource.spatialBlend = 0.3f;
    attackAudioSource = audioUtils.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_attackAudio");
    attackAudioSource.priority = 100;
    attackAudioSource.spatialBlend = 0.4f;
    footstepAudioSource = audioUtils.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_footstepAudio");
    footstepAudioSource.priority = 100;
    footstepAudioSource.spatialBlend = 0.4f;
 
    combatParticleSystem = (CombatParticleSystem)_transform.GetComponentInChildren(typeof(CombatParticleSystem));
  }
	
	public void Start () {
  
  }

  public void Stomped () {
    stompAudioSource.clip = StompAudio;
    stompAudioSource.Play();
    // Shake runs as a coroutine on this behaviour, so it stops if this object is deactivated or
    // destroyed mid-shake.
    StartCoroutine(headbob.Shake(HeadbobShakeDuration, HeadbobShakeForce)); 
  }

  public void PlayAttackSound () {
    // Only the attack sound checks enabled, so disabling this component silences attacks but not
    // stomps or footsteps.
    if (enabled) {
      attackAudioSource.clip = AttackAudio;
      attackAudioSource.Play();
    }   
  }

  /// <summary>
  /// Both feet share one source, so each step restarts it and cuts off a step still sounding.
  /// </summary>
  public void PlayLeftFootstep () {
    footstepAudioSource.clip = LeftFootstepAudio;
    footstepAudioSource.Play();
  }

  public void PlayRightFootstep () {
    footstepAudioSource.clip = RightFootstepAudio;
    footstepAudioSource.Play();
  }
}
