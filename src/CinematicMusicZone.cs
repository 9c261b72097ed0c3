/*
 * Holds the settings for a cinematic music zone: a theme clip, volume, pitch, loop duration and
 * player-data key conditions. Awake caches components and notes which key strings are set, and
 * Start restores whether the zone already started playing. In the editor it draws the collider
 * bounds and an icon.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CinematicMusicZone : MonoBehaviour
{
	public AudioClip ThemeMusic;
	public float Volume = 0.6f;
	public float Pitch = 1.0f;
	
	[Tooltip("If the ThemeMusic clip needs to at least loop for a duration in seconds, then set it here. <=0.0 means no loop.")]
	public float LoopDuration = -1.0f;
	
	[Tooltip("Don't play any cinematic music unless this PrerequisitePDK is set")]
	public string PrerequisitePDK;

	[Tooltip("If this cinematic music zone should stop on a PDK. The stop will be a gradual volume decrease.")]
	public string StopOnPDK;
	
	[Tooltip("If this is set for one or more CinematicMusicZones, then all music zones will be stopped when one of them is triggered.")]
	public string GlobalSyncGUID;

	/// <summary>
	/// Cached once in Awake; a null or empty key string leaves its flag false.
	/// </summary>
	private bool _hasStopOnPDK;
	private bool _hasPrerequisitePDK;

	private Transform _transform;
	private GameDataManager gameDataManager;
	private Collider playerCollider;
	private bool startedPlaying;
	private bool finishedPlaying;

	private GameDataSerializable gameDataSerializable;
	
	private Collider gizmosCollider;
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		
		Transform playerTransform  = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCollider = (Collider)playerTransform.GetComponent(typeof(Collider));
		
		gameDataManager = GameDataManager.GetInstance();
		
		if (!String.IsNullOrEmpty(StopOnPDK))
		{
			_hasStopOnPDK = true;
		}
		
		if (!String.IsNullOrEmpty(PrerequisitePDK))
		{
			_hasPrerequisitePDK = true;
		}
	}
	
	public virtual void Start ()
	{
		// The per-object saved value is read first; when GlobalSyncGUID is set it replaces that
		// value, so zones sharing the GUID read one shared flag.
		startedPlaying =  gameDataManager.GetData(_transform.gameObject, false); 
		
		if (!String.IsNullOrEmpty(GlobalSyncGUID))
		{
			startedPlaying = gameDataManager.GetPlayerData(GlobalSyncGUID, false);
		}
		
		// Moving the zone to Ignore Raycast keeps its volume from blocking raycasts.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
			
		// Create new alpha for the gizmos cube
		var newLightAlpha = 0.4f;
			
		// Grab a copy of the current gizmos color
		var tempColor = Gizmos.color;
			
		// Modify the alpha on the temporary color
		tempColor.a = newLightAlpha;
			
		// Assign the temporary back to the Gizmos.color
		Gizmos.color = tempColor;
			
		// The collider is cached lazily because OnDrawGizmos runs in the editor, where Awake may
		// not have run.
		if(!gizmosCollider)
			gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));
			
		// Extents are half-sizes, so doubling gives the full world-space size; the cube is centred
		// on the transform position, not on the bounds centre.
		if(gizmosCollider)
			Gizmos.DrawWireCube(transform.position, 
								new Vector3(gizmosCollider.bounds.extents.x * 2, 
											gizmosCollider.bounds.extents.y * 2, 
											gizmosCollider.bounds.extents.z * 2));

		Gizmos.DrawIcon(transform.position, "CinematicMusicZone.png", true);
	}
	
	public virtual void Main ()
	{
	}
}
