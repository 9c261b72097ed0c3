/*
 * Broadcasts a speaker message about every Duration seconds while the linked lever is off. A lever
 * already on at Start silences it for good.
 */
using UnityEngine;

public class SystemMalfunctionAITrigger : MonoBehaviour {
	public LeverHandler Lever;
	public float Duration = 1;
	public string Message = "VentingSystemMalfunction";
	private Transform _transform;
	private float wait;
	private bool isOn = false;
	private float counter = 0;

	public virtual void Awake() {
		_transform = transform;
		wait = Duration;
		
		// Physics.Raycast's default mask skips this layer, so the trigger doesn't block raycasts.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void Start() {
		if(Lever && Lever.IsOn()) {
			isOn = true;
		}
	}
	
    public virtual void Update() {
		if(isOn) return;
		
		if(counter > wait) {
			counter = 0;
			
			if(Lever && !Lever.IsOn()) {
				ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(Message, FacilityBroadcastMessageType.Speakers));
			}
		}
		
		counter += Time.deltaTime;
    }
}
