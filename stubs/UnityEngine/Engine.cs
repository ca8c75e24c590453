// Stand-in for the Unity engine's player loop and scene loading: Awake/OnEnable/Start/Update/
// OnDestroy found by name, coroutines, a fixed time step, deferred Destroy, Instantiate, and a
// scene loader that builds a component's object tree with its serialized references filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DeltaTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int frameCount;
        internal static bool buildingPrefab;
        static int loading;
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Runs one frame: Start, Update, coroutines, then the deferred Destroys.</summary>
        public static void Frame()
        {
            frameCount++;
            // Each frame adds the same 1/30 s to time and to realtimeSinceStartup, so both follow
            // the frame count; in Unity, deltaTime follows the real frame time and
            // realtimeSinceStartup follows the wall clock.
            Time.deltaTime = DeltaTime;
            Time.time += DeltaTime;
            Time.realtimeSinceStartup += DeltaTime;
            foreach (var mb in Behaviours().ToList())
            {
                if (!mb.isActiveAndEnabled || mb.destroyed || !mb.awoken) continue;
                if (!mb.started) { mb.started = true; Call(mb, "Start"); }
                if (mb.isActiveAndEnabled) Call(mb, "Update");
            }
            foreach (var mb in Behaviours().ToList())
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                foreach (var c in mb.coroutines.ToList())
                    if (!c.done && c.Ready) c.Step();
                mb.coroutines.RemoveAll(c => c.done);
            }
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float seconds) { Frames(Mathf.CeilToInt(seconds / DeltaTime - 1e-3f)); }
        /// <summary>Runs frames until the condition holds or the time runs out; true when it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 5f)
        {
            for (float t = 0; t < seconds; t += DeltaTime)
            {
                if (condition()) return true;
                Frame();
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Unloads everything (OnDestroy runs) and resets the clock and the stored prefs.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear();
            destroyQueue.Clear();
            Resources.prefabs.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = Time.realtimeSinceStartup = 0;
            frameCount = 0;
        }

        internal static IEnumerable<Component> AllComponents()
        {
            var list = new List<Component>();
            foreach (var go in roots.ToList()) list.AddRange(go.GetComponentsInChildren<Component>(true));
            return list;
        }
        static IEnumerable<MonoBehaviour> Behaviours() { return AllComponents().OfType<MonoBehaviour>(); }

        internal static void Call(MonoBehaviour mb, string method)
        {
            for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, All | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                var result = m.Invoke(mb, null);
                if (result is IEnumerator routine && method == "Start") mb.StartCoroutine(routine);
                return;
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            if (loading > 0) pendingAwake.Add(mb); else Awake(mb);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(false))
            {
                if (nowActive)
                {
                    if (!mb.awoken) { if (loading > 0) pendingAwake.Add(mb); else Awake(mb); }
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    mb.StopAllCoroutines();
                    if (mb.enabled) Call(mb, "OnDisable");
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                // The Transform goes with its object (destroying it alone would destroy the object).
                foreach (var c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                roots.Remove(go);
                go.transform.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken)
                    {
                        if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                        Call(mb, "OnDestroy");
                    }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate: copies an object tree and points references inside it at the copy ----

        internal static Object Copy(Object original, Transform parent)
        {
            var sourceGo = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            loading++;
            bool prefab = buildingPrefab;
            buildingPrefab = true;
            var copy = CopyTree(sourceGo, map);
            buildingPrefab = prefab;
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, src.GetType(), map);
            foreach (var pair in map)
                if (pair.Value is GameObject cgo) cgo.isPrefab = prefab;
            if (!prefab) roots.Add(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            loading--;
            foreach (var mb in copy.GetComponentsInChildren<MonoBehaviour>(false)) if (copy.activeInHierarchy) pendingAwake.Add(mb);
            FlushAwake();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { activeSelfFlag = src.activeSelfFlag };
            map[src] = dst;
            var t = dst.transform;
            t.localPosition = src.transform.localPosition;
            t.localScale = src.transform.localScale;
            t.localEulerAngles = src.transform.localEulerAngles;
            t.sizeDelta = src.transform.sizeDelta;
            t.pivot = src.transform.pivot;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.gameObject = dst;
                dst.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.DeclaringType.Namespace == "UnityEngine") continue;
                    if (f.FieldType.IsSubclassOf(typeof(Delegate)) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                    // A UI event's listeners added at run time stay with their own object, as in Unity.
                    if (typeof(Events.UnityEvent).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value;
            var type = value.GetType();
            if (type.IsArray && value is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(Remap(arr.GetValue(i), map), i);
                return na;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in list) nl.Add(Remap(item, map));
                return nl;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute)) && !(value is string) && !(value is Delegate))
            {
                var copy = Activator.CreateInstance(type);
                map[value] = copy;
                CopyFields(value, copy, type, map);
                return copy;
            }
            return value;
        }

        static void FlushAwake()
        {
            if (loading > 0) return;
            var list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var mb in list) if (mb.gameObject.activeInHierarchy) Awake(mb);
        }

        // ---- Scene loading ----

        /// <summary>
        /// Builds T on a new object the way a scene holds it: every serialized reference (public or
        /// [SerializeField], also in [Serializable] classes) holds a child object of its type. The
        /// setup, run before any Awake, sets what the scene holds as data (list rows, tween targets).
        /// </summary>
        public static T Load<T>(string name = null, Action<T> setup = null, Transform parent = null) where T : Component
        {
            loading++;
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null) go.transform.SetParent(parent, false);
            var c = go.AddComponent<T>();
            Fill(c, new List<Component> { c }, 0);
            setup?.Invoke(c);
            loading--;
            FlushAwake();
            return c;
        }

        /// <summary>Builds a prefab as Load does, out of the scene (it never wakes), and lets Resources.Load find it.</summary>
        public static T Prefab<T>(string path, Action<T> setup = null) where T : Component
        {
            bool was = buildingPrefab;
            buildingPrefab = true;
            var c = Load(path.Substring(path.LastIndexOf('/') + 1), setup);
            buildingPrefab = was;
            if (path.Contains('/')) Resources.prefabs[path] = c.gameObject;
            return c;
        }

        static void Fill(object target, List<Component> path, int depth)
        {
            var owner = path[path.Count - 1];
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    var ft = f.FieldType;
                    var current = f.GetValue(target);
                    if (ft == typeof(GameObject))
                    {
                        // An unset GameObject field always gets a new, empty child named after the
                        // field, whereas a Unity scene keeps whatever was assigned, null included.
                        if (current == null) f.SetValue(target, Child(owner, f.Name).gameObject);
                    }
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        if (current != null || ft.IsAbstract || ft.ContainsGenericParameters) continue;
                        // A field whose exact type is already on the path down from the loaded
                        // component gets the nearest such component instead of a new child, so a
                        // reference back to an owner points at that owner rather than being built
                        // again.
                        var up = path.LastOrDefault(p => p.GetType() == ft);
                        if (up != null) { f.SetValue(target, up); continue; }
                        // Past depth 8 a component field stays null, so a chain of ever-new types
                        // ends there instead of growing without bound.
                        if (depth > 8) continue;
                        var child = Child(owner, f.Name);
                        var comp = child.gameObject.AddComponent(ft);
                        f.SetValue(target, comp);
                        if (comp is MonoBehaviour) Fill(comp, path.Concat(new[] { comp }).ToList(), depth + 1);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (current == null) f.SetValue(target, Activator.CreateInstance(ft));
                    }
                    else if (ft.IsArray)
                    {
                        if (current == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute)) && ft != typeof(string) && !typeof(Delegate).IsAssignableFrom(ft))
                    {
                        if (current == null) { current = Activator.CreateInstance(ft); f.SetValue(target, current); }
                        if (depth <= 8) Fill(current, path, depth + 1);
                    }
                }
            }
        }

        static Transform Child(Component owner, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }
    }
}
