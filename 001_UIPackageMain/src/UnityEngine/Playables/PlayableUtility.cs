/*
 * Builds a two-input cross-fade for Unity's animation Playables graph. A script playable hosts the
 * behaviour and takes its input from an AnimationMixerPlayable, where port 0 holds the outgoing
 * source and port 1 the incoming one. Create has to run first because it wires the mixer and sets
 * the Playable reference that the Duration setter, Reset and Start all use. Each frame,
 * PrepareFrame turns elapsed time over duration into the two mixer weights. A separate extension
 * gives one input of any playable full weight and every other input zero.
 */
using UnityEngine.Animations;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Playables
{
    /// <summary>
    /// 一个基于动画系统的过渡效果混合器。使用<see cref="Create(UnityEngine.Playables.PlayableGraph,UnityEngine.Playables.Playable,UnityEngine.Playables.Playable,float)"/>可以来创建一个脚本托管<see cref="AnimationTransitionPlayable"/>。
    /// </summary>
    public class AnimationTransitionPlayable : PlayableBehaviour
    {
        /// <summary>
        /// Assigned only in Create. The Curr and Next setters rewire its two inputs.
        /// </summary>
        AnimationMixerPlayable mixer;
        public ScriptPlayable<AnimationTransitionPlayable> Playable { get; private set; }
        /// <summary>
        /// 当前的的Playable。
        /// </summary>
        public Playable Curr
        {
            get { return curr; }
            // Port 0 is cleared before connecting so the slot can be reassigned. The new source is
            // attached by its output 0 when it is valid.
            set { mixer.DisconnectInput(0); if (value.IsValid()) mixer.ConnectInput(0, value, 0); curr = value; }
        }
        /// <summary>
        /// 下一个Playable。
        /// </summary>
        public Playable Next
        {
            get { return next; }
            // Same as Curr but on port 1. An invalid value such as Playable.Null leaves the port
            // empty but is still stored.
            set { mixer.DisconnectInput(1); if (value.IsValid()) mixer.ConnectInput(1, value, 0); next = value; }
        }

        private Playable curr;
        private Playable next;
        /// <summary>
        /// 过渡时长。
        /// </summary>
        public float Duration
        {
            get { return duration; }
            // Also writes the script playable's duration, which PrepareFrame reads back to compute
            // the blend.
            set
            {
                duration = value;
                Playable.SetDuration(value);
            }
        }
        private float duration;

        /// <summary>
        /// 重设所有参数。
        /// </summary>
        public void Reset()
        {
            // Clearing through the properties also disconnects both mixer ports. Marking the
            // playable done and rewinding it stops the fade.
            Curr = UnityEngine.Playables.Playable.Null;
            Next = UnityEngine.Playables.Playable.Null;
            Duration = 0;
            Playable.SetDone(true);
            Playable.SetTime(0);
        }
        /// <summary>
        /// 设定混合器。
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        public void Start(Playable from, Playable to, float duration)
        {
            // Reconnects both ports, sets the length, clears the done flag and rewinds to 0, so
            // the blend starts fully on from.
            Curr = from;
            Next = to;
            Duration = duration;
            Playable.SetDone(false);
            Playable.SetTime(0);
        }
        /// <summary>
        /// 每帧更新。
        /// </summary>
        /// <param name="playable"></param>
        /// <param name="info"></param>
        public override void PrepareFrame(Playable playable, FrameData info)
        {
            double duration = playable.GetDuration();
            // frac is time divided by duration, clamped to 0..1, and a zero duration jumps
            // straight to 1. For example, duration 0.5 at time 0.2 gives frac 0.4, so port 0 gets
            // weight 0.6 and port 1 gets 0.4. Past 0.5 the weights stay at 0 and 1.
            float frac = Mathf.Clamp01((float)(duration == 0 ? 1 : playable.GetTime() / duration));
            float frac_opposite = 1 - frac;
            mixer.SetInputWeight(0, frac_opposite);
            mixer.SetInputWeight(1, frac);
            base.PrepareFrame(playable, info);
        }

        /// <summary>
        /// 默认建议直接使用<see cref="Create(UnityEngine.Playables.PlayableGraph,UnityEngine.Playables.Playable,UnityEngine.Playables.Playable,float)"/>来创建一个令人有效的，功能完善的<see cref="AnimationTransitionPlayable"/>。
        /// </summary>
        /// <param name="graph"></param>
        /// <returns></returns>
        public static ScriptPlayable<AnimationTransitionPlayable> Create(PlayableGraph graph)
        {
            // The single input is for the mixer's output.
            var playable = ScriptPlayable<AnimationTransitionPlayable>.Create(graph, 1);
            var behaviour = playable.GetBehaviour();
            behaviour.Playable = playable;
            // Two inputs, for the outgoing and incoming sources. The false argument turns off
            // weight normalization, so the weights PrepareFrame sets are used as given.
            var mixer = AnimationMixerPlayable.Create(graph, 2, false);
            behaviour.mixer = mixer;
            // Connects mixer output 0 to the script playable's input 0 at weight 1.
            playable.ConnectInput(0, mixer, 0, 1);
            return playable;

        }
        /// <summary>
        /// 使用该接口直接快捷定义<see cref="AnimationTransitionPlayable"/>。
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="curr"></param>
        /// <param name="next"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static ScriptPlayable<AnimationTransitionPlayable> Create(PlayableGraph graph, Playable curr, Playable next, float duration)
        {
            // Assigns the sources through the setters so the mixer ports are connected. Unlike
            // Start, it leaves the done flag and time unchanged.
            var playable = Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour.Curr = curr;
            behaviour.Next = next;
            behaviour.Duration = duration;
            return playable;
        }
    }
    /// <summary>
    /// 为Playable提供扩展。
    /// </summary>
    public static class PlayableUtilityExtensions
    {
        /// <summary>
        /// 选择Playable的单端口，将其权重设定为1，将其他权重设定为0。
        /// </summary>
        /// <param name="playable"></param>
        /// <param name="port"></param>
        public static void SwitchWeight(this Playable playable, int port)
        {
            // A port outside 0..count-1 leaves every input at 0. For example, 3 inputs with port 1
            // give weights 0, 1, 0.
            var count = playable.GetInputCount();
            for (int i = 0; i < count; i++)
            {
                playable.SetInputWeight(i, i == port ? 1 : 0);
            }
        }
    }
}
