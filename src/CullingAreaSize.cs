/*
 * Compares culling-area records by size for sorting: an equal record gives 0, otherwise the
 * smaller or tied size ranks first.
 */
using System;
using Boo.Lang.Runtime;

[Serializable]
public class CullingAreaSize : IComparable
{
	public float size;
	public string id;
	public CullingArea cullingArea;

	public virtual int CompareTo(object left)
	{
		CullingAreaSize point = left as CullingAreaSize;
		return RuntimeServices.EqualityOperator(this, point) ? 0 : (size <= point.size ? -1 : 1);
	}
}
