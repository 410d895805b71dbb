// Stand-in for the engine's player loop: object registry, messages by reflection, coroutines,
// instantiation, destruction and the frame. The host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static bool layingOut;
        internal static int cloning;
        internal static int frame;
        internal static bool inFrame;
        internal static int callDepth;      // > 0 while a message of the game runs
        internal static string pendingLevel;
        internal static AsyncOperation pendingLevelOp;
        internal static readonly List<Exception> exceptions = new List<Exception>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            exceptions.Clear();
            PhysicsWorld.Reset();
            pendingLevel = null;
            pendingLevelOp = null;
            layingOut = false;
            cloning = callDepth = frame = 0;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
                MakeAsset(child.gameObject);
        }

        /// <summary>The live objects of the scene (not assets, not destroyed), in creation order.</summary>
        internal static GameObject[] SceneObjects()
        {
            return objects.FindAll(delegate (GameObject go) { return !go.destroyed; }).ToArray();
        }

        // ---------------------------------------------------------------- messages

        /// <summary>The message method on the behaviour's class, private ones too: [0] best without an argument,
        /// [1] best with one; null when there is none. Cached per class.</summary>
        static MethodInfo[] Lookup(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(type, out byName))
                methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
                return found;
            MethodInfo none = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null)
                        none = m;
                    else if (n == 1 && one == null)
                        one = m;
                }
            }
            found = none == null && one == null ? null : new MethodInfo[] { none ?? one, one ?? none };
            byName[name] = found;
            return found;
        }

        /// <summary>Calls the named method on the behaviour if it has one; exceptions are logged, as the engine does.</summary>
        internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo[] found = Lookup(mb.GetType(), name);
            if (found == null)
                return null;
            MethodInfo m = found[hasArg ? 1 : 0];
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            // A message sent without an argument to a method that only takes one still calls it
            // here, with null or, for a value-type parameter, that type's default; Unity's
            // SendMessage instead logs an error that the function requires a parameter.
            if (ps.Length == 1)
                args = new object[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
            callDepth++;
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Report(e);
            }
            finally
            {
                callDepth--;
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabledState;
        }

        /// <summary>SendMessage: every behaviour of an active object that has the method, enabled or not.</summary>
        internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
        {
            if (!SendOne(go, name, arg, hasArg) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static bool SendOne(GameObject go, string name, object arg, bool hasArg)
        {
            bool received = false;
            if (go.destroyed || !go.activeInHierarchy)
                return false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && !mb.destroyed && Lookup(mb.GetType(), name) != null)
                {
                    received = true;
                    // A message that is a coroutine starts as one, as in the engine.
                    IEnumerator routine = Call(mb, name, arg, hasArg) as IEnumerator;
                    if (routine != null)
                        StartCoroutine(mb, routine, null);
                }
            }
            return received;
        }

        /// <summary>Brings each behaviour of the object (and, when deep, of its children) in line with its state:
        /// Awake the first time the object is active, then OnEnable / OnDisable as the behaviour becomes live or
        /// stops being so. Deactivating an object stops its behaviours' coroutines, as in the engine.</summary>
        internal static void Refresh(GameObject go, bool deep = true)
        {
            if (go.destroyed || go.isAsset || go.held)
                return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed)
                    continue;
                if (go.activeInHierarchy && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake", null, false);
                }
                bool live = go.activeInHierarchy && mb.enabledFlag && mb.awoken && !mb.destroyed;
                if (live && !mb.enabledState)
                {
                    mb.enabledState = true;
                    Call(mb, "OnEnable", null, false);
                }
                else if (!live && mb.enabledState)
                {
                    mb.enabledState = false;
                    Call(mb, "OnDisable", null, false);
                }
                if (!go.activeInHierarchy)
                    StopCoroutines(mb, null);
            }
            if (deep)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    Refresh(child.gameObject);
            }
        }

        /// <summary>Host.EndLayout: the laid-out objects get their messages, in the order they were made.</summary>
        internal static void EndLayout()
        {
            layingOut = false;
            List<GameObject> laidOut = objects.FindAll(delegate (GameObject go) { return go.held; });
            foreach (GameObject go in laidOut)
                go.held = false;
            foreach (GameObject go in laidOut)
                Refresh(go, false);
        }

        // ---------------------------------------------------------------- instantiate

        /// <summary>Instantiate: a GameObject (or a component's GameObject) is copied with its hierarchy; the copy
        /// gets its messages once whole. Other assets are copied member by member.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if ((object)source == null)
                return original.ShallowCopy();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            cloning++;
            try
            {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = position ?? source.transform.position;
                copy.transform.localRotation = rotation ?? source.transform.rotation;
                copy.transform.localScale = source.transform.lossyScale;
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                }
            }
            finally
            {
                cloning--;
            }
            if (!layingOut)
            {
                foreach (object o in map.Values)
                {
                    if (o is GameObject)
                        ((GameObject)o).held = false;
                }
                Refresh(copy);
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                if (c is Behaviour)
                    ((Behaviour)cc).enabledFlag = ((Behaviour)c).enabledFlag;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed)
                    continue;
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Copies the instance fields that the class and its bases below the engine's own classes declare.
        /// A component's readonly and [NonSerialized] fields, delegates and other plain references (dictionaries,
        /// the game's own non-serializable classes) keep the new instance's own value, as with the engine.</summary>
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsInitOnly && depth == 0) || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    object value;
                    if (CopyValue(f.GetValue(from), map, depth, out value))
                        f.SetValue(to, value);
                }
            }
        }

        /// <summary>The copy of a value: objects of the copied hierarchy map to their copies, other engine objects
        /// are shared, arrays, lists and [Serializable] classes of the game are copied. False: keep the new value.</summary>
        static bool CopyValue(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType)
                return true;
            if (value is Object)
            {
                object mapped;
                if (map.TryGetValue(value, out mapped))
                    copy = mapped;
                return true;
            }
            Type type = value.GetType();
            object element;
            if (value is Array)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    CopyValue(source.GetValue(i), map, depth, out element);
                    array.SetValue(element, i);
                }
                copy = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    CopyValue(item, map, depth, out element);
                    list.Add(element);
                }
                copy = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && depth < 7
                && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map, depth + 1);
                return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj != null && !obj.destroyed)
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>Destroys at once: children first, each behaviour gets OnDisable (if live) and OnDestroy (if awoken).</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (obj is Transform)
                go = ((Transform)obj).gameObject;
            if ((object)go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                        DestroyNow(c);
                }
                go.destroyed = go.transform.destroyed = true;
                if ((object)go.transform.parentT != null)
                    go.transform.parentT.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            MonoBehaviour mb = obj as MonoBehaviour;
            if ((object)mb != null)
            {
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    Call(mb, "OnDisable", null, false);
                }
                if (mb.awoken)
                    Call(mb, "OnDestroy", null, false);
                StopCoroutines(mb, null);
            }
            obj.destroyed = true;
            if (obj is Component)
                ((Component)obj).gameObject.components.Remove((Component)obj);
        }

        /// <summary>Destroys at once every root object not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if ((object)go.transform.parent == null && !go.keepOnLoad)
                    DestroyNow(go);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started: no such method on " + owner.GetType().Name);
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.methodName = name;
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Stops the owner's coroutines that were started by that name (all of them for null).</summary>
        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if ((object)co.owner == (object)owner && (name == null || co.methodName == name))
                    Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine to its next yield (a yielded IEnumerator runs nested, at once) and records
        /// what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        Finish(co);
                    continue;
                }
                if (top.Current is IEnumerator)
                {
                    co.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                co.waitingFor = top.Current;
                co.waitFrame = frame;
                if (top.Current is WaitForSeconds)
                    co.resumeTime = Time.time + ((WaitForSeconds)top.Current).seconds;
                return;
            }
        }

        /// <summary>Whether the coroutine's wait is over in the main coroutine pass of the frame: a yield of null
        /// (or any other value) waits for the next frame.</summary>
        static bool Ready(Coroutine co)
        {
            object w = co.waitingFor;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame || co.waitFrame == frame)
                return false;
            if (w is WaitForSeconds)
                return Time.time >= co.resumeTime;
            if (w is Coroutine)
                return ((Coroutine)w).done;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            if (w is WWW)
                return ((WWW)w).isDone;
            return true;
        }

        /// <summary>Resumes the coroutines waiting for that kind of instruction (null: the main pass).
        /// Those whose behaviour is gone or whose object is inactive end.</summary>
        static void ResumeCoroutines(Type kind)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                    Finish(co);
                else if (kind == null ? Ready(co) : co.waitingFor != null && co.waitingFor.GetType() == kind)
                    Advance(co);
            }
        }

        // ---------------------------------------------------------------- frame loop

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour && Live((MonoBehaviour)c))
                        list.Add((MonoBehaviour)c);
                }
            }
            return list;
        }

        /// <summary>Start to each live behaviour that has not started yet.</summary>
        static void RunStarts()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    Call(mb, "Start", null, false);
                }
            }
        }

        /// <summary>Sends the message to every live behaviour that has started.</summary>
        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.started && Live(mb))
                    Call(mb, message, null, false);
            }
        }

        /// <summary>Sends a message to every live behaviour of the scene (OnLevelWasLoaded, OnApplicationPause).</summary>
        internal static void SendToScene(string message, object arg)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (Live(mb))
                    Call(mb, message, arg, true);
            }
        }

        /// <summary>One frame: Start where due, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Update,
        /// coroutines, LateUpdate, end of frame, destroys, then a scene load the game asked for.</summary>
        internal static void Step(float seconds)
        {
            inFrame = true;
            frame++;
            Time.Advance(seconds);
            Input.BeginFrame();
            RunStarts();
            while (Time.fixedAccumulator >= Time.fixedDeltaTime)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                SendToStarted("FixedUpdate");
                PhysicsWorld.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
                ResumeCoroutines(typeof(WaitForFixedUpdate));
            }
            RunStarts();
            SendToStarted("Update");
            ResumeCoroutines(null);
            SendToStarted("LateUpdate");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            foreach (KeyValuePair<Object, float> pair in pendingDestroys.ToArray())
            {
                if (pair.Value <= Time.time)
                {
                    pendingDestroys.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
            inFrame = false;
            if (pendingLevel != null)
            {
                AsyncOperation op = pendingLevelOp;
                string level = pendingLevel;
                pendingLevel = null;
                pendingLevelOp = null;
                Application.LoadNow(level);
                if (op != null)
                    op.done = true;
            }
        }
    }
}
