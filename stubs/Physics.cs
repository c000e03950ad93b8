// Stand-in for the Unity engine (stubs/): colliders, overlap and ray queries, trigger enter and exit each frame,
// and an orthographic camera. Boxes are axis-aligned; rotation is ignored for collision.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityStub;

namespace UnityEngine
{
    // A plain Collider is a box of the given size around its centre.
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Live
        {
            get { return enabled && !destroyed && gameObject.activeInHierarchy; }
        }

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(center); }
        }

        /// <summary>
        /// Unity reports an empty box for a collider that is disabled or on an inactive object, but
        /// this stub computes the box whatever the enabled and active state.
        /// </summary>
        public virtual Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(WorldCenter, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)));
            }
        }

        // Distance from the point to this collider's surface (0 inside).
        internal virtual float DistanceTo(Vector3 point)
        {
            return Vector3.Distance(bounds.ClosestPoint(point), point);
        }

        internal virtual bool Overlaps(Collider other)
        {
            if (other is SphereCollider sphere)
            {
                return sphere.Overlaps(this);
            }
            Bounds a = bounds;
            Bounds b = other.bounds;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
        }

        // Distance along the ray to this collider, or -1.
        internal virtual float Intersect(Ray ray)
        {
            Bounds b = bounds;
            float near = 0f;
            float far = float.MaxValue;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { b.min.x, b.min.y, b.min.z };
            float[] max = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i];
                float t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1f;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
        }

        internal override float DistanceTo(Vector3 point)
        {
            return Math.Max(0f, Vector3.Distance(WorldCenter, point) - WorldRadius);
        }

        internal override bool Overlaps(Collider other)
        {
            return other.DistanceTo(WorldCenter) <= WorldRadius;
        }

        internal override float Intersect(Ray ray)
        {
            Vector3 offset = ray.origin - WorldCenter;
            float b = Vector3.Dot(offset, ray.direction);
            float c = offset.sqrMagnitude - WorldRadius * WorldRadius;
            float discriminant = b * b - c;
            if (discriminant < 0f)
            {
                return -1f;
            }
            float t = -b - (float)Math.Sqrt(discriminant);
            return t >= 0f ? t : (c <= 0f ? 0f : -1f);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        private sealed class Pair
        {
            public Collider a;
            public Collider b;
        }

        private static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

        private static int collidersVersion = -1;
        private static List<Collider> colliders;

        // The colliders of active objects, kept until the objects change.
        private static List<Collider> LiveColliders()
        {
            if (collidersVersion != Engine.version)
            {
                collidersVersion = Engine.version;
                colliders = new List<Collider>();
                foreach (Component component in Engine.LiveComponents())
                {
                    if (component is Collider collider)
                    {
                        colliders.Add(collider);
                    }
                }
            }
            return colliders.FindAll(collider => collider.Live);
        }

        private static bool InMask(Collider collider, int layerMask)
        {
            return ((1 << collider.gameObject.layer) & layerMask) != 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in LiveColliders())
            {
                if (InMask(collider, layerMask) && collider.DistanceTo(position) <= radius)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider collider in LiveColliders())
            {
                if (!InMask(collider, layerMask))
                {
                    continue;
                }
                // Intersect gives 0 when the ray's origin lies inside a box or sphere, so this
                // stub reports a hit at distance 0, whereas Unity's Raycast does not detect a
                // collider the ray starts inside.
                float distance = collider.Intersect(ray);
                if (distance >= 0f && distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hitInfo.collider = collider;
                    hitInfo.distance = distance;
                    hitInfo.point = ray.origin + ray.direction * distance;
                }
            }
            return hitInfo.collider != null;
        }

        // Pairs of overlapping colliders, one a trigger: new ones get OnTriggerEnter, parted ones OnTriggerExit.
        // A pair whose collider was destroyed or switched off ends silently.
        internal static void SimulateTriggers()
        {
            // Unity sends trigger messages only when at least one of the two colliders has a
            // Rigidbody, and it also sends OnTriggerStay each frame; this stub needs no Rigidbody
            // and sends only OnTriggerEnter and OnTriggerExit.
            List<Collider> colliders = LiveColliders();
            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            foreach (Collider trigger in colliders)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    if (Related(other, trigger) || (other.isTrigger && Id(other) < Id(trigger)))
                    {
                        continue;
                    }
                    if (trigger.Overlaps(other))
                    {
                        now[Key(trigger, other)] = new Pair { a = trigger, b = other };
                    }
                }
            }
            Dictionary<long, Pair> before = touching;
            touching = now;
            foreach (KeyValuePair<long, Pair> entry in now)
            {
                if (!before.ContainsKey(entry.Key))
                {
                    Send(entry.Value, "OnTriggerEnter");
                }
            }
            foreach (KeyValuePair<long, Pair> entry in before)
            {
                if (!now.ContainsKey(entry.Key) && entry.Value.a.Live && entry.Value.b.Live)
                {
                    Send(entry.Value, "OnTriggerExit");
                }
            }
        }

        // Colliders of one object or of an object and its parts make one body, which never
        // triggers itself.
        private static bool Related(Collider a, Collider b)
        {
            for (Transform t = a.transform; t != null; t = t.parent)
            {
                if (t == b.transform)
                {
                    return true;
                }
            }
            for (Transform t = b.transform.parent; t != null; t = t.parent)
            {
                if (t == a.transform)
                {
                    return true;
                }
            }
            return false;
        }

        private static void Send(Pair pair, string message)
        {
            if (pair.a.Live && pair.b.Live)
            {
                Engine.SendMessage(pair.a.gameObject, message, pair.b);
            }
            if (pair.a.Live && pair.b.Live)
            {
                Engine.SendMessage(pair.b.gameObject, message, pair.a);
            }
        }

        private static long Id(Collider collider)
        {
            return RuntimeHelpers.GetHashCode(collider);
        }

        private static long Key(Collider a, Collider b)
        {
            long x = Id(a);
            long y = Id(b);
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        internal static void Clear()
        {
            touching = new Dictionary<long, Pair>();
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// This defaults to true here, while a camera added in Unity starts as perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public DepthTextureMode depthTextureMode;
        public TransparencySortMode transparencySortMode;

        // The first live camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Component component in Engine.LiveComponents())
                {
                    if (component is Camera camera && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private float Aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// The orthographic field is ignored here and in WorldToScreenPoint, which both always use
        /// an orthographic projection; Unity uses a perspective projection when orthographic is
        /// false.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector3 origin = transform.position
                + transform.right * ((viewport.x - 0.5f) * 2f * orthographicSize * Aspect)
                + transform.up * ((viewport.y - 0.5f) * 2f * orthographicSize);
            return new Ray(origin, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (local.x / (2f * orthographicSize * Aspect) + 0.5f) * Screen.width,
                (local.y / (2f * orthographicSize) + 0.5f) * Screen.height,
                local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }
}
