// Stand-in for Unity's engine (headless, no Unity): UnityEvent / UnityAction (listeners called in
// the order they were added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only runtime listeners exist here: unlike Unity's UnityEvent, there is no public way to
    /// remove listeners, and no persistent calls set in the Inspector are stored or invoked.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null) m_Listeners.Add(call);
        }

        protected void Remove(Delegate call)
        {
            int i = m_Listeners.LastIndexOf(call);
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        protected Delegate[] Calls => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls) call(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Calls) call(arg0, arg1, arg2);
        }
    }
}
