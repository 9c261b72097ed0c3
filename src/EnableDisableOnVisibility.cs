using System;
using UnityEngine;

/// <summary>
/// Switches Targets on while this object's renderer is seen by a camera and off when it is not,
/// so costly children only run when visible. Cullee leaves it running when it culls the object.
/// </summary>
[Serializable]
public class EnableDisableOnVisibility : MonoBehaviour
{
	public GameObject[] Targets;

	public virtual void OnBecameVisible()
	{
		SetTargetsActive(true);
	}

	public virtual void OnBecameInvisible()
	{
		SetTargetsActive(false);
	}

	private void SetTargetsActive(bool active)
	{
		if (Targets == null)
			return;
		foreach (GameObject target in Targets)
			if (target)
				target.SetActive(active);
	}
}
