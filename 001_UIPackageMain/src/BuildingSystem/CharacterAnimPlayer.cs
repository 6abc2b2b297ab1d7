/*
 * Plays animation clips on one Animator through a manually ticked playable graph, with an optional
 * cross-fade from the current clip to the next. A two-input mixer feeds the output. Input 0 holds
 * a transition playable that blends the old and new clips, and input 1 holds a clip playing on its
 * own. PlayClip either swaps input 1 directly or starts a transition. Update must be called each
 * frame to advance the graph and, once a transition ends, move its target clip back onto input 1.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace BuildingSystem
{
    public class CharacterAnimPlayer
    {
        private Animator animator;

        private PlayableGraph graph;
        private PlayableOutput output;

        /// <summary>
        /// Input 0 is the transition branch and is connected once in the constructor; input 1 is
        /// rewired on every direct play.
        /// </summary>
        private Playable mixer;
        private AnimationTransitionPlayable trans;

        // curr用于在非过渡状态时保存原本的playable
        // 当从非过渡状态开始过渡时, curr置为PlayableNull
        private Playable curr;
        public bool InTransition { get; private set; }

        public bool IsDone
        {
            get
            {
                if (InTransition)
                {
                    return false;
                }
                // A cleared curr counts as done, the same as a clip whose playable has finished.
                return curr.Equals(Playable.Null) || curr.IsDone();
            }
        }

        public CharacterAnimPlayer(Animator animator)
        {
            this.animator = animator;

            graph = PlayableGraph.Create("ActionAnimPlayer");
            // Manual mode means the graph advances only when Update calls Evaluate, so nothing
            // plays unless Update is ticked.
            graph.SetTimeUpdateMode(DirectorUpdateMode.Manual);

            // output
            output = AnimationPlayableOutput.Create(graph, "Animation", animator);

            // mixer
            mixer = AnimationMixerPlayable.Create(graph, 2);
            output.SetSourcePlayable(mixer);

            // trans
            var ap = AnimationTransitionPlayable.Create(graph);

            trans = ap.GetBehaviour();

            // 连接到mixer
            mixer.ConnectInput(0, ap, 0);

            graph.Play();
        }

        ~CharacterAnimPlayer()
        {
            graph.Destroy();
        }

        #region play clip

        public void Update(float dt)
        {
            // 更新的播放player
            graph.Evaluate(dt);

            // 过渡结束, 将运行的input切换到curr上
            if (InTransition && trans.Playable.IsDone())
            {
                Playable p = trans.Next;
                trans.Reset();

                // Moves the finished transition's target onto input 1 and makes it curr again, so
                // IsDone tracks that clip from now on.
                SetCurr(p);
                InTransition = false;
            }
        }

        // 过渡时, 检测过渡结束后, 将curr设置到mixer input 1, 指向下一个playable
        public void PlayClip(AnimationClip clip, float transDuration = 0.0f)
        {
            // 保护机制
            if (clip == null)
            {
                return;
            }
            // This playable is used by both the blend branch and the direct branch.
            var p = CreateClipPlayable(clip);

            // curr is Null while a transition runs, so a clip requested mid-transition takes this
            // direct branch and cuts the blend short whatever transDuration is; the very first
            // clip also plays without blending.
            if (!curr.IsValid() || transDuration <= 0.0f)
            {
                // 结束过渡
                if (InTransition)
                {
                    trans.Reset();
                    InTransition = false;
                }

                SetCurr(p);
            }
            else
            {
                // 断开mixer input 1的链接(从一个clip播放器切换到另一个clip播放器, 需要past-now都进行修改
                mixer.DisconnectInput(1);

                // 以curr(pre)和p(now)的合并作为transition clip声源
                trans.Start(curr, p, transDuration);

                // 将curr置空, 避免过渡结束后出现修改playable状态的情况发生
                curr = Playable.Null;

                // 开启渐变, 将pre - now过渡playable连接到mixer input 0
                mixer.SwitchWeight(0);

                InTransition = true;
            }
        }

        private Playable CreateClipPlayable(AnimationClip clip)
        {
            AnimationClipPlayable p = AnimationClipPlayable.Create(graph, clip);

            // 非loop, 设置clip播放结束点, 避免播放完continue(含过渡时的continue)
            if (!clip.isLooping)
            {
                // Looping clips get no end point, so for them IsDone is not driven by the clip
                // length.
                p.SetDuration(clip.length);
            }

            return p;
        }

        /// <summary>
        /// Destroys whatever sat on input 1 before connecting p, so a clip replaced by a direct
        /// play is freed; a clip handed to the transition was already disconnected in PlayClip and
        /// is left alone here.
        /// </summary>
        private void SetCurr(Playable p)
        {
            // 断开过渡播放器链接, 链接input 1到当前p
            var old = mixer.GetInput(1);
            mixer.DisconnectInput(1);
            if (old.IsValid())
            {
                old.Destroy();
            }
            mixer.ConnectInput(1, p, 0);
            mixer.SwitchWeight(1);

            curr = p;
        }

        #endregion

        /// <summary>
        /// Destroys the graph and suppresses the finalizer, so the graph is destroyed only once.
        /// </summary>
        public void Dispose()
        {
            graph.Destroy();
            GC.SuppressFinalize(this);
        }
    }
}
