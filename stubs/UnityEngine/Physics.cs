// Stand-in for the Unity engine's physics, kept plain: Rigidbody moves by velocity, gravity and drag each
// fixed step; colliders are their world bounding boxes; newly overlapping pairs get OnCollisionEnter
// (OnTriggerEnter for triggers); raycasts hit the boxes. Terrain is flat and acts as its own collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Step drives the simulation: it integrates each active Rigidbody, then takes each live
    /// collider's box widened by its box from the last step, sorts the boxes on x, and reports the
    /// pairs that were not in the last step's contact set. Raycast tests every tracked collider's
    /// box and keeps the nearest hit. Gravity, the contact set and the ignored layer pairs are
    /// static and last until Reset.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }

    // What one side is told about the other, as in the engine: gameObject and transform are the other
    // side's rigidbody's when it has one, else its collider's.
    public class Collision
    {
        internal Collider mCollider;

        public Rigidbody rigidbody { get { return mCollider.attachedRigidbody; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : mCollider.transform; } }
        public GameObject gameObject { get { Rigidbody rb = rigidbody; return rb != null ? rb.gameObject : mCollider.gameObject; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        internal override void OnRegister(bool add) { World.Track<Rigidbody>(this, add); }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The velocity changes at once, so it can be read back before the next step; Unity
            // instead applies added forces during its next physics step.
            if (!isKinematic)
                velocity += Change(force, mode);
        }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic)
                return;
            // Torque is divided by mass here (see Change), whereas Unity uses the body's inertia
            // tensor, so turning rates differ from the engine's.
            Vector3 w = angularVelocity + Change(torque, mode);
            angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
        }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float m = mass > 0 ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Impulse: return f / m;
                case ForceMode.VelocityChange: return f;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                default: return f / m * Time.fixedDeltaTime;
            }
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
                return;
            Vector3 v = velocity;
            if (useGravity)
                v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            velocity = v;
            if (v.sqrMagnitude > 0)
                transform.position += v * dt;
            Vector3 w = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
            angularVelocity = w;
            if (!freezeRotation && w.sqrMagnitude > 1e-12f)
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        bool mEnabled = true;
        internal Bounds mPrevBounds;
        internal bool mHasPrev;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public bool isTrigger { get; set; }

        internal override void OnRegister(bool add) { World.Track<Collider>(this, add); }
        internal bool IsLive { get { return mEnabled && !mDestroyed && gameObject.activeInHierarchy; } }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.mParent)
                {
                    Rigidbody rb = t.mGameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The world box around a local box.
        internal Bounds BoxAround(Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            // The result is axis-aligned around the rotated corners, so a rotated box collides and
            // is hit by rays over a larger region than it would be in Unity.
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                b.Encapsulate(transform.TransformPoint(corner));
            }
            return b;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            Vector3 n;
            if (!WorldBounds().IntersectRay(ray, out d, out n) || d > maxDistance)
                return false;
            hitInfo.point = ray.GetPoint(d);
            hitInfo.normal = n;
            hitInfo.distance = d;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() { return BoxAround(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            // The sphere counts as the cube around it for contacts and raycasts, so hits near the
            // cube's corners land where Unity's sphere would miss.
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
        }
    }

    public class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);
    }

    // A flat terrain: its surface is at the transform's height over x..x+size.x, z..z+size.z, and
    // it collides as the box under that surface (as a terrain with its TerrainCollider does).
    public class Terrain : Collider
    {
        public TerrainData terrainData { get; set; } = new TerrainData();

        internal override void OnRegister(bool add)
        {
            base.OnRegister(add);
            World.Track<Terrain>(this, add);
        }

        // The last enabled terrain on an active object.
        public static Terrain activeTerrain
        {
            get
            {
                List<Component> list = World.Tracked<Terrain>();
                for (int i = list.Count - 1; i >= 0; i--)
                    if (((Terrain)list[i]).IsLive)
                        return (Terrain)list[i];
                return null;
            }
        }

        // Height of the surface above the terrain's own position: flat, so 0.
        public float SampleHeight(Vector3 worldPosition) { return 0f; }

        internal override Bounds WorldBounds()
        {
            Vector3 p = transform.position;
            Vector3 s = terrainData.size;
            Bounds b = new Bounds();
            b.SetMinMax(new Vector3(p.x, p.y - 1000f, p.z), new Vector3(p.x + s.x, p.y, p.z + s.z));
            return b;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;

        static HashSet<long> sContacts = new HashSet<long>();
        static HashSet<int> sIgnoredLayers = new HashSet<int>();

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            sContacts.Clear();
            sIgnoredLayers.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore)
                sIgnoredLayers.Add(key);
            else
                sIgnoredLayers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return sIgnoredLayers.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        // One fixed step: move the bodies, then report the pairs that started to overlap.
        internal static void Step(float dt)
        {
            // Bodies are only moved, never pushed apart or bounced, so colliders pass through each
            // other here, unlike in Unity.
            foreach (Component c in World.Tracked<Rigidbody>().ToArray())
                if (!c.mDestroyed && c.gameObject.activeInHierarchy)
                    ((Rigidbody)c).Integrate(dt);

            List<Collider> live = new List<Collider>();
            List<Bounds> boxes = new List<Bounds>();
            foreach (Component c in World.Tracked<Collider>())
            {
                Collider col = (Collider)c;
                if (!col.IsLive)
                {
                    col.mHasPrev = false;
                    continue;
                }
                Bounds now = col.WorldBounds();
                Bounds swept = now;
                if (col.mHasPrev)
                    swept.Encapsulate(col.mPrevBounds);
                col.mPrevBounds = now;
                col.mHasPrev = true;
                live.Add(col);
                boxes.Add(swept);
            }

            // Sort and sweep along x.
            int[] order = new int[live.Count];
            for (int i = 0; i < order.Length; i++)
                order[i] = i;
            Array.Sort(order, (a, b) => boxes[a].min.x.CompareTo(boxes[b].min.x));
            HashSet<long> contacts = new HashSet<long>();
            List<Collider[]> fresh = new List<Collider[]>();
            for (int i = 0; i < order.Length; i++)
            {
                Bounds bi = boxes[order[i]];
                float maxX = bi.max.x;
                for (int j = i + 1; j < order.Length && boxes[order[j]].min.x <= maxX; j++)
                {
                    Collider a = live[order[i]], b = live[order[j]];
                    if (!bi.Intersects(boxes[order[j]]) || !CanCollide(a, b))
                        continue;
                    long key = PairKey(a, b);
                    contacts.Add(key);
                    if (!sContacts.Contains(key))
                        fresh.Add(new Collider[] { a, b });
                }
            }
            sContacts = contacts;
            // Only the Enter messages exist here; Unity also sends OnCollisionStay/Exit and
            // OnTriggerStay/Exit for contacts that continue or end.
            foreach (Collider[] pair in fresh)
                Report(pair[0], pair[1]);
        }

        static long PairKey(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        static bool CanCollide(Collider a, Collider b)
        {
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if (ra == null && rb == null)
                return false;
            if (ra == rb)
                return false;
            // A kinematic body that meets a static collider gets OnCollisionEnter here; Unity
            // sends collision messages only when a non-kinematic rigidbody takes part, though such
            // pairs can still fire triggers.
            return !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        static void Report(Collider a, Collider b)
        {
            if (!a.IsLive || !b.IsLive)
                return;
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, "OnTriggerEnter", b);
                Send(b, "OnTriggerEnter", a);
                return;
            }
            Send(a, "OnCollisionEnter", MakeCollision(b));
            Send(b, "OnCollisionEnter", MakeCollision(a));
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            World.SendMessageTo(go, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
                World.SendMessageTo(rb.gameObject, message, arg);
        }

        static Collision MakeCollision(Collider other)
        {
            Collision c = new Collision();
            c.mCollider = other;
            return c;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }

        // The nearest collider box along the ray (enabled colliders on active objects in the layer mask).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f)
                return false;
            Ray ray = new Ray(origin, direction);
            bool found = false;
            float best = maxDistance;
            foreach (Component c in World.Tracked<Collider>())
            {
                Collider col = (Collider)c;
                if (!col.IsLive || (layerMask & (1 << col.gameObject.layer)) == 0 || (col.isTrigger && !queriesHitTriggers))
                    continue;
                RaycastHit hit;
                if (col.Raycast(ray, out hit, best))
                {
                    best = hit.distance;
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }
    }
}
