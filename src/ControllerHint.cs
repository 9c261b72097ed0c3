/*
 * Serializable pair that links a Rewired action number to a control string.
 */
using Rewired;
using System;
using UnityEngine;

[Serializable]
public class ControllerHint
{
	public int rewiredAction;
	public string control;
}
