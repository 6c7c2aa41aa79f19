// Plain stand-in for the Unity engine: bodies, joints and box colliders that only hold their
// values. No physics simulation; Linecast tests a segment against the boxes.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public float distance;
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        public static bool autoSimulation = true;

        // The nearest hit along the segment among the active box colliders off layer 2 (Ignore
        // Raycast). A segment that starts inside a box does not hit it.
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in GameObject.live)
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box == null || go.layer == 2 || !go.activeInHierarchy) continue;
                Vector3 a = go.transform.InverseTransformPoint(start) - box.center;
                Vector3 b = go.transform.InverseTransformPoint(end) - box.center;
                float t = Enter(a, b, box.size * 0.5f);
                if (t < best) best = t;
            }
            if (best == float.MaxValue) return false;
            Vector3 d = end - start;
            hitInfo.distance = best * MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return true;
        }

        // The fraction along a..b where it enters the box of half size h around the origin.
        static float Enter(Vector3 a, Vector3 b, Vector3 h)
        {
            float tIn = 0, tOut = 1;
            float[] p = { a.x, a.y, a.z }, d = { b.x - a.x, b.y - a.y, b.z - a.z }, e = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (Math.Abs(p[i]) > e[i]) return float.MaxValue;
                    continue;
                }
                float t1 = (-e[i] - p[i]) / d[i], t2 = (e[i] - p[i]) / d[i];
                tIn = Math.Max(tIn, Math.Min(t1, t2));
                tOut = Math.Min(tOut, Math.Max(t1, t2));
            }
            bool inside = Math.Abs(p[0]) <= e[0] && Math.Abs(p[1]) <= e[1] && Math.Abs(p[2]) <= e[2];
            return tIn <= tOut && !inside ? tIn : float.MaxValue;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 centerOfMass, velocity, angularVelocity;
    }

    public struct JointMotor
    {
        public float targetVelocity, force;
        public bool freeSpin;
    }

    public class HingeJoint : Component
    {
        public JointMotor motor;
    }
}
