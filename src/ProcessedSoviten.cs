/*
 * Shows a zone at this object's position once its Health reports it dead, growing it from nearly
 * nothing to the prefab's own scale. CheckCreateZone instantiates the zone hidden, from Start and
 * again on every scene load. Update polls the death state at short random intervals. Once the
 * object is dead and the zone is still hidden, Update starts HandleSovitenZoneSpawn, whose
 * isHandlingSovitenZoneSpawn flag keeps a second growth from starting while one runs.
 */
using UnityEngine;
using System.Collections;

// When a SOVITEN dies, a zone is spawned at its position and grown to its full size.

[System.Serializable]
public class ProcessedSoviten:MonoBehaviour
{
	[Tooltip("The prefab for the soviten zone that gets spawned on death")]
	public GameObject SovitenBarrierZonePrefab;
	private Transform _transform;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private SovitenZone sovitenZone;
	private GameDataSerializable gameDataSerializable;
	private GameDataManager gameDataManager;
	private Rigidbody _rigidbody;
	private Transform zone;
	private Health health;
	private Vector3 zoneDefaultScale;
	private bool isStatic;
	private bool isHandlingSovitenZoneSpawn;
	private float counter;
	private float counterMax;
	
	public ProcessedSoviten()
	{
		// The first poll waits about a second; after that each wait is re-rolled to 0.1–0.2 s in
		// Update.
		counterMax=1.021f;
	}
	
	public virtual void Awake()
	{
		_transform=transform;
		// Objects whose name contains "Static" never have their Rigidbody's isKinematic changed by
		// Start or Update.
		isStatic=_transform.name.Contains("Static");
		gameDataManager=GameDataManager.GetInstance();
		_rigidbody=(_transform.GetComponent(typeof(Rigidbody)) as Rigidbody);
		health=(_transform.GetComponent(typeof(Health)) as Health);
		gameDataSerializable=(_transform.GetComponent(typeof(GameDataSerializable)) as GameDataSerializable);
		Transform playerTransform=((GameObject.FindWithTag("Player")).GetComponent(typeof(Transform)) as Transform);
		PlayerManager playerManager=((playerTransform).GetComponent(typeof(PlayerManager)) as PlayerManager);
		playerAttributesFeedback=playerManager.GetPlayerAttributesFeedback();
		// Removed again in OnDestroy, or as soon as a "Death" or "ExitGame" scene loads.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded+=OnSceneLoaded;
	}

	public virtual void OnDestroy()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded-=OnSceneLoaded;
	}

	public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		if(loadedScene.name=="Death" || loadedScene.name=="ExitGame")
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded-=OnSceneLoaded;
		}
		// re-load different SOVITEN soviten zone for different levels
		Debug.Log("ProcessedSoviten: creating a new zone for this level...");
		// Clearing the reference makes CheckCreateZone instantiate a fresh zone even if the
		// previous one still exists. This still runs for the "Death" and "ExitGame" loads.
		zone=null;
		CheckCreateZone();
	}
		
	public virtual void CheckCreateZone()
	{
		// Unity's bool conversion also treats a destroyed zone as missing, so a zone destroyed
		// with its scene gets recreated.
		if(!zone)
		{	
			zone=(GameObject.Instantiate(SovitenBarrierZonePrefab,_transform.position,Quaternion.identity) as GameObject).GetComponent(typeof(Transform)) as Transform;
			// The scale is captured before hiding the zone, because HandleSovitenZoneSpawn grows
			// the zone toward this value.
			zoneDefaultScale=zone.localScale;
			zone.gameObject.SetActive(false);
			sovitenZone=(zone.GetComponent(typeof(SovitenZone)) as SovitenZone);
		}
	}

	public virtual IEnumerator HandleSovitenZoneSpawn()
	{
		isHandlingSovitenZoneSpawn=true;
		sovitenZone.PlaySpawnSoundFX();
		float duration=1.0f;
		float startTime=Time.time;
		// timeDiff starts at 0, so the loop runs at least once.
		float timeDiff=(Time.time-startTime);
		float amount=0;
		Vector3 start=new Vector3(0.01f,0.01f,0.01f);
		Vector3 end=zoneDefaultScale;
		zone.localScale=start;
		zone.gameObject.SetActive(true);
		while(timeDiff < duration)
		{
			timeDiff=(Time.time-startTime);
			amount=timeDiff/duration;
			// This is 6t⁵−15t⁴+10t³; for example t=0.25 gives about 0.104, and t=0.5 gives 0.5.
			// The last frame can push t past 1, but Vector3.Lerp clamps, so the zone ends exactly
			// at zoneDefaultScale.
			amount=amount * amount * amount * (amount * (6f * amount - 15f) + 10f);  // smootherstep easing
			zone.localScale=Vector3.Lerp(start,end,amount);
			yield return null;
		}
		isHandlingSovitenZoneSpawn=false;
	}

	public virtual void Start()
	{
		CheckCreateZone();
		zone.position=_transform.position;
		// An object that is already dead at Start shows its zone at full scale at once, with no
		// growth or sound. Because that zone is already active, Update never starts a spawn for
		// it.
		if(health.IsDead())
		{
			if(!isStatic)
				_rigidbody.isKinematic=true;
			zone.gameObject.SetActive(true);
		}
		else
		{
			if(!isStatic)
				_rigidbody.isKinematic=false;
			zone.gameObject.SetActive(false);
		}
	}

	public virtual void Update()
	{
		if(counter > counterMax) 
		{
			counter=0;
			counterMax=Random.Range(0.1f,0.2f);
			// Requiring an inactive zone means each zone instance is grown only once; after the
			// coroutine activates it, this test stays false.
			if(health.IsDead() && !zone.gameObject.activeInHierarchy)
			{
				if(!isStatic)
					_rigidbody.isKinematic=true;
				// The zone is moved to the body's current position at the moment of death.
				zone.position=_transform.position;
				if(!isHandlingSovitenZoneSpawn)
					StartCoroutine(HandleSovitenZoneSpawn());
			}
		}
		counter=counter + Time.deltaTime;
	}

	public virtual void Main()
	{
	}
}
