/*
 * Hides this object's renderer when the scene starts, while the object itself stays active.
 */
using System;
using UnityEngine;

[Serializable]
public class ClimbStepHelper : MonoBehaviour
{
	
	
	private Transform _transform;
	
	private Renderer _renderer;
	
	public virtual void  Awake ()
	{
		_transform = transform;
		// Cached in Awake so Start can disable it.
		_renderer = (Renderer)_transform.GetComponent(typeof(Renderer));
	}
	
	public virtual void  Start ()
	{
		_renderer.enabled = false;
	}
	
}
