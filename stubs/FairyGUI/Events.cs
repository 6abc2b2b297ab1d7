// Stand-in for the FairyGUI UI library, headless (no drawing): events - dispatchers, listeners,
// the event context and the input event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventDispatcher
    {
        Dictionary<string, EventListener> _listeners;

        internal EventListener Listener(string type)
        {
            _listeners ??= new Dictionary<string, EventListener>();
            if (!_listeners.TryGetValue(type, out var l)) _listeners[type] = l = new EventListener(this, type);
            return l;
        }

        internal EventListener PeekListener(string type) =>
            _listeners != null && _listeners.TryGetValue(type, out var l) ? l : null;

        // The parent in the bubbling chain; Stage and plain dispatchers have none.
        internal virtual EventDispatcher BubbleParent => null;

        // Calls the listeners of this dispatcher only.
        internal bool Dispatch(string type, object data, InputEvent input = null, object initiator = null)
        {
            var l = PeekListener(type);
            if (l == null) return false;
            // A new context is made for each dispatch here, whereas FairyGUI takes its contexts
            // from a pool and reuses them, so a context kept after its handler returns holds its
            // values in this stub.
            var ctx = new EventContext { type = type, data = data, inputEvent = input, initiator = initiator ?? this };
            l.Invoke(ctx, false);
            return ctx.isDefaultPrevented;
        }

        // Capture listeners of the chain from the top down, then the normal ones from this object
        // up through its parents, until one calls StopPropagation.
        internal EventContext Bubble(string type, object data, InputEvent input, object initiator, EventDispatcher top = null)
        {
            var chain = new List<EventDispatcher>();
            for (var d = this; d != null; d = d.BubbleParent) chain.Add(d);
            if (top != null) chain.Add(top);
            var ctx = new EventContext { type = type, data = data, inputEvent = input, initiator = initiator };
            for (int i = chain.Count - 1; i >= 0 && !ctx._stopped; i--)
                chain[i].PeekListener(type)?.Invoke(ctx, true);
            for (int i = 0; i < chain.Count && !ctx._stopped; i++)
            {
                chain[i].OnBubble(ctx);
                chain[i].PeekListener(type)?.Invoke(ctx, false);
            }
            return ctx;
        }

        // A hook run at each step of bubbling before the listeners (a button changing its state).
        internal virtual void OnBubble(EventContext context) { }
    }

    public class EventListener
    {
        readonly EventDispatcher _owner;
        readonly string _type;
        readonly List<Delegate> _callbacks = new List<Delegate>();
        readonly List<EventCallback1> _captures = new List<EventCallback1>();

        internal EventListener(EventDispatcher owner, string type)
        {
            _owner = owner;
            _type = type;
        }

        public string type => _type;
        public bool isEmpty => _callbacks.Count == 0 && _captures.Count == 0;

        public void Add(EventCallback0 callback) => AddDelegate(callback);
        public void Add(EventCallback1 callback) => AddDelegate(callback);
        public void Remove(EventCallback0 callback) => _callbacks.Remove(callback);
        public void Remove(EventCallback1 callback) => _callbacks.Remove(callback);

        public void AddCapture(EventCallback1 callback)
        {
            if (callback == null) return;
            _captures.Remove(callback);
            _captures.Add(callback);
        }

        public void RemoveCapture(EventCallback1 callback) => _captures.Remove(callback);

        public void Clear()
        {
            _callbacks.Clear();
            _captures.Clear();
        }

        // Calls the listeners of this object only; true when a listener called PreventDefault.
        public bool Call() => _owner.Dispatch(_type, null);
        public bool Call(object data) => _owner.Dispatch(_type, data);

        void AddDelegate(Delegate callback)
        {
            if (callback == null) return;
            _callbacks.Remove(callback);
            _callbacks.Add(callback);
        }

        internal void Invoke(EventContext context, bool capture)
        {
            context.sender = _owner;
            if (capture)
            {
                foreach (var c in _captures.ToArray()) c(context);
                return;
            }
            foreach (var d in _callbacks.ToArray())
            {
                if (d is EventCallback1 c1) c1(context);
                else ((EventCallback0)d)();
            }
        }
    }

    public class EventContext
    {
        internal bool _stopped;
        internal bool _prevented;

        public EventDispatcher sender { get; internal set; }
        public object initiator { get; internal set; }
        public InputEvent inputEvent { get; internal set; }
        public string type { get; internal set; }
        public object data { get; set; }
        public bool isDefaultPrevented => _prevented;

        public void StopPropagation() => _stopped = true;
        public void PreventDefault() => _prevented = true;
    }

    /// <summary>
    /// Only the button, key, modifier keys and position are carried; FairyGUI's InputEvent also has
    /// members such as touchId, mouseWheelDelta and isDoubleClick.
    /// </summary>
    public class InputEvent
    {
        public int button { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public bool ctrl { get; internal set; }
        public bool alt { get; internal set; }
        public bool shift { get; internal set; }
        public Vector2 position { get; internal set; }
        public float x => position.x;
        public float y => position.y;
    }
}
