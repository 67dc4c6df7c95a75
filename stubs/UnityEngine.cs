// Stand-in for UnityEngine's object model and player loop: Object, GameObject, Component, Transform, MonoBehaviour, coroutines, Time, Input, Debug, Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model and player loop in plain .NET. Objects register themselves in
    /// static lists, and PlayerLoop.Frame drives one frame in a fixed order: time and input first,
    /// then queued actions, Start, Update, coroutines, Invoke, frame listeners, LateUpdate,
    /// end-of-frame coroutines, and last the destroys that are due. Lifecycle keeps each
    /// behaviour's Awake, Start and OnEnable state and finds callbacks by reflection. Time and
    /// Input change only when Frame runs, so key, mouse and touch input set between frames takes
    /// effect in the next one. PlayerLoop.Reset destroys every object and clears the queues along
    /// with the Time, Input, Random, Screen and Application state.
    /// </summary>
    public class Object
    {
        static int s_NextId = 1;
        internal int m_InstanceID;
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        string m_Name;

        public Object()
        {
            m_InstanceID = s_NextId++;
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name ?? ""; }
        internal virtual void SetNameInternal(string value) { m_Name = value; }

        public int GetInstanceID() { return m_InstanceID; }

        // a field-by-field copy with its own identity (Instantiate of an asset)
        internal Object CloneObject()
        {
            Object o = (Object)MemberwiseClone();
            o.m_InstanceID = s_NextId++;
            o.m_Destroyed = false;
            o.m_DestroyPending = false;
            return o;
        }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull && yNull) return true;
            if (xNull || yNull) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive(this);
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiation.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiation.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiation.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiation.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiation.Clone(original, parent, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Instantiation.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiation.Clone(original, parent, false, null, null);
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c) go = c.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in PlayerLoop.FindObjects(type, false)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_Building;
        string m_GoName;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            m_GoName = name;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            PlayerLoop.RegisterGameObject(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (typeof(Transform).IsAssignableFrom(t)) continue;
                    AddComponent(t);
                }
            }
        }

        // used by Instantiate: a bare object with the given kind of Transform, not yet in the world's lists
        internal GameObject(string name, bool rectTransform, bool building)
        {
            m_GoName = name;
            m_Building = building;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            PlayerLoop.RegisterGameObject(this);
        }

        internal override string GetNameInternal() { return m_GoName ?? ""; }
        internal override void SetNameInternal(string value) { m_GoName = value; }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag is a plain string comparison. Unity
        /// instead rejects a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_Building) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            Lifecycle.ChangeHierarchy(m_Transform, () => m_ActiveSelf = value);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                throw new InvalidOperationException("Cannot add a Transform component");
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && !typeof(Transform).IsAssignableFrom(req) && GetComponent(req) == null) AddComponent(req);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b) Lifecycle.OnAdded(b);
            return c;
        }

        internal void AddComponentRaw(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (Transform t in m_Transform.WalkSubtree(includeInactive))
            {
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            foreach (Transform t in m_Transform.WalkSubtree(includeInactive))
                list.AddRange(t.m_GameObject.GetComponents(type));
            return list.ToArray();
        }

        // ---- static find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string first = name, rest = null;
            int slash = name.IndexOf('/');
            if (name.StartsWith("/"))
            {
                name = name.Substring(1);
                slash = name.IndexOf('/');
                first = slash < 0 ? name : name.Substring(0, slash);
                rest = slash < 0 ? null : name.Substring(slash + 1);
                foreach (GameObject go in PlayerLoop.AllGameObjects())
                {
                    if (go.transform.parent != null || go.name != first || !go.activeInHierarchy) continue;
                    if (rest == null) return go;
                    Transform t = go.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            if (slash >= 0)
            {
                // a path "a/b": the last part is the object, the rest its ancestors
                int last = name.LastIndexOf('/');
                string leaf = name.Substring(last + 1);
                string[] parents = name.Substring(0, last).Split('/');
                foreach (GameObject go in PlayerLoop.AllGameObjects())
                {
                    if (go.name != leaf || !go.activeInHierarchy) continue;
                    Transform p = go.transform.parent;
                    bool ok = true;
                    for (int i = parents.Length - 1; i >= 0; i--)
                    {
                        if (p == null || p.name != parents[i]) { ok = false; break; }
                        p = p.parent;
                    }
                    if (ok) return go;
                }
                return null;
            }
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

        internal override string GetNameInternal() { return m_GameObject != null ? m_GameObject.name : base.GetNameInternal(); }
        internal override void SetNameInternal(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetNameInternal(value); }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected internal Transform() { }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this) throw new InvalidOperationException("Cannot make a Transform its own ancestor");
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ls = lossyScale;
            Lifecycle.ChangeHierarchy(this, () =>
            {
                if (m_Parent != null) m_Parent.m_Children.Remove(this);
                m_Parent = p;
                if (p != null) p.m_Children.Add(this);
            });
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(SafeDiv(ls.x, ps.x), SafeDiv(ls.y, ps.y), SafeDiv(ls.z, ps.z));
                position = wp;
            }
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                {
                    if (c.name == part) { next = c; break; }
                }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> WalkSubtree(bool includeInactive)
        {
            if (!includeInactive && !m_GameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (Transform c in m_Children.ToList())
            {
                foreach (Transform t in c.WalkSubtree(includeInactive)) yield return t;
            }
        }

        internal IEnumerable<Transform> WalkAll()
        {
            yield return this;
            foreach (Transform c in m_Children.ToList())
            {
                foreach (Transform t in c.WalkAll()) yield return t;
            }
        }

        // ---- spatial ----
        static float SafeDiv(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
            set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromToRotation(Vector3.right, value); } }
        /// <summary>
        /// up and forward have no setters in this stub. Unity's Transform lets both be assigned to
        /// turn the object.
        /// </summary>
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 f = from.normalized, t = to.normalized;
            float dot = Mathf.Clamp(f.x * t.x + f.y * t.y + f.z * t.z, -1f, 1f);
            Vector3 axis = new Vector3(f.y * t.z - f.z * t.y, f.z * t.x - f.x * t.z, f.x * t.y - f.y * t.x);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (dot > 0f) return Quaternion.identity;
                axis = Math.Abs(f.z) < 0.9f ? Vector3.forward : Vector3.up;
            }
            return Quaternion.AngleAxis((float)Math.Acos(dot) * Mathf.Rad2Deg, axis);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(SafeDiv(local.x, s.x), SafeDiv(local.y, s.y), SafeDiv(local.z, s.z));
        }

        internal virtual void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // anchors are kept at one point: the anchored position is the local position's x, y
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                Lifecycle.SetEnabled(this, value);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    // ---------------------------------------------------------------------------------------------
    // MonoBehaviour, coroutines, Invoke

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo mi = Lifecycle.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (mi == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object r = mi.Invoke(this, value == null ? null : new[] { value });
            if (r is IEnumerator e) return Coroutines.Start(this, e, methodName);
            return null;
        }

        public void StopCoroutine(string methodName) { Coroutines.StopByName(this, methodName); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.StopByRoutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
        public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal float m_WaitUntil;
        internal int m_LastStepFrame = -1;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;

        public bool isDone { get { return m_IsDone; } }

        protected internal void SetDone() { m_IsDone = true; }

        // marks it done on the next PlayerLoop.Frame
        protected internal void SetDoneNextFrame()
        {
            PlayerLoop.NextFrame(SetDone);
        }
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Name = name, m_Root = routine };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null || co.m_Done) return;
            co.m_Done = true;
            s_All.Remove(co);
        }

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in s_All.Where(c => c.m_Owner == (object)owner && c.m_Name == name).ToList()) Stop(co);
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_All.Where(c => c.m_Owner == (object)owner && c.m_Root == routine).ToList()) Stop(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_All.Where(c => c.m_Owner == (object)owner).ToList()) Stop(co);
        }

        // true when the coroutine may go on
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Waiting;
            if (w == null) return !endOfFrame;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil - 1e-6f;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is IEnumerator e) return !e.MoveNext();
            return true;
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in s_All.ToList())
            {
                if (co.m_Done) continue;
                if (!Object.IsAlive(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy) { Stop(co); continue; }
                if (co.m_LastStepFrame == Time.frameCount && !(endOfFrame && co.m_Waiting is WaitForEndOfFrame)) continue;
                if (!Ready(co, endOfFrame)) continue;
                Step(co);
            }
        }

        static void Step(Coroutine co)
        {
            co.m_LastStepFrame = Time.frameCount;
            co.m_Waiting = null;
            while (!co.m_Done && co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                co.m_Waiting = y;
                return;
            }
            co.m_Done = true;
            s_All.Remove(co);
        }
    }

    static class Invokes
    {
        class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Entry> s_List = new List<Entry>();

        internal static void Clear() { s_List.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (Lifecycle.FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_List.Add(new Entry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_List)
            {
                if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            }
            s_List.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_List.Any(e => !e.cancelled && e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in s_List.OrderBy(x => x.due).ToList())
            {
                if (e.cancelled) continue;
                if (!Object.IsAlive(e.owner)) { e.cancelled = true; continue; }
                if (Time.time < e.due - 1e-6f) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else e.cancelled = true;
                if (e.repeat > 0f && !e.owner.isActiveAndEnabled) continue;
                Lifecycle.Call(e.owner, e.method);
            }
            s_List.RemoveAll(x => x.cancelled);
        }
    }

    // ---------------------------------------------------------------------------------------------
    // Lifecycle: Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy

    static class Lifecycle
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly ConditionalWeakTable<Behaviour, State> s_States = new ConditionalWeakTable<Behaviour, State>();

        internal class State
        {
            public bool awoken;
            public bool started;
            public bool startQueued;
            public bool enabledCalled;
        }

        internal static State Of(Behaviour b) { return s_States.GetValue(b, _ => new State()); }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo mi = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition);
                if (mi != null) break;
            }
            s_Methods[key] = mi;
            return mi;
        }

        internal static object Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo mi = FindMethod(b.GetType(), name, args.Length);
            if (mi == null) return null;
            try
            {
                return mi.Invoke(b, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        internal static bool Has(Behaviour b, string name, int paramCount = 0)
        {
            return FindMethod(b.GetType(), name, paramCount) != null;
        }

        static void Awake(Behaviour b)
        {
            State s = Of(b);
            if (s.awoken) return;
            s.awoken = true;
            if (b is MonoBehaviour) Call(b, "Awake");
            if (!s.startQueued && b is MonoBehaviour)
            {
                s.startQueued = true;
                PlayerLoop.QueueStart(b);
            }
        }

        static void Enable(Behaviour b)
        {
            State s = Of(b);
            if (s.enabledCalled) return;
            s.enabledCalled = true;
            if (b is MonoBehaviour) Call(b, "OnEnable");
        }

        static void Disable(Behaviour b)
        {
            State s = Of(b);
            if (!s.enabledCalled) return;
            s.enabledCalled = false;
            if (b is MonoBehaviour) Call(b, "OnDisable");
        }

        // a behaviour just added (or instantiated) on an object
        internal static void OnAdded(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (!go.activeInHierarchy) return;
            Awake(b);
            if (b.m_Enabled && !b.m_Destroyed && go.activeInHierarchy) Enable(b);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            b.m_Enabled = value;
            if (b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (value)
            {
                Awake(b);
                if (b.m_Enabled) Enable(b);
            }
            else Disable(b);
        }

        // changes something that may change which objects are active in hierarchy, then runs the callbacks
        internal static void ChangeHierarchy(Transform root, Action change)
        {
            List<Transform> subtree = root.WalkAll().ToList();
            Dictionary<GameObject, bool> before = subtree.ToDictionary(t => t.m_GameObject, t => t.m_GameObject.activeInHierarchy);
            change();
            foreach (Transform t in subtree)
            {
                GameObject go = t.m_GameObject;
                if (go.m_Destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == before[go]) continue;
                if (now) Activated(go);
                else Deactivated(go);
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
            {
                if (!(c is Behaviour b) || b.m_Destroyed) continue;
                if (!go.activeInHierarchy) return;
                Awake(b);
                if (b.m_Enabled && !b.m_Destroyed && go.activeInHierarchy) Enable(b);
            }
        }

        static void Deactivated(GameObject go)
        {
            foreach (Component c in go.m_Components.ToList())
            {
                if (c is Behaviour b && !b.m_Destroyed) Disable(b);
            }
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
        }

        internal static void DestroyBehaviour(Behaviour b)
        {
            State s = Of(b);
            Disable(b);
            if (b is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                if (s.awoken) Call(b, "OnDestroy");
            }
        }

        internal static void RunStart(Behaviour b)
        {
            State s = Of(b);
            if (s.started) return;
            s.started = true;
            MethodInfo mi = FindMethod(b.GetType(), "Start", 0);
            if (mi == null) return;
            object r;
            try
            {
                r = mi.Invoke(b, null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return;
            }
            if (r is IEnumerator e && b is MonoBehaviour mb) Coroutines.Start(mb, e, null);
        }

        internal static bool IsStarted(Behaviour b) { return Of(b).started; }
    }

    // ---------------------------------------------------------------------------------------------
    // The player loop

    public static class PlayerLoop
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static readonly List<(Object obj, float due)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<Action> s_NextFrame = new List<Action>();
        static readonly List<Action> s_ResetHooks = new List<Action>();

        // tweens, Addressables, Spine and other stand-ins listen here; called once per frame after coroutines and Invoke
        public static event Action<float> OnFrame;

        public static bool IsPlaying { get; set; } = true;

        // stand-ins register what they must clear on Reset
        public static void AddResetHook(Action reset)
        {
            if (!s_ResetHooks.Contains(reset)) s_ResetHooks.Add(reset);
        }

        internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_GameObjects.Where(g => !g.m_Destroyed && !g.m_Building).ToList();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (includeInactive || go.activeInHierarchy) yield return go;
                }
            }
            else
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (Component c in go.m_Components.ToList())
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                    }
                }
            }
        }

        internal static void QueueStart(Behaviour b) { s_StartQueue.Add(b); }

        internal static void NextFrame(Action a) { s_NextFrame.Add(a); }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj.m_DestroyPending && t > 0f) return;
            obj.m_DestroyPending = true;
            s_DestroyQueue.Add((obj, Time.time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                List<Transform> subtree = go.transform.WalkAll().ToList();
                // children first, like Unity
                for (int i = subtree.Count - 1; i >= 0; i--)
                {
                    GameObject g = subtree[i].m_GameObject;
                    bool wasActive = g.activeInHierarchy;
                    foreach (Component c in g.m_Components.ToList())
                    {
                        if (c is Behaviour b && !c.m_Destroyed)
                        {
                            if (wasActive) Lifecycle.DestroyBehaviour(b);
                            else if (b is MonoBehaviour mb) Invokes.Cancel(mb, null);
                        }
                    }
                }
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                foreach (Transform st in subtree)
                {
                    GameObject g = st.m_GameObject;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                    s_GameObjects.Remove(g);
                }
            }
            else if (obj is Transform tr)
            {
                DestroyNow(tr.m_GameObject);
            }
            else if (obj is Component comp)
            {
                if (comp is Behaviour b && comp.m_GameObject != null && comp.m_GameObject.activeInHierarchy) Lifecycle.DestroyBehaviour(b);
                else if (comp is MonoBehaviour mb) Invokes.Cancel(mb, null);
                comp.m_Destroyed = true;
                comp.m_GameObject?.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void RunDestroys()
        {
            float now = Time.time;
            List<(Object obj, float due)> due = s_DestroyQueue.Where(d => d.due <= now + 1e-6f).ToList();
            s_DestroyQueue.RemoveAll(d => d.due <= now + 1e-6f);
            foreach (var d in due) DestroyNow(d.obj);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100 && s_StartQueue.Count > 0; guard++)
            {
                List<Behaviour> ready = s_StartQueue.Where(b => b.m_Destroyed || b.isActiveAndEnabled).ToList();
                if (ready.Count == 0) break;
                s_StartQueue.RemoveAll(b => ready.Contains(b));
                foreach (Behaviour b in ready)
                {
                    if (b.m_Destroyed || !b.isActiveAndEnabled) continue;
                    Lifecycle.RunStart(b);
                }
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_GameObjects.ToList())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed) list.Add(mb);
                }
            }
            return list;
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Destroyed || !mb.isActiveAndEnabled || !Lifecycle.IsStarted(mb)) continue;
                if (Lifecycle.Has(mb, method)) Lifecycle.Call(mb, method);
            }
        }

        // advances the world by one frame of the given length
        public static void Frame(float seconds)
        {
            Input.BeginFrame();
            Time.Advance(seconds);

            List<Action> next = s_NextFrame.ToList();
            s_NextFrame.Clear();
            foreach (Action a in next) Guarded(a);

            RunStarts();
            CallAll("Update");
            Coroutines.Resume(false);
            Invokes.Run();
            if (OnFrame != null)
            {
                float dt = Time.deltaTime;
                foreach (Action<float> h in OnFrame.GetInvocationList()) Guarded(() => h(dt));
            }
            CallAll("LateUpdate");
            Coroutines.Resume(true);
            RunDestroys();
            Input.EndFrame();
        }

        // an exception is logged and the frame goes on, as in Unity
        static void Guarded(Action a)
        {
            try
            {
                a();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        // OnApplicationPause(bool) on every active behaviour
        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (Lifecycle.Has(mb, "OnApplicationPause", 1)) Lifecycle.Call(mb, "OnApplicationPause", pause);
            }
        }

        // destroys every object and clears all state so that a fresh scene can be built
        public static void Reset()
        {
            // OnDestroy may make new objects: repeat, then drop what is left
            for (int guard = 0; guard < 10 && s_GameObjects.Count > 0; guard++)
            {
                foreach (GameObject go in s_GameObjects.ToList())
                {
                    if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
                }
            }
            foreach (GameObject go in s_GameObjects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_StartQueue.Clear();
            s_DestroyQueue.Clear();
            s_NextFrame.Clear();
            Coroutines.s_All.Clear();
            Invokes.Clear();
            Time.ResetState();
            Input.ResetState();
            Random.ResetState();
            Screen.ResetState();
            Application.ResetState();
            IsPlaying = true;
            OnFrame = null;
            foreach (Action a in s_ResetHooks.ToList()) a();
        }
    }

    // ---------------------------------------------------------------------------------------------
    // Time, Input

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// realtimeSinceStartup here is the sum of the unscaled seconds passed to PlayerLoop.Frame,
        /// not wall-clock time as in Unity. So it stands still between frames and does not reflect
        /// how long a frame really takes.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        static double s_Time, s_Unscaled;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            s_Time += deltaTime;
            s_Unscaled += seconds;
            time = (float)s_Time;
            realtimeSinceStartup = (float)s_Unscaled;
        }

        internal static void ResetState()
        {
            s_Time = 0;
            s_Unscaled = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly List<KeyCode> s_PendingDown = new List<KeyCode>();
        static readonly List<KeyCode> s_PendingRelease = new List<KeyCode>();
        static readonly bool[] s_Mouse = new bool[3];
        static readonly bool[] s_MouseDown = new bool[3];
        static readonly bool[] s_MouseUp = new bool[3];
        static readonly List<(int button, bool down, Vector3 pos)> s_PendingMouse = new List<(int, bool, Vector3)>();
        static Touch[] s_Touches = new Touch[0];
        static Touch[] s_PendingTouches;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }

        // a key press in the next frame (down and held that frame, up the frame after)
        public static void SetKeyDown(KeyCode key) { s_PendingDown.Add(key); }

        // a mouse button state and pointer position for the next frame; a change of state gives Down/Up that frame
        public static void SetMouse(int button, bool down, Vector3 pos) { s_PendingMouse.Add((button, down, pos)); }

        // the touches on screen from the next frame on (none: an empty call)
        public static void SetTouches(params Touch[] touches) { s_PendingTouches = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            foreach (KeyCode k in s_PendingRelease)
            {
                s_Held.Remove(k);
                s_Up.Add(k);
            }
            s_PendingRelease.Clear();
            foreach (KeyCode k in s_PendingDown)
            {
                s_Down.Add(k);
                s_Held.Add(k);
                s_PendingRelease.Add(k);
            }
            s_PendingDown.Clear();
            foreach (var m in s_PendingMouse)
            {
                mousePosition = m.pos;
                if (m.down && !s_Mouse[m.button]) { s_Mouse[m.button] = true; s_MouseDown[m.button] = true; }
                else if (!m.down && s_Mouse[m.button]) { s_Mouse[m.button] = false; s_MouseUp[m.button] = true; }
            }
            s_PendingMouse.Clear();
            if (s_PendingTouches != null)
            {
                s_Touches = s_PendingTouches;
                s_PendingTouches = null;
            }
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            Array.Clear(s_MouseDown, 0, 3);
            Array.Clear(s_MouseUp, 0, 3);
        }

        internal static void ResetState()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_PendingDown.Clear();
            s_PendingRelease.Clear();
            Array.Clear(s_Mouse, 0, 3);
            Array.Clear(s_MouseDown, 0, 3);
            Array.Clear(s_MouseUp, 0, 3);
            s_PendingMouse.Clear();
            s_Touches = new Touch[0];
            s_PendingTouches = null;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    // ---------------------------------------------------------------------------------------------
    // Debug, Application, Screen, SystemInfo

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message?.ToString() ?? "Null"); }
        /// <summary>
        /// LogWarning and LogError write the same plain console line as Log here. Unity records
        /// each of them with its own log type, so warnings and errors show apart from ordinary
        /// messages.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogException(Exception exception) { Log(exception.ToString()); }
    }

    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

    public static class Application
    {
        public static bool isPlaying { get { return PlayerLoop.IsPlaying; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// runInBackground and targetFrameRate are only stored here, and nothing in this stub reads
        /// them. Unity uses them to keep the player running without focus and to pace its frames,
        /// while here frames come only from PlayerLoop.Frame.
        /// </summary>
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// dataPath here is the directory of the running .NET application. In Unity it points to
        /// the game's data folder inside the build.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from an environment variable, or else a fixed folder under the
                // local application-data directory, and it is created on each read. Unity derives
                // persistentDataPath from the company and product names instead.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorbeLor");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only English, Japanese and Korean are recognised here, and every other UI
                // culture gives Unknown. Unity's SystemLanguage has members for many more
                // languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // no browser here: the address that would open is written out
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }

        /// <summary>
        /// Quit only clears PlayerLoop.IsPlaying in this stub, so the process keeps running and
        /// frames can still be stepped. In a Unity player, Quit shuts the application down.
        /// </summary>
        public static void Quit() { PlayerLoop.IsPlaying = false; }

        internal static void ResetState()
        {
            runInBackground = false;
            targetFrameRate = -1;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// width and height start at fixed values rather than the real display size that Unity
        /// reports. They change only through SetResolution or a reset.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // the example/tests may set the screen size that cameras map to
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored here. Unity's SetResolution also applies the
            // requested fullscreen mode.
            Screen.width = width;
            Screen.height = height;
        }

        internal static void ResetState()
        {
            width = 1080;
            height = 1920;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // The identifier here is a lowercase hex SHA-1 of the machine name and user name,
                // so it changes with the signed-in user. Unity derives it from device or hardware
                // identifiers.
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
