/*
 * BlendLUT replacement stages: None, then before, during and after replacement.
 */
using System;

[Serializable]
public enum BlendLUTState
{
	None,
	PreReplace,
	Replaced,
	PostReplace
}
