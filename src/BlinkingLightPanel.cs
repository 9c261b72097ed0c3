/*
 * Blinks a light panel by swapping its MeshFilter between on and off meshes for LightColor, both
 * loaded from the blinkinglightgroup2 resource in Start. Awake fetches the filter and jitters
 * BlinkDuration for each instance. Update drives the timer unless DisableBlinking is set, in which
 * case the mesh is never touched.
 */
using UnityEngine;

/**
 * BlinkingLightPanel
 **/
[System.Serializable]
public class BlinkingLightPanel : MonoBehaviour {
	
	//Public
	public LightPanelColor LightColor = LightPanelColor.Blue;
	public float BlinkDuration = 1.5f;
	/** If true, this object will just be the regular default mesh
	 * whatever default color it is. Note that this cannot be changed
	 * at runtime.
	 **/
	[Tooltip("If true, this object will just be the regular default mesh whatever default color it is. Note that this cannot be changed at runtime.")]
	public bool DisableBlinking;
	
	private MeshFilter _meshFilter;
	
	//Private
	//Components
	private Mesh onMesh;
	private Mesh offMesh;
	
	private Transform _transform;
	
	//Values
	private bool lightOn = false;
	private float counter = 0f;
	private bool doBlink = true;
	
	public virtual void Awake () {
	
		_transform = transform;
		
		if(!DisableBlinking) {
			
			_meshFilter = (MeshFilter)_transform.GetComponent(typeof(MeshFilter));
			
			// Vary the BlinkDuration, to create varied blinking lights in game
			
			BlinkDuration += Random.Range(-0.25f, 0.30f);
			// The jitter is between -0.25 and +0.30 seconds, so the default 1.5 becomes 1.25 to
			// 1.80; the clamp matters for small values, e.g. 0.2 minus 0.25 gives -0.05, which is
			// raised to 0.15.
			BlinkDuration = Mathf.Clamp(BlinkDuration, 0.15f, 10f);
			
		}
	} 
	
	public virtual void Start () {
		if(!DisableBlinking) {
			
			onMesh = GetColorMesh(LightColor, "On");
			offMesh = GetColorMesh(LightColor, "Off");
			
			
			
		}
			
	}
	
	public virtual Mesh GetColorMesh(LightPanelColor lcg, string onOff) {
		Mesh lgM;
		
		GameObject lightGroup = Resources.Load("blinkinglightgroup2") as GameObject;
		
		// The child name is the prefix, colour name and On or Off, for example
		// BlinkingLightGroup2BlueOff; the loaded object is moved to y -5000 and deactivated on
		// every call.
		lgM = ((MeshFilter)(lightGroup.transform.Find("BlinkingLightGroup2" + lcg + string.Empty + onOff).GetComponent(typeof(MeshFilter)))).sharedMesh;
		
		if(lgM == null) DebugLogging.LogError("Unable to load light group mesh", this.gameObject);
		
		lightGroup.transform.position = new Vector3(0,-5000, 0);
		lightGroup.gameObject.SetActive(false);
		
		return lgM;
	}
	
	public virtual void DoBlink() {
		if(DisableBlinking)
			DebugLogging.LogWarning("BlinkingLightPanel: unable to start blinking because blinking is disabled");
		
		doBlink = true;
	}
	
	public virtual void StopBlinking() {
		if(DisableBlinking)
			DebugLogging.LogWarning("BlinkingLightPanel: unable to stop blinking because blinking is disabled");
		
		doBlink = false;
	}
	
	
	public virtual void HandleLightBlinking(float deltaTime) {
		// Assigns the on mesh when lightOn was true and the off mesh otherwise, then flips
		// lightOn, so each state lasts one BlinkDuration; after StopBlinking the off mesh is held.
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
