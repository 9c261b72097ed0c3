// Stand-in for Unity's UnityEngine.AI navigation: the whole world counts as walkable mesh, so samples land where asked and paths run straight; an agent keeps its destination and measures the distance left to it, but does not move by itself.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public struct OffMeshLinkData
    {
        public Vector3 endPos { get; set; }
    }

    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public NavMeshPath() { }

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            m_Corners = new Vector3[] { from, to };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        static readonly string[] s_Areas = { "Walkable", "Not Walkable", "Jump" };

        public static int GetAreaFromName(string areaName)
        {
            return Array.IndexOf(s_Areas, areaName);
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.normal = Vector3.up;
            hit.distance = 0f;
            hit.hit = true;
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        NavMeshPath m_Path = new NavMeshPath();

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public float height { get; set; } = 2f;
        public bool updateRotation { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public Vector3 velocity { get; set; }
        public bool isStopped { get; set; }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool isOnOffMeshLink { get { return false; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }
        public bool pathPending { get { return false; } }
        public bool isPathStale { get { return false; } }
        public bool hasPath { get { return m_Path.status != NavMeshPathStatus.PathInvalid; } }
        public NavMeshPathStatus pathStatus { get { return m_Path.status; } }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath p = new NavMeshPath();
                p.m_Corners = m_Path.corners;
                p.status = m_Path.status;
                return p;
            }
        }

        public Vector3 destination
        {
            get { return hasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public Vector3 steeringTarget { get { return destination; } }

        // Distance left along the straight path from where the agent stands to its destination.
        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_Path.SetStraight(transform.position, target);
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.SetStraight(transform.position, targetPosition);
            return true;
        }

        public void ResetPath() { m_Path = new NavMeshPath(); }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void Stop() { isStopped = true; }

        public void CompleteOffMeshLink() { }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
