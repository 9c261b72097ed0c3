/*
 * Serializable pair of strings holding a text and its actor.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AcuityDescription
{
	public string text;
	public string actor;
}
