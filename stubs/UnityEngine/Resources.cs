// Stand-in for Unity's engine (headless, no Unity): Resources, reading assets from JSON files under
// a root folder - ScriptableObjects ("$type" plus serialized fields), prefabs (GameObject
// descriptions, kept as inactive templates), blank placeholders for missing art - and the engine's
// serialization rule (which fields are stored), shared with Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path from JSON and text files in a Resources folder next to the program. A
    /// JSON file with a "$type" name becomes an asset object; one with name, components or children
    /// becomes a prefab hierarchy. The fields of either are then filled through Serialization, and
    /// any reference in them is resolved as a further load. A lazily built index maps each relative
    /// path without its extension to the files found there. Results are cached per path, including
    /// failed loads as null, so repeated loads give the same object. While a prefab's components
    /// are filled, its root is held in a static so "./" references resolve inside that prefab.
    /// </summary>
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".yaml", ".html", ".htm", ".fnt" };
        static readonly Type[] s_ArtTypes = { typeof(Texture), typeof(AudioClip), typeof(Mesh), typeof(Material), typeof(AnimationClip), typeof(TextAsset) };

        static Dictionary<string, List<string>> s_Index;
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // The folder the asset paths are relative to.
        public static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var key = Normalize(path);
            // Asking for a TextAsset gives a cached placeholder every time, with empty text when
            // no text file exists, where Unity would return null.
            if (type == typeof(TextAsset)) return Placeholder(key, type);
            var json = FindFile(key, ".json");
            if (json != null)
            {
                var match = Match(LoadJson(key, json, null), type);
                if (match != null) return match;
            }
            // Unity's Resources.Load returns null when nothing is found. Here, a request for a
            // texture, audio clip, mesh, material, animation clip or text asset with no matching
            // JSON instead gets a blank placeholder named after the last path segment.
            if (s_ArtTypes.Any(a => a.IsAssignableFrom(type))) return Placeholder(key, type);
            if (type == typeof(Object) && s_TextExtensions.Any(e => FindFile(key, e) != null)) return Placeholder(key, typeof(TextAsset));
            return null;
        }

        // Every asset under the folder (recursively) that loads as a T.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Normalize(path);
            var result = new List<T>();
            foreach (var key in Index.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray())
            {
                if (folder.Length > 0 && !key.Equals(folder, StringComparison.OrdinalIgnoreCase)
                    && !key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase)) continue;
                var json = FindFile(key, ".json");
                if (json != null)
                {
                    if (!s_Assets.ContainsKey(key))
                    {
                        var data = Parse(json);
                        if (data == null || !MayHold(data, typeof(T))) continue;
                        LoadJson(key, json, data);
                    }
                    if (Match(s_Assets[key], typeof(T)) is T asset) result.Add(asset);
                }
                else if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && s_TextExtensions.Any(e => FindFile(key, e) != null))
                {
                    result.Add((T)Placeholder(key, typeof(TextAsset)));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The body is empty and nothing is returned, unlike Unity, whose version returns an
        /// AsyncOperation and frees assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        // The prefab being read; a reference written "./<child path>" points into it.
        static GameObject s_PrefabRoot;

        // A reference held by a serialized field: an asset path.
        internal static Object LoadReference(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var obj = path.StartsWith("./") && s_PrefabRoot != null ? InPrefab(path.Substring(2), type) : Load(path, type);
            if (obj == null) Debug.LogWarning($"Resources: no {type.Name} at '{path}'.");
            return obj;
        }

        static Object InPrefab(string childPath, Type type)
        {
            var t = childPath.Length == 0 ? s_PrefabRoot.transform : s_PrefabRoot.transform.Find(childPath);
            if (t == null) return null;
            return type == typeof(GameObject) ? t.gameObject : (Object)t.GetComponent(type);
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out var found)) return found;
                var type = Type.GetType(name, false);
                if (type == null)
                {
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = asm.GetType(name, false);
                        if (type != null) break;
                    }
                }
                s_Types[name] = type;
                return type;
            }
        }

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        static Dictionary<string, List<string>> Index
        {
            get
            {
                if (s_Index != null) return s_Index;
                var index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(Root))
                {
                    foreach (var file in Directory.EnumerateFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                        var ext = Path.GetExtension(rel);
                        var key = ext.Length > 0 ? rel.Substring(0, rel.Length - ext.Length) : rel;
                        if (!index.TryGetValue(key, out var files)) index[key] = files = new List<string>();
                        files.Add(file);
                    }
                }
                return s_Index = index;
            }
        }

        static string FindFile(string key, string extension) =>
            Index.TryGetValue(key, out var files)
                ? files.FirstOrDefault(f => string.Equals(Path.GetExtension(f), extension, StringComparison.OrdinalIgnoreCase))
                : null;

        static Object Match(Object obj, Type type)
        {
            if (obj == null) return null;
            if (type.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static bool MayHold(JObject data, Type type)
        {
            var typeName = (string)data["$type"];
            if (typeName == null) return IsPrefab(data) && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type));
            var t = FindType(typeName);
            return t != null && (type.IsAssignableFrom(t) || t.IsAssignableFrom(type));
        }

        static bool IsPrefab(JObject data) => data["components"] != null || data["children"] != null || data["name"] != null;

        static JObject Parse(string file)
        {
            try
            {
                return JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                Debug.LogError($"Resources: cannot read '{file}': {e.Message}");
                return null;
            }
        }

        static Object LoadJson(string key, string file, JObject data)
        {
            if (s_Assets.TryGetValue(key, out var cached)) return cached;
            s_Assets[key] = null;
            data ??= Parse(file);
            if (data == null) return null;
            var assetName = key.Substring(key.LastIndexOf('/') + 1);
            var typeName = (string)data["$type"];
            if (typeName != null)
            {
                var type = FindType(typeName);
                if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)
                    || type == typeof(GameObject) || type.IsAbstract)
                {
                    Debug.LogError($"Resources: '{file}': '{typeName}' is not an asset type.");
                    return null;
                }
                var asset = typeof(ScriptableObject).IsAssignableFrom(type)
                    ? ScriptableObject.CreateInstance(type)
                    : (Object)Activator.CreateInstance(type, true);
                asset.name = assetName;
                s_Assets[key] = asset;
                Serialization.Populate(asset, data, key);
                return asset;
            }
            if (!IsPrefab(data)) return null;
            var pending = new List<KeyValuePair<Component, JObject>>();
            var root = BuildNode(data, assetName, null, pending, key);
            s_Assets[key] = root;
            var outer = s_PrefabRoot;
            s_PrefabRoot = root;
            try
            {
                foreach (var pair in pending) Serialization.Populate(pair.Key, pair.Value, key);
            }
            finally
            {
                s_PrefabRoot = outer;
            }
            return root;
        }

        static GameObject BuildNode(JObject data, string defaultName, Transform parent, List<KeyValuePair<Component, JObject>> pending, string key)
        {
            var go = new GameObject((string)data["name"] ?? defaultName, true) { m_ActiveSelf = (bool?)data["active"] ?? true };
            var layer = data["layer"];
            if (layer != null) go.layer = layer.Type == JTokenType.String ? LayerMask.NameToLayer((string)layer) : (int)layer;
            var t = go.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (data["position"] is JArray position) t.m_LocalPosition = Vector(position);
            if (data["rotation"] is JArray rotation) t.m_LocalRotation = Quaternion.Euler(Vector(rotation));
            if (data["scale"] is JArray scale) t.m_LocalScale = Vector(scale);
            if (data["components"] is JArray components)
            {
                foreach (var c in components.OfType<JObject>())
                {
                    var typeName = (string)c["$type"];
                    var type = FindType(typeName);
                    if (type == typeof(Transform)) continue;
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        Debug.LogWarning($"Resources: prefab '{key}': '{typeName}' is not a component type.");
                        continue;
                    }
                    var component = GameObject.CreateComponent(type);
                    go.AttachComponent(component);
                    pending.Add(new KeyValuePair<Component, JObject>(component, c));
                }
            }
            if (data["children"] is JArray children)
                foreach (var child in children.OfType<JObject>())
                    BuildNode(child, "GameObject", t, pending, key);
            return go;
        }

        static Vector3 Vector(JArray a) => new Vector3(
            a.Count > 0 ? (float)a[0] : 0f, a.Count > 1 ? (float)a[1] : 0f, a.Count > 2 ? (float)a[2] : 0f);

        static Object Placeholder(string key, Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            var cacheKey = type.FullName + "|" + key;
            if (s_Placeholders.TryGetValue(cacheKey, out var cached)) return cached;
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = key.Substring(key.LastIndexOf('/') + 1);
            if (obj is TextAsset text)
            {
                var file = s_TextExtensions.Select(e => FindFile(key, e)).FirstOrDefault(f => f != null);
                if (file != null) text.text = File.ReadAllText(file);
            }
            return s_Placeholders[cacheKey] = obj;
        }
    }

    // The engine's serialization rule: public fields and [SerializeField] fields (not static,
    // readonly, const or [NonSerialized]) of storable types - primitives, strings, enums, engine
    // objects (as references), [Serializable] plain classes and structs, and one-level arrays or
    // lists of those.
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static JsonSerializer s_Serializer;

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var cached)) return cached;
                var fields = new List<FieldInfo>();
                var names = new HashSet<string>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!IsStorable(f.FieldType, true) || !names.Add(JsonName(f))) continue;
                        fields.Add(f);
                    }
                }
                return s_Fields[type] = fields.ToArray();
            }
        }

        static bool IsStorable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsStorable(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsStorable(t.GetGenericArguments()[0], false);
            return IsPlainSerializable(t);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsPlainSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum
            && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.")));

        // Engine-side fields named m_Xxx are written "xxx" in the asset files.
        internal static string JsonName(FieldInfo f)
        {
            var ns = f.DeclaringType?.Namespace ?? "";
            var n = f.Name;
            if ((ns == "UnityEngine" || ns.StartsWith("UnityEngine.")) && n.StartsWith("m_") && n.Length > 2)
                return char.ToLowerInvariant(n[2]) + n.Substring(3);
            return n;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static JsonSerializer Serializer
        {
            get
            {
                if (s_Serializer != null) return s_Serializer;
                var serializer = new JsonSerializer
                {
                    ContractResolver = new Resolver(),
                    ObjectCreationHandling = ObjectCreationHandling.Replace,
                    MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.None,
                };
                serializer.Converters.Add(new ReferenceConverter());
                serializer.Converters.Add(new VectorConverter());
                serializer.Error += (sender, e) =>
                {
                    if (e.CurrentObject != e.ErrorContext.OriginalObject) return;
                    Debug.LogWarning($"Resources: {e.ErrorContext.Path}: {e.ErrorContext.Error.Message}");
                    e.ErrorContext.Handled = true;
                };
                return s_Serializer = serializer;
            }
        }

        // Sets the serialized fields of a loaded asset or prefab component from its JSON object,
        // then fills empty plain data the way the engine does and runs OnAfterDeserialize
        // (nested objects first).
        internal static void Populate(object target, JObject data, string assetPath)
        {
            try
            {
                using (var reader = data.CreateReader()) Serializer.Populate(reader, target);
            }
            catch (Exception e)
            {
                Debug.LogError($"Resources: '{assetPath}': {e.Message}");
            }
            FixFields(target, 0);
            if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
        }

        static void FixFields(object obj, int depth)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var value = f.GetValue(obj);
                var fixedValue = FixValue(value, f.FieldType, depth + 1);
                if (!ReferenceEquals(value, fixedValue) || f.FieldType.IsValueType) f.SetValue(obj, fixedValue);
            }
        }

        static object FixValue(object value, Type type, int depth)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return value;
            if (type.IsArray)
            {
                var element = type.GetElementType();
                var array = (Array)value ?? Array.CreateInstance(element, 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(FixValue(array.GetValue(i), element, depth + 1), i);
                return array;
            }
            if (IsList(type))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)(value ?? Activator.CreateInstance(type));
                for (int i = 0; i < list.Count; i++) list[i] = FixValue(list[i], element, depth + 1);
                return list;
            }
            if (!IsPlainSerializable(type) || depth > 10) return value;
            value ??= New(type);
            FixFields(value, depth);
            if (value is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
            return value;
        }

        sealed class Resolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                var contract = IsPlainSerializable(objectType) || typeof(Object).IsAssignableFrom(objectType)
                    ? CreateObjectContract(objectType)
                    : base.CreateContract(objectType);
                // Newtonsoft converter attributes are not part of the engine's format.
                if (!typeof(Object).IsAssignableFrom(objectType)) contract.Converter = null;
                return contract;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.OverrideCreator = null;
                if (!objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => New(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializedFields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = JsonName((FieldInfo)member);
                p.Ignored = false;
                p.Readable = true;
                p.Writable = true;
                p.Converter = null;
                p.ItemConverter = null;
                p.ObjectCreationHandling = ObjectCreationHandling.Replace;
                p.NullValueHandling = NullValueHandling.Include;
                p.DefaultValueHandling = DefaultValueHandling.Include;
                p.Required = Required.Default;
                p.ShouldDeserialize = null;
                return p;
            }
        }

        // An engine object inside an asset is written as the referenced asset's path.
        sealed class ReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String) return Resources.LoadReference((string)reader.Value, objectType);
                Debug.LogWarning($"Resources: {reader.Path}: a {objectType.Name} is written as an asset path.");
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }

        // Vectors and colours in asset files may also be written as arrays: [x, y, z], [r, g, b, a].
        sealed class VectorConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) =>
                objectType == typeof(Vector2) || objectType == typeof(Vector3) || objectType == typeof(Vector2Int) || objectType == typeof(Color);
            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (!(token is JArray a)) return token.Type == JTokenType.Null ? Activator.CreateInstance(objectType) : token.ToObject(objectType);
                float F(int i, float otherwise = 0f) => i < a.Count ? (float)a[i] : otherwise;
                if (objectType == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (objectType == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (objectType == typeof(Vector2Int)) return new Vector2Int((int)F(0), (int)F(1));
                return new Color(F(0), F(1), F(2), F(3, 1f));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
