/*
 * Passes activation on to the linked WallAttachment and starts its coroutine without waiting;
 * Awake throws if none is assigned.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class WallAttachmentClamp : MonoBehaviour
{
	private Transform _transform;
	public Activate_WallAttachment WallAttachment;
	
	public virtual void Awake()
	{
		_transform = transform;
		
		if(!WallAttachment)
			throw new UnityException("Missing WallAttachment");
	}
	
	public virtual IEnumerator Activate()
	{
		StartCoroutine(WallAttachment.Activate());
		yield return null;
	}
}
