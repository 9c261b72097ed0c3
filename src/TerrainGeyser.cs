/*
 * Drives a ground fissure that idles with low particle emission and plays a timed eruption. Erupt
 * raises emission, fades a looping sound in and starts the child damage zone's player watch. It
 * then flags eruption for 5 s, waits for the sound to fade out, and restores the idle state. Awake
 * needs a Player-tagged object, children named Slow and SlowSmall, a child damage zone and a Neck
 * object with Headbob.
 */
using UnityEngine;
using System.Collections;

public class TerrainGeyser : MonoBehaviour
{
    public AudioClip FissureSound;
    public AudioClip GroundRumbleSound;
    public float GroundRumbleMinDistance = 1.5f;
    public float GroundRumblePitch = 1.7f;
    /// <summary>
    /// The default of 50000 is a squared distance, about 224 units.
    /// </summary>
    public float PlayerDistanceCheck = 50000;
    private ParticleSystem fissureParticleSystem;
    private ParticleSystem altParticleSystem;
    private AudioSource fissureAudio;
    private Transform _transform;
    private Transform player;
    private Headbob headbob;
    private TerrainGeyserDamageZone damageZone;
    private bool isErupting = false;

    public virtual void Awake() {
		_transform = transform;
		player = GameObject.FindGameObjectWithTag("Player").transform;
		damageZone = (TerrainGeyserDamageZone)_transform.GetComponentInChildren(typeof(TerrainGeyserDamageZone));
			    
	    AudioManager am = AudioManager.GetInstance();
	    // The audio source lives on this GameObject, so the sound comes from the fissure's
	    // position.
	    fissureAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_fissure");
        fissureAudio.priority = 90;
        fissureAudio.minDistance = GroundRumbleMinDistance * 0.5f;
        fissureAudio.clip = FissureSound;
        
        fissureParticleSystem = (ParticleSystem)_transform.Find("Slow").GetComponent(typeof(ParticleSystem));
        fissureParticleSystem.emissionRate = 6;
        fissureParticleSystem.playOnAwake = false;
        
        altParticleSystem = (ParticleSystem)_transform.Find("SlowSmall").GetComponent(typeof(ParticleSystem));
        altParticleSystem.emissionRate = 6;
        altParticleSystem.playOnAwake = false;
        
        // The Headbob object stands in for the player's position when distances are checked.
        headbob = (Headbob)GameObject.Find("Neck").GetComponent(typeof(Headbob));
	}

    public virtual bool IsErupting() {
        return isErupting;
    }
    
    public virtual bool IsPlayerInDistance(float dis) {
        // dis is compared with a squared length, so it must already be squared: 50000 means about
        // 224 units.
        return (_transform.position - headbob.transform.position).sqrMagnitude <= dis;
    }
    
    public virtual IEnumerator Erupt() {
        fissureParticleSystem.emissionRate = 30;
        altParticleSystem.emissionRate = 30;
        
        fissureParticleSystem.startLifetime = Random.Range(0.55f, 1.3f);
        fissureParticleSystem.startSize = Random.Range(1.7f, 3f);
                
        // The second system copies the first's random values so both plumes match.
        altParticleSystem.startLifetime = fissureParticleSystem.startLifetime;
        altParticleSystem.startSize = fissureParticleSystem.startSize;
        
        fissureAudio.loop = true;
        fissureAudio.Play();
        
        // The damage watch runs for 7.5 s, outlasting the 5-second flagged eruption.
        StartCoroutine(damageZone.WatchPlayer(7.5f));
        StartCoroutine(DoGroundVolumeUp());
        
        isErupting = true;
        
        ((Renderer)fissureParticleSystem.GetComponent(typeof(Renderer))).enabled = true;
        fissureParticleSystem.enableEmission = true;
        
        ((Renderer)altParticleSystem.GetComponent(typeof(Renderer))).enabled = true;
        altParticleSystem.enableEmission = true;
        
        fissureParticleSystem.Play();
        altParticleSystem.Play();
        
        // IsErupting reports true only during this wait.
        yield return new WaitForSeconds(5);
                
        isErupting = false;
        
        // Waiting here lets the sound fade to silence before the particles stop; from volume 1
        // that takes about 1 s.
        yield return StartCoroutine(DoGroundVolumeDown());
        
        fissureParticleSystem.Stop();
        altParticleSystem.Stop();
        
        if(fissureAudio.isPlaying) fissureAudio.Stop();
        fissureAudio.loop = false;
        
        fissureParticleSystem.emissionRate = 6;
        altParticleSystem.emissionRate = 6;
    }
	
	public virtual IEnumerator DoGroundVolumeUp() {
		fissureAudio.volume = 0;
		
		while(fissureAudio.volume < 1) {
			// At 1.3 per second, the fade-in reaches full volume in about 0.77 s.
			fissureAudio.volume += Time.deltaTime * 1.3f;
			yield return null;
		}
		
		fissureAudio.volume = 1;
    }
    
    public virtual IEnumerator DoGroundVolumeDown() {
    	while(fissureAudio.volume > 0) {
			fissureAudio.volume -= Time.deltaTime;
			yield return null;
		}
		
		fissureAudio.volume = 0;
    }
}
