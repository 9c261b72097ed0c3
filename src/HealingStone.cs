/*
 * Gives the player stamina when it collides with this object, at most once every 3.5 seconds, and
 * plays a healing sound. Awake finds the player's attributes and sets up the audio source that the
 * collision handler uses.
 */
using UnityEngine;

[System.Serializable]
public class HealingStone : MonoBehaviour {
 private float lastTouch;
 private Transform _transform;
 public AudioClip HealingSound;
 private  PlayerAttributes playerAttributes;
 private  AudioSource healingAudio;
 public virtual void Awake (  ) {
 _transform = (Transform) transform;
 Transform playerTransform = (Transform) GameObject.FindWithTag ("Player").GetComponent(typeof(Transform));
 playerAttributes = (PlayerAttributes) playerTransform.GetComponent(typeof(PlayerAttributes));

 AudioManager am = AudioManager.GetInstance ();
 healingAudio = am.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_healing");
 healingAudio.pitch = 0.65F;
 healingAudio.minDistance = 1.5F;
 healingAudio.clip = HealingSound;
 }


 public virtual void OnCollisionEnter ( Collision col  )  {
 if(col.collider.CompareTag("Player"))
 {
 // lastTouch starts at 0, so touches in the first 3.5 seconds of play do nothing. A touch at 5.0
 // heals, and a touch at 8.0 does not.
 if(Time.time-lastTouch > 3.5F)
 {
 HealthModification hm = new  HealthModification ();
 hm.stamina = 5F;

 playerAttributes.ApplyHealthModification(hm,true);
 lastTouch = Time.time;

 healingAudio.Play();
 }


 }
 }
}
