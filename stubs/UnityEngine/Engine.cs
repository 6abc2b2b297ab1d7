// Stand-in for Unity's engine (headless, no Unity): the player loop that the host drives frame by
// frame, and the engine services - Time, Debug, Input, Screen, Cursor, Application, Random,
// LayerMask, Shader ids, KeyCode and the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Host side: one call of RunFrame is one engine frame of 1/60 s.
    public static class PlayerLoop
    {
        // Raised once per frame, after the Update calls.
        public static event Action OnFrame;

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();

        public static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();

            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    mb.Send(MonoBehaviour.Message.Start);
                }
                if (!any) break;
            }

            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed && mb.Has(MonoBehaviour.Message.Update))
                    mb.Send(MonoBehaviour.Message.Update);

            try
            {
                OnFrame?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            RunCoroutines();

            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed && mb.Has(MonoBehaviour.Message.LateUpdate))
                    mb.Send(MonoBehaviour.Message.LateUpdate);

            ProcessDestroy();
            Input.EndFrame();
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsTemplate || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void ActivateSubtree(GameObject root)
        {
            if (root.IsLive) Activate(root);
        }

        static void Activate(GameObject go)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.AwakeAndEnable();
            foreach (var child in go.transform.m_Children.ToArray())
                Activate(child.m_GameObject);
        }

        // The object left the active hierarchy: its behaviours and those of its active children.
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.DisableFromHierarchy();
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        static void ProcessDestroy()
        {
            if (s_PendingDestroy.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < s_PendingDestroy.Count;)
            {
                if (s_PendingDestroy[i].Value <= Time.s_Time + 1e-6)
                {
                    due.Add(s_PendingDestroy[i].Key);
                    s_PendingDestroy.RemoveAt(i);
                }
                else i++;
            }
            foreach (var o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        mb.DisableFromHierarchy();
                        if (mb.m_Awoken) mb.Send(MonoBehaviour.Message.OnDestroy);
                        s_Behaviours.Remove(mb);
                    }
                    c.m_GameObject?.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject root)
        {
            var all = new List<GameObject>();
            void Gather(GameObject g)
            {
                all.Add(g);
                foreach (var child in g.transform.m_Children) Gather(child.m_GameObject);
            }
            Gather(root);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) mb.DisableFromHierarchy();
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) mb.Send(MonoBehaviour.Message.OnDestroy);
            root.m_ActiveSelf = false;
            var t = root.transform;
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = null;
            foreach (var g in all)
            {
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
                }
                g.m_Destroyed = true;
                s_GameObjects.Remove(g);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutine(Coroutine co)
        {
            if (co.m_Done) return;
            End(co);
            // Whoever waited on it goes on with the next frame.
            if (co.m_Waiters == null) return;
            foreach (var w in co.m_Waiters)
            {
                if (w.m_WaitingOn != co) continue;
                w.m_WaitingOn = null;
                w.m_ResumeFrame = Time.frameCount + 1;
                w.m_ResumeTime = -1;
            }
        }

        static void End(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            co.m_Owner.m_Coroutines.Remove(co);
        }

        // Runs the routine up to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            if (co.m_Done) return;
            bool moved;
            try
            {
                moved = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
            }
            if (co.m_Done) return;
            if (!moved)
            {
                End(co);
                // A routine that waited on this one goes on at once.
                if (co.m_Waiters != null)
                {
                    foreach (var w in co.m_Waiters.ToArray())
                    {
                        if (w.m_Done || w.m_WaitingOn != co) continue;
                        w.m_WaitingOn = null;
                        Step(w);
                    }
                }
                return;
            }
            co.m_ResumeFrame = Time.frameCount + 1;
            co.m_ResumeTime = -1;
            switch (co.m_Routine.Current)
            {
                case WaitForSeconds w:
                    co.m_ResumeTime = Time.s_Time + w.m_Seconds;
                    co.m_Realtime = false;
                    break;
                case WaitForSecondsRealtime w:
                    co.m_ResumeTime = Time.s_UnscaledTime + w.m_Seconds;
                    co.m_Realtime = true;
                    break;
                case Coroutine other:
                    WaitOn(co, other);
                    break;
                case IEnumerator nested:
                    WaitOn(co, StartRoutine(co.m_Owner, nested));
                    break;
            }
        }

        static void WaitOn(Coroutine co, Coroutine other)
        {
            if (other == null || other.m_Done) return;
            co.m_WaitingOn = other;
            (other.m_Waiters ??= new List<Coroutine>()).Add(co);
        }

        static void RunCoroutines()
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_WaitingOn != null) continue;
                var owner = co.m_Owner;
                if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.IsLive)
                {
                    StopRoutine(co);
                    continue;
                }
                if (Time.frameCount < co.m_ResumeFrame) continue;
                if (co.m_ResumeTime >= 0)
                {
                    double now = co.m_Realtime ? Time.s_UnscaledTime : Time.s_Time;
                    if (now + 1e-6 < co.m_ResumeTime) continue;
                }
                Step(co);
            }
        }
    }

    public static class Time
    {
        const float Frame = 1f / 60f;
        internal static double s_Time, s_UnscaledTime;
        static float s_TimeScale = 1f;

        public static int frameCount { get; private set; }
        public static float deltaTime { get; private set; } = Frame;
        public static float unscaledDeltaTime { get; private set; } = Frame;
        public static float time => (float)s_Time;
        /// <summary>
        /// Always equal to time, because no scene load resets it here; in Unity it starts again
        /// from zero at each scene load.
        /// </summary>
        public static float timeSinceLevelLoad => (float)s_Time;
        // The fixed step is the frame itself here (fixed 60 frames per second).
        public static float fixedUnscaledDeltaTime => Frame;
        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0 ? 0 : value;
        }

        /// <summary>
        /// Every frame advances by exactly 1/60 s, so timing does not depend on the machine,
        /// whereas Unity measures the real time between frames.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Frame;
            deltaTime = Frame * s_TimeScale;
            s_UnscaledTime += 1.0 / 60.0;
            s_Time += s_TimeScale / 60.0;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        /// <summary>
        /// Log goes to standard output, and warnings, errors and exceptions go to standard error
        /// with a text prefix, instead of to Unity's console and player log.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Error: " + exception);
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly bool[] s_MouseButtons = new bool[7];

        // The pointer starts in the middle of the screen.
        public static Vector3 mousePosition { get; private set; } = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKey(KeyCode key) =>
            s_Held.Contains(key) || key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 && s_MouseButtons[key - KeyCode.Mouse0];
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetMouseButton(int button) =>
            button >= 0 && button < s_MouseButtons.Length && (s_MouseButtons[button] || s_Held.Contains(KeyCode.Mouse0 + button));

        // Host side.
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        // The key is down during the next frame only (GetKeyDown and GetKey true in it).
        public static void PressKey(KeyCode key) => s_Pending.Add(key);
        public static void SetMouseButton(int button, bool pressed) => s_MouseButtons[button] = pressed;
        // The delta holds for the next frame, then returns to zero.
        public static void SetScrollDelta(Vector2 delta) => mouseScrollDelta = delta;

        internal static void BeginFrame()
        {
            foreach (var k in s_Pending)
            {
                s_Down.Add(k);
                s_Held.Add(k);
            }
            s_Pending.Clear();
        }

        internal static void EndFrame()
        {
            foreach (var k in s_Down) s_Held.Remove(k);
            s_Down.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// A fixed list that is the same on every machine, whereas Unity reports the resolutions
        /// the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        /// <summary>
        /// The new size shows in width and height at once, whereas in Unity the switch only takes
        /// effect after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// The empty body means the cursor image never changes, whereas Unity replaces the pointer
        /// with the given texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class Application
    {
        /// <summary>
        /// Always true here, so focus loss is never reported.
        /// </summary>
        public static bool isFocused => true;
        public static bool isPlaying => true;
        // GAME_DATA_DIR, default ./GameData, made absolute against the current directory.
        public static string streamingAssetsPath => DataDir;
        static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? "./GameData" : dir);
            }
        }

        public static event Action quitting;
        /// <summary>
        /// This only raises quitting and returns, and the process keeps running, unlike a Unity
        /// player, which shuts down; CommandLoop.Run stops reading commands once this event fires.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run gets the same sequence, unlike Unity, which seeds
        /// differently at start-up; NextDouble also never returns 1, while Unity's value can be 1.
        /// </summary>
        static System.Random s_Random = new System.Random(0);
        public static float value => (float)s_Random.NextDouble();
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly List<string> s_Layers = new List<string>(s_Names);

        // Built-in layer names have their engine numbers; other names get free layers from 8 on.
        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                if (string.IsNullOrEmpty(layerName)) return -1;
                int i = s_Layers.IndexOf(layerName);
                if (i >= 0) return i;
                while (s_Layers.Count < 8) s_Layers.Add(null);
                if (s_Layers.Count >= 32) return -1;
                s_Layers.Add(layerName);
                return s_Layers.Count - 1;
            }
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>
        /// Ids are given out as 1, 2, 3 and so on, in the order names are first asked for, so they
        /// match Unity's only in being stable for a name within one run, not in their values.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
