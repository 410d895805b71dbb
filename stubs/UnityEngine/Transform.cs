// Stand-in for UnityEngine.Transform: hierarchy, position and scale (world = parent's world + local * parent's scale); rotation kept as a value.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>Rotation is not composed along the hierarchy: the world rotation is the local one.</summary>
        public Quaternion rotation
        {
            get { return localRotation; }
        }

        public Vector3 eulerAngles
        {
            set { localRotation = Quaternion.Euler(value); }
        }

        internal Vector3 lossyScale
        {
            get { return (object)parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return (object)parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        /// <summary>
        /// The point is scaled and moved but never turned, unlike Unity's TransformPoint, so
        /// children of a rotated parent are placed as if it were unrotated.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 d = point - position;
            Vector3 s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>Setting the parent keeps the world position and scale, as the engine does.</summary>
        public Transform parent
        {
            get { return parentT; }
            set
            {
                if ((object)value == (object)parentT)
                    return;
                Vector3 worldPos = position;
                Vector3 worldScale = lossyScale;
                if ((object)parentT != null)
                    parentT.children.Remove(this);
                parentT = value;
                if ((object)value != null)
                {
                    value.children.Add(this);
                    Vector3 ps = value.lossyScale;
                    localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                }
                else
                    localScale = worldScale;
                position = worldPos;
                Engine.Refresh(gameObject);
            }
        }

        internal Transform root
        {
            get { return (object)parentT == null ? this : parentT.root; }
        }

        /// <summary>A descendant by name, or by path "a/b/c" below this transform.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                    return null;
                current = next;
            }
            return current;
        }
    }
}
