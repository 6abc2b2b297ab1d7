// Stand-in for Unity's engine (headless, no Unity): the object model - Object (destroyed-state
// semantics, Instantiate, Destroy), GameObject, Component, Transform (real hierarchy), Behaviour,
// MonoBehaviour (messages found by reflection, coroutines) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] string m_Name = "";
        [NonSerialized] HideFlags m_HideFlags;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public HideFlags hideFlags
        {
            get => m_HideFlags;
            set => m_HideFlags = value;
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => PlayerLoop.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => PlayerLoop.ScheduleDestroy(obj, t);
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which moves the root object into a scene that
        /// is kept when other scenes load, so the object survives a scene change.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // Live scene objects only (no prefab templates, nothing inactive).
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in PlayerLoop.s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (go is T t) result.Add(t);
                foreach (var c in go.m_Components)
                    if (c is T tc) result.Add(tc);
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        // A loaded prefab: a template that Instantiate copies; no messages run on it.
        [NonSerialized] internal bool m_IsTemplate;
        [NonSerialized] int m_Layer;

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_IsTemplate = template;
            var t = new Transform { m_GameObject = this };
            m_Components.Add(t);
            if (!template) PlayerLoop.s_GameObjects.Add(this);
        }

        public Transform transform => (Transform)m_Components[0];
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        // True when engine messages may run on this object.
        internal bool IsLive => !m_IsTemplate && !m_Destroyed && activeInHierarchy;

        public int layer
        {
            get => m_Layer;
            // Any int is stored in this stub, unlike Unity, which accepts only layers 0 to 31 and
            // logs an error for any other value.
            set => m_Layer = value;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            PlayerLoop.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError($"AddComponent: '{componentType}' is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                Debug.LogError("AddComponent: a GameObject already has a Transform.");
                return null;
            }
            var c = CreateComponent(componentType);
            AttachComponent(c);
            if (c is MonoBehaviour mb && IsLive) mb.AwakeAndEnable();
            return c;
        }

        internal static Component CreateComponent(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && !m_IsTemplate) PlayerLoop.s_Behaviours.Add(mb);
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        static bool Collect<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (var c in go.m_Components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly) return true;
                }
            }
            foreach (var child in go.transform.m_Children)
                if (Collect(child.m_GameObject, includeInactive, list, firstOnly)) return true;
            return false;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [NonSerialized] internal Vector3 m_LocalPosition;
        [NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }
        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = Quaternion.Normalized(value);
        }
        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }
        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : Quaternion.Normalized(m_Parent.rotation * m_LocalRotation);
            set => m_LocalRotation = Quaternion.Normalized(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * Quaternion.Normalized(value));
        }
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (var a = p; a != null; a = a.m_Parent)
            {
                if (a == this)
                {
                    Debug.LogError($"SetParent: '{name}' cannot become a child of itself or of its own child.");
                    return;
                }
            }
            bool was = m_GameObject.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            PlayerLoop.ActivationChanged(m_GameObject, was);
        }

        // A path of child names separated by '/'.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in current.m_Children)
                {
                    if (c.m_GameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) mb.EnabledChanged();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal enum Message { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy }

        static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();

        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_EnableCalled;
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        [NonSerialized] MethodInfo[] m_Methods;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null.");
                return null;
            }
            if (m_GameObject == null || !m_GameObject.IsLive || m_Destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return PlayerLoop.StartRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) PlayerLoop.StopRoutine(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in m_Coroutines.ToArray()) PlayerLoop.StopRoutine(c);
        }

        internal bool Has(Message m) => Methods[(int)m] != null;

        MethodInfo[] Methods
        {
            get
            {
                if (m_Methods != null) return m_Methods;
                var type = GetType();
                lock (s_Messages)
                {
                    if (!s_Messages.TryGetValue(type, out m_Methods))
                    {
                        var names = Enum.GetNames(typeof(Message));
                        m_Methods = new MethodInfo[names.Length];
                        for (int i = 0; i < names.Length; i++)
                        {
                            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                            {
                                var mi = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                    null, Type.EmptyTypes, null);
                                if (mi != null && !mi.IsAbstract && !mi.ContainsGenericParameters)
                                {
                                    m_Methods[i] = mi;
                                    break;
                                }
                            }
                        }
                        s_Messages[type] = m_Methods;
                    }
                }
                return m_Methods;
            }
        }

        internal void Send(Message m)
        {
            var mi = Methods[(int)m];
            if (mi == null) return;
            object result;
            try
            {
                result = mi.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine && m_GameObject.IsLive) PlayerLoop.StartRoutine(this, routine);
        }

        // Awake once, then OnEnable when enabled; the object must be live.
        internal void AwakeAndEnable()
        {
            if (m_Destroyed || m_GameObject == null || !m_GameObject.IsLive) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Send(Message.Awake);
                if (m_Destroyed || !m_GameObject.IsLive) return;
            }
            if (enabled && !m_EnableCalled)
            {
                m_EnableCalled = true;
                Send(Message.OnEnable);
            }
        }

        // The object left the active hierarchy (or is being destroyed): coroutines end, OnDisable.
        internal void DisableFromHierarchy()
        {
            StopAllCoroutines();
            if (m_EnableCalled)
            {
                m_EnableCalled = false;
                Send(Message.OnDisable);
            }
        }

        internal void EnabledChanged()
        {
            if (m_GameObject == null || !m_GameObject.IsLive || !m_Awoken) return;
            if (enabled)
            {
                if (!m_EnableCalled)
                {
                    m_EnableCalled = true;
                    Send(Message.OnEnable);
                }
            }
            else if (m_EnableCalled)
            {
                m_EnableCalled = false;
                Send(Message.OnDisable);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            try
            {
                // Only the constructor runs in this stub, unlike Unity, whose CreateInstance also
                // sends Awake and OnEnable to the new ScriptableObject.
                return (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal double m_ResumeTime = -1;
        internal bool m_Realtime;
        internal Coroutine m_WaitingOn;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    // Copies objects for Object.Instantiate: the GameObject tree, each component's serialized
    // fields (deep for plain serializable data), references into the copied tree remapped.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, map);
                if (parent != null)
                {
                    root.transform.m_Parent = parent;
                    parent.m_Children.Add(root.transform);
                    if (worldPositionStays && position == null)
                    {
                        root.transform.position = source.transform.position;
                        root.transform.rotation = source.transform.rotation;
                    }
                }
                if (position != null) root.transform.position = position.Value;
                if (rotation != null) root.transform.rotation = rotation.Value;
                PlayerLoop.ActivateSubtree(root);
                return (Object)map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false)
            {
                m_ActiveSelf = src.m_ActiveSelf,
                layer = src.layer,
                hideFlags = src.hideFlags,
            };
            map[src] = go;
            var st = src.transform;
            var t = go.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = GameObject.CreateComponent(c.GetType());
                copy.hideFlags = c.hideFlags;
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (var child in st.m_Children)
            {
                var cc = CloneTree(child.m_GameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            if (src is ISerializationCallbackReceiver before) before.OnBeforeSerialize();
            foreach (var f in Serialization.SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth + 1));
            if (dst is ISerializationCallbackReceiver after) after.OnAfterDeserialize();
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (Serialization.IsPlainSerializable(type))
            {
                var copy = Serialization.New(type);
                CopyFields(value, copy, map, depth);
                return copy;
            }
            return value;
        }
    }
}
