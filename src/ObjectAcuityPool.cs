/*
 * Component with no state; its constructor and Main are empty.
 */
using UnityEngine;

[System.Serializable]
public class ObjectAcuityPool : MonoBehaviour {
	
	public ObjectAcuityPool () {
	
	}

	public virtual void Main()
	{
		
	}
}
