/*
 * Moves the attached Rigidbody's centre of mass to local (0, 0.5, CenterOfMassZ) at Start.
 */
using UnityEngine;

[System.Serializable]
public class CargoShipHull : MonoBehaviour
{
	public float CenterOfMassZ = -1f;

	// Use this for initialization
	public virtual void Start ()
	{
		Rigidbody rb = GetComponent(typeof(Rigidbody)) as Rigidbody;
		rb.centerOfMass = new Vector3(0, 0.5f, CenterOfMassZ);
	}

	public virtual void Main(){}
}
