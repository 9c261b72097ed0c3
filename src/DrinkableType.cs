/*
 * Kinds of drinkable, with Water as the zero default value.
 */
using System;

[Serializable]
public enum DrinkableType
{
	Water,
	Energy,
	LiquidCourage
}
