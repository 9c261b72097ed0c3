/*
 * Moves its object forward at 30 units per second and destroys it after two seconds, which is a
 * travel of about 60 units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DatagraphQuery : MonoBehaviour
{
	private Transform _transform;
	
	public virtual void  Awake ()
	{
		_transform = transform;
	}
	
	public virtual IEnumerator  Start ()
	{
		yield return new WaitForSeconds(2.0f);
		UnityEngine.Object.Destroy(_transform.gameObject);
	}
	
	public virtual void  Update ()
	{
		_transform.position = _transform.position + Time.deltaTime * 30.0f * _transform.forward;
	}
}
