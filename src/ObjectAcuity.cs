/*
 * Component with no state; its constructor and Main are empty.
 */
using UnityEngine;

[System.Serializable]
public class ObjectAcuity : MonoBehaviour {
	
	public ObjectAcuity () {
	
	}

	public virtual void Main()
	{
		
	}
}
