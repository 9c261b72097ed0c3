/*
 * Base for event scripts; subclasses override ActivateCallback for numbered triggers.
 */
using System;
using UnityEngine;

[Serializable]
public class EventCallback : MonoBehaviour {
	public virtual void ActivateCallback(int id) {}
	public virtual void Main() {}
 }
