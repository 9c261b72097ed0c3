/*
 * Compares culling-area records by distance for sorting: an equal record gives 0, otherwise the
 * smaller or tied distance ranks first.
 */
using System;
using Boo.Lang.Runtime;

[Serializable]
public class CullingAreaDistance : IComparable
{
	public float distance;
	public string id;
	public CullingArea cullingArea;

	public virtual int CompareTo(object left)
	{
		CullingAreaDistance point = left as CullingAreaDistance;
		return RuntimeServices.EqualityOperator(this, point) ? 0 : (distance <= point.distance ? -1 : 1);
	}
}
