// Stand-in for Unity's UnityEngine.Terrain/TerrainData/TerrainCollider, TextMesh, ReflectionProbe, OcclusionPortal, RenderSettings and QualitySettings: hold the values set on them; the terrain is flat at its own height.
using System;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        public TerrainData() { }

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        // No heightmap is kept: the ground is flat and faces straight up.
        public Vector3 GetInterpolatedNormal(float x, float y) { return Vector3.up; }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; } = new TerrainData();
        public float heightmapPixelError { get; set; } = 5f;
        public bool castShadows { get; set; } = true;

        // The first enabled terrain of the scene.
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain t in FindObjectsOfType<Terrain>())
                    if (t.isActiveAndEnabled) return t;
                return null;
            }
        }

        public Vector3 GetPosition() { return transform.position; }

        // Height of the ground under a world position, measured from the terrain's own position.
        public float SampleHeight(Vector3 worldPosition) { return 0f; }
    }

    public class TerrainCollider : Collider
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class ReflectionProbe : Behaviour
    {
    }

    public class OcclusionPortal : Component
    {
        public bool open { get; set; } = true;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        static int s_Level = 3;

        public static string[] names { get; } = new string[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
