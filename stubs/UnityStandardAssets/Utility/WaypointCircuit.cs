// A small working replacement for Unity's Standard Assets WaypointCircuit, written from the game's callers.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    /// <summary>
    /// A closed route through this object's children in sibling order, with straight lines between
    /// waypoints. Distances are in metres along the loop from waypoint 0.
    /// </summary>
    public class WaypointCircuit : MonoBehaviour
    {
        public struct RoutePoint
        {
            public Vector3 position;
            public Vector3 direction;

            public RoutePoint(Vector3 position, Vector3 direction)
            {
                this.position = position;
                this.direction = direction;
            }
        }

        private Vector3[] m_Points;
        private float[] m_Distances;    // distance at each waypoint; the last entry is the loop length

        public float Length { get { Cache(); return m_Distances[m_Points.Length]; } }

        /// <summary>Distance along the loop at waypoint node (wrapped to the waypoint count).</summary>
        public float GetNodeDistance(int node)
        {
            Cache();
            return m_Points.Length == 0 ? 0f : m_Distances[(node % m_Points.Length + m_Points.Length) % m_Points.Length];
        }

        /// <summary>Position and normalized direction at a distance along the loop, wrapping round.</summary>
        public RoutePoint GetRoutePoint(float distance)
        {
            Cache();
            int n = m_Points.Length;
            if (Length <= 0f)
                return new RoutePoint(n > 0 ? m_Points[0] : transform.position, transform.forward);
            distance = Mathf.Repeat(distance, Length);
            int i = 0;
            while (i < n - 1 && m_Distances[i + 1] < distance)
                i++;
            Vector3 a = m_Points[i], b = m_Points[(i + 1) % n];
            float t = Mathf.InverseLerp(m_Distances[i], m_Distances[i + 1], distance);
            return new RoutePoint(Vector3.Lerp(a, b, t), (b - a).normalized);
        }

        /// <summary>Distance along the loop of the route point nearest to position.</summary>
        public float GetNearestDistance(Vector3 position)
        {
            Cache();
            int n = m_Points.Length;
            float best = float.MaxValue, result = 0f;
            for (int i = 0; i < n; i++)
            {
                Vector3 a = m_Points[i], ab = m_Points[(i + 1) % n] - a;
                float len = ab.magnitude;
                float t = len > 0f ? Mathf.Clamp(Vector3.Dot(position - a, ab / len), 0f, len) : 0f;
                float d = (a + ab.normalized * t - position).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    result = m_Distances[i] + t;
                }
            }
            return result;
        }

        private void Cache()
        {
            if (m_Points != null)
                return;
            int n = transform.childCount;
            m_Points = new Vector3[n];
            m_Distances = new float[n + 1];
            for (int i = 0; i < n; i++)
                m_Points[i] = transform.GetChild(i).position;
            for (int i = 0; i < n; i++)
                m_Distances[i + 1] = m_Distances[i] + Vector3.Distance(m_Points[i], m_Points[(i + 1) % n]);
        }
    }
}
