/*
 * Flies the ship through TravelPoints in order, repeating forever. The ship, its looping sound and
 * its smoke trail are shown only while a leg is under way. Move chains the Travel coroutines and
 * pauses one second after each full round.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AtmosphereShip : MonoBehaviour {
	public AudioClip ShipSound;
	public float ShipSoundPitch=1;
	public float ShipSoundMinDistance=1;
	public ParticleSystem SmokeTrail;
	public Transform[] TravelPoints;
	private Renderer _renderer;	
	public float Speed=0.5f;
	private Transform _transform;
	private AudioSource shipAudio;
	bool doTravel=true;
	float currentSpeed=0.0f;

	public virtual void Awake () {
		_transform=transform;
		_renderer=(Renderer)_transform.GetComponent(typeof(Renderer));
		AudioManager audioManager=AudioManager.GetInstance();		
		shipAudio=audioManager.AddAudioSource(_transform.gameObject,LowPassFilterLayer.Default,"_ship");	
	}
	
	public virtual void Start () {		
		shipAudio.clip=ShipSound;
		shipAudio.pitch=ShipSoundPitch;
		shipAudio.minDistance=ShipSoundMinDistance;
		// The audible range ends at four times the minimum distance; for example, 1 gives 4.
		shipAudio.maxDistance=ShipSoundMinDistance*4;
		shipAudio.loop=true;
		SmokeTrail.Stop();
		StartCoroutine(Move());
	}

	public virtual IEnumerator Move(){
		while(true){					
			foreach(Transform t in TravelPoints){				
				yield return StartCoroutine(Travel(t));
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	public virtual IEnumerator Travel(Transform to){
		_renderer.enabled=true;
		// Each leg starts from rest and speeds up by 0.01 per second up to Speed, so Speed 0.5 is
		// reached after 50 seconds.
		currentSpeed=0.0f;
		if(shipAudio.enabled==true)shipAudio.Play();
		SmokeTrail.enableEmission=true;
		SmokeTrail.Play();		
		float 
			counter=0;
		Quaternion rotation=new Quaternion(0,0,0,0);
		Vector3 lookPos=new Vector3(0,0,0);
		float
			rotateCounter=0.0f;
		
		while(doTravel==true){
			currentSpeed=Mathf.Clamp(currentSpeed+Time.deltaTime*0.01f,0,Speed);
			// Lerp covers a fraction of the remaining distance each frame, so the ship slows as it
			// nears the point; at 60 fps and speed 0.5 that fraction is about 0.8 percent.
			_transform.position=Vector3.Lerp(_transform.position,to.position,Time.deltaTime*currentSpeed);
			lookPos=to.position-_transform.position;			
			// The height difference is dropped so the ship only turns about its vertical axis.
			lookPos.y=0;
			rotation=Quaternion.LookRotation(lookPos);
			_transform.rotation=Quaternion.Slerp(_transform.rotation,rotation,Time.deltaTime*2.0f); 
			if(counter>=4.0f)_transform.LookAt(to);			
			// A leg ends within about 5.48 units of the point, since 5.48 squared is about 30.
			if((_transform.position-to.position).sqrMagnitude<30)break;		
			yield return null;
		}		
		shipAudio.Stop();
		SmokeTrail.enableEmission=false;
		SmokeTrail.Stop();
		_renderer.enabled=false;
		yield break;
	}
}
