/*
 * Draws an editor gizmo icon at this object's position; the component has no runtime behaviour.
 */
using UnityEngine;

[System.Serializable]
public class NoticePlayerDataKeyTrigger : MonoBehaviour {
	
	public NoticePlayerDataKeyTrigger () {
	
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon (transform.position, "NoticePlayerDataKeyTrigger.png", true);
	}

	public virtual void Main()
	{
		
	}
}
