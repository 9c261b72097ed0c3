/*
 * Blinks a mesh by swapping its MeshFilter between the mesh it starts with and a coloured mesh
 * taken from the blinkinglightgroup1 resource. Awake stores the starting shared mesh as the off
 * state and Start loads the on mesh for LightColor. Update advances the timer each frame unless
 * DisableBlinking is set.
 */
using UnityEngine;

/**
 * BlinkingLightGroup
 **/
[System.Serializable]
public class BlinkingLightGroup : MonoBehaviour {
	
	//Public
	public LightGroupColor LightColor = LightGroupColor.Blue;
	public float BlinkDuration = 1.5f;
	/** If true, this object will just be the regular default mesh
	 * whatever default color it is. Note that this cannot be changed
	 * at runtime.
	 **/
	[Tooltip("If true, this object will just be the regular default mesh whatever default color it is. Note that this cannot be changed at runtime.")]
	public bool DisableBlinking;
	
	private MeshFilter _meshFilter;
	
	private Mesh offMesh;
	
	//Private
	//Components
	private Mesh onMesh;
	private Mesh blueMesh;
	private Mesh greenMesh;
	private Mesh orangeMesh;
	private Mesh purpleMesh;
	private Mesh redMesh;
	
	
	private Transform _transform;
	
	//Values
	private bool lightOn = false;
	private float counter = 0f;
	private bool doBlink = true;
	
	public virtual void Awake () {
	
		_transform = transform;
		
		if(!DisableBlinking) {
			_meshFilter = (MeshFilter)_transform.GetComponent(typeof(MeshFilter));
			
			offMesh = _meshFilter.sharedMesh;
			
		}
	} 
	
	public virtual void Start () {
		if(!DisableBlinking) {
			
			onMesh = GetColorMesh(LightColor);

		}
			
	}
	
	public virtual Mesh GetColorMesh(LightGroupColor lcg) {
		Mesh lgM;
		
		// Loads the prefab on every call and reads the mesh of the child named
		// BlinkingLightGroup1On plus the colour name, for example BlinkingLightGroup1OnBlue; a
		// child without a mesh is logged as an error.
		GameObject lightGroup = Resources.Load("blinkinglightgroup1") as GameObject;
		
		lgM = ((MeshFilter)(lightGroup.transform.Find("BlinkingLightGroup1On" + lcg).GetComponent(typeof(MeshFilter)))).sharedMesh;
		
		if(lgM == null) DebugLogging.LogError("Unable to load light group mesh", this.gameObject);
		
		lightGroup.transform.position = new Vector3(0,-5000, 0);
		lightGroup.gameObject.SetActive(false);
		
		return lgM;
	}
	
	public virtual void DoBlink() {
		if(DisableBlinking)
			DebugLogging.LogWarning("BlinkingLightPanel: unable to start blinking because blinking is disabled");
		
		// Only sets the flag; with DisableBlinking a warning is logged and Update never reads the
		// flag.
		doBlink = true;
	}
	
	public virtual void StopBlinking() {
		if(DisableBlinking)
			DebugLogging.LogWarning("BlinkingLightPanel: unable to stop blinking because blinking is disabled");
		
		doBlink = false;
	}
	
	public virtual void ChangeColor(LightGroupColor color) {
		LightColor = color;
		
		onMesh = GetColorMesh(LightColor);
	}
	
	public virtual void HandleLightBlinking(float deltaTime) {
		// Every BlinkDuration seconds the mesh is chosen from lightOn and then lightOn flips, so
		// with the default 1.5 the light is on for 1.5 seconds out of every 3; when doBlink is
		// false it stays off.
		if(counter >= BlinkDuration) {
			counter = 0;
			
			if(doBlink) {
				if(lightOn)
					_meshFilter.mesh = onMesh;
				else
					_meshFilter.mesh = offMesh;
			} else {
				_meshFilter.mesh = offMesh;
			}

			
			lightOn = !lightOn;
		}
		
		counter += deltaTime;
	}
	
	public virtual void Update () {
		if(!DisableBlinking)
			HandleLightBlinking(Time.deltaTime);
	}

	
	
 	#region Main 
	public virtual void Main () {} 
 	#endregion 
} 
