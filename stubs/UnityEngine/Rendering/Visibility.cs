// Stand-in for the visibility messages of Unity's rendering, plain (nothing is drawn): once a frame, after LateUpdate (EngineLoop), each enabled renderer of an active
// object is in view when the center of its box (Renderer.bounds) lies in front of the main camera (as Camera.main: the first enabled camera of an active object tagged
// MainCamera), within its field of view and far clip; one coming into view hears OnBecameVisible, one leaving it OnBecameInvisible (a destroyed one nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Visibility
    {
        static HashSet<Renderer> s_Seen = new HashSet<Renderer>();

        internal static void Reset()
        {
            s_Seen.Clear();
        }

        internal static void Step()
        {
            Camera main = null;
            foreach (Camera c in Object.FindObjectsOfType<Camera>())
                if (c.enabled && c.CompareTag("MainCamera")) { main = c; break; }
            var now = new HashSet<Renderer>();
            if (main != null)
                foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
                {
                    Vector3 v = main.WorldToViewportPoint(r.bounds.center);
                    if (r.enabled && v.z > 0f && v.z <= main.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
                        now.Add(r);
                }
            foreach (Renderer r in s_Seen)
                if (r != null && !now.Contains(r))
                    EngineCore.SendMessageTo(r.gameObject, "OnBecameInvisible", null);
            foreach (Renderer r in now)
                if (!s_Seen.Contains(r))
                    EngineCore.SendMessageTo(r.gameObject, "OnBecameVisible", null);
            s_Seen = now;
        }
    }
}
