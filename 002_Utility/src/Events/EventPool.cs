/*
 * Pooled, reusable events whose listener lists may change while they are being invoked. EventPool
 * keeps one pool per concrete event type, created on the first Spawn of that type. EventBase
 * stores listeners as plain delegates and clears them in its pool callbacks on spawn and despawn.
 * While an invoke runs, it queues adds and removes and applies them in order once the invoke ends.
 * Event and Event<T0> are the typed front ends for adding and invoking listeners.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Utility.Events
{
    using PoolSystem;

    public static class EventPool
    {
        private static Dictionary<Type, ISimplePool> pools = new Dictionary<Type, ISimplePool>();

        private static ISimplePool GetPool(Type eventType, bool createNew = false)
        {
            if (!createNew)
            {
                // Lookups that must not create a pool may get none back, which Despawn treats as
                // failure.
                return pools.TryGetValue(eventType);
            }
            return pools.GetOrNew(eventType, SimplePoolUtility.CreatePool);
        }

        public static bool Despawn(EventBase e)
        {
            var pool = GetPool(e.GetType());
            // False when no pool of the event's type exists, for example for an event made with
            // new of a type never spawned.
            return pool?.Despawn(e) ?? false;
        }

        public static object Spawn(Type eventType)
        {
            var pool = GetPool(eventType, true);
            // Creates the pool for the type on first use.
            return pool.Spawn();
        }

        public static TEvent Spawn<TEvent>()
        {
            return (TEvent)Spawn(typeof(TEvent));
        }
    }

    public abstract class EventBase : IDisposable, IPoolCallback
    {
        protected List<Delegate> listeners = new List<Delegate>();
        /// <summary>
        /// Adds and removes requested during an invoke, applied by PostInvoke.
        /// </summary>
        private List<Operation> queuedOps = new List<Operation>();

        /// <summary>
        /// True between PreInvoke and PostInvoke. The listener list is being enumerated then, and
        /// changing a List&lt;T&gt; during foreach throws, so changes are queued instead.
        /// </summary>
        protected bool isInvoking;

        protected EventBase() { }

        #region Listenable
        protected void _Add(Delegate listener, bool allowRepeat)
        {
            if (listener != null)
            {
                // The duplicate check looks only at the live list, so adds already queued during
                // an invoke are not counted.
                if (allowRepeat || !listeners.Contains(listener))
                {
                    if (isInvoking)
                    {
                        queuedOps.Add(new Operation(Operations.Add, listener));
                    }
                    else
                    {
                        listeners.Add(listener);
                    }
                }
            }
        }
        protected void _Remove(Delegate listener)
        {
            if (listener != null)
            {
                if (isInvoking)
                {
                    queuedOps.Add(new Operation(Operations.Remove, listener));
                }
                else
                {
                    // List.Remove drops only the first match, so a listener added twice with
                    // allowRepeat needs two removes.
                    listeners.Remove(listener);
                }
            }
        }
        #endregion

        #region Pooling
        public bool Despawn()
        {
            return EventPool.Despawn(this);
        }

        /// <summary>
        /// Clearing on both spawn and despawn means a spawned event never carries listeners from
        /// its previous user.
        /// </summary>
        protected virtual void OnSpawn() { Clear(); }
        protected virtual void OnDespawn() { Clear(); }
        void IPoolCallback.OnSpawn() { OnSpawn(); }
        void IPoolCallback.OnDespawn() { OnDespawn(); }
        #endregion

        protected virtual void PreInvoke()
        {
            isInvoking = true;
        }
        protected virtual void PostInvoke()
        {
            // Queued operations replay in the order requested, so an add followed by a remove of
            // the same listener leaves it out.
            isInvoking = false;
            if (queuedOps.Count > 0)
            {
                foreach (var op in queuedOps)
                {
                    switch (op.operation)
                    {
                        case Operations.Add:
                            listeners.Add(op.del);
                            break;
                        case Operations.Remove:
                            listeners.Remove(op.del);
                            break;
                    }
                }
                queuedOps.Clear();
            }
        }

        public virtual void Clear()
        {
            listeners.Clear();
        }

        public virtual void Dispose()
        {
            // Falls back to clearing when the event has no pool to return to.
            if (!Despawn())
            {
                Clear();
            }
        }
       

        private struct Operation
        {
            public Operations operation;
            public Delegate del;

            public Operation(Operations operation, Delegate del)
            {
                this.operation = operation;
                this.del = del;
            }
        }

        enum Operations
        {
            None,
            Add,
            Remove,
        }
    }

    public class Event: EventBase
    {
        public static Event Spawn()
        {
            return EventPool.Spawn<Event>();
        }

        /// <summary>
        /// A listener that is already present is ignored unless allowRepeat is set.
        /// </summary>
        public void Add(Action action, bool allowRepeat = false)
        {
            _Add(action, allowRepeat);
        }

        public void Remove(Action action)
        {
            _Remove(action);
        }

        public void Invoke()
        {
            PreInvoke();
            // PreInvoke lets listeners add or remove listeners, themselves included, without
            // breaking this loop; their changes apply after it.
            foreach (var listener in listeners)
            {
                (listener as Action)();
            }
            PostInvoke();
        }
    }

    public class Event<T0>: EventBase
    {
        public static Event<T0> Spawn()
        {
            return EventPool.Spawn<Event<T0>>();
        }

        /// <summary>
        /// Parameterless listeners are accepted too and simply ignore the argument.
        /// </summary>
        public void Add(Action action, bool allowRepeat = false)
        {
            _Add(action, allowRepeat);
        }
        public void Add(Action<T0> action, bool allowRepeat = false)
        {
            _Add(action, allowRepeat);
        }

        public void Remove(Action action)
        {
            _Remove(action);
        }
        /// <summary>
        /// Removal matches by delegate, so a listener must be removed through the same overload
        /// type it was added with.
        /// </summary>
        public void Remove(Action<T0> action)
        {
            _Remove(action);
        }

        public void Invoke(T0 t0)
        {
            PreInvoke();
            foreach (var listener in listeners)
            {
                // Each listener is dispatched by its delegate type.
                if (listener is Action action)
                    action();
                else if (listener is Action<T0> actionT0)
                    actionT0(t0);
            }
            PostInvoke();
        }
    }
}
