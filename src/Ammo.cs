/*
 * A pickup that adds Amount of its AmmoType to the player inventory once, then shows EmptyMesh,
 * moves itself and its children to the Ignore Raycast layer and plays a pickup sound. The taken
 * flag is saved under the GUID key, so Start restores the emptied look after a reload. Activate is
 * the entry point and Take does the work.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ammo : MonoBehaviour {
	
	[Tooltip("The type of ammo this is")]
	public AmmoType Type;
	
	[Range(0f, 60f)]
	[Tooltip("The amount of recharge provided by this unit in terms of seconds. 60.0 is the max, meaning a full recharge.")]
	public float Amount =  60f;
	
	[Tooltip("An empty mesh to swap for the full mesh")]
	public Mesh EmptyMesh;
	
	[Tooltip("Sound to play when taking this ammo")]
	public AudioClip AmmoSoundFX;
	
	private Transform _transform;
	
	private SkinnedMeshRenderer meshedRenderer;
	private MeshFilter meshedFilter;
	
	private AudioSource ammoAudio;
	
	private Transform[] childTransforms;
	
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	
	private PlayerInventory playerInventory;
	
	private bool taken;
	
	public virtual void Awake () {
		
		_transform = transform;	//	cache it
		
		Cullee c = (Cullee)_transform.GetComponent(typeof(Cullee));
		
		AudioManager am = AudioManager.GetInstance();
		ammoAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Helmet, "_ammo", c);
		
		meshedRenderer = (SkinnedMeshRenderer)_transform.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		meshedFilter = (MeshFilter)_transform.GetComponentInChildren(typeof(MeshFilter));
		
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		
		playerInventory = playerManager.GetPlayerInventory();
		
		// GetComponentsInChildren includes this transform itself as well as all descendants.
		childTransforms = _transform.GetComponentsInChildren<Transform>();
		
	}
	
	public virtual void Start () {
		
		// The current value (false) is the default when nothing is saved.
		taken = gameDataManager.GetData(gameDataSerializable.GUID + "_taken", taken);
		
		if (taken) {
			
			UpdateEmptyMesh();
			UpdateLayerIgnoreRaycast();
			
		}
		
	}
	
	public virtual IEnumerator Activate () {
		
		if (!taken) yield return StartCoroutine(Take());
		
	}
	
	public virtual IEnumerator Take () {
		
		playerInventory.AddAmmo(Type, Amount);	//Will handle all of the manhandling of ammo managment
	
		UpdateEmptyMesh();
		
		ammoAudio.clip = AmmoSoundFX;
		ammoAudio.pitch = Random.Range(0.85f, 1.0f);
		ammoAudio.Play();
	
		UpdateLayerIgnoreRaycast();
		
		// The taken flag is saved only after the pickup sound has finished playing.
		yield return new WaitForSeconds(ammoAudio.clip.length);
		
		taken = true;
		gameDataManager.SetData(gameDataSerializable.GUID + "_taken", taken);
		
	}
	
	private void UpdateEmptyMesh () {
		
		// A skinned renderer takes precedence; the mesh filter is used only when no skinned
		// renderer exists, and nothing changes when EmptyMesh is unset.
		if (meshedRenderer && EmptyMesh) {
			
			if (meshedRenderer.sharedMesh != EmptyMesh) meshedRenderer.sharedMesh = EmptyMesh;
			
		} else if (meshedFilter && EmptyMesh && meshedFilter.sharedMesh != EmptyMesh) {
			
			meshedFilter.sharedMesh = EmptyMesh;
			
		}
		
	}
	
	private void UpdateLayerIgnoreRaycast () {
		
		// Moving the pickup and every cached child to this layer stops raycasts from hitting it.
		int layer = LayerMask.NameToLayer("Ignore Raycast");
		_transform.gameObject.layer = layer;
		
		foreach (Transform t in childTransforms) {
			
			t.gameObject.layer = layer;
			
		}
		
	}
}
