/*
 * Marks a location as visited the first time the player's collider enters it. The flag is saved as
 * player data under the object's GUID plus "_visited", so it persists. Other code can read its
 * description, position and visited state.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PointOfInterest : MonoBehaviour
{
	public string Desc;

	private Transform _transform;

	private GameDataManager gameDataManager;

	private GameDataSerializable gameDataSerializable;

	private Collider playerCollider;

	private bool visited;

	private Collider gizmosCollider;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		Transform val = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCollider = (Collider)val.GetComponent(typeof(Collider));
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual Transform GetTransfor()
	{
		return _transform;
	}

	public virtual void Start()
	{
		visited = gameDataManager.GetPlayerData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_visited"), false);
	}

	public virtual string GetDescription()
	{
		return Desc;
	}

	public virtual bool WasVisited()
	{
		return visited;
	}

	public virtual Vector3 GetPosition()
	{
		return _transform.position;
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// Skips if already visited in memory or in saved data, and accepts only the cached player
		// collider, not just any object tagged Player.
		if (!visited && col.CompareTag("Player") && col == playerCollider && !gameDataManager.HasPlayerDataValue(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_visited")))
		{
			SetVisited();
		}
	}

	public virtual void SetVisited()
	{
		visited = true;
		gameDataManager.SetPlayerData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_visited"), visited);
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		float num = 0.4f;
		Color color = Gizmos.color;
		color.a = num;
		Gizmos.color = color;
		// Looked up lazily because OnDrawGizmos also runs in the editor, where Awake has not set
		// anything.
		if (!gizmosCollider)
		{
			gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));
		}
		if ((bool)gizmosCollider)
		{
			// Bounds extents are half sizes, so doubling gives the full box, drawn in red at 0.4
			// alpha.
			Gizmos.DrawWireCube(transform.position, new Vector3(gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2, gizmosCollider.bounds.extents.z * 2));
		}
		Gizmos.DrawIcon(transform.position, "PointOfInterest.png", true);
	}

	public virtual void Main()
	{
	}
}
