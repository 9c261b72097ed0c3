// Stand-in for Unity's UnityEngine.Camera: holds its settings; main/allCameras come from the enabled cameras of the scene; point conversions are computed with a plain perspective projection through the camera's transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        int PixelWidth { get { return Screen.width; } }
        int PixelHeight { get { return Screen.height; } }

        // Width over height of the screen, unless set.
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)PixelWidth / Mathf.Max(1, PixelHeight); }
            set { m_Aspect = value; }
        }

        // ---- the scene's cameras ----
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled) list.Add(c);
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // ---- projection ----
        float HalfHeightAt(float z) { return z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            if (Mathf.Approximately(halfH, 0f)) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * halfH * aspect), 0.5f + local.y / (2f * halfH), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfH * aspect, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Mathf.Max(1, PixelWidth), position.y / Mathf.Max(1, PixelHeight), position.z));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 through = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, through - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Mathf.Max(1, PixelWidth), position.y / Mathf.Max(1, PixelHeight), 0f));
        }
    }
}
