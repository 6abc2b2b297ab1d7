/*
 * Wraps the right corner component, binds its seventeen images and seven transitions by position,
 * and stops any transitions that are playing on request. Callers play the named show transitions,
 * and StopAllTransition halts the running ones before another sequence starts. Each stopped
 * transition is left in its end state without its completion callback running.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Numerics;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Component_RightCorner : GComponent
    {
        public GImage m_D;
        public GImage m_5c;
        public GImage m_4c;
        public GImage m_3c;
        public GImage m_2c;
        public GImage m_1c;
        public GImage m_0b;
        public GImage m_0b1;
        public GImage m_1b;
        public GImage m_2b;
        public GImage m_4b;
        public GImage m_5b;
        public GImage m_1a;
        public GImage m_2a;
        public GImage m_3a;
        public GImage m_4a;
        public GImage m_5a;
        public Transition m_Transition_All;
        public Transition m_Transition_StartBattleShow;
        public Transition m_Transition_DrawCardShow;
        public Transition m_Transition_LootLevelShow;
        public Transition m_Transition_SupplyLevelShow;
        public Transition m_Transition_Reset;
        public Transition m_Transition_All_1;
        public const string URL = "ui://oky0ubd1fm2q9l8";

        public static UI_Component_RightCorner CreateInstance()
        {
            return (UI_Component_RightCorner)UIPackage.CreateObject("UIPackage_Main", "Component_RightCorner");
        }

        public UI_Component_RightCorner()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Image fields start at child 2 and run through child 18 in order. Inserting or
            // removing a child before them in the package shifts every binding after it.
            m_D = (GImage)GetChildAt(2);
            m_5c = (GImage)GetChildAt(3);
            m_4c = (GImage)GetChildAt(4);
            m_3c = (GImage)GetChildAt(5);
            m_2c = (GImage)GetChildAt(6);
            m_1c = (GImage)GetChildAt(7);
            m_0b = (GImage)GetChildAt(8);
            m_0b1 = (GImage)GetChildAt(9);
            m_1b = (GImage)GetChildAt(10);
            m_2b = (GImage)GetChildAt(11);
            m_4b = (GImage)GetChildAt(12);
            m_5b = (GImage)GetChildAt(13);
            m_1a = (GImage)GetChildAt(14);
            m_2a = (GImage)GetChildAt(15);
            m_3a = (GImage)GetChildAt(16);
            m_4a = (GImage)GetChildAt(17);
            m_5a = (GImage)GetChildAt(18);
            // The seven transitions are fetched by position 0 to 6, so their order in the package
            // decides which field gets which animation.
            m_Transition_All = GetTransitionAt(0);
            m_Transition_StartBattleShow = GetTransitionAt(1);
            m_Transition_DrawCardShow = GetTransitionAt(2);
            m_Transition_LootLevelShow = GetTransitionAt(3);
            m_Transition_SupplyLevelShow = GetTransitionAt(4);
            m_Transition_Reset = GetTransitionAt(5);
            m_Transition_All_1 = GetTransitionAt(6);
            OnCreate();
        }

        private void OnCreate()
        {

        }

        /// <summary>
        /// Stops each transition that is currently playing and skips idle ones. Each stop jumps the
        /// transition to its end values. Where two transitions drive the same child, the values of
        /// the one stopped later remain, so the order of these checks matters.
        /// </summary>
        public void StopAllTransition()
        {
            if (m_Transition_Reset.playing)
            {
                // Stop(true, false) completes the transition instantly and does not run its
                // completion callback, so no follow-up logic tied to the animation ends fires.
                m_Transition_Reset.Stop(true, false);
            }
            if (m_Transition_All.playing)
            {
                m_Transition_All.Stop(true, false);
            }
            if (m_Transition_All_1.playing)
            {
                m_Transition_All_1.Stop(true, false);
            }
            if (m_Transition_DrawCardShow.playing)
            {
                m_Transition_DrawCardShow.Stop(true, false);
            }
            if (m_Transition_LootLevelShow.playing)
            {
                m_Transition_LootLevelShow.Stop(true, false);
            }
            if (m_Transition_StartBattleShow.playing)
            {
                m_Transition_StartBattleShow.Stop(true, false);
            }
            if (m_Transition_SupplyLevelShow.playing)
            {
                m_Transition_SupplyLevelShow.Stop(true, false);
            }

        }
    }
}
