/*
 * Prewarms a ground fog particle system so it already looks settled at start. It can also switch
 * the fog on and off every five seconds depending on how far away the player is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GroundFog : MonoBehaviour
{
	public float SimulateDuration = 15.0f;
	public bool DoDistanceCheck;
	public float EnableAtDistance = 50000;
	private Transform player;
	private Transform _transform;
	private ParticleSystem _particleSystem;
	
	public virtual void  Awake ()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
		_transform = transform;
		_particleSystem = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
	}
	
	public virtual void  Start ()
	{
		// Simulates SimulateDuration seconds from a restart before playing, so the fog doesn't
		// visibly build up.
		_particleSystem.Simulate(SimulateDuration, true, true);
		_particleSystem.Play();
		if (DoDistanceCheck)
		StartCoroutine(CheckDistance());
	}
	
	public virtual IEnumerator  CheckDistance ()
	{
		var distance = 0.0f;
		var psr = (Renderer)_particleSystem.GetComponent(typeof(Renderer));
		while (true)
		{
			// This is the squared distance, so EnableAtDistance is a squared value too; 50000 is
			// about 224 units.
			distance = (_transform.position - player.position).sqrMagnitude;
			if (distance < EnableAtDistance)
			{
				psr.enabled = true;
				((ParticleSystem)GetComponent(typeof(ParticleSystem))).enableEmission = true;
			}
			else 
			{
				psr.enabled = false;
				((ParticleSystem)GetComponent(typeof(ParticleSystem))).enableEmission = false;
			}
			yield return new WaitForSeconds(5.0f);
		}
	}
}
