// Stand-in for the FairyGUI UI library, headless (no drawing): the object tree - GObject,
// GComponent, GRoot, Stage, the display-object placeholders, relations and scroll panes.
using System;
using System.Collections.Generic;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Only Size exists here, whereas FairyGUI's RelationType also has many values for positions,
    /// widths and heights.
    /// </summary>
    public enum RelationType { Size }

    public class GObject : EventDispatcher
    {
        public string name = "";
        public string id = "";
        public object data;
        public bool draggable;
        public string tooltips;

        internal GComponent _parent;
        internal PackageItem packageItem;
        internal bool _disposed;
        float _width = 100, _height = 100, _alpha = 1;
        DisplayObject _displayObject;
        List<GObject> _sizeFollowers;

        public GComponent parent => _parent;
        public bool isDisposed => _disposed;
        public string resourceURL => packageItem == null ? null : "ui://" + packageItem.owner.id + packageItem.id;
        internal override EventDispatcher BubbleParent => _parent;

        public bool onStage
        {
            get
            {
                GObject o = this;
                while (o._parent != null) o = o._parent;
                return o is GRoot;
            }
        }

        public bool visible { get; set; } = true;
        public bool touchable { get; set; } = true;
        public bool enabled { get; set; } = true;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public float rotation { get; set; }
        public float x { get; set; }
        public float y { get; set; }
        public Vector2 xy { get => new Vector2(x, y); set => SetXY(value.x, value.y); }
        public Vector3 position { get => new Vector3(x, y, 0); set => SetXY(value.x, value.y); }

        public void SetXY(float xv, float yv)
        {
            x = xv;
            y = yv;
        }

        public float width { get => _width; set => SetSize(value, _height); }
        public float height { get => _height; set => SetSize(_width, value); }
        public Vector2 size { get => new Vector2(_width, _height); set => SetSize(value.x, value.y); }

        public void SetSize(float w, float h)
        {
            float dw = w - _width, dh = h - _height;
            if (dw == 0 && dh == 0) return;
            _width = w;
            _height = h;
            if (_sizeFollowers == null) return;
            foreach (var f in _sizeFollowers.ToArray())
                if (!f._disposed) f.SetSize(f._width + dw, f._height + dh);
        }

        public float scaleX { get; set; } = 1;
        public float scaleY { get; set; } = 1;
        public Vector2 scale
        {
            get => new Vector2(scaleX, scaleY);
            set
            {
                scaleX = value.x;
                scaleY = value.y;
            }
        }

        public virtual string text { get => null; set { } }
        public virtual string icon { get => null; set { } }

        public DisplayObject displayObject => _displayObject ??= NewDisplayObject();
        internal virtual DisplayObject NewDisplayObject() => new DisplayObject(this);

        public GButton asButton => this as GButton;
        public GTextField asTextField => this as GTextField;
        public GMovieClip asMovieClip => this as GMovieClip;

        public EventListener onClick => Listener("onClick");
        public EventListener onRightClick => Listener("onRightClick");
        public EventListener onTouchBegin => Listener("onTouchBegin");
        public EventListener onRollOver => Listener("onRollOver");
        public EventListener onRollOut => Listener("onRollOut");
        public EventListener onKeyDown => Listener("onKeyDown");
        public EventListener onDrop => Listener("onDrop");
        public EventListener onDragStart => Listener("onDragStart");
        public EventListener onRemovedFromStage => Listener("onRemovedFromStage");

        // Size relation: this object's size follows the target's size changes.
        public void AddRelation(GObject target, RelationType relationType)
        {
            if (target == null || target == this) return;
            target._sizeFollowers ??= new List<GObject>();
            if (!target._sizeFollowers.Contains(this)) target._sizeFollowers.Add(this);
        }

        public void Center()
        {
            GObject r = _parent ?? (GObject)GRoot.inst;
            SetXY((int)((r.width - _width) / 2), (int)((r.height - _height) / 2));
        }

        public void MakeFullScreen() => SetSize(GRoot.inst.width, GRoot.inst.height);

        // No scaling or rotation is modelled: local and global differ by the sum of the positions.

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            for (var o = this; o != null; o = o._parent) pt -= new Vector2(o.x, o.y);
            return pt;
        }

        public GTweener TweenFade(float endValue, float duration) =>
            GTween.To(_alpha, endValue, duration).SetTarget(this, TweenPropType.Alpha);

        /// <summary>
        /// The GameObject that cachedTransform may have made is not destroyed here, whereas
        /// FairyGUI disposes the display object along with the GObject.
        /// </summary>
        public virtual void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _parent?.RemoveChild(this);
            GTween.KillTweens(this);
        }

    }

    public class GComponent : GObject
    {
        internal readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<Transition> _transitions = new List<Transition>();
        ScrollPane _scrollPane;
        public bool opaque = true;

        public int numChildren => _children.Count;
        public Container container => (Container)displayObject;
        internal override DisplayObject NewDisplayObject() => new Container(this);
        /// <summary>
        /// Any component gets a scroll pane on first access here, whereas in FairyGUI scrollPane is
        /// null unless the component was set up to scroll.
        /// </summary>
        public ScrollPane scrollPane => _scrollPane ??= new ScrollPane(this);
        public float viewWidth => width;

        public GObject GetChildAt(int index)
        {
            if (index < 0 || index >= _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"FairyGUI: '{name}' ({GetType().Name}) has no child at index {index} ({_children.Count} children)");
            return _children[index];
        }

        public GObject GetChild(string childName)
        {
            foreach (var c in _children)
                if (c.name == childName) return c;
            return null;
        }

        public GObject[] GetChildren() => _children.ToArray();
        public int GetChildIndex(GObject child) => _children.IndexOf(child);

        public GObject AddChild(GObject child) => AddChildAt(child, _children.Count);

        public virtual GObject AddChildAt(GObject child, int index)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (child._parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child._parent?.RemoveChild(child);
            // An index out of range is clamped to the ends here, whereas FairyGUI throws for an
            // invalid child index.
            index = Mathf.Clamp(index, 0, _children.Count);
            _children.Insert(index, child);
            child._parent = this;
            return child;
        }

        public GObject RemoveChild(GObject child) => RemoveChild(child, false);

        public GObject RemoveChild(GObject child, bool dispose)
        {
            int i = _children.IndexOf(child);
            if (i >= 0) RemoveChildAt(i, dispose);
            return child;
        }

        public virtual GObject RemoveChildAt(int index, bool dispose = false)
        {
            var child = GetChildAt(index);
            bool wasOnStage = child.onStage;
            _children.RemoveAt(index);
            child._parent = null;
            if (wasOnStage) NotifyRemoved(child);
            if (dispose) child.Dispose();
            return child;
        }

        public void RemoveChildren() => RemoveChildren(0, -1, false);

        public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
        {
            if (endIndex < 0 || endIndex >= _children.Count) endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; i++) RemoveChildAt(beginIndex, dispose);
        }

        static void NotifyRemoved(GObject obj)
        {
            obj.Dispatch("onRemovedFromStage", null);
            if (obj is GComponent c)
                foreach (var child in c._children.ToArray()) NotifyRemoved(child);
        }

        public void SetChildIndex(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old < 0) throw new ArgumentException("FairyGUI: not a child of this container");
            _children.RemoveAt(old);
            _children.Insert(Mathf.Clamp(index, 0, _children.Count), child);
        }

        public bool IsAncestorOf(GObject obj)
        {
            if (obj == null) return false;
            for (var p = obj._parent; p != null; p = p._parent)
                if (p == this) return true;
            return false;
        }

        public Controller GetControllerAt(int index)
        {
            if (index < 0 || index >= _controllers.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"FairyGUI: '{name}' ({GetType().Name}) has no controller at index {index}");
            return _controllers[index];
        }

        public Controller GetController(string controllerName) => _controllers.Find(c => c.name == controllerName);

        public Transition GetTransitionAt(int index)
        {
            if (index < 0 || index >= _transitions.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"FairyGUI: '{name}' ({GetType().Name}) has no transition at index {index}");
            return _transitions[index];
        }

        // Called by the package builder once the children, controllers and transitions exist;
        // the generated UI_* classes override it to bind them. The XML argument is always null.
        public virtual void ConstructFromXML(XML xml) { }

        // Called once per frame while the component is on stage and visible.
        protected virtual void OnUpdate() { }
        internal void CallUpdate() => OnUpdate();

        // Hook for the subclasses that look up named children after construction.
        internal virtual void AfterConstruct() { }

        public override void Dispose()
        {
            if (_disposed) return;
            foreach (var t in _transitions) t.Stop(false, false);
            base.Dispose();
            foreach (var c in _children.ToArray()) c.Dispose();
        }
    }

    public class GRoot : GComponent
    {
        static GRoot s_Inst;
        GObject _tooltip;

        public static GRoot inst
        {
            get
            {
                if (s_Inst == null)
                {
                    s_Inst = new GRoot { name = "GRoot" };
                    s_Inst.SetSize(Screen.width, Screen.height);
                    FrameClock.Ensure();
                }
                return s_Inst;
            }
        }

        public float soundVolume { get; set; } = 1;
        public GObject touchTarget { get; internal set; }

        public void ShowTooltipsWin(GObject tooltipWin)
        {
            HideTooltips();
            if (tooltipWin == null) return;
            _tooltip = tooltipWin;
            var pt = Stage.inst.touchPosition;
            // The window is shown at once, at a fixed offset from the pointer, whereas FairyGUI
            // waits a short delay and moves the window back inside the screen.
            tooltipWin.SetXY(pt.x + 10, pt.y + 20);
            AddChild(tooltipWin);
        }

        // Shows UIConfig.tooltipsWin with the given text (used when hovering an object with tooltips).
        public void ShowTooltips(string msg)
        {
            if (string.IsNullOrEmpty(UIConfig.tooltipsWin)) return;
            var win = UIPackage.CreateObjectFromURL(UIConfig.tooltipsWin);
            if (win == null) return;
            win.text = msg;
            ShowTooltipsWin(win);
        }

        public void HideTooltips()
        {
            if (_tooltip == null) return;
            if (_tooltip._parent != null) _tooltip._parent.RemoveChild(_tooltip);
            _tooltip = null;
        }
    }

    public class Stage : EventDispatcher
    {
        static Stage s_Inst;
        public static Stage inst => s_Inst ??= new Stage();

        // The object under the pointer, set by the host (UIHost); null over the scene. It stays
        // set while a click is handled, even if a handler hides or removes the object.
        internal static GObject s_Hover;

        public static bool isTouchOnUI => s_Hover != null;

        // Input.mousePosition in UI coordinates (origin at the top left).
        public Vector2 touchPosition
        {
            get
            {
                var m = Input.mousePosition;
                return new Vector2(m.x, Screen.height - m.y);
            }
        }

        public EventListener onClick => Listener("onClick");
        public EventListener onRightClick => Listener("onRightClick");
        public EventListener onKeyDown => Listener("onKeyDown");
        public EventListener onTouchBegin => Listener("onTouchBegin");

        // No audio output.
        public void PlayOneShotSound(AudioClip clip, float volumeScale) { }
    }

    public class DisplayObject
    {
        readonly GObject _owner;
        GameObject _gameObject;

        internal DisplayObject(GObject owner) => _owner = owner;

        // A GameObject is made only when asked for (nothing is drawn through it).
        public Transform cachedTransform => (_gameObject ??= new GameObject("GObject:" + _owner.name)).transform;
    }

    public class Container : DisplayObject
    {
        internal Container(GObject owner) : base(owner) { }
    }

    public class RichTextField : Container
    {
        internal RichTextField(GObject owner) : base(owner) { }
    }

    // Scrolling without layout: the content width is the right edge of the furthest child.
    public class ScrollPane
    {
        readonly GComponent _owner;
        float _posX;

        internal ScrollPane(GComponent owner) => _owner = owner;

        public bool pageMode { get; set; }
        public float viewWidth => _owner.width;

        public float contentWidth
        {
            get
            {
                float w = 0;
                foreach (var c in _owner._children) w = Math.Max(w, c.x + c.width);
                return w;
            }
        }

        public float posX { get => _posX; set => _posX = Mathf.Clamp(value, 0, Math.Max(0, contentWidth - viewWidth)); }

        float Step => pageMode ? viewWidth : 25;
        /// <summary>
        /// The animation argument is ignored and the position jumps at once, whereas FairyGUI can
        /// tween the scroll when it is true.
        /// </summary>
        public void ScrollLeft(float ratio = 1, bool animation = false) => posX -= Step * ratio;
        public void ScrollRight(float ratio = 1, bool animation = false) => posX += Step * ratio;
    }
}
