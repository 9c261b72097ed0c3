/*
 * Shows or hides the monitor's screen text each time Activate runs, depending on whether the
 * parent's PowerConsumer has power.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MonitorInputTrigger : MonoBehaviour {
	public Text ScreenText;

	Transform _transform;
	PowerConsumer powerConsumer;
	
	public virtual void Awake() {
		_transform = transform;
	}
	
	public virtual void Start () {
		powerConsumer = (PowerConsumer)_transform.parent.GetComponent(typeof(PowerConsumer));
		
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}
	
	/// <summary>
	/// Start must have run first, because powerConsumer is looked up there.
	/// </summary>
	public virtual System.Collections.IEnumerator Activate() {
		if (powerConsumer.HasPower())
			ScreenText.enabled = true;
		else
			ScreenText.enabled = false;
		
		yield return null;
	}

}
