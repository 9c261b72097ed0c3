using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class CyririxObjective
{
	private string objectiveDescription;
	private string location;
	private List<CyririxTask> cyririxTasks;
	private string completePDK;
	/// <summary>
	/// Parameter order is description, completion key, location, unlike the field order.
	/// </summary>
	public CyririxObjective(string desc, string compPDK, string loc)
	{
		cyririxTasks = new List<CyririxTask>();
		objectiveDescription = desc;
		completePDK = compPDK;
		location = loc;
	}

	public virtual string GetObjectiveDescription()
	{
		return objectiveDescription;
	}

	public virtual List<CyririxTask> GetCyririxTasks()
	{
		return cyririxTasks;
	}

	public virtual string GetCompletePDK()
	{
		return completePDK;
	}

	public virtual string GetLocation()
	{
		return location;
	}

	/// <summary>
	/// Duplicates are skipped using Equals, which is reference equality unless CyririxTask overrides
	/// it, so two tasks with equal text can both be added.
	/// </summary>
	public virtual void AddCyririxTask(CyririxTask ht)
	{
		if (!cyririxTasks.Contains(ht))
			cyririxTasks.Add(ht);
	}
}
