// Stand-in for UnityEngine's physics queries and Camera: a collider is its object's unit box,
// scaled and axis-aligned at its position; a ray hits the nearest box that it enters.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        Vector3 Half
        {
            get
            {
                Vector3 size = transform.lossyScale;
                return new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            }
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 distance = transform.position - other.transform.position, reach = Half + other.Half;
            return Math.Abs(distance.x) < reach.x && Math.Abs(distance.y) < reach.y && Math.Abs(distance.z) < reach.z;
        }

        /// <summary>How far along the ray it enters the box, or -1 when it does not (or starts inside).</summary>
        internal float Entry(Ray ray)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 center = transform.position, half = Half;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                float low = center[axis] - half[axis], high = center[axis] + half[axis];
                if (direction == 0f)
                {
                    if (origin < low || origin > high)
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (low - origin) / direction, t2 = (high - origin) / direction;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0f ? near : -1f;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            foreach (Collider collider in GameObject.Live<Collider>())
            {
                float distance = collider.Entry(ray);
                if (distance >= 0f && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera that the host set.</summary>
        public static Camera main;

        /// <summary>Casts from the camera along its forward (its pitch and yaw), wherever the point is.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float pitch = transform.eulerAngles.x * Mathf.Deg2Rad, yaw = transform.eulerAngles.y * Mathf.Deg2Rad;
            return new Ray(transform.position, new Vector3(Mathf.Sin(yaw) * Mathf.Cos(pitch), -Mathf.Sin(pitch), Mathf.Cos(yaw) * Mathf.Cos(pitch)));
        }
    }
}
