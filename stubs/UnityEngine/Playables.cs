// Stand-in for Unity's engine (headless, no Unity): the Playables graph (playables with real input
// connections, weights, local time, duration and done flag; script playables get PrepareFrame when
// the graph is evaluated), the animation playables and PlayableDirector. No animation is applied.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    public struct FrameData
    {
        public float deltaTime { get; internal set; }
    }

    /// <summary>
    /// This stub declares only PrepareFrame, unlike Unity's interface, which also has callbacks
    /// such as OnGraphStart, OnPlayableCreate, OnBehaviourPlay and ProcessFrame; none of those are
    /// called on script playables here.
    /// </summary>
    public interface IPlayableBehaviour
    {
        void PrepareFrame(Playable playable, FrameData info);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
    }

    internal sealed class GraphData
    {
        internal string name;
        internal DirectorUpdateMode mode = DirectorUpdateMode.GameTime;
        internal bool playing;
        internal bool destroyed;
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
        internal readonly List<OutputNode> outputs = new List<OutputNode>();
    }

    internal sealed class PlayableNode
    {
        internal GraphData graph;
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal readonly List<float> weights = new List<float>();
        internal double time;
        internal double duration = double.MaxValue;
        internal bool done;
        internal bool destroyed;
        internal IPlayableBehaviour behaviour;
        internal AnimationClip clip;

        internal bool Valid => !destroyed && graph != null && !graph.destroyed;

        internal void EnsureInputs(int count)
        {
            while (inputs.Count < count)
            {
                inputs.Add(null);
                weights.Add(0f);
            }
        }
    }

    internal sealed class OutputNode
    {
        internal GraphData graph;
        internal string name;
        internal PlayableNode source;
        internal Animator target;
    }

    public struct PlayableHandle
    {
        internal readonly PlayableNode m_Node;
        internal PlayableHandle(PlayableNode node) { m_Node = node; }
    }

    public struct PlayableOutputHandle
    {
        internal readonly OutputNode m_Node;
        internal PlayableOutputHandle(OutputNode node) { m_Node = node; }
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public interface IPlayableOutput
    {
        PlayableOutputHandle GetHandle();
    }

    public struct PlayableGraph
    {
        internal GraphData m_Data;

        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph { m_Data = new GraphData { name = name } };

        public bool IsValid() => m_Data != null && !m_Data.destroyed;
        public void SetTimeUpdateMode(DirectorUpdateMode value)
        {
            if (IsValid()) m_Data.mode = value;
        }
        public void Play()
        {
            if (IsValid()) m_Data.playing = true;
        }

        // Advances the local time of every playable reachable from an output, then calls
        // PrepareFrame on script playables; a playable whose time reaches its duration is done.
        public void Evaluate(float deltaTime)
        {
            if (!IsValid()) return;
            var visited = new HashSet<PlayableNode>();
            foreach (var output in m_Data.outputs.ToArray()) Visit(output.source, deltaTime, visited);
        }

        static void Visit(PlayableNode node, float deltaTime, HashSet<PlayableNode> visited)
        {
            if (node == null || !node.Valid || !visited.Add(node)) return;
            node.time += deltaTime;
            if (node.time >= node.duration) node.done = true;
            node.behaviour?.PrepareFrame(new Playable(new PlayableHandle(node)), new FrameData { deltaTime = deltaTime });
            foreach (var input in node.inputs.ToArray()) Visit(input, deltaTime, visited);
        }

        // Safe to call more than once.
        public void Destroy()
        {
            var data = m_Data;
            if (data == null || data.destroyed) return;
            data.destroyed = true;
            foreach (var n in data.nodes) n.destroyed = true;
        }

        internal PlayableNode NewNode(int inputCount)
        {
            var node = new PlayableNode { graph = m_Data };
            node.EnsureInputs(inputCount);
            m_Data?.nodes.Add(node);
            return node;
        }

        internal OutputNode NewOutput(string name)
        {
            var output = new OutputNode { graph = m_Data, name = name };
            m_Data?.outputs.Add(output);
            return output;
        }
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        readonly PlayableHandle m_Handle;
        internal Playable(PlayableHandle handle) { m_Handle = handle; }

        public static Playable Null => default;
        public PlayableHandle GetHandle() => m_Handle;

        public bool Equals(Playable other) => m_Handle.m_Node == other.m_Handle.m_Node;
        public override bool Equals(object obj) => obj is Playable p && Equals(p);
        public override int GetHashCode() => m_Handle.m_Node?.GetHashCode() ?? 0;
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        readonly PlayableHandle m_Handle;
        ScriptPlayable(PlayableHandle handle) { m_Handle = handle; }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            var node = graph.NewNode(inputCount);
            node.behaviour = new T();
            return new ScriptPlayable<T>(new PlayableHandle(node));
        }

        public T GetBehaviour() => m_Handle.m_Node?.behaviour as T;
        public PlayableHandle GetHandle() => m_Handle;
        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.m_Handle);
    }

    public struct PlayableOutput : IPlayableOutput
    {
        readonly PlayableOutputHandle m_Handle;
        internal PlayableOutput(PlayableOutputHandle handle) { m_Handle = handle; }
        public PlayableOutputHandle GetHandle() => m_Handle;
    }

    public static class PlayableExtensions
    {
        static PlayableNode Node<U>(U playable) where U : struct, IPlayable
        {
            var node = playable.GetHandle().m_Node;
            return node != null && node.Valid ? node : null;
        }

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => Node(playable) != null;

        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var node = Node(playable);
            if (node == null || inputIndex < 0) return;
            node.EnsureInputs(inputIndex + 1);
            // sourceOutputIndex is ignored in this stub, unlike Unity, which connects the source's
            // output port with that index.
            node.inputs[inputIndex] = Node(sourcePlayable);
        }

        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            ConnectInput(playable, inputIndex, sourcePlayable, sourceOutputIndex);
            SetInputWeight(playable, inputIndex, weight);
        }

        public static void DisconnectInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (node != null && inputPort >= 0 && inputPort < node.inputs.Count) node.inputs[inputPort] = null;
        }

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => Node(playable)?.inputs.Count ?? 0;

        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var node = Node(playable);
            return node != null && inputPort >= 0 && inputPort < node.inputs.Count ? new Playable(new PlayableHandle(node.inputs[inputPort])) : Playable.Null;
        }

        public static void Destroy<U>(this U playable) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (node == null) return;
            node.destroyed = true;
            node.graph.nodes.Remove(node);
        }

        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (node == null || inputIndex < 0) return;
            node.EnsureInputs(inputIndex + 1);
            node.weights[inputIndex] = weight;
        }


        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => Node(playable)?.duration ?? 0;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (node != null) node.duration = value;
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable => Node(playable)?.time ?? 0;
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (node != null) node.time = value;
        }

        public static bool IsDone<U>(this U playable) where U : struct, IPlayable => Node(playable)?.done ?? false;
        public static void SetDone<U>(this U playable, bool value) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (node != null) node.done = value;
        }
    }

    public static class PlayableOutputExtensions
    {
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            var node = output.GetHandle().m_Node;
            if (node != null) node.source = value.GetHandle().m_Node;
        }
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] double m_Duration;
        [NonSerialized] double m_Time;

        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public double duration => m_Duration;
        public double time { get => m_Time; set => m_Time = value; }
        /// <summary>
        /// Play does nothing in this stub, unlike Unity, which starts playing the director's
        /// timeline; time here changes only when it is set or when Stop runs.
        /// </summary>
        public void Play() { }
        public void Stop() => m_Time = 0;
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which evaluates the director's graph at its
        /// current time.
        /// </summary>
        public void Evaluate() { }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationMixerPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        AnimationMixerPlayable(PlayableHandle handle) { m_Handle = handle; }

        /// <summary>
        /// normalizeWeights is ignored in this stub, unlike Unity, where true makes the mixer
        /// normalize its input weights.
        /// </summary>
        public static AnimationMixerPlayable Create(PlayableGraph graph, int inputCount = 0, bool normalizeWeights = false) =>
            new AnimationMixerPlayable(new PlayableHandle(graph.NewNode(inputCount)));

        public PlayableHandle GetHandle() => m_Handle;
        public static implicit operator Playable(AnimationMixerPlayable playable) => new Playable(playable.m_Handle);
    }

    public struct AnimationClipPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        AnimationClipPlayable(PlayableHandle handle) { m_Handle = handle; }

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            var node = graph.NewNode(0);
            node.clip = clip;
            return new AnimationClipPlayable(new PlayableHandle(node));
        }

        public PlayableHandle GetHandle() => m_Handle;
        public static implicit operator Playable(AnimationClipPlayable playable) => new Playable(playable.m_Handle);
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        readonly PlayableOutputHandle m_Handle;
        AnimationPlayableOutput(PlayableOutputHandle handle) { m_Handle = handle; }

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            var output = graph.NewOutput(name);
            output.target = target;
            return new AnimationPlayableOutput(new PlayableOutputHandle(output));
        }

        public PlayableOutputHandle GetHandle() => m_Handle;
        public static implicit operator PlayableOutput(AnimationPlayableOutput output) => new PlayableOutput(output.GetHandle());
    }
}
