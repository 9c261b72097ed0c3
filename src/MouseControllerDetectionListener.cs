/*
 * Registered with InputHandler by MouseController.Start; on any controller change, it makes that
 * MouseController rebuild its sensitivity.
 */
using UnityEngine;
using Rewired;
using System;

[Serializable]
public class MouseControllerDetectionListener : ControllerDetectionListener
{
	
	/// <summary>
	/// Assigned in MouseController.Awake, before the listener is registered.
	/// </summary>
	public MouseController mouseController;
	
	public MouseControllerDetectionListener()
	{
		
	}
	
	public virtual void HandleControllerChange(ControllerType nct) {
		
		mouseController.ApplySensitivityAdjustments();
	}
	
}
