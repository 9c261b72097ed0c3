/*
 * Empty MonoBehaviour whose virtual Start and Main do nothing.
 */
using UnityEngine;
[System.Serializable]
public class ObjectiveTrigger : MonoBehaviour {

	public virtual void Start() {
	}
	
	public virtual void Main() {
	}
}
