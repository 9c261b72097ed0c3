/*
 * Turns the object's rigidbody about its own x axis, once per physics step. Start waits 0.1 s and
 * then starts the DoRotate loop. Pause and Unpause only flip a flag that the loop reads.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class TerraformerSphere : MonoBehaviour
{
    public float RotateSpeed = 6;
    public AudioClip SphereRotationSound;
    public AudioClip PipeSounds;
	private Transform _transform;
	/// <summary>
	/// True by default, so rotation begins as soon as DoRotate starts.
	/// </summary>
	private bool doRotate = true;
	private Rigidbody _rigidbody;
	
	public virtual void Awake()
	{
		_transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
	}
	
	public virtual IEnumerator Start()
	{
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(DoRotate());
	}
	
	public virtual void Pause()
	{
        doRotate = false;
	}
	
	public virtual void Unpause()
	{
        doRotate = true;
	}
	
	public virtual IEnumerator DoRotate()
	{
		while (true)
		{
			if (doRotate)
			{
                // Turns RotateSpeed degrees a second about x from where it stands.
                _rigidbody.MoveRotation(_rigidbody.rotation * Quaternion.Euler(Vector3.right * Time.deltaTime * RotateSpeed));
				yield return new WaitForFixedUpdate();
			}
			else
			{
				// While paused, the loop checks again every 0.5 s, so Unpause can take up to half
				// a second to show.
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
	
	public virtual void Main()
	{
		
	}
	
}
