/*
 * Visibility modes for a culling area: show, hide, shadows, or none.
 */
using System;

[Serializable]
public enum CullingAreaState
{
	Show,
	Hide,
	Shadows,
	None
}
