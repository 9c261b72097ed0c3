/*
 * Turns on particle emission only while the parent equipment is active and at least one collider
 * is inside this trigger. Trigger events react at once, and a half-second poll catches the
 * equipment being switched on or off. The parent must have an Activate_oldlabequipment3 component
 * when Start runs.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_oldlabequipment3particles : MonoBehaviour
{
	private Activate_oldlabequipment3 equipment;

	private ParticleSystem particles;

	private Transform _transform;

	private int triggerCount;

	public virtual void Start()
	{
		_transform = transform;
		equipment = (Activate_oldlabequipment3)transform.parent.GetComponent(typeof(Activate_oldlabequipment3));
		particles = (ParticleSystem)transform.GetComponent(typeof(ParticleSystem));
		particles.enableEmission = false;
		StartCoroutine(CheckEquipmentIsActive());
	}

	public virtual IEnumerator CheckEquipmentIsActive()
	{
		while (true)
		{
			if (enabled)
			{
				// Polling handles the equipment being toggled while colliders are already inside,
				// which the trigger events alone would miss.
				if (!equipment.IsActive())
				{
					particles.enableEmission = false;
				}
				else if (triggerCount > 0)
				{
					particles.enableEmission = true;
				}
				else
				{
					particles.enableEmission = false;
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		triggerCount++;
		if (triggerCount > 0 && equipment.IsActive())
		{
			particles.enableEmission = true;
		}
	}

	public virtual void OnTriggerExit()
	{
		triggerCount--;
		// Emission stops only when the count returns exactly to zero, that is, when the last
		// collider leaves.
		if (triggerCount == 0)
		{
			particles.enableEmission = false;
		}
	}

	public virtual void Main()
	{
	}
}
