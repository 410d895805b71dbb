// Stand-in for the engine's physics, only what the game uses: box colliders in world space with trigger
// messages, and rigidbodies that keep a velocity (with gravity) and move their object each fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; (object)t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if ((object)body != null)
                        return body;
                }
                return null;
            }
        }

        /// <summary>
        /// Colliders other than boxes give no box, so they never touch anything here, while Unity
        /// also tests sphere, capsule and mesh shapes.
        /// </summary>
        internal virtual bool WorldBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = new Vector3(0f, 0f, 0f);
        public Vector3 size = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// The box stays aligned to the world axes and ignores the object's rotation, unlike Unity,
        /// which turns the box with its object.
        /// </summary>
        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(transform.lossyScale, size);
            Vector3 half = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)) * 0.5f;
            min = c - half;
            max = c + half;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 v;
        internal bool sleeping;

        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;

        /// <summary>Setting a velocity wakes the body, as the engine does.</summary>
        public Vector3 velocity
        {
            get { return v; }
            set { v = value; sleeping = false; }
        }

        public void Sleep()
        {
            sleeping = true;
            v = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    /// <summary>Contact details of a collision message; the stand-in sends no collision messages.</summary>
    public class Collision
    {
    }

    internal static class PhysicsWorld
    {
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        internal static readonly HashSet<int> ignoredLayerPairs = new HashSet<int>();

        internal static void Reset()
        {
            touching.Clear();
            ignoredLayerPairs.Clear();
        }

        internal static int LayerPair(int a, int b)
        {
            return System.Math.Min(a, b) * 32 + System.Math.Max(a, b);
        }

        static bool Usable(Collider c)
        {
            return !c.destroyed && c.enabled && !c.gameObject.isAsset && !c.gameObject.held && c.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Bodies move by velocity and gravity only, unlike Unity: angularVelocity never turns
        /// them, nothing stops them at solid colliders, and they never fall asleep on their own.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.held)
                    continue;
                foreach (Component c in go.components.ToArray())
                {
                    Rigidbody body = c as Rigidbody;
                    if ((object)body != null && !body.isKinematic && !body.sleeping)
                    {
                        if (body.useGravity)
                            body.velocity = body.velocity + gravity * dt;
                        go.transform.position = go.transform.position + body.velocity * dt;
                    }
                    if (c is Collider && Usable((Collider)c))
                        colliders.Add((Collider)c);
                }
            }
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Overlap(colliders[i], colliders[j]))
                        now.Add(new KeyValuePair<Collider, Collider>(colliders[i], colliders[j]));
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in touching)
            {
                // The engine sends no exit for a collider that was disabled, deactivated or destroyed.
                if (!now.Contains(pair) && Usable(pair.Key) && Usable(pair.Value))
                    Notify(pair, "OnTriggerExit");
            }
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                if (Usable(pair.Key) && Usable(pair.Value))
                    Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            touching = now;
        }

        /// <summary>Trigger contacts: one of the two is a trigger, one has a rigidbody, their layers may meet,
        /// and their boxes overlap.</summary>
        static bool Overlap(Collider a, Collider b)
        {
            if (!a.isTrigger && !b.isTrigger)
                return false;
            if (ignoredLayerPairs.Contains(LayerPair(a.gameObject.layer, b.gameObject.layer)))
                return false;
            if ((object)a.attachedRigidbody == null && (object)b.attachedRigidbody == null)
                return false;
            Vector3 amin, amax, bmin, bmax;
            if (!a.WorldBox(out amin, out amax) || !b.WorldBox(out bmin, out bmax))
                return false;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        static void Notify(KeyValuePair<Collider, Collider> pair, string message)
        {
            Deliver(pair.Key, pair.Value, message);
            Deliver(pair.Value, pair.Key, message);
        }

        /// <summary>The message goes to the collider's object and to its rigidbody's object when that is another.</summary>
        static void Deliver(Collider self, Collider other, string message)
        {
            Engine.Send(self.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if ((object)body != null && (object)body.gameObject != (object)self.gameObject)
                Engine.Send(body.gameObject, message, other, true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
