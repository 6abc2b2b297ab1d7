// Stand-in for the FairyGUI UI library, headless (no drawing): the host side - what the typed
// commands (click, rclick, hover, drag, key, ui) do to the UI. Not part of FairyGUI's API.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace FairyGUI
{
    public static class UIHost
    {
        // A choice named by a path ending in a number under a combo box, slider or progress bar.
        sealed class ChoiceTarget : GObject
        {
            internal GObject owner;
            internal string choice;
        }

        static GObject s_Focus;

        // Path from GRoot, '/'-separated. A name segment matches the first visible child of that
        // name, else the first child of that name; a number is a child index (for a GList, the item
        // at that index). A number as the last segment under a GComboBox names the item index to
        // choose, under a GSlider or GProgressBar the value to set: Click applies it (see Click).
        public static GObject Find(string path)
        {
            GObject cur = GRoot.inst;
            var parts = (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                var seg = parts[i];
                bool isNumber = double.TryParse(seg, NumberStyles.Float, CultureInfo.InvariantCulture, out var number);
                if (isNumber && (cur is GComboBox || cur is GSlider || cur is GProgressBar))
                    return i == parts.Length - 1 ? new ChoiceTarget { owner = cur, choice = seg, name = seg } : null;
                if (!(cur is GComponent com)) return null;
                GObject next = null;
                if (isNumber && int.TryParse(seg, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
                    next = index >= 0 && index < com.numChildren ? com.GetChildAt(index) : null;
                else
                {
                    foreach (var c in com._children)
                        if (c.name == seg && c.visible) { next = c; break; }
                    next ??= com.GetChild(seg);
                }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        // Rolls over the target if it is not the hovered object, then onTouchBegin (Stage capture
        // listeners first, then bubbling from the target up to the Stage), then onClick (button 0)
        // or onRightClick (button 1) bubbling up to Stage.onClick / onRightClick; on the way a
        // Check button toggles, a Radio button selects (both fire onChanged) and a GList item is
        // selected and reported through onClickItem / onRightClickItem (data = the item). The
        // clicked object becomes the focus for KeyDown. If the target or an ancestor is hidden,
        // disabled or not touchable, the click lands on the parent of the outermost such object
        // (or on the bare stage), with a warning.
        // A target found by a path ending in a number (see Find): under a GComboBox it selects
        // that item index (selectedIndex, then onChanged); under a GSlider it sets the value and
        // fires onChanged; under a GProgressBar it sets the value (it has no onChanged).
        public static void Click(GObject target, int button = 0)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (target is ChoiceTarget choice)
            {
                Choose(choice, button);
                return;
            }
            if (!target.onStage) throw new InvalidOperationException($"FairyGUI: '{target.name}' is not on stage");
            var hit = HitObject(target);
            if (hit != target)
                UnityEngine.Debug.LogWarning($"click: '{target.name}' cannot be touched (hidden, disabled or not touchable); the click lands on {(hit == null ? "the stage" : "'" + hit.name + "'")}");
            if (hit == null)
            {
                ClickStage(button);
                return;
            }
            Hover(hit);
            s_Focus = hit;
            var input = NewInput(button);
            hit.Bubble("onTouchBegin", 0, input, hit, Stage.inst);
            if (!hit.isDisposed) DispatchClick(hit, button, input);
        }

        // A click on nothing but the scene: Stage.isTouchOnUI is false, Stage.onTouchBegin then
        // Stage.onClick / onRightClick fire with the Stage as the initiator.
        public static void ClickStage(int button)
        {
            Hover(null);
            s_Focus = null;
            var input = NewInput(button);
            var stage = Stage.inst;
            stage.Bubble("onTouchBegin", 0, input, stage);
            if (button == 0) stage.Bubble("onClick", null, input, stage);
            else if (button == 1) stage.Bubble("onRightClick", null, input, stage);
        }

        // Moves the pointer onto the target (null: off the UI): onRollOut on the objects left
        // (innermost first), onRollOver on the objects entered (outermost first); roll events do not
        // bubble. Sets GRoot.touchTarget; objects with tooltips show UIConfig.tooltipsWin.
        public static void Hover(GObject target)
        {
            if (target is ChoiceTarget c) target = c.owner;
            if (target != null && target.onStage) target = HitObject(target);
            else target = null;
            var prev = Stage.s_Hover;
            Stage.s_Hover = target;
            GRoot.inst.touchTarget = target;
            if (prev == target) return;
            var oldChain = Chain(prev);
            var newChain = Chain(target);
            foreach (var o in oldChain)
            {
                if (newChain.Contains(o)) continue;
                if (!string.IsNullOrEmpty(o.tooltips)) GRoot.inst.HideTooltips();
                o.Dispatch("onRollOut", null);
            }
            for (int i = newChain.Count - 1; i >= 0; i--)
            {
                var o = newChain[i];
                if (oldChain.Contains(o)) continue;
                o.Dispatch("onRollOver", null);
                if (!string.IsNullOrEmpty(o.tooltips)) GRoot.inst.ShowTooltips(o.tooltips);
            }
        }

        // onTouchBegin, then onDragStart on `from` (data = touch id 0). If a handler called
        // DragDropManager.inst.StartDrag, the pointer moves to `to` and onDrop goes to `to` or the
        // nearest ancestor listening to it, with data = the drag's source data.
        public static void Drag(GObject from, GObject to)
        {
            if (from == null) throw new ArgumentNullException(nameof(from));
            var dd = DragDropManager.inst;
            dd.Cancel();
            Hover(from);
            var input = NewInput(0);
            from.Bubble("onTouchBegin", 0, input, from, Stage.inst);
            from.Dispatch("onDragStart", 0, input);
            if (!dd._started) return;
            var data = dd._sourceData;
            dd.Cancel();
            if (to == null) return;
            Hover(to);
            for (var o = to; o != null; o = o.parent)
            {
                var l = o.PeekListener("onDrop");
                if (l != null && !l.isEmpty)
                {
                    o.Dispatch("onDrop", data, input, to);
                    break;
                }
            }
        }

        // onKeyDown bubbling from the focused object (the last clicked one) up to Stage.onKeyDown,
        // or Stage.onKeyDown alone when nothing has the focus. The typed key command also presses
        // the key in UnityEngine.Input for the code that polls it.
        public static void KeyDown(KeyCode key, bool ctrl, bool shift, bool alt)
        {
            var input = new InputEvent { keyCode = key, ctrl = ctrl, shift = shift, alt = alt, position = Stage.inst.touchPosition };
            var focus = s_Focus != null && !s_Focus.isDisposed && s_Focus.onStage ? s_Focus : null;
            if (focus != null) focus.Bubble("onKeyDown", null, input, focus, Stage.inst);
            else Stage.inst.Bubble("onKeyDown", null, input, Stage.inst);
        }

        // The visible UI tree, one line per visible object, two spaces per depth: [index] for a list
        // item, type, name, "text", value=v/max, selectedIndex=i, selected, controller=page...,
        // enabled=false.
        public static string Dump()
        {
            var sb = new StringBuilder();
            DumpNode(sb, GRoot.inst, 0);
            return sb.ToString();
        }

        internal static void DispatchClick(GObject target, int button, InputEvent input = null)
        {
            input ??= NewInput(button);
            if (button == 0) target.Bubble("onClick", null, input, target, Stage.inst);
            else if (button == 1) target.Bubble("onRightClick", null, input, target, Stage.inst);
        }

        static void Choose(ChoiceTarget c, int button)
        {
            Hover(c.owner);
            s_Focus = c.owner;
            switch (c.owner)
            {
                case GComboBox combo:
                    int index = int.Parse(c.choice, CultureInfo.InvariantCulture);
                    if (index < 0 || index >= combo.items.Length)
                        throw new ArgumentOutOfRangeException(nameof(c.choice), $"FairyGUI: '{combo.name}' has {combo.items.Length} items, no index {index}");
                    combo.selectedIndex = index;
                    combo.onChanged.Call();
                    break;
                case GSlider slider:
                    slider.value = Math.Max(slider.min, Math.Min(slider.max, double.Parse(c.choice, CultureInfo.InvariantCulture)));
                    slider.onChanged.Call();
                    break;
                case GProgressBar bar:
                    bar.value = double.Parse(c.choice, CultureInfo.InvariantCulture);
                    break;
            }
        }

        static InputEvent NewInput(int button) => new InputEvent
        {
            button = button,
            position = Stage.inst.touchPosition,
            ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl),
            shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift),
            alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt),
        };

        // The object a touch at the target reaches: the target, or the parent of its outermost
        // hidden / disabled / untouchable ancestor; null when that is GRoot (the bare stage).
        static GObject HitObject(GObject target)
        {
            GObject blocker = null;
            for (var o = target; o != null && !(o is GRoot); o = o.parent)
                if (!o.visible || !o.touchable || !o.enabled) blocker = o;
            var hit = blocker == null ? target : blocker.parent;
            return hit is GRoot ? null : hit;
        }

        static List<GObject> Chain(GObject o)
        {
            var list = new List<GObject>();
            for (; o != null && !(o is GRoot); o = o.parent) list.Add(o);
            return list;
        }

        // Hidden objects are left out, and so are the unnamed (n<index>) images, graphs and groups
        // that only decorate.
        static void DumpNode(StringBuilder sb, GObject o, int depth)
        {
            if (!o.visible) return;
            if ((o is GImage || o is GGraph || o is GGroup) && Regex.IsMatch(o.name ?? "", @"^n\d+$")) return;
            sb.Append(' ', depth * 2);
            if (o.parent is GList owner) sb.Append('[').Append(owner.GetChildIndex(o)).Append("] ");
            sb.Append(o.GetType().Name);
            if (!string.IsNullOrEmpty(o.name)) sb.Append(' ').Append(o.name);
            string text = o switch
            {
                GButton b => b.shownTitle,
                GLabel l => l.shownTitle,
                GTextField t => t.shownText,
                GComboBox c => c.text,
                _ => null,
            };
            if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "")).Append('"');
            if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(o.icon)) sb.Append(" icon=").Append(o.icon);
            if (o is GProgressBar bar) sb.Append(" value=").Append(Num(bar.value)).Append('/').Append(Num(bar.max));
            if (o is GSlider slider) sb.Append(" value=").Append(Num(slider.value)).Append('/').Append(Num(slider.max));
            if (o is GList list) sb.Append(" selectedIndex=").Append(list.selectedIndex);
            if (o is GComboBox combo) sb.Append(" selectedIndex=").Append(combo.selectedIndex);
            if (o is GButton button && button.selected) sb.Append(" selected");
            if (o is GComponent com)
                foreach (var c in com._controllers) sb.Append(' ').Append(c.name).Append('=').Append(c.selectedPage);
            if (!o.enabled) sb.Append(" enabled=false");
            sb.Append('\n');
            if (o is GComponent parent)
                foreach (var child in parent._children) DumpNode(sb, child, depth + 1);
        }

        static string Num(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
