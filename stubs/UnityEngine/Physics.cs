// Stand-in for the Unity engine: plain physics (bodies that move, spheres and terrain that touch, rays),
// with no collision response, and the terrain's height map.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 speed, spin, force;
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 velocity { get { return speed; } set { speed = value; } }
        /// <summary>Radians per second around each axis.</summary>
        public Vector3 angularVelocity { get { return spin; } set { spin = value; } }

        public void AddRelativeForce(Vector3 relativeForce) { force += transform.rotation * relativeForce; }
        /// <summary>
        /// Does nothing in this stub, which has no sleep state. In Unity it wakes a sleeping body.
        /// </summary>
        public void WakeUp() { }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                Vector3 acceleration = force / mass;
                if (useGravity)
                {
                    // Gravity is fixed at Unity's default value. There is no Physics.gravity
                    // setting that can change it, as there is in Unity.
                    acceleration.y -= 9.81f;
                }
                speed = (speed + acceleration * dt) * Mathf.Max(0, 1 - drag * dt);
                transform.position += speed * dt;
                if (spin.sqrMagnitude > 0)
                {
                    transform.rotation = Quaternion.AngleAxis(spin.magnitude * dt * Mathf.Rad2Deg, spin) * transform.rotation;
                }
            }
            force = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        // The body on this object or the nearest one above it.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.rigidbody;
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal virtual bool Overlaps(Vector3 center, float radius, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            return false;
        }

        internal virtual bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }

        // The point on this sphere nearest the other, and the normal pointing out of this sphere.
        internal override bool Overlaps(Vector3 otherCenter, float otherRadius, out Vector3 point, out Vector3 normal)
        {
            Vector3 between = otherCenter - worldCenter;
            normal = between.normalized;
            point = worldCenter + normal * radius;
            return between.magnitude < radius + otherRadius;
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 oc = origin - worldCenter;
            float c = oc.sqrMagnitude - radius * radius;
            float b = Vector3.Dot(oc, direction);
            float disc = b * b - c;
            if (c <= 0 || disc < 0)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0 || t > maxDistance)
            {
                return false;
            }
            hit.point = origin + direction * t;
            hit.normal = (hit.point - worldCenter).normalized;
            hit.distance = t;
            hit.collider = this;
            return true;
        }
    }

    public class TerrainCollider : Collider
    {
        // World height of the ground under the point; minus infinity off the terrain.
        internal float Height(Vector3 point)
        {
            Terrain terrain = GetComponent<Terrain>();
            Vector3 local = point - transform.position;
            Vector3 size = terrain.terrainData.size;
            if (local.x < 0 || local.z < 0 || local.x > size.x || local.z > size.z)
            {
                return float.NegativeInfinity;
            }
            return transform.position.y + terrain.SampleHeight(point);
        }

        internal override bool Overlaps(Vector3 center, float radius, out Vector3 point, out Vector3 normal)
        {
            point = new Vector3(center.x, Height(center), center.z);
            // The normal is always straight up whatever the slope, whereas Unity's terrain
            // contacts report the surface normal.
            normal = Vector3.up;
            return center.y - radius < point.y;
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (origin.y <= Height(origin))
            {
                return false;
            }
            // Half a cell of the height map at a time, then halving in on the ground.
            TerrainData data = GetComponent<Terrain>().terrainData;
            float step = data.size.x / (data.heightmapResolution - 1) / 2;
            for (float t = step; t < maxDistance + step; t += step)
            {
                float far = Math.Min(t, maxDistance);
                Vector3 p = origin + direction * far;
                if (p.y > Height(p))
                {
                    continue;
                }
                float near = t - step;
                for (int i = 0; i < 12; i++)
                {
                    float mid = (near + far) / 2;
                    p = origin + direction * mid;
                    if (p.y > Height(p)) near = mid; else far = mid;
                }
                hit.distance = far;
                hit.point = origin + direction * far;
                // The normal is always up regardless of slope, unlike a Unity terrain hit.
                hit.normal = Vector3.up;
                hit.collider = this;
                return true;
            }
            return false;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        internal static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

        // Moves the bodies, then sends trigger and collision messages for the pairs that touch.
        internal static void Step()
        {
            foreach (Rigidbody body in Engine.Active<Rigidbody>())
            {
                body.Integrate(Time.fixedDeltaTime);
            }
            List<Collider> all = Engine.Active<Collider>();
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a is TerrainCollider)
                    {
                        a = all[j];
                        b = all[i];
                    }
                    SphereCollider sphere = a as SphereCollider;
                    Vector3 point, normal;
                    if (sphere == null || a.transform.root == b.transform.root
                            || (a.attachedRigidbody == null && b.attachedRigidbody == null)
                            || !b.Overlaps(sphere.worldCenter, sphere.radius, out point, out normal))
                    {
                        continue;
                    }
                    long key = Math.Min(a.id, b.id) * 1000000000L + Math.Max(a.id, b.id);
                    now[key] = new Collider[] { a, b };
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger)
                    {
                        string message = touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter";
                        Notify(a, message, b);
                        Notify(b, message, a);
                    }
                    else if (!touching.ContainsKey(key))
                    {
                        // Solid pairs only ever get OnCollisionEnter. Unity also sends
                        // OnCollisionStay while they touch and OnCollisionExit when they part, and
                        // this stub sends neither.
                        Notify(a, "OnCollisionEnter", Hit(b, point, normal));
                        Notify(b, "OnCollisionEnter", Hit(a, point, -normal));
                    }
                }
            }
            foreach (KeyValuePair<long, Collider[]> pair in touching)
            {
                Collider a = pair.Value[0], b = pair.Value[1];
                if (!now.ContainsKey(pair.Key) && (a.isTrigger || b.isTrigger))
                {
                    Notify(a, "OnTriggerExit", b);
                    Notify(b, "OnTriggerExit", a);
                }
            }
            touching = now;
        }

        static Collision Hit(Collider other, Vector3 point, Vector3 normal)
        {
            Collision hit = new Collision();
            hit.collider = other;
            hit.contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } };
            return hit;
        }

        // To the collider's object and to its body's object.
        static void Notify(Collider receiver, string message, object arg)
        {
            if (receiver.destroyed)
            {
                return;
            }
            Engine.SendTo(receiver.gameObject, message, arg);
            Rigidbody body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject)
            {
                Engine.SendTo(body.gameObject, message, arg);
            }
        }

        // Triggers are skipped, and so is a sphere that holds the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // Under Unity's default settings rays do hit triggers, so skipping them here differs
            // from Unity.
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Engine.Active<Collider>())
            {
                RaycastHit hit;
                if (!c.isTrigger && c.Raycast(origin, direction.normalized, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Engine.Active<Collider>())
            {
                Vector3 point, normal;
                // Triggers are skipped, while Unity's OverlapSphere includes them under its
                // default settings.
                if (!c.isTrigger && c.Overlaps(position, radius, out point, out normal))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }
    }

    public class TerrainData
    {
        float[,] heights = new float[0, 0];
        public Vector3 size;

        public int heightmapResolution
        {
            get { return heights.GetLength(0); }
            set { heights = new float[value, value]; }
        }

        /// <summary>Normalised 0..1, indexed [y, x] as Unity orders them.</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            for (int y = 0; y < values.GetLength(0); y++)
                for (int x = 0; x < values.GetLength(1); x++)
                    heights[yBase + y, xBase + x] = values[y, x];
        }

        internal float this[int x, int y] { get { return heights[y, x]; } }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        /// <summary>Height above the terrain's own position, interpolated between the samples.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position;
            int last = terrainData.heightmapResolution - 1;
            float gx = Mathf.Clamp(local.x / terrainData.size.x, 0, 1) * last;
            float gz = Mathf.Clamp(local.z / terrainData.size.z, 0, 1) * last;
            int x = Math.Min((int)gx, last - 1), z = Math.Min((int)gz, last - 1);
            float fx = gx - x, fz = gz - z;
            float h = (terrainData[x, z] * (1 - fx) + terrainData[x + 1, z] * fx) * (1 - fz)
                    + (terrainData[x, z + 1] * (1 - fx) + terrainData[x + 1, z + 1] * fx) * fz;
            return h * terrainData.size.y;
        }
    }
}
