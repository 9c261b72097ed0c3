/*
 * Sets up the player's rigidbody on scene start. It lowers both drag values to 0.5 and then pushes
 * the player with PlayerStartForce on each physics step during a short start-up window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CyririxFacilityConfiguration : MonoBehaviour
{
	private Transform _transform;
	
	private Transform player;
	
	private Rigidbody playerRigidbody;
	
	public Vector3 PlayerStartForce;
	
	public CyririxFacilityConfiguration()
	{
		PlayerStartForce = new Vector3(1.0f, 1.0f, 0.0f);
	}
	
	public virtual void  Awake ()
	{
		_transform = transform;
		// Needs an object tagged "Player" that has a Rigidbody.
		player = GameObject.FindWithTag("Player").transform;
		playerRigidbody = (Rigidbody)player.GetComponent(typeof(Rigidbody));
		playerRigidbody.drag = 0.5f;
		playerRigidbody.angularDrag = 0.5f;
	}
	
	public virtual void  Start ()
	{
		StartCoroutine(StartWithBoost());
	}
	
	public virtual IEnumerator  StartWithBoost ()
	{
		var count = 0.0f;
		// count adds up deltaTime across resumes, so the push stops once about 2.5 seconds have
		// built up.
		while (count < 2.5f)
		{
			playerRigidbody.AddForce(PlayerStartForce);
			count += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
	
}
