/*
 * Once Released is called, the ball's collider stops colliding with each collider in PlayerWalls;
 * nothing here restores those collisions.
 */
using System;
using UnityEngine;

[Serializable]
public class NinesBall : MonoBehaviour
{
	
	private Collider ballCollider;
	
	private Transform _transform;
	
	public Collider[] PlayerWalls;
	
	public virtual void Awake()
	{
		_transform = this.transform;
		ballCollider = (Collider) ((Component) _transform).GetComponent(typeof(Collider));
	}
	
	public virtual void Released()
	{
		foreach (Collider playerWall in PlayerWalls)
		{
			Physics.IgnoreCollision(playerWall, ballCollider);
		}
	}
}
