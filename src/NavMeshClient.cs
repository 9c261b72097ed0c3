/*
 * Wraps a NavMeshAgent with the movement settings a caller needs: a maximum range, a high-ground
 * preference with a preferred height, a home point, and fixed destinations with a rate clamped to
 * 0–1. Home and height are captured from the agent at construction, and GetFixedDestinationIndex
 * walks the fixed destinations in order, wrapping round.
 */
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class NavMeshClient
{
	NavMeshAgent navMeshAgent;
	Transform navMeshTransform;
	
	float navMeshMaxRange = 8;
	
	bool navMeshPreferHighGround;
	float navMeshPreferredHeight;
	
	Vector3 homeDestination;
	Vector3[] fixedDestinations;
	int fixedDestinationIndex;
	float fixedDestinationRate = 0.8f;
	
	float transformHeight;

	public NavMeshClient( NavMeshAgent navAgent, float navMeshRange, bool preferHighGround, float preferredHeight, Vector3[] fixedDests, float fixedDestRate )
	{
		navMeshAgent = navAgent;
		
		navMeshTransform = ( Transform ) navMeshAgent.GetComponent( typeof( Transform ) );
		
		navMeshMaxRange = navMeshRange;
		
		navMeshPreferHighGround = preferHighGround;
		
		navMeshPreferredHeight = preferredHeight;
		transformHeight = navAgent.height;
		
		// Home is the agent's position at construction and does not follow later moves.
		homeDestination = navMeshTransform.position;
		
		fixedDestinations = fixedDests;
		SetFixedDestinationRate( fixedDestRate );
	}

	public virtual float GetNavMeshMaxRange()
	{
		return navMeshMaxRange;
	}

	public virtual NavMeshAgent GetNavMeshAgent()
	{
		return navMeshAgent;
	}
	
	public virtual Vector3 GetHome()
	{
		return homeDestination;
	}

	public virtual float GetHeight()
	{
		return transformHeight;
	}
	
	public virtual bool GetNavMeshPreferHighGround()
	{
		return navMeshPreferHighGround;
	}

	public virtual float GetNavMeshPreferredHeight()
	{
		return navMeshPreferredHeight;
	}

	public virtual Transform GetTransform()
	{
		return navMeshTransform;
	}
	
	public virtual void SetFixedDestinationRate( float r )
	{
		// Clamps to 0–1, so 1.5 becomes 1 and -0.2 becomes 0.
		fixedDestinationRate = Mathf.Clamp01( r );
	}
	
	public virtual float GetFixedDestinationRate()
	{
		return fixedDestinationRate;
	}
	
	public virtual Vector3[] GetFixedDestinations()
	{
		return fixedDestinations;
	}
	
	public virtual Vector3 GetCurrentNavMeshPosition()
	{
		Vector3 tp = navMeshTransform.position;
		// Subtracts the agent's baseOffset; a transform at y 2.5 with baseOffset 0.5 gives 2.0.
		tp.y -= navMeshAgent.baseOffset;
		return tp;
	}
	
	/// <summary>
	/// Returns the current index, then advances it. The index resets once it reaches Length, so
	/// with 4 destinations the sequence is 0, 1, 2, 3, 0, ...; an empty array always gives 0.
	/// </summary>
	public virtual int GetFixedDestinationIndex()
	{
		int index = fixedDestinationIndex;
		fixedDestinationIndex++;
		// Requires fixedDestinations to be non-null; its length is read again on each call.
		if( fixedDestinationIndex >= GetFixedDestinations().Length ) {
			fixedDestinationIndex = 0;
		}
		return index;
	}
}
