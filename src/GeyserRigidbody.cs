/*
 * Holds a Rigidbody and a flag saying whether it is inside a zone; the flag can be changed after
 * construction.
 */
using UnityEngine;

public class GeyserRigidbody {
	private Rigidbody _rigidbody;
	private bool inZone = false;
	
	public GeyserRigidbody(Rigidbody r, bool zone) {
		_rigidbody = r;
		inZone = zone;
	}
	
	public virtual Rigidbody GetRigidbody() {
		return _rigidbody;
	}
	
	public virtual bool IsInZone() {
		return inZone;
	}
	
	public virtual void SetInZone(bool z) {
		inZone = z;
	}
}
