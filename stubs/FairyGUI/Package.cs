// Stand-in for the FairyGUI UI library, headless (no drawing): packages read from plain XML files
// (Resources/UI/<package>.xml), object creation, extensions, UIPanel, fonts, textures, sounds and
// the XML reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    // One item of a package: a component (with its XML definition), an image or a sound.
    public class PackageItem
    {
        internal UIPackage owner;
        internal string id, name, kind, objectType;
        internal XElement definition;
        internal object asset;
    }

    // Package file format (Resources/<path>.xml):
    // <package id="oky0ubd1" name="UIPackage_Main">
    //   <component id="xc8q6h" name="Item_Supply" type="button" mode="check">
    //     <controller name="button" pages="up,down"/>
    //     <transition name="t0" duration="0.5" hooks="TouchDisable=0,TouchEnable=0.5"/>
    //     <child type="image" name="n0"/>
    //     <child src="Item_Handful_Stack" name="Stack"/>        (nested component, by item name)
    //     <child type="list" name="List" item="Item_Handful" selection="multipleSingleClick"/>
    //     <child type="button" name="Speed_X2" mode="radio" controller="Speed" page="1"/>
    //     <child type="text" name="title" text="{count=0}"/>
    //   </component>
    //   <image id="img1" name="icon_x"/>  <sound id="snd1" name="click"/>
    // </package>
    // Component types: component, button, label, progressbar, slider, combobox, scrollbar, list.
    // Child types: those plus text, richtext, image, graph, group, loader, movieclip. Optional
    // attributes: component size="w,h", mode (button: common/check/radio); child id (default: the
    // name), text, icon, visible, xy, size, mode, value, max, item (list default item name or URL),
    // selection (single/multiple/multipleSingleClick/none), count (list items made at once),
    // controller + page (a button selecting that page of the parent's controller, and selected
    // while it is shown). Controller page names; transition duration (default 0.3 s) and hook
    // labels at times.
    public class UIPackage
    {
        static readonly Dictionary<string, UIPackage> s_ById = new Dictionary<string, UIPackage>();
        static readonly Dictionary<string, UIPackage> s_ByName = new Dictionary<string, UIPackage>();
        static Dictionary<string, string> s_Strings = new Dictionary<string, string>();

        readonly Dictionary<string, PackageItem> _byId = new Dictionary<string, PackageItem>();
        readonly Dictionary<string, PackageItem> _byName = new Dictionary<string, PackageItem>();

        public string id { get; private set; }
        public string name { get; private set; }
        internal string assetPath { get; private set; }

        public static UIPackage AddPackage(string assetPath)
        {
            foreach (var p in s_ById.Values)
                if (p.assetPath == assetPath) return p;
            var file = Path.Combine(UnityEngine.Resources.Root, assetPath + ".xml");
            if (!File.Exists(file)) throw new FileNotFoundException("FairyGUI: package not found - " + assetPath, file);
            var root = XElement.Load(file);
            var pkg = new UIPackage { id = (string)root.Attribute("id"), name = (string)root.Attribute("name"), assetPath = assetPath };
            foreach (var e in root.Elements())
            {
                var pi = new PackageItem
                {
                    owner = pkg,
                    id = (string)e.Attribute("id"),
                    name = (string)e.Attribute("name"),
                    kind = e.Name.LocalName,
                    objectType = e.Name.LocalName == "component" ? (string)e.Attribute("type") ?? "component" : e.Name.LocalName,
                    definition = e,
                };
                pkg._byId[pi.id] = pi;
                pkg._byName[pi.name] = pi;
            }
            s_ById[pkg.id] = pkg;
            s_ByName[pkg.name] = pkg;
            FrameClock.Ensure();
            return pkg;
        }

        public static UIPackage GetByName(string pkgName) => pkgName != null && s_ByName.TryGetValue(pkgName, out var p) ? p : null;

        public PackageItem GetItemByName(string itemName) => itemName != null && _byName.TryGetValue(itemName, out var pi) ? pi : null;
        internal PackageItem GetItem(string itemId) => itemId != null && _byId.TryGetValue(itemId, out var pi) ? pi : null;

        public static GObject CreateObject(string pkgName, string resName)
        {
            var pkg = GetByName(pkgName);
            var pi = pkg?.GetItemByName(resName);
            if (pi == null)
            {
                UnityEngine.Debug.LogError($"FairyGUI: resource not found - {resName} in {pkgName}");
                return null;
            }
            return Build(pi);
        }

        public static GObject CreateObjectFromURL(string url)
        {
            var pi = GetItemByURL(url);
            if (pi == null)
            {
                UnityEngine.Debug.LogError("FairyGUI: resource not found - " + url);
                return null;
            }
            return Build(pi);
        }

        // ui://<pkgId><itemId> or ui://<pkgName>/<itemName>.
        public static PackageItem GetItemByURL(string url)
        {
            if (url == null || !url.StartsWith("ui://")) return null;
            int slash = url.IndexOf('/', 5);
            if (slash >= 0) return GetByName(url.Substring(5, slash - 5))?.GetItemByName(url.Substring(slash + 1));
            foreach (var p in s_ById.Values)
                if (url.Length > 5 + p.id.Length && string.CompareOrdinal(url, 5, p.id, 0, p.id.Length) == 0)
                    return p.GetItem(url.Substring(5 + p.id.Length));
            return null;
        }

        // A blank NAudioClip for a sound, a blank NTexture for an image.
        public static object GetItemAssetByURL(string url)
        {
            var pi = GetItemByURL(url);
            if (pi == null) return null;
            if (pi.asset == null)
            {
                if (pi.kind == "sound") pi.asset = new NAudioClip(new AudioClip { name = pi.name });
                else if (pi.kind == "image") pi.asset = new NTexture();
            }
            return pi.asset;
        }

        // Translation table: <resources><string name="<item id>-<child id>">text</string>...</resources>,
        // applied to the texts of objects created afterwards.
        public static void SetStringsSource(XML source)
        {
            var table = new Dictionary<string, string>();
            if (source != null)
                foreach (var e in source.element.Elements("string"))
                {
                    var key = (string)e.Attribute("name");
                    if (key != null) table[key] = e.Value;
                }
            s_Strings = table;
        }

        internal static GObject Build(PackageItem pi)
        {
            var type = UIObjectFactory.ExtensionFor(pi) ?? TypeOf(pi.objectType);
            if (type == null) return null;
            var obj = (GObject)Activator.CreateInstance(type);
            obj.packageItem = pi;
            obj.name = pi.name;
            if (obj is GComponent com) Construct(com, pi);
            return obj;
        }

        static Type TypeOf(string objectType)
        {
            switch (objectType)
            {
                case "component": return typeof(GComponent);
                case "button": return typeof(GButton);
                case "label": return typeof(GLabel);
                case "progressbar": return typeof(GProgressBar);
                case "slider": return typeof(GSlider);
                case "combobox": return typeof(GComboBox);
                case "scrollbar": return typeof(GScrollBar);
                case "list": return typeof(GList);
                case "text": return typeof(GTextField);
                case "richtext": return typeof(GRichTextField);
                case "image": return typeof(GImage);
                case "graph": return typeof(GGraph);
                case "group": return typeof(GGroup);
                case "loader": return typeof(GLoader);
                case "movieclip": return typeof(GMovieClip);
                case "sound": return null;
                default: throw new InvalidDataException("FairyGUI: unknown object type '" + objectType + "'");
            }
        }

        static void Construct(GComponent com, PackageItem pi)
        {
            var def = pi.definition;
            ApplySize(com, def);
            foreach (var c in def.Elements("controller"))
                com._controllers.Add(new Controller(com, (string)c.Attribute("name"), Split((string)c.Attribute("pages") ?? "")));
            foreach (var c in def.Elements("child"))
            {
                var src = (string)c.Attribute("src");
                GObject child;
                if (src != null)
                {
                    var item = src.StartsWith("ui://") ? GetItemByURL(src) : pi.owner.GetItemByName(src);
                    if (item == null) throw new InvalidDataException($"FairyGUI: {pi.owner.name}/{pi.name}: child '{(string)c.Attribute("name")}' refers to a missing item '{src}'");
                    child = Build(item);
                }
                else child = (GObject)Activator.CreateInstance(TypeOf((string)c.Attribute("type") ?? "component"));
                child.name = (string)c.Attribute("name") ?? "";
                child.id = (string)c.Attribute("id") ?? child.name;
                Setup(com, child, c, pi);
                com._children.Add(child);
                child._parent = com;
            }
            foreach (var t in def.Elements("transition"))
            {
                var labels = new Dictionary<string, float>();
                foreach (var h in Split((string)t.Attribute("hooks") ?? ""))
                {
                    int eq = h.IndexOf('=');
                    labels[eq < 0 ? h : h.Substring(0, eq)] = eq < 0 ? 0 : Float(h.Substring(eq + 1));
                }
                var d = (string)t.Attribute("duration");
                com._transitions.Add(new Transition(com, (string)t.Attribute("name"), d == null ? 0.3f : Float(d), labels));
            }
            if (com is GButton b) b.mode = Mode((string)def.Attribute("mode"));
            com.AfterConstruct();
            com.ConstructFromXML(null);
        }

        static void Setup(GComponent com, GObject child, XElement c, PackageItem owner)
        {
            ApplySize(child, c);
            var xy = (string)c.Attribute("xy");
            if (xy != null)
            {
                var p = Split(xy);
                child.SetXY(Float(p[0]), Float(p[1]));
            }
            if ((string)c.Attribute("visible") == "false") child.visible = false;
            var text = (string)c.Attribute("text");
            if (s_Strings.TryGetValue(owner.id + "-" + child.id, out var translated)) text = translated;
            if (text != null) child.text = text;
            var icon = (string)c.Attribute("icon");
            if (icon != null) child.icon = icon;
            var mode = (string)c.Attribute("mode");
            if (child is GButton b)
            {
                if (mode != null) b.mode = Mode(mode);
                var controller = (string)c.Attribute("controller");
                if (controller != null)
                {
                    b.relatedController = com.GetController(controller)
                        ?? throw new InvalidDataException($"FairyGUI: {owner.owner.name}/{owner.name}: no controller '{controller}' for '{child.name}'");
                    b.relatedPage = int.Parse((string)c.Attribute("page") ?? "0", CultureInfo.InvariantCulture);
                    b.relatedController._buttons.Add(b);
                    b.SetState(b.relatedController.selectedIndex == b.relatedPage);
                }
            }
            if (child is GList list)
            {
                var item = (string)c.Attribute("item");
                if (item != null) list.defaultItem = item.StartsWith("ui://") ? item : "ui://" + owner.owner.name + "/" + item;
                switch ((string)c.Attribute("selection"))
                {
                    case "multiple": list.selectionMode = ListSelectionMode.Multiple; break;
                    case "multipleSingleClick": list.selectionMode = ListSelectionMode.MultipleSingleClick; break;
                    case "none": list.selectionMode = ListSelectionMode.None; break;
                }
                var count = (string)c.Attribute("count");
                if (count != null) list.numItems = int.Parse(count, CultureInfo.InvariantCulture);
            }
            var max = (string)c.Attribute("max");
            var value = (string)c.Attribute("value");
            if (child is GProgressBar bar)
            {
                if (max != null) bar.max = Float(max);
                if (value != null) bar.value = Float(value);
            }
            else if (child is GSlider slider)
            {
                if (max != null) slider.max = Float(max);
                if (value != null) slider.value = Float(value);
            }
        }

        static void ApplySize(GObject obj, XElement e)
        {
            var size = (string)e.Attribute("size");
            if (size == null) return;
            var p = Split(size);
            obj.SetSize(Float(p[0]), Float(p[1]));
        }

        static ButtonMode Mode(string s) => s == "check" ? ButtonMode.Check : s == "radio" ? ButtonMode.Radio : ButtonMode.Common;
        static string[] Split(string s) => s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static class UIObjectFactory
    {
        static readonly Dictionary<string, Type> s_Extensions = new Dictionary<string, Type>();

        public static void SetPackageItemExtension(string url, Type type) => s_Extensions[url] = type;

        internal static Type ExtensionFor(PackageItem pi)
        {
            if (s_Extensions.TryGetValue("ui://" + pi.owner.id + pi.id, out var t)) return t;
            return s_Extensions.TryGetValue("ui://" + pi.owner.name + "/" + pi.name, out t) ? t : null;
        }
    }

    // Creates the component packageName/componentName; `ui` creates it on first use (a blank
    // component when the item does not exist). It is not added to GRoot.
    public class UIPanel : MonoBehaviour
    {
        public string packageName;
        public string componentName;
        [NonSerialized] GComponent _ui;

        public GComponent ui
        {
            get
            {
                if (_ui == null)
                {
                    if (UIPackage.GetByName(packageName)?.GetItemByName(componentName) != null) CreateUI();
                    _ui ??= new GComponent();
                }
                return _ui;
            }
        }

        public void CreateUI()
        {
            _ui?.Dispose();
            _ui = UIPackage.CreateObject(packageName, componentName) as GComponent;
        }
    }

    public static class UIConfig
    {
        public static string defaultFont = "";
        public static string tooltipsWin;
    }

    public class BaseFont
    {
        public string name;
    }

    public static class FontManager
    {
        static readonly Dictionary<string, BaseFont> s_Fonts = new Dictionary<string, BaseFont>();

        public static void RegisterFont(BaseFont font, string alias = null)
        {
            if (font == null) return;
            s_Fonts[alias ?? font.name] = font;
        }

        /// <summary>
        /// A name that was never registered gets a new BaseFont holding only that name, which is
        /// then cached under it (null under ""). FairyGUI's own FontManager instead creates a real
        /// dynamic font for an unknown name.
        /// </summary>
        public static BaseFont GetFont(string fontName)
        {
            if (fontName != null && s_Fonts.TryGetValue(fontName, out var f)) return f;
            return s_Fonts[fontName ?? ""] = new BaseFont { name = fontName };
        }
    }

    /// <summary>
    /// Empty here: it wraps no texture and has no size. FairyGUI's NTexture holds the Unity texture
    /// an image is drawn from.
    /// </summary>
    public class NTexture { }

    public class NAudioClip
    {
        public AudioClip nativeClip;
        public NAudioClip(AudioClip audioClip) => nativeClip = audioClip;
    }
}

namespace FairyGUI.Utils
{
    public class XML
    {
        internal readonly XElement element;

        public XML(string text) => element = string.IsNullOrWhiteSpace(text) ? new XElement("root") : XElement.Parse(text);

        public string name => element.Name.LocalName;
        public string text => element.Value;
        public string GetAttribute(string attrName, string defValue = null) => (string)element.Attribute(attrName) ?? defValue;
    }

    public class HtmlElement { }
    public class HtmlImage { }
}
