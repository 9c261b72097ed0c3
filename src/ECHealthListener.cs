/*
 * Passes each Health damage event to enemyCritterOnNavMesh unless its IsHandlingHealthDamage
 * returns true, in which case the event is dropped.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ECHealthListener : HealthListener
{
	public EnemyCritterOnNavMesh enemyCritterOnNavMesh;

	public ECHealthListener()
	{
	}

	public virtual void HandleDamage(Health h)
	{
		if (!enemyCritterOnNavMesh.IsHandlingHealthDamage())
			enemyCritterOnNavMesh.HandleHealthDamage(h);
	}
}
