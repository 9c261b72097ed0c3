/*
 * Samples the curve at 21 evenly spaced parameter values, puts a ring of six vertices around each
 * sample across the local direction, and joins neighbouring rings with two triangles per side into
 * a tube open at both ends; GetPoint gives both the ring centres and the direction estimates.
 */
using System;
using UnityEngine;

/// <summary>
/// A cubic Bezier curve from start to end bent by two handles, turned into a tube mesh (a wire)
/// thickness across. GenerateBezierMesh gives the mesh to the MeshFilter of the transform, whose
/// local space the points are in.
/// </summary>
[Serializable]
public class Bezier3D
{
	public Vector3 start;

	public Vector3 end;

	public Vector3 handle1;

	public Vector3 handle2;

	public float thickness;

	private const int Segments = 20;

	private const int Sides = 6;

	private Vector3 GetPoint(float t)
	{
		float u = 1f - t;
		return start * (u * u * u) + handle1 * (3f * u * u * t) + handle2 * (3f * u * t * t) + end * (t * t * t);
	}

	public void GenerateBezierMesh(Transform t)
	{
		Vector3[] vertices = new Vector3[(Segments + 1) * Sides];
		int[] triangles = new int[Segments * Sides * 6];
		float radius = thickness * 0.5f;
		for (int i = 0; i <= Segments; i++)
		{
			float s = (float)i / Segments;
			Vector3 point = GetPoint(s);
			// The direction is a difference 0.01 either side, clamped at the ends, so s = 0
			// compares GetPoint(0.01) with GetPoint(0).
			Vector3 tangent = GetPoint(Math.Min(1f, s + 0.01f)) - GetPoint(Math.Max(0f, s - 0.01f));
			// A curve whose points all coincide gives a zero difference; forward keeps the frame
			// defined.
			if (tangent.sqrMagnitude < 1e-8f)
				tangent = Vector3.forward;
			tangent.Normalize();
			// Crossing with an up nearly parallel to the tangent would give almost zero, so right
			// is used then.
			Vector3 up = Math.Abs(Vector3.Dot(tangent, Vector3.up)) > 0.99f ? Vector3.right : Vector3.up;
			Vector3 normal = Vector3.Cross(tangent, up).normalized;
			Vector3 binormal = Vector3.Cross(normal, tangent);
			for (int j = 0; j < Sides; j++)
			{
				double a = 2.0 * Math.PI * j / Sides;
				vertices[i * Sides + j] = point + (normal * (float)Math.Cos(a) + binormal * (float)Math.Sin(a)) * radius;
			}
		}
		int k = 0;
		for (int i = 0; i < Segments; i++)
		{
			for (int j = 0; j < Sides; j++)
			{
				int a = i * Sides + j;
				// The modulo wraps the last side to the ring's first vertex: j = 5 gives b = i *
				// 6.
				int b = i * Sides + (j + 1) % Sides;
				int c = a + Sides;
				int d = b + Sides;
				triangles[k++] = a;
				triangles[k++] = c;
				triangles[k++] = b;
				triangles[k++] = b;
				triangles[k++] = c;
				triangles[k++] = d;
			}
		}
		Mesh mesh = new Mesh();
		mesh.name = "BezierWire";
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		MeshFilter meshFilter = (MeshFilter)t.GetComponent(typeof(MeshFilter));
		if (meshFilter)
			meshFilter.mesh = mesh;
	}
}
