using UnityEngine;
using System;


[System.Serializable]
/************ Script: Material Swapper
 * 
 *  This script swaps materials and other stuff on a specified PDK
 *  This script should be placed on a Controller GameObject.
 * 
 **************************************************/

public class MaterialSwapper : MonoBehaviour
{
	[Tooltip("The source material that needs to be swapped out")]
	public Material SourceMaterial;

	[Tooltip("The dest material to swap to")]
	public Material SwapMaterial;

	[Tooltip("All the renderers that the swap should be applied to")]
	public Renderer[] SwapRenderers;

	
	[Tooltip("The PDK to use to trigger the swap")]
	public string SwapOnPDK;


	/** Locked doors **/
	[Space(10)]
	[Tooltip("Lock these doors when a material swap happens")]
	public CullingDoorHandler[] LockDoorsOnMaterialSwap;


	/** GameObject rendering **/
	[Space(10)]
	[Tooltip("These GameObjects will be disabled until the PDK swap")]
	public GameObject[] EnableGameObjectsOnSwapPDK;

	[Tooltip("These GameObjects will be enabled until the PDK swap")]
	public GameObject[] DisableGameObjectsOnSwapPDK;


	/** MQ Swap **/
	[Space(10)]
	[Tooltip("MQ's head, which will be enabled at the swap")]
	public GameObject MQHead;

	[Tooltip("The original moving MQ which will be swapped out with the head")]
	public InteractiveRobot OriginalMQ;


	
	/** Physics Material Swap **/
	[Space(10)]
	[Tooltip("Colliders that we need to swap the physic material for")]
	public Collider[] SrcPhysicsMaterialColliders;

	[Tooltip("The destination physic material that gets swapped based on the PhysicsMaterialPDK - according to the SwapOnPDK")]
	public PhysicMaterial DestPhysicsMaterial;



	/** Vars related to functions **/
	private Transform _transform;
	private GameDataManager gameDataManager;

	private bool didSwap;

	private float
		counter,
		counterMax = 0.78f;

	/** FUNCTION: Init
	 *  Acts as an Awake function
	 **/
	public virtual void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();

		// Puts both lists into their pre-swap state on load, so scene defaults do not matter; a
		// null entry in either list throws.
		if (EnableGameObjectsOnSwapPDK != null && EnableGameObjectsOnSwapPDK.Length > 0) {
			foreach (GameObject go in EnableGameObjectsOnSwapPDK) {
				go.SetActive(false);
			}
		}

		if (DisableGameObjectsOnSwapPDK != null && DisableGameObjectsOnSwapPDK.Length > 0) {
			foreach (GameObject go in DisableGameObjectsOnSwapPDK) {
				go.SetActive(true);
			}
		}

		// The head is hidden unless the inventory key already exists; DoSwap shows it only under
		// the same condition.
		if (MQHead && !gameDataManager.HasPlayerDataKey("inventory_mq_head"))
			MQHead.SetActive(false);
	}


	/** FUNCTION: Start
	 *  Acts as a Start function
	 **/
	public virtual void Start()
	{
		// Get old data about whether a swap has happened
		didSwap = gameDataManager.GetData(_transform.gameObject, false);

		// A swap saved against this GameObject is replayed on load, so the world matches even if
		// the PDK check would now fail.
		if (didSwap)
			DoSwap();

		else if (gameDataManager.HasPlayerDataValue(SwapOnPDK)) {
			// Set dooms day flag
			didSwap = true;

			// Set data about whether we should swap the material
			gameDataManager.SetData(_transform.gameObject, didSwap);
			
			DoSwap();
		}	
	}


	/** FUNCTION: Update()
	 *  Checks periodically whether the swap PDK is set
	 **/
	public virtual void Update() {
		// This is kind of expensive - so only do it until we find that the PDK is matched
		if (!didSwap) {
	
			if (counter > counterMax) {
				counter = 0;
				// The next check waits 0.75 to 1.01 seconds, a random span so the polling timing
				// varies; it stops once didSwap is set.
				counterMax = UnityEngine.Random.Range(0.75f, 1.01f);

				if (gameDataManager.HasPlayerDataValue(SwapOnPDK)) {
					// didSwap is saved only after DoSwap, so a failure inside DoSwap leaves the
					// swap unsaved and polling continues.
					DoSwap();
					didSwap = true;
					gameDataManager.SetData(_transform.gameObject, didSwap);
				}
			}
			counter += Time.deltaTime;
		}
	}

	public virtual void DoSwap ()
	{
		if (MQHead && !gameDataManager.HasPlayerDataKey("inventory_mq_head"))
			MQHead.SetActive(true);

		if (SrcPhysicsMaterialColliders != null && SrcPhysicsMaterialColliders.Length > 0) {
			foreach (Collider coll in SrcPhysicsMaterialColliders) {
				coll.material = DestPhysicsMaterial;
			}
		}

		// Try initializing the robot's head if there is a movable MQ to notify
		if (OriginalMQ)
			OriginalMQ.AttemptInitializeMQHead();

		// GameObjects to enable
		if (EnableGameObjectsOnSwapPDK != null && EnableGameObjectsOnSwapPDK.Length > 0) {
			foreach (GameObject go in EnableGameObjectsOnSwapPDK) {
				go.SetActive(true);
			}
		}
		
		// GameObjects to disable
		if (DisableGameObjectsOnSwapPDK != null && DisableGameObjectsOnSwapPDK.Length > 0) {
			foreach (GameObject go in DisableGameObjectsOnSwapPDK) {
				go.SetActive(false);
			}
		}

		if (SwapRenderers != null && SwapRenderers.Length > 0) {	
			foreach (Renderer rend in SwapRenderers) {
				Material[] arr = rend.materials;

				int indx = -1;
				int i = 0;
				// Only the first slot equal to SourceMaterial is replaced; if none matches, no slot
				// is changed.
				foreach (Material m in arr) {
					// Found a match
					if (m == SourceMaterial) {
						indx = i;
						break;
					}
					i++;
				}

				if (indx >= 0)
					arr[indx] = SwapMaterial; 
				// Renderer.materials returns a copy, so the edited array must be assigned back for
				// the change to show.
				rend.materials = arr;
			}
		}

		// Moving doors and their culling doors to Ignore Raycast locks them; this array must not
		// be null, unlike the other lists.
		int layerIgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");

		foreach (CullingDoorHandler cdh in LockDoorsOnMaterialSwap) {
			cdh.transform.gameObject.layer = layerIgnoreRaycast;

			foreach (CullingDoor cd in cdh.GetCullingDoors()) {
				cd.transform.gameObject.layer = layerIgnoreRaycast;
			}
		}
	}

	public virtual void Main () {
	}
}
