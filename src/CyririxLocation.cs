/*
 * Holds a location name, a trigger PDK string and a scene name. The constructor sets all three,
 * and the getters return them unchanged.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class CyririxLocation
{
	private string locationName;
	private string triggerPDK;
	private string sceneName;
	public CyririxLocation(string loc, string trigPDK, string scName)
	{
		locationName = loc;
		triggerPDK = trigPDK;
		sceneName = scName;
	}

	public virtual string GetSceneName()
	{
		return sceneName;
	}

	public virtual string GetLocationName()
	{
		return locationName;
	}

	public virtual string GetTriggerPDK()
	{
		return triggerPDK;
	}
}
