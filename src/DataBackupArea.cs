/*
 * Shows on a status light whether a portable backup object sits inside this trigger area. The
 * portable is found first by its exact name, then tracked by trigger enter and exit on any name
 * containing PortableBackupName. A loop checks once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataBackupArea : MonoBehaviour
{
	public DoorStatusLight StatusLight;
	public string PortableBackupName;
	private Transform portable;
	private Transform _transform;
	private Collider _triggerArea;
	private bool handling;
	
	public virtual void  Awake ()
	{
		_transform = transform;
		_triggerArea = (Collider)_transform.GetComponent(typeof(Collider));
	}
	
	public virtual void  Start ()
	{
		StartCoroutine(HandleArea());
	}
	
	public virtual IEnumerator  HandleArea ()
	{
		bool inBounds;
		bool statusLight = false;
		var playSound = false;
		
		var go = GameObject.Find(PortableBackupName);
		if (go)
			portable = go.transform;
		
		while (true)
		{
			if (portable)
			{
				// Tests the portable's position against the trigger's axis-aligned bounds, not
				// only against trigger events.
				inBounds = _triggerArea.bounds.Contains(portable.position);
				if (inBounds)
				{
					// The else belongs to the inner if, so with a light present the colors switch
					// between active and inactive each second, making the light blink.
					if (StatusLight)
					if (statusLight)
						StatusLight.SetOpening();
					else
						StatusLight.SetInactive();
					
					statusLight = !statusLight;
				}
				else if (StatusLight)
					StatusLight.SetInvalid();
			}
			else if (StatusLight)
				StatusLight.SetInvalid();
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	public virtual void  OnTriggerEnter ( Collider col   ){
		// A substring match, so any object whose name contains the text counts.
		if (col.transform.name.Contains(PortableBackupName))
			portable = col.transform;
}
	
	public virtual void  OnTriggerExit ( Collider col   ){
		if (col.transform.name.Contains(PortableBackupName))
			portable = null;
}
}
