/*
 * Static helpers for plain arrays and lists of scene objects. The IndexOf overloads scan linearly
 * with the element type's == and return the first matching index or -1. Equals uses the
 * CullingArea overload to compare two arrays as sets, checking both directions. The AudioSource
 * AddRange and RemoveRange overloads edit a target list in place and treat it as a set of unique
 * sources. All of them are static, so none needs an instance of the component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CollectionUtility : MonoBehaviour 
{
	// Collider
	public static int IndexOf(Collider[] vs, Collider v)
	{
		// Returns the first match, so for {a, b, a} with v = a the result is 0; an empty array
		// returns -1, and a null array throws on vs.Length.
		for (int i = 0; i < vs.Length; i++)
		{
			Collider vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// Strings
	public static int IndexOf(string[] vs, string v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			string vi = vs[i];
			// String == compares contents, so a different string instance with the same characters
			// still matches.
			if (vi == v) return i;
		}
		return -1;
	}

	// CullingArea
	public static int IndexOf(CullingArea[] vs, CullingArea v)
	{
		for (int i = 0; i < vs.Length; i++)
		{
			CullingArea vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// Cullee
	public static int IndexOf(Cullee[] vs, Cullee v)
	{
		for (int i = 0; i < vs.Length; i++)
		{
			Cullee vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// CullingDoor
	public static int IndexOf(CullingDoor[] vs, CullingDoor v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			CullingDoor vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// Transform
	public static int IndexOf(Transform[] vs, Transform v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			Transform vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// ItemType
	public static int IndexOf(ItemType[] vs, ItemType v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			ItemType vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// UIAction
	public static int IndexOf(UIAction[] vs, UIAction v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			UIAction vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// Text
	public static int IndexOf(Text[] vs, Text v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			Text vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}
	
	// TextMeshPro
	public static int IndexOf(TMPro.TextMeshPro[] vs, TMPro.TextMeshPro v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			TMPro.TextMeshPro vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// TextMeshProUGUI
	public static int IndexOf(TMPro.TextMeshProUGUI[] vs, TMPro.TextMeshProUGUI v)
	{
		for (int i = 0; i < vs.Length; i++)
		{			
			TMPro.TextMeshProUGUI vi = vs[i];
			if (vi == v) return i;
		}
		return -1;
	}

	// AudioSource list
	public static void AddRange(List<AudioSource> auds, AudioSource[] audioSources)
	{
		// Null or empty input leaves auds untouched; the Contains test keeps each source at most
		// once, so adding [s1, s1, s2] to an empty list yields [s1, s2].
		if (audioSources != null && audioSources.Length > 0)
		{
			for (int i = 0; i < audioSources.Length; i++)
			{
				AudioSource audioSource = audioSources[i];
				if (!auds.Contains(audioSource)) auds.Add(audioSource);
			}
		}
	}
	public static void AddRange(List<AudioSource> auds, List<AudioSource> audioSources)
	{
		if (audioSources != null && audioSources.Count > 0)
		{
			for (int i = 0; i < audioSources.Count; i++)
			{
				AudioSource audioSource = audioSources[i];
				if (!auds.Contains(audioSource)) auds.Add(audioSource);
			}
		}
	}
	public static void RemoveRange(List<AudioSource> auds, List<AudioSource> audioSources)
	{
		if (audioSources != null && audioSources.Count > 0)
		{
			for (int i = 0; i < audioSources.Count; i++)
			{
				AudioSource audioSource = audioSources[i];
				// List.Remove drops only the first occurrence, so a source held twice in auds
				// keeps one copy after this pass.
				if (auds.Contains(audioSource)) auds.Remove(audioSource);
			}
		}
	}
	public static void RemoveRange(List<AudioSource> auds, AudioSource[] audioSources)
	{
		if (audioSources != null && audioSources.Length > 0)
		{
			for (int i = 0; i < audioSources.Length; i++)
			{
				AudioSource audioSource = audioSources[i];
				if (auds.Contains(audioSource)) auds.Remove(audioSource);
			}
		}
	}


	// Check CullingArea arrays
	public static bool Equals(CullingArea[] ca1, CullingArea[] ca2)
	{
		// A null or empty array on either side gives false, even when both arrays are empty.
		if (ca1 != null && ca1.Length > 0 && ca2 != null && ca2.Length > 0)
		{
			// Check that count of matches is equal in both directions
			int ca1count = 0;
			// Each direction runs one IndexOf scan per element, so the check grows quadratically
			// with array length.
			foreach (CullingArea a in ca1) { if (IndexOf(ca2, a) != -1) ca1count++; }
			int ca2count = 0;
			foreach (CullingArea a in ca2) { if (IndexOf(ca1, a) != -1) ca2count++; }
			// Every element of each array must appear in the other, order ignored: {A,B} vs
			// {A,B,C} gives 2 of 3 for ca2, so false; {A,A} vs {A,B} gives 1 of 2, so false.
			if (ca1count == ca1.Length && ca2count == ca2.Length) return true;
		}
		return false;
	}

}
