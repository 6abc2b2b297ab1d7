/*
 * Shows the layered boss bar plus small bars for up to eight of the boss's minions. OnCreate
 * gathers the first eight per-hand bars into a list by position and hides them. Each OnUpdate
 * latches onto the first battle monster once and initializes the inner bar, then feeds it the boss
 * HP. It then hides every minion bar and shows again each bar whose slot in the minion list holds
 * a living minion, set from that minion's HP share. OnExit hides the component and clears the
 * latch.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Collections.Generic;
using System.Linq;
using UIPackage_Main;
using UnityEngine;
using Utility;
using Fields;

namespace UIPackage_Main
{
    public class UI_BossHPBar_Hands8 : GComponent
    {
        public GProgressBar m_BossHPBar_PerHand_0;
        public GProgressBar m_BossHPBar_PerHand_1;
        public GProgressBar m_BossHPBar_PerHand_2;
        public GProgressBar m_BossHPBar_PerHand_3;
        public GProgressBar m_BossHPBar_PerHand_4;
        public GProgressBar m_BossHPBar_PerHand_5;
        public GProgressBar m_BossHPBar_PerHand_6;
        public GProgressBar m_BossHPBar_PerHand_7;
        public GProgressBar m_BossHPBar_PerHand_0_2;
        public GProgressBar m_BossHPBar_PerHand_1_2;
        public GProgressBar m_BossHPBar_PerHand_2_2;
        public GProgressBar m_BossHPBar_PerHand_3_2;
        public GProgressBar m_BossHPBar_PerHand_4_2;
        public GProgressBar m_BossHPBar_PerHand_5_2;
        public GProgressBar m_BossHPBar_PerHand_6_2;
        public GProgressBar m_BossHPBar_PerHand_7_2;
        public UI_BossHPBar m_BossHPBar;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1j4kr9td";

        private MonsterSystem.Monster monsterBossOrElite;
        private bool isHPBarInit;
        private List<GProgressBar> childHPBar_List;
        /// <summary>
        /// The list is created on first read, so InitChildHPBar can add to it during construction
        /// without a separate allocation step.
        /// </summary>
        private List<GProgressBar> ChildHPBar_List => this.childHPBar_List ?? (this.childHPBar_List = new List<GProgressBar>());

        public static UI_BossHPBar_Hands8 CreateInstance()
        {
            return (UI_BossHPBar_Hands8)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Hands8");
        }

        /// <summary>
        /// The per-hand bars sit at children 7 to 14 and 16 to 23, and the inner layered bar at 24,
        /// so the package's child order must match.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_BossHPBar_PerHand_0 = (GProgressBar)this.GetChildAt(7);
            this.m_BossHPBar_PerHand_1 = (GProgressBar)this.GetChildAt(8);
            this.m_BossHPBar_PerHand_2 = (GProgressBar)this.GetChildAt(9);
            this.m_BossHPBar_PerHand_3 = (GProgressBar)this.GetChildAt(10);
            this.m_BossHPBar_PerHand_4 = (GProgressBar)this.GetChildAt(11);
            this.m_BossHPBar_PerHand_5 = (GProgressBar)this.GetChildAt(12);
            this.m_BossHPBar_PerHand_6 = (GProgressBar)this.GetChildAt(13);
            this.m_BossHPBar_PerHand_7 = (GProgressBar)this.GetChildAt(14);
            this.m_BossHPBar_PerHand_0_2 = (GProgressBar)this.GetChildAt(16);
            this.m_BossHPBar_PerHand_1_2 = (GProgressBar)this.GetChildAt(17);
            this.m_BossHPBar_PerHand_2_2 = (GProgressBar)this.GetChildAt(18);
            this.m_BossHPBar_PerHand_3_2 = (GProgressBar)this.GetChildAt(19);
            this.m_BossHPBar_PerHand_4_2 = (GProgressBar)this.GetChildAt(20);
            this.m_BossHPBar_PerHand_5_2 = (GProgressBar)this.GetChildAt(21);
            this.m_BossHPBar_PerHand_6_2 = (GProgressBar)this.GetChildAt(22);
            this.m_BossHPBar_PerHand_7_2 = (GProgressBar)this.GetChildAt(23);
            this.m_BossHPBar = (UI_BossHPBar)this.GetChildAt(24);
            this.m_t0 = this.GetTransitionAt(0);
            this.OnCreate();
        }

        /// <summary>
        /// This runs after binding because it reads the bound bars, and every minion bar starts
        /// hidden until OnUpdate finds living minions.
        /// </summary>
        private void OnCreate()
        {
            this.InitChildHPBar();
            this.HideAllChildHPBar();
        }

        /// <summary>
        /// List position equals minion slot, so entry i is the bar for MinionList index i.
        /// </summary>
        private void InitChildHPBar()
        {
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_0);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_1);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_2);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_3);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_4);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_5);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_6);
            this.ChildHPBar_List.Add(this.m_BossHPBar_PerHand_7);
        }

        /// <summary>
        /// This is called each frame so that bars of minions that died or left disappear before
        /// live ones are shown again.
        /// </summary>
        private void HideAllChildHPBar()
        {
            foreach (var hpBar in this.ChildHPBar_List)
            {
                hpBar.visible = false;
            }
        }

        /// <summary>
        /// This latches once onto the first battle monster, names the inner bar from the localized
        /// text or the setting name, and initializes it with the maximum HP and the configured
        /// layer count.
        /// </summary>
        private void FindBossOrElite()
        {
            if (this.monsterBossOrElite == null)
            {
                this.monsterBossOrElite = Main.Game.Battle.Monsters?.FirstOrDefault();
                if (this.monsterBossOrElite != null)
                {
                    var textSetting = null as DataSystem.TextSetting;
                    Main.Game.LanguageSetting?.Texts_Monster.TryGetValue(this.monsterBossOrElite.Setting.SettingName, out textSetting);
                    this.m_BossHPBar.m_TextField_Name.text = textSetting?.ShowName ?? this.monsterBossOrElite.Setting.SettingName;
                    var HPBarTotalCount = this.monsterBossOrElite.Context.GetValue(Fields.F_Monster.Monster_HPBarTotalCount).AsInt(0);
                    this.m_BossHPBar.Init(this.monsterBossOrElite.HP_Max, HPBarTotalCount);
                    this.isHPBarInit = true;
                }

            }
        }

        public void OnUpdate()
        {
            this.FindBossOrElite();
            if (this.isHPBarInit && this.monsterBossOrElite != null)
            {
                this.m_BossHPBar.SetValue(this.monsterBossOrElite.HP);
                // Hiding first and re-showing live slots keeps a bar visible only for a minion
                // alive this frame.
                this.HideAllChildHPBar();
                for (var i = 0; i < this.monsterBossOrElite.MinionList.Count; i++)
                {
                    // Minions past the eighth slot find no bar, and an empty or dead slot leaves
                    // its bar hidden.
                    var monster_Minion = this.monsterBossOrElite.MinionList.TryGet(i).Component;
                    if (monster_Minion != null && monster_Minion.Alive && this.ChildHPBar_List.TryGet(i, out var progressBar))
                    {
                        progressBar.visible = true;
                        // The bar value is the HP proportion times 100, so a minion at 0.25 shows
                        // 25.
                        progressBar.value = (double)monster_Minion.HP_Proportion * 100;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the latch makes the next OnUpdate re-find a monster and re-initialize the inner
        /// bar.
        /// </summary>
        public void OnExit()
        {
            this.visible = false;
            this.isHPBarInit = false;
            this.monsterBossOrElite = null;
        }

        /// <summary>
        /// This only shows the component; the next OnUpdate refills the latch.
        /// </summary>
        public void OnEnter()
        {
            this.visible = true;

        }
    }
}
