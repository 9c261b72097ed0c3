/*
 * Only caches its own transform on Awake and has no other behavior.
 */
using System;
using UnityEngine;

[Serializable]
public class Defibrillator : MonoBehaviour
{
	Transform _transform;
	public virtual void Awake()
	{ _transform = transform; }

	public virtual void Main()
	{ }
}
