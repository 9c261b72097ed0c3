/*
 * Holds a task's description, the PDK string that marks it complete and a reward description. The
 * constructor sets these once, and the getters return them unchanged.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class CyririxTask
{
	private string taskDescription;
	private string completePDK;
	private string rewardDesc;

	public CyririxTask(string desc, string compPDK, string rewDesc)
	{
		taskDescription = desc;
		completePDK = compPDK;
		rewardDesc = rewDesc;
	}

	public virtual string GetRewardDescription()
	{
		return rewardDesc;
	}

	public virtual string GetTaskDescription()
	{
		return taskDescription;
	}

	public virtual string GetCompletePDK()
	{
		return completePDK;
	}
}
