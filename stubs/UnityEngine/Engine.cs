// Stand-in for Unity's player loop: lifecycle calls, frames of a fixed 1/30 s, Invoke, coroutines, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Pending { public MonoBehaviour owner; public string method; public float due; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Per-frame hooks run after the coroutines (GoKit tweens register here).</summary>
        public static readonly List<Action> frameHooks = new List<Action>();
        /// <summary>Exceptions thrown by game code, logged as Unity's console would show them.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        /// <summary>Forgets every object, call and setting, for a fresh start of the game.</summary>
        public static void Reset()
        {
            roots.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear();
            frameHooks.Clear(); errors.Clear();
            Time.time = 0f;
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.Reload();
        }

        internal static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                errors.Add(e);
                Console.Error.WriteLine("Exception: " + e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Fires Awake/OnEnable or OnDisable wherever activeInHierarchy changed below root.</summary>
        internal static void Refresh(GameObject root)
        {
            bool now = !root.destroyed && root.activeInHierarchy;
            if (now != root.lifeActive)
            {
                root.lifeActive = now;
                foreach (Component c in root.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed || root.lifeActive != now) continue;
                    if (now)
                    {
                        if (!mb.awoken) { mb.awoken = true; mb.Call("Awake"); }
                        if (mb.enabled && root.lifeActive) mb.Call("OnEnable");
                    }
                    else if (mb.enabled && mb.awoken) mb.Call("OnDisable");
                }
            }
            foreach (Transform child in root.transform.children.ToArray()) Refresh(child.gameObject);
        }

        /// <summary>Runs one frame: Start, Update, due Invoke calls, coroutines, hooks, then Destroy.</summary>
        public static void Step()
        {
            Time.time += Time.deltaTime;
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.started || !Live(mb)) continue;
                mb.started = true;
                // Only a parameterless Start is looked up, and it is invoked like any other
                // method. A Start that returns IEnumerator hands back an iterator that is never
                // stepped, whereas Unity runs such a Start as a coroutine.
                mb.Call("Start");
            }
            // Update is the only per-frame message this loop sends. Unity would also send
            // FixedUpdate and LateUpdate.
            foreach (MonoBehaviour mb in list)
                if (mb.started && Live(mb)) mb.Call("Update");

            foreach (Pending p in invokes.ToArray())
            {
                if (p.due > Time.time + 1e-4f) continue;
                invokes.Remove(p);
                if (p.owner.destroyed) continue;
                MethodInfo m = FindMethod(p.owner.GetType(), p.method);
                if (m != null) Run(() => m.Invoke(p.owner, null));
            }

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.wakeAt <= Time.time + 1e-4f) StepCoroutine(co);
                if (co.done) coroutines.Remove(co);
            }

            foreach (Action hook in frameHooks.ToArray()) Run(hook);

            Object[] dead = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in dead) DestroyNow(o);
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.lifeActive; }

        internal static void StepCoroutine(Coroutine co)
        {
            Run(() =>
            {
                while (co.stack.Count > 0)
                {
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                    // A yielded Coroutine, as in yield return StartCoroutine(...), is not awaited
                    // here: like null or any other value, it resumes on the next frame. Unity
                    // would wait for that coroutine to finish.
                    co.wakeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
                    return;
                }
                co.done = true;
            });
            if (co.stack.Count == 0) co.done = true;
        }

        /// <summary>
        /// Neither path, including Kill for a GameObject, sends OnDestroy, which Unity sends to
        /// destroyed behaviours that were awoken; only OnDisable is called here.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                else roots.Remove(go);
                go.transform.parentT = null;
                Kill(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enabled && c.gameObject.lifeActive) mb.Call("OnDisable");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (go.lifeActive && mb.enabled && mb.awoken) mb.Call("OnDisable");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            go.lifeActive = false;
            go.destroyed = true;
        }

        /// <summary>Clones a hierarchy; references into it point at the clones, as Instantiate does.</summary>
        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            Refresh(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.self = source.self;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) { roots.Remove(go); go.transform.parentT = parent; parent.children.Add(go.transform); }
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.go = go;
                go.components.Add(nc);
                if (nc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Copies the serialized fields (public or [SerializeField], never [NonSerialized] or delegates); the
        /// engine's own components copy every field. Arrays and lists get new containers.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(from);
                    if (value is Array array)
                    {
                        var na = (Array)array.Clone();
                        for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                        value = na;
                    }
                    else if (value is IList list && f.FieldType.IsGenericType)
                    {
                        var nl = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) nl.Add(Remap(item, map));
                        value = nl;
                    }
                    else if (value is IDictionary) continue;
                    else value = Remap(value, map);
                    f.SetValue(to, value);
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
        }

        /// <summary>Finds the active GameObject at a path of names joined by '/'; a number picks a child.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in roots.ToArray())
            {
                if (root.name != parts[0] || !root.activeInHierarchy) continue;
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    Transform next = null;
                    // A segment that parses as an integer picks a child by index here, while
                    // Unity's GameObject.Find matches every segment by name.
                    if (int.TryParse(parts[i], out int index)) next = index < t.childCount ? t.GetChild(index) : null;
                    else foreach (Transform c in t.children) if (c.gameObject.name == parts[i] && c.gameObject.activeSelf) { next = c; break; }
                    t = next;
                }
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
