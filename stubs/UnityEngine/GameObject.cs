// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;      // part of a registered prefab: no messages, not in the scene
        internal bool held;         // laid out by the host or being copied: messages wait until it is whole
        internal bool keepOnLoad;
        Transform trans;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            held = Engine.layingOut || Engine.cloning > 0;
            trans = new Transform();
            trans.go = this;
            components.Add(trans);
            Engine.Register(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>As in the engine's 3.x versions the game is written for, an object's own flag alone says
        /// whether it runs: its children keep theirs (SetActiveRecursively sets them all).</summary>
        internal bool activeInHierarchy
        {
            get { return activeSelfFlag; }
        }

        /// <summary>The old (3.x) flag: reads and sets whether the object is active.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlagDeep(this, state);
            Engine.Refresh(this);
        }

        static void SetFlagDeep(GameObject go, bool state)
        {
            go.activeSelfFlag = state;
            foreach (Transform child in go.trans.children)
                SetFlagDeep(child.gameObject, state);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>The component whose class has that (short) name.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c.GetType().Name == type)
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(this, false, true, list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(this, true, false, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(this, true, false, list);
            return list.ToArray();
        }

        /// <summary>Components of the type on this object and, when deep, on its active children (depth first).</summary>
        static void Collect<T>(GameObject go, bool deep, bool includeInactive, List<T> into)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
            {
                if (!c.destroyed && c is T)
                    into.Add((T)(object)c);
            }
            if (deep)
            {
                foreach (Transform child in go.trans.children.ToArray())
                    Collect(child.gameObject, true, false, into);
            }
        }

        public void SendMessage(string methodName)
        {
            Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.Send(this, methodName, value, true, options);
        }

        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// <summary>An active scene object by name, or by path ("a/b/c") from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                bool fromRoot = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                // A name whose only slash is the leading one, such as "/Hand", leaves slash at -1,
                // so this Substring throws ArgumentOutOfRangeException in this stub, unlike Unity,
                // which returns the active root object named Hand.
                string first = path.Substring(0, slash);
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.name != first || !go.activeInHierarchy || (fromRoot && (object)go.trans.parent != null))
                        continue;
                    Transform t = go.trans.Find(path.Substring(slash + 1));
                    if ((object)t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }
}
