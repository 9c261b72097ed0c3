// Stand-in for Unity's UnityEngine.Camera: holds its settings; WorldToViewportPoint is computed with a plain perspective projection through the camera's transform.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        int PixelWidth { get { return Screen.width; } }
        int PixelHeight { get { return Screen.height; } }

        // Width over height of the screen.
        public float aspect { get { return (float)PixelWidth / Mathf.Max(1, PixelHeight); } }

        // ---- projection ----
        float HalfHeightAt(float z) { return z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            if (Mathf.Approximately(halfH, 0f)) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * halfH * aspect), 0.5f + local.y / (2f * halfH), local.z);
        }
    }
}
