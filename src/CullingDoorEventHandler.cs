/*
 * Holds an array of CullingDoorHandler references and caches its own Transform on Awake.
 */
using UnityEngine;

[System.Serializable]
public class CullingDoorEventHandler : MonoBehaviour
{
	public CullingDoorHandler[] CullingDoorHandlers;

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
	}
}
