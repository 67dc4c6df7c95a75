// Stand-in for UnityEngine.Events: UnityEvent and UnityAction (listeners called in order).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase : IInstantiateCopy
    {
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        // a listener bound to an object of the copied hierarchy is bound to its copy
        object IInstantiateCopy.CopyForInstantiate(Func<object, object> remap)
        {
            // Unlike Unity, whose Instantiate leaves out listeners added with AddListener, this
            // stub gives the copy every listener.
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in m_Listeners)
            {
                object target = d.Target;
                object mapped = target is Object ? remap(target) : target;
                copy.m_Listeners.Add(ReferenceEquals(mapped, target) ? d : Delegate.CreateDelegate(d.GetType(), mapped, d.Method));
            }
            return copy;
        }

        internal IEnumerable<Delegate> Snapshot() { return m_Listeners.ToList(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        /// <summary>
        /// List.Remove drops only the first match, while Unity's RemoveListener drops every
        /// matching listener.
        /// </summary>
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
