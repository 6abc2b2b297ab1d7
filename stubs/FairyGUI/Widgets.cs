// Stand-in for the FairyGUI UI library, headless (no drawing): the widget types, controllers and
// transitions.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Headless widget types, controllers and transitions: a button or label keeps its title in a
    /// "title" child when it has one, a list builds its items from a pool and turns their clicks
    /// into item clicks and selection, and a transition fires its hook labels as the frame clock
    /// advances, with nothing drawn or animated.
    /// </summary>
    public enum ButtonMode { Common, Check, Radio }
    public enum ListSelectionMode { Single, Multiple, MultipleSingleClick, None }
    public delegate void ListItemRenderer(int index, GObject item);
    public delegate void PlayCompleteCallback();

    // Title and icon of buttons and labels: the children named "title" and "icon" when the
    // component has them, else a text field of its own that is not a child.
    internal sealed class TitleParts
    {
        readonly GComponent _owner;
        GTextField _own;
        string _icon;

        internal TitleParts(GComponent owner) => _owner = owner;

        GObject TitleObject => _owner.GetChild("title");

        internal GTextField TextField
        {
            get
            {
                switch (TitleObject)
                {
                    case GTextField t: return t;
                    case GLabel l: return l.GetTextField();
                    case GButton b: return b.GetTextField();
                    default: return _own ??= new GTextField { name = "title" };
                }
            }
        }

        internal string title
        {
            get => TextField.text;
            set => TextField.text = value;
        }

        internal string shownTitle => TextField.shownText;

        internal string icon
        {
            get => _owner.GetChild("icon") is GObject i ? i.icon : _icon;
            set
            {
                if (_owner.GetChild("icon") is GObject i) i.icon = value;
                else _icon = value;
            }
        }
    }

    public class GButton : GComponent
    {
        readonly TitleParts _parts;
        bool _selected;
        Controller _buttonController;

        public GButton() => _parts = new TitleParts(this);

        public ButtonMode mode { get; set; }
        public bool changeStateOnClick { get; set; } = true;
        public EventListener onChanged => Listener("onChanged");

        public string title { get => _parts.title; set => _parts.title = value; }
        public override string text { get => title; set => title = value; }
        public override string icon { get => _parts.icon; set => _parts.icon = value; }
        public GTextField GetTextField() => _parts.TextField;
        internal string shownTitle => _parts.shownTitle;

        // Common buttons cannot be selected, as in FairyGUI; setting it fires no event. A button
        // tied to a controller page selects that page when it becomes selected.
        public bool selected
        {
            get => _selected;
            set
            {
                if (mode == ButtonMode.Common || _selected == value) return;
                SetState(value);
                if (value && relatedController != null) relatedController.selectedIndex = relatedPage;
            }
        }

        internal Controller relatedController;
        internal int relatedPage;

        internal void SetState(bool value)
        {
            if (mode == ButtonMode.Common) return;
            _selected = value;
            if (_buttonController == null) return;
            var page = value ? "down" : "up";
            if (_buttonController.HasPage(page)) _buttonController.selectedPage = page;
        }

        internal override void AfterConstruct() => _buttonController = GetController("button");

        // Down effect is visual only; clickCall also runs a click (bubbling onClick).
        // A click made by code: the button changes its state as a user click would; onClick is
        // dispatched only with clickCall.
        public void FireClick(bool downEffect, bool clickCall = false)
        {
            if (clickCall) UIHost.DispatchClick(this, 0);
            else ChangeStateOnClick();
        }

        internal override void OnBubble(EventContext context)
        {
            if (context.type == "onClick") ChangeStateOnClick();
            base.OnBubble(context);
        }

        void ChangeStateOnClick()
        {
            if (!changeStateOnClick) return;
            if (mode == ButtonMode.Check)
            {
                selected = !_selected;
                onChanged.Call();
            }
            else if (mode == ButtonMode.Radio && !_selected)
            {
                selected = true;
                onChanged.Call();
            }
            else if (mode == ButtonMode.Common && relatedController != null)
                relatedController.selectedIndex = relatedPage;
        }
    }

    public class GLabel : GComponent
    {
        readonly TitleParts _parts;

        public GLabel() => _parts = new TitleParts(this);

        public string title { get => _parts.title; set => _parts.title = value; }
        public override string text { get => title; set => title = value; }
        public override string icon { get => _parts.icon; set => _parts.icon = value; }
        public GTextField GetTextField() => _parts.TextField;
        internal string shownTitle => _parts.shownTitle;
    }

    public class GTextField : GObject
    {
        string _text = "";
        string _shown = "";
        internal int _typed = -1;

        public Dictionary<string, string> templateVars { get; set; }

        // The text as set, with any {name=default} placeholders kept.
        public override string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                _shown = Parse(_text);
            }
        }

        // What would be shown: placeholders replaced once a variable is set (after FlushVars).
        internal string shownText => _typed >= 0 && _typed < _shown.Length ? _shown.Substring(0, _typed) : _shown;

        public GTextField SetVar(string varName, string value)
        {
            templateVars ??= new Dictionary<string, string>();
            templateVars[varName] = value;
            return this;
        }

        public void FlushVars() => _shown = Parse(_text);

        string Parse(string s)
        {
            if (templateVars == null || s.IndexOf('{') < 0) return s;
            var sb = new StringBuilder();
            int pos = 0;
            while (pos < s.Length)
            {
                int open = s.IndexOf('{', pos);
                int close = open < 0 ? -1 : s.IndexOf('}', open + 1);
                if (close < 0)
                {
                    sb.Append(s, pos, s.Length - pos);
                    break;
                }
                sb.Append(s, pos, open - pos);
                var body = s.Substring(open + 1, close - open - 1);
                int eq = body.IndexOf('=');
                var key = eq < 0 ? body : body.Substring(0, eq);
                if (templateVars.TryGetValue(key, out var v)) sb.Append(v);
                else if (eq >= 0) sb.Append(body, eq + 1, body.Length - eq - 1);
                else sb.Append(s, open, close - open + 1);
                pos = close + 1;
            }
            return sb.ToString();
        }
    }

    public class GRichTextField : GTextField
    {
        internal override DisplayObject NewDisplayObject() => new RichTextField(this);
    }

    public class GList : GComponent
    {
        readonly GObjectPool _pool = new GObjectPool(null);

        public string defaultItem;
        public ListItemRenderer itemRenderer;
        public ListSelectionMode selectionMode { get; set; }
        public EventListener onClickItem => Listener("onClickItem");
        public EventListener onRightClickItem => Listener("onRightClickItem");

        // Items come from the list's pool of its default item (a plain button when it has none).
        public int numItems
        {
            get => numChildren;
            set
            {
                if (value < 0) value = 0;
                while (numChildren > value) _pool.ReturnObject(RemoveChildAt(numChildren - 1));
                while (numChildren < value)
                    AddChild(string.IsNullOrEmpty(defaultItem) ? new GButton() : _pool.GetObject(defaultItem) ?? new GButton());
                if (itemRenderer != null)
                    for (int i = 0; i < value; i++) itemRenderer(i, _children[i]);
            }
        }

        public override GObject AddChildAt(GObject child, int index)
        {
            bool isNew = child._parent != this;
            base.AddChildAt(child, index);
            if (!isNew) return child;
            if (child is GButton b)
            {
                b.selected = false;
                b.changeStateOnClick = false;
            }
            // An item's clicks and right clicks, whoever calls them, are the list's item clicks.
            child.onClick.Add(ClickItem);
            child.onRightClick.Add(ClickItem);
            return child;
        }

        public override GObject RemoveChildAt(int index, bool dispose = false)
        {
            var child = base.RemoveChildAt(index, dispose);
            child.onClick.Remove(ClickItem);
            child.onRightClick.Remove(ClickItem);
            return child;
        }

        public int selectedIndex
        {
            get
            {
                for (int i = 0; i < _children.Count; i++)
                    if (_children[i] is GButton b && b.selected) return i;
                return -1;
            }
            set
            {
                ClearSelection();
                if (value >= 0 && value < _children.Count) AddSelection(value, false);
            }
        }

        public void AddSelection(int index, bool scrollItToView)
        {
            if (selectionMode == ListSelectionMode.None || index < 0 || index >= _children.Count) return;
            if (selectionMode == ListSelectionMode.Single) ClearSelection();
            if (_children[index] is GButton b) b.selected = true;
        }

        public void ClearSelection()
        {
            foreach (var c in _children)
                if (c is GButton b) b.selected = false;
        }

        // Fits the height to the first itemCount items stacked (no layout is modelled).
        public void ResizeToFit(int itemCount)
        {
            float h = 0;
            for (int i = 0; i < Math.Min(itemCount, _children.Count); i++) h += _children[i].height;
            height = h;
        }

        void ClickItem(EventContext context)
        {
            var item = (GObject)context.sender;
            if (item is GButton b && selectionMode != ListSelectionMode.None)
            {
                if (selectionMode == ListSelectionMode.MultipleSingleClick) b.selected = !b.selected;
                else if (!b.selected)
                {
                    ClearSelection();
                    b.selected = true;
                }
            }
            var type = context.type == "onRightClick" ? "onRightClickItem" : "onClickItem";
            PeekListener(type)?.Invoke(new EventContext { type = type, data = item, inputEvent = context.inputEvent, initiator = context.initiator }, false);
        }
    }

    public class GComboBox : GComponent
    {
        string[] _items = new string[0];
        int _selectedIndex = -1;
        string _text = "";

        public string[] values { get; set; }
        public EventListener onChanged => Listener("onChanged");
        public override string text { get => _text; set => _text = value ?? ""; }

        public string[] items
        {
            get => _items;
            set
            {
                _items = value ?? new string[0];
                if (_items.Length == 0) _selectedIndex = -1;
                else if (_selectedIndex >= _items.Length) _selectedIndex = _items.Length - 1;
                else if (_selectedIndex < 0) _selectedIndex = 0;
                _text = _selectedIndex >= 0 ? _items[_selectedIndex] : "";
            }
        }

        // Setting it fires no event (only a choice by the user does).
        public int selectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                _text = value >= 0 && value < _items.Length ? _items[value] : "";
            }
        }

        public string value
        {
            get => values != null && _selectedIndex >= 0 && _selectedIndex < values.Length ? values[_selectedIndex] : null;
            set => selectedIndex = values == null ? -1 : Array.IndexOf(values, value);
        }
    }

    public class GProgressBar : GComponent
    {
        public double min { get; set; }
        public double max { get; set; } = 100;
        public double value { get; set; }

        public GTweener TweenValue(double newValue, float duration) =>
            GTween.To((float)value, (float)newValue, duration).SetTarget(this, TweenPropType.Progress);
    }

    public class GSlider : GComponent
    {
        public double min { get; set; }
        public double max { get; set; } = 100;
        public double value { get; set; }
        public EventListener onChanged => Listener("onChanged");
    }

    public class GScrollBar : GComponent { }
    public class GGroup : GObject { }

    public class GGraph : GObject { }

    public class GImage : GObject
    {
        public float fillAmount { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }

    public class GLoader : GObject
    {
        public string url { get; set; }
        public override string icon { get => url; set => url = value; }
    }

    public class GMovieClip : GObject
    {
        public bool playing { get; set; } = true;
        public int frame { get; set; }
        public float timeScale { get; set; } = 1;
    }

    public class Controller : EventDispatcher
    {
        readonly List<string> _pageNames = new List<string>();
        int _selectedIndex;

        internal Controller(GComponent owner, string controllerName, IEnumerable<string> pageNames)
        {
            parent = owner;
            name = controllerName;
            _pageNames.AddRange(pageNames);
            _selectedIndex = _pageNames.Count > 0 ? 0 : -1;
        }

        public string name { get; set; }
        public GComponent parent { get; }
        public int pageCount => _pageNames.Count;
        public EventListener onChanged => Listener("onChanged");

        public int selectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (_selectedIndex == value) return;
                SetSelectedIndex(value);
                onChanged.Call();
            }
        }

        // Same as setting selectedIndex, without the onChanged event.
        public void SetSelectedIndex(int value)
        {
            if (value < -1 || value >= _pageNames.Count)
                throw new ArgumentOutOfRangeException(nameof(value), $"FairyGUI: controller '{name}' of '{parent?.name}' has {_pageNames.Count} pages, no index {value}");
            if (_selectedIndex == value) return;
            _selectedIndex = value;
            foreach (var b in _buttons) b.SetState(b.relatedPage == value);
        }

        // Buttons whose selection follows a page of this controller (radio groups).
        internal readonly List<GButton> _buttons = new List<GButton>();

        // An unknown page name selects page 0.
        public string selectedPage
        {
            get => _selectedIndex >= 0 ? _pageNames[_selectedIndex] : null;
            set => selectedIndex = Math.Max(0, _pageNames.IndexOf(value));
        }

        internal bool HasPage(string pageName) => _pageNames.Contains(pageName);
    }

    // A timeline of a duration with hook labels at times; nothing is animated. It advances with
    // the frame clock (unscaled time x timeScale) and completes on a later frame.
    public class Transition
    {
        readonly Dictionary<string, float> _labels = new Dictionary<string, float>();
        readonly Dictionary<string, TransitionHook> _hooks = new Dictionary<string, TransitionHook>();
        readonly HashSet<string> _fired = new HashSet<string>();
        PlayCompleteCallback _onComplete;
        bool _reversed;
        float _elapsed;

        internal Transition(GComponent owner, string transitionName, float duration, IDictionary<string, float> labels)
        {
            this.owner = owner;
            name = transitionName;
            this.duration = duration;
            foreach (var kv in labels) _labels[kv.Key] = kv.Value;
        }

        public string name { get; set; }
        public GComponent owner { get; }
        public float duration { get; }
        public bool playing { get; private set; }
        public float timeScale { get; set; } = 1;

        public void SetHook(string label, TransitionHook callback)
        {
            if (callback == null) _hooks.Remove(label);
            else _hooks[label] = callback;
        }

        public void Play() => Start(false, null);
        public void Play(PlayCompleteCallback onComplete) => Start(false, onComplete);
        public void PlayReverse() => Start(true, null);
        public void PlayReverse(PlayCompleteCallback onComplete) => Start(true, onComplete);

        // Stops and applies the end: remaining hooks fire, the callback does not run.
        public void Stop() => Stop(true, false);

        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!playing) return;
            playing = false;
            FrameClock.s_Transitions.Remove(this);
            if (setToComplete) FireHooks(float.MaxValue);
            var cb = _onComplete;
            _onComplete = null;
            if (processCallback) cb?.Invoke();
        }

        void Start(bool reversed, PlayCompleteCallback onComplete)
        {
            if (playing) Stop(true, true);
            FrameClock.Ensure();
            _reversed = reversed;
            _onComplete = onComplete;
            _elapsed = 0;
            _fired.Clear();
            playing = true;
            FrameClock.s_Transitions.Add(this);
            FireHooks(0);
        }

        internal void Advance(float dt)
        {
            if (!playing) return;
            if (owner != null && owner.isDisposed)
            {
                Stop(false, false);
                return;
            }
            _elapsed += dt * timeScale;
            FireHooks(_elapsed);
            if (playing && _elapsed >= duration) Stop(true, true);
        }

        void FireHooks(float upTo)
        {
            var due = new List<KeyValuePair<string, float>>();
            foreach (var kv in _labels)
            {
                float at = _reversed ? duration - kv.Value : kv.Value;
                if (at <= upTo && !_fired.Contains(kv.Key)) due.Add(new KeyValuePair<string, float>(kv.Key, at));
            }
            due.Sort((a, b) => a.Value.CompareTo(b.Value));
            foreach (var kv in due)
            {
                _fired.Add(kv.Key);
                if (_hooks.TryGetValue(kv.Key, out var hook)) hook();
            }
        }
    }
}
