// Stand-in for the FairyGUI UI library, headless (no drawing): the frame clock (driven by
// UnityEngine.PlayerLoop.OnFrame), Timers, tweens, the typing effect, object pools and drag and drop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void TimerCallback(object param);
    public delegate void GTweenCallback();
    public delegate void GTweenCallback1(GTweener tweener);

    // Once per frame: Timers, tweens and transitions advance by the unscaled frame time (FairyGUI's
    // clocks ignore Time.timeScale), GRoot follows the screen size, and every visible component on
    // stage gets OnUpdate.
    internal static class FrameClock
    {
        static bool s_Hooked;
        internal static readonly List<Transition> s_Transitions = new List<Transition>();

        internal static void Ensure()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            PlayerLoop.OnFrame += Tick;
        }

        static void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            Timers.inst.Advance(dt);
            GTween.Advance();
            foreach (var t in s_Transitions.ToArray()) Guard(() => t.Advance(dt));
            var root = GRoot.inst;
            if (root.width != Screen.width || root.height != Screen.height) root.SetSize(Screen.width, Screen.height);
            UpdateTree(root);
        }

        static void UpdateTree(GComponent com)
        {
            if (!com.visible || com.isDisposed) return;
            Guard(com.CallUpdate);
            foreach (var c in com._children.ToArray())
                if (c is GComponent cc && cc._parent == com) UpdateTree(cc);
        }

        // An exception in one callback is logged and does not stop the others of the frame.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Timers
    {
        sealed class Entry
        {
            internal float interval, elapsed;
            internal int repeat;
            internal TimerCallback callback;
            internal object param;
            internal bool removed;
        }

        static Timers s_Inst;
        public static Timers inst
        {
            get
            {
                if (s_Inst == null)
                {
                    s_Inst = new Timers();
                    FrameClock.Ensure();
                }
                return s_Inst;
            }
        }

        readonly List<Entry> _entries = new List<Entry>();
        readonly List<IEnumerator> _routines = new List<IEnumerator>();

        // repeat 0 = forever; an interval of 0 fires on each following frame. Adding a callback
        // already there replaces its settings.
        public void Add(float interval, int repeat, TimerCallback callback) => Add(interval, repeat, callback, null);

        public void Add(float interval, int repeat, TimerCallback callback, object callbackParam)
        {
            if (callback == null) return;
            var e = Find(callback);
            if (e == null)
            {
                e = new Entry { callback = callback };
                _entries.Add(e);
            }
            e.interval = interval;
            e.repeat = repeat;
            e.param = callbackParam;
            e.elapsed = 0;
        }

        public bool Exists(TimerCallback callback) => Find(callback) != null;

        public void Remove(TimerCallback callback)
        {
            var e = Find(callback);
            if (e == null) return;
            e.removed = true;
            _entries.Remove(e);
        }

        // Steps the routine once per frame: `yield return null` (or any other value) waits a frame,
        // a nested IEnumerator runs to its end first.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine != null) _routines.Add(routine);
        }

        Entry Find(TimerCallback callback) => _entries.Find(x => x.callback == callback);

        internal void Advance(float dt)
        {
            foreach (var e in _entries.ToArray())
            {
                if (e.removed) continue;
                e.elapsed += dt;
                if (e.elapsed < e.interval) continue;
                e.elapsed = e.interval > 0 ? e.elapsed - e.interval : 0;
                if (e.repeat > 0 && --e.repeat == 0)
                {
                    e.removed = true;
                    _entries.Remove(e);
                }
                FrameClock.Guard(() => e.callback(e.param));
            }
            foreach (var r in _routines.ToArray())
            {
                bool alive = false;
                FrameClock.Guard(() => alive = Step(r));
                if (!alive) _routines.Remove(r);
            }
        }

        static bool Step(IEnumerator r)
        {
            if (r.Current is IEnumerator inner && Step(inner)) return true;
            return r.MoveNext();
        }
    }

    public class TweenValue
    {
        public float x, y;
        public Vector2 vec2 { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
    }

    // Interpolates with FairyGUI's default ease (quadratic out) over unscaled time.
    public class GTweener
    {
        internal readonly TweenValue start = new TweenValue(), end = new TweenValue();
        internal float duration, elapsed;
        internal bool killed;
        internal object target;
        internal TweenPropType prop;
        GTweenCallback _onComplete;
        GTweenCallback1 _onUpdate;

        public TweenValue value { get; } = new TweenValue();
        public bool completed { get; private set; }

        public GTweener OnUpdate(GTweenCallback1 callback)
        {
            _onUpdate = callback;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            _onComplete = callback;
            return this;
        }

        public GTweener SetTarget(object value) => SetTarget(value, TweenPropType.None);

        public GTweener SetTarget(object value, TweenPropType propType)
        {
            target = value;
            prop = propType;
            return this;
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete && !completed)
            {
                Set(1);
                completed = true;
                _onComplete?.Invoke();
            }
        }

        internal void Advance()
        {
            if (killed) return;
            elapsed += Time.unscaledDeltaTime;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            Set(t);
            _onUpdate?.Invoke(this);
            if (t >= 1 && !killed)
            {
                completed = true;
                killed = true;
                _onComplete?.Invoke();
            }
        }

        void Set(float t)
        {
            float e = 1 - (1 - t) * (1 - t);
            value.x = start.x + (end.x - start.x) * e;
            value.y = start.y + (end.y - start.y) * e;
            if (!(target is GObject g) || g.isDisposed) return;
            switch (prop)
            {
                case TweenPropType.X: g.x = value.x; break;
                case TweenPropType.Y: g.y = value.x; break;
                case TweenPropType.XY: g.SetXY(value.x, value.y); break;
                case TweenPropType.Alpha: g.alpha = value.x; break;
                case TweenPropType.Rotation: g.rotation = value.x; break;
                case TweenPropType.Scale: g.scale = value.vec2; break;
                case TweenPropType.Progress:
                    if (g is GProgressBar bar) bar.value = value.x;
                    break;
            }
        }
    }

    public static class GTween
    {
        static readonly List<GTweener> s_Active = new List<GTweener>();

        public static GTweener To(float startValue, float endValue, float duration)
        {
            var t = New(duration);
            t.start.x = startValue;
            t.end.x = endValue;
            t.value.x = startValue;
            return t;
        }

        public static GTweener To(Vector2 startValue, Vector2 endValue, float duration)
        {
            var t = New(duration);
            t.start.vec2 = startValue;
            t.end.vec2 = endValue;
            t.value.vec2 = startValue;
            return t;
        }

        internal static void KillTweens(object target)
        {
            foreach (var t in s_Active.ToArray())
                if (t.target == target) t.Kill(false);
        }

        static GTweener New(float duration)
        {
            FrameClock.Ensure();
            var t = new GTweener { duration = duration };
            s_Active.Add(t);
            return t;
        }

        internal static void Advance()
        {
            foreach (var t in s_Active.ToArray()) FrameClock.Guard(t.Advance);
            s_Active.RemoveAll(t => t.killed);
        }
    }

    // Reveals the text field's text one character at a time.
    public class TypingEffect
    {
        readonly GTextField _field;
        int _length;

        public TypingEffect(GTextField textField) => _field = textField;

        public void Start()
        {
            _length = 0;
            _field._typed = 0;
        }

        // One more character every `interval` seconds (unscaled); ends with the whole text shown.
        public IEnumerator Print(float interval)
        {
            float wait = 0;
            while (true)
            {
                _field._typed = -1;
                if (++_length >= _field.shownText.Length) yield break;
                _field._typed = _length;
                wait += interval;
                while (wait > 0)
                {
                    yield return null;
                    wait -= Time.unscaledDeltaTime;
                }
            }
        }
    }

    public class GObjectPool
    {
        readonly Dictionary<string, Queue<GObject>> _pool = new Dictionary<string, Queue<GObject>>();

        // The manager transform is kept only for the signature (nothing is displayed).
        public GObjectPool(Transform manager) { }

        public GObject GetObject(string url)
        {
            var pi = UIPackage.GetItemByURL(url);
            if (pi == null) return null;
            var key = "ui://" + pi.owner.id + pi.id;
            if (_pool.TryGetValue(key, out var q))
                while (q.Count > 0)
                {
                    var o = q.Dequeue();
                    if (!o.isDisposed) return o;
                }
            return UIPackage.Build(pi);
        }

        public void ReturnObject(GObject obj)
        {
            var key = obj?.resourceURL;
            if (key == null) return;
            if (!_pool.TryGetValue(key, out var q)) _pool[key] = q = new Queue<GObject>();
            if (!q.Contains(obj)) q.Enqueue(obj);
        }
    }

    // A drag started in an onDragStart handler ends when the host (UIHost.Drag) drops it: onDrop
    // on the target with EventContext.data = the source data.
    public class DragDropManager
    {
        static DragDropManager s_Inst;
        public static DragDropManager inst => s_Inst ??= new DragDropManager();

        internal bool _started;
        internal object _sourceData;

        /// <summary>
        /// Only the source data is kept here; source, icon and touchPointID are ignored and nothing
        /// follows the pointer. FairyGUI's own StartDrag shows a drag agent loading the icon and
        /// drags it with the given touch point.
        /// </summary>
        public void StartDrag(GObject source, string icon, object sourceData, int touchPointID = -1)
        {
            _started = true;
            _sourceData = sourceData;
        }

        internal void Cancel()
        {
            _started = false;
            _sourceData = null;
        }
    }
}
