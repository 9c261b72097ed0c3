/*
 * Caches its own transform on Awake; Start, Update and Main do nothing.
 */
using System;

using UnityEngine;

[Serializable]
public class MiningRockCombo : MonoBehaviour
{
	private Transform _transform;

	private MiningRock[] rocks;

	public virtual void Awake()
	{
		_transform = transform;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
