/*
 * Three states, Flying, Targetting and Orienting; C# allows the trailing comma after the last
 * member.
 */
using System;

[Serializable]
public enum State
{
    Flying,
    Targetting,
    Orienting,
}
