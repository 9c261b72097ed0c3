/*
 * Lists ammo kinds, with None as the zero default value.
 */
using System;

[Serializable]
public enum AmmoType
{
	None,
	Energy,
	Fuel,
	Battery,
	Chemicals
}
