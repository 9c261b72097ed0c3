/*
 * Serializable pairing of a NavMeshAgent with a position, filled through public fields.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class NavMeshDestination
{
	public NavMeshAgent navAgent;
	public Vector3 position;

	public NavMeshDestination()
	{
		
	}
}
