using System;
using UnityEngine;

// Simple holder for serialized variables
[Serializable]
public class SaveValue {
	private float[] floatVals;
	private string[] stringVals;
	private int[] intVals;
	private Quaternion[] quaternionVals;
	private Vector3[] vector3Vals;
}
