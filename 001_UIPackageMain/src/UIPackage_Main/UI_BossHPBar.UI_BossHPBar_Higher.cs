/*
 * Shows up to four small progress bars for the minions of the first monster in the battle.
 * Construction binds children four to seven as the bars, puts them in a fixed order into one list
 * and hides them. Each OnUpdate first looks for the monster, then hides every bar. It then shows
 * the bar at index i only for minion i when that minion exists and is alive, and fills it from the
 * minion's HP proportion. OnExit hides the component and drops the monster, so the next OnUpdate
 * looks it up again; OnEnter only makes the component visible.
 */
using UnityEngine;
using DataSystem;
using Utility.DataSystem;
using Utility;
using System.Collections.Generic;
using FairyGUI;
using FairyGUI.Utils;
using System.Linq;
using UISystem;
using Fields;
using Utility.PoolSystem;
using EquipmentSystem;
using StatusSystem;
using UnityEngine.Events;
using Priority_Queue;
using MonsterSystem;

namespace UIPackage_Main
{
    public class UI_BossHPBar_Higher : GComponent
    {
        public GProgressBar m_BossHPBar_PerHigher_0;
        public GProgressBar m_BossHPBar_PerHigher_1;
        public GProgressBar m_BossHPBar_PerHigher_2;
        public GProgressBar m_BossHPBar_PerHigher_3;
        public const string URL = "ui://oky0ubd1j4kr9tj";
        
        public static UI_BossHPBar_Higher CreateInstance()
        {
            return (UI_BossHPBar_Higher)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Higher");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            // Bars are bound by child position, so reordering the children in the package breaks
            // these casts.
            m_BossHPBar_PerHigher_0 = (GProgressBar)GetChildAt(4);
            m_BossHPBar_PerHigher_1 = (GProgressBar)GetChildAt(5);
            m_BossHPBar_PerHigher_2 = (GProgressBar)GetChildAt(6);
            m_BossHPBar_PerHigher_3 = (GProgressBar)GetChildAt(7);
            OnCreate();
        }

        #region CustomCode

        private void OnCreate()
        {
            InitChildHPBar();
            HideAllChildHPBar();
        }
        
        private List<GProgressBar> childHPBar_List;

        /// <summary>
        /// Created on first access, so InitChildHPBar can add to it during construction.
        /// </summary>
        private List<GProgressBar> ChildHPBar_List =>
            childHPBar_List ?? (childHPBar_List = new List<GProgressBar>());

        
        /// <summary>
        /// Order matters: list index i is the bar used for minion i in OnUpdate.
        /// </summary>
        private void InitChildHPBar()
        {
            ChildHPBar_List.Add(m_BossHPBar_PerHigher_0);
            ChildHPBar_List.Add(m_BossHPBar_PerHigher_1);
            ChildHPBar_List.Add(m_BossHPBar_PerHigher_2);
            ChildHPBar_List.Add(m_BossHPBar_PerHigher_3);
        }
        private void HideAllChildHPBar()
        {
            foreach (var hpBar in ChildHPBar_List)
            {
                hpBar.visible = false;
            }
        }

        private Monster monsterBossOrElite;
        private bool isHPBarInit;
        /// <summary>
        /// Only the first monster in Main.Game.Battle.Monsters is taken, and it is kept until OnExit
        /// clears it. While no monster exists yet, the lookup runs again on every update.
        /// </summary>
        private void FindBossOrElite()
        {
            if (monsterBossOrElite == null)
            {
                monsterBossOrElite = Main.Game.Battle.Monsters?.FirstOrDefault();
                if (monsterBossOrElite != null)
                {
                    isHPBarInit = true;
                }
            }
        }

        public void OnUpdate()
        {
            FindBossOrElite();
            if (isHPBarInit && monsterBossOrElite != null)
            {
                HideAllChildHPBar(); // 隐藏所有，然后逐个显示。如果去掉消失的过程，那么这一行也要去掉
                for (int i = 0; i < monsterBossOrElite.MinionList.Count; i++)
                {
                    var minion = monsterBossOrElite.MinionList.TryGet(i).Component;
                    // A dead or missing minion leaves its bar hidden, and a minion with no bar at
                    // its index is skipped.
                    if (minion != null && minion.Alive && ChildHPBar_List.TryGet(i, out GProgressBar hpBar))
                    {
                        hpBar.visible = true;
                        // The proportion is scaled by 100, so 0.35 gives a value of 35.
                        hpBar.value = (double)minion.HP_Proportion * 100;
                    }
                }
            }
        }
        
        public void OnExit()
        {
            visible = false;
            
            // Both fields are cleared so a later OnUpdate picks the current first monster again.
            isHPBarInit = false;
            monsterBossOrElite = null;
        }

        public void OnEnter()
        {
            visible = true;
        }

        #endregion
    }
}
