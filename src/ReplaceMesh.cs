/*
 * Serializable pairing of a MeshFilter with a second Mesh.
 */
using UnityEngine;

[System.Serializable]
public class ReplaceMesh {
	public MeshFilter originalMeshFilter;
	public Mesh replaceMesh;
}
