/*
 * Internal bob directions with explicit values: Left 0, Right 1, Center 2.
 */
using System;

[Serializable]
internal enum BobDirection
{
	Left = 0,
	Right = 1,
	Center = 2,
}
