// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour): called members only, run by the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string mName;
        public virtual string name { get { return mName; } set { mName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aDead = !a, bDead = !b;
            if (aDead || bDead) return aDead && bDead;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add(obj);
        }
        /// <summary>
        /// The delay t is ignored here, so the object goes at the end of the current frame, unlike
        /// Unity, which waits t seconds first.
        /// </summary>
        public static void Destroy(Object obj, float t) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        /// <summary>
        /// This stub's body is empty, whereas Unity keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static Object Instantiate(Object original) { return Engine.Copy(original, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Copy(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Copy(original, parent); }
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.AllComponents().OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isPrefab;
        public RectTransform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            isPrefab = Engine.buildingPrefab;
            if (!isPrefab) Engine.roots.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && !isPrefab && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.Type) == null) AddComponent(r.Type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeSelfFlag) return;
            list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public RectTransform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        /// <summary>
        /// Each component here holds its own tag, whereas in Unity Component.tag reads and writes
        /// the one tag of its GameObject.
        /// </summary>
        public string tag = "Untagged";
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// The worldPositionStays argument is ignored, so localPosition stays as it was and the
        /// world position moves with the new parent, whereas Unity with true recomputes the local
        /// values to keep the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isPrefab) Engine.roots.Add(gameObject);
            if (was != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !was);
        }

        List<Transform> Siblings { get { return parentT != null ? parentT.children : null; } }
        /// <summary>
        /// A root object reports index 0 here, and setting its index does nothing, whereas Unity
        /// orders the scene's root objects too.
        /// </summary>
        public int GetSiblingIndex() { return Siblings != null ? Siblings.IndexOf(this) : 0; }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 position
        {
            // The world position here is only the sum of the local positions, so parent scale and
            // rotation are left out, unlike Unity, which applies both.
            get { return parentT != null ? parentT.position + localPosition : localPosition; }
            set { localPosition = parentT != null ? value - parentT.position : value; }
        }
        /// <summary>
        /// This gives the local angles, whereas Unity's eulerAngles is the world rotation.
        /// </summary>
        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
        /// <summary>The local y axis after the z rotation (the UI only turns about z).</summary>
        public Vector3 up
        {
            get
            {
                float r = localEulerAngles.z * Mathf.Deg2Rad;
                return new Vector3(-Mathf.Sin(r), Mathf.Cos(r), 0);
            }
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The anchors default to (0, 0) here, whereas a new Unity RectTransform has both anchors
        /// at (0.5, 0.5).
        /// </summary>
        public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        /// <summary>
        /// The rect's size here is always sizeDelta, whereas in Unity stretched anchors add the
        /// parent's size between the anchors to it.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (gameObject.activeInHierarchy && this is MonoBehaviour mb && mb.awoken)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal bool done;
        internal Coroutine waitFor;
        internal float resumeAt = -1;
        internal int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (waitFor != null) return waitFor.done;
                if (resumeAt >= 0) return Time.time >= resumeAt - 1e-4f;
                return Engine.frameCount >= resumeFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield, entering nested routines at once.</summary>
        internal void Step()
        {
            waitFor = null;
            resumeAt = -1;
            while (!done)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine c) { if (c.done) continue; waitFor = c; return; }
                if (y is WaitForSeconds w) { resumeAt = Time.time + w.seconds; return; }
                resumeFrame = Engine.frameCount + 1;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Run((IEnumerator)m.Invoke(this, null), methodName);
        }
        Coroutine Run(IEnumerator routine, string methodName)
        {
            var c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            c.Step();
            if (c.done) coroutines.Remove(c);
            return c;
        }

        /// <summary>Stops the coroutines started by name, as Unity does; an enumerator stops the one running it.</summary>
        public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Stop(c => c.stack.Contains(routine)); }
        public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
        public void StopAllCoroutines() { Stop(c => true); }
        void Stop(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.Where(c => match(c))) c.done = true;
            coroutines.RemoveAll(match);
        }

        /// <summary>
        /// The call runs as a coroutine here, so StopCoroutine and StopAllCoroutines cancel it,
        /// whereas in Unity only CancelInvoke does.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time));
        }
        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
        public static void print(object message) { Debug.Log(message); }
    }
}
