// Stand-in for Unity's UnityEngine.AI navigation. The walkable mesh is the top faces of the areas the start registers (AddWalkableArea, stand-in only), and the queries answer from them; paths run straight. An agent on the mesh moves its transform straight toward its destination at its speed each frame, standing at the mesh plus its baseOffset and turning to its way when updateRotation, and stops within stoppingDistance; a new destination ends a Stop (the scripts never call Resume). NavMeshAgent derives from MonoBehaviour here only so that the engine's frame steps it (Unity steps agents natively).
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct OffMeshLinkData
    {
        public Vector3 endPos { get; set; }
    }

    public class NavMeshPath
    {
        public NavMeshPath() { }

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump" };
        static readonly List<Bounds> s_Walkable = new List<Bounds>();

        // Stand-in only: the top face of AREA becomes walkable mesh (of the area "Walkable").
        public static void AddWalkableArea(Bounds area)
        {
            if (!s_Walkable.Contains(area)) s_Walkable.Add(area);
        }

        public static int GetAreaFromName(string areaName)
        {
            return Array.IndexOf(s_Areas, areaName);
        }

        // The point of the walkable mesh nearest to P; false when there is none.
        internal static bool Nearest(Vector3 p, out Vector3 nearest)
        {
            nearest = p;
            float best = float.PositiveInfinity;
            foreach (Bounds b in s_Walkable)
            {
                Vector3 q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), b.max.y, Mathf.Clamp(p.z, b.min.z, b.max.z));
                if ((q - p).sqrMagnitude < best)
                {
                    best = (q - p).sqrMagnitude;
                    nearest = q;
                }
            }
            return best < float.PositiveInfinity;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            Vector3 p;
            if ((areaMask & 1) == 0 || !Nearest(sourcePosition, out p) || Vector3.Distance(p, sourcePosition) > maxDistance) return false;
            hit.position = p;
            return true;
        }
    }

    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;
        bool m_Stopped;
        NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;
        float m_Offset;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public float height { get; set; } = 2f;
        public bool updateRotation { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public Vector3 velocity { get; private set; }

        // Where the agent stands on the mesh: its transform less its baseOffset.
        Vector3 Feet { get { return transform.position - Vector3.up * baseOffset; } }

        // On the mesh while enabled and within its height of the walkable mesh.
        public bool isOnNavMesh
        {
            get
            {
                Vector3 p;
                return isActiveAndEnabled && NavMesh.Nearest(Feet, out p) && Vector3.Distance(p, Feet) <= height;
            }
        }

        public bool isOnOffMeshLink { get { return false; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }
        public bool pathPending { get { return false; } }
        public bool isPathStale { get { return false; } }
        public bool hasPath { get { return m_HasPath; } }
        public NavMeshPathStatus pathStatus { get { return m_Status; } }

        public Vector3 destination { get { return m_HasPath ? m_Destination : transform.position; } }

        public Vector3 steeringTarget { get { return destination; } }

        // Distance left along the straight path from where the agent stands to its destination.
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(Feet, m_Destination) : 0f; } }

        // The destination is the point of the mesh nearest the target; an agent off the mesh gets none.
        public bool SetDestination(Vector3 target)
        {
            Vector3 p;
            if (!isOnNavMesh || !NavMesh.Nearest(target, out p))
            {
                m_Status = NavMeshPathStatus.PathInvalid;
                return false;
            }
            m_Destination = p;
            m_HasPath = true;
            m_Stopped = false;
            m_Status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            Vector3 p;
            path.status = isOnNavMesh && NavMesh.Nearest(targetPosition, out p) ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return path.status == NavMeshPathStatus.PathComplete;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            velocity = Vector3.zero;
        }

        // Stands the agent at NEWPOSITION on the mesh: its transform its baseOffset above.
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition + Vector3.up * baseOffset;
            ResetPath();
            return true;
        }

        public void Stop()
        {
            m_Stopped = true;
            velocity = Vector3.zero;
        }

        public void CompleteOffMeshLink() { }

        void Start()
        {
            m_Offset = baseOffset;
        }

        // Each frame: the transform follows a change of baseOffset, and steps speed * deltaTime straight toward the destination, none once within stoppingDistance.
        void Update()
        {
            velocity = Vector3.zero;
            if (baseOffset != m_Offset) transform.position += Vector3.up * (baseOffset - m_Offset);
            m_Offset = baseOffset;
            if (!m_HasPath || m_Stopped || Time.deltaTime <= 0f || !isOnNavMesh) return;
            Vector3 feet = Feet;
            if (Vector3.Distance(feet, m_Destination) <= stoppingDistance) return;
            Vector3 next = Vector3.MoveTowards(feet, m_Destination, speed * Time.deltaTime);
            velocity = (next - feet) / Time.deltaTime;
            Vector3 way = new Vector3(velocity.x, 0f, velocity.z);
            if (updateRotation && way.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(way);
            transform.position = next + Vector3.up * baseOffset;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
