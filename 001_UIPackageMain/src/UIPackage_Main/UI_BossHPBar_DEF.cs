/*
 * Wraps the layered boss bar with a defense readout. OnUpdate latches onto the first battle
 * monster once, names it and initializes the inner bar. It then feeds the bar the monster's HP
 * each frame and shows the value of the monster's defense status, with the group visible only
 * while that value is above zero. Unlike the plain bar, it latches without checking the level's
 * monster or bar type. OnExit hides the component and clears the latch.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Linq;
using UIPackage_Main;
using UnityEngine;
using Utility;
using Fields;

namespace UIPackage_Main
{
    public class UI_BossHPBar_DEF : GComponent
    {
        public UI_BossHPBar m_BossHPBar;
        public GTextField m_TextField_DefenseCount;
        public GGroup m_Group;
        public const string URL = "ui://oky0ubd1j4kr9tl";

        private MonsterSystem.Monster monsterBossOrElite;
        private bool isHPBarInit;

        public static UI_BossHPBar_DEF CreateInstance()
        {
            return (UI_BossHPBar_DEF)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_DEF");
        }

        /// <summary>
        /// Children are bound by position, so indices 10, 12 and 13 must match the package
        /// component's child order.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_BossHPBar = (UI_BossHPBar)this.GetChildAt(10);
            this.m_TextField_DefenseCount = (GTextField)this.GetChildAt(12);
            this.m_Group = (GGroup)this.GetChildAt(13);
            this.OnCreate();
        }

        private void OnCreate()
        {
        }

        private void FindBossOrElite()
        {
                    // This runs only until a monster is latched. The layer count is read with a
                    // default of 0 and goes straight into Init, which needs at least 1.
                    if (this.monsterBossOrElite == null)
                    {
                        monsterBossOrElite = Main.Game.Battle.Monsters?.FirstOrDefault();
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
                // A missing storage, status or value reads as 0, which hides the group below.
                var statusDEF = this.monsterBossOrElite.StatusStorage?.GetStatus(UISystem.UIManager.Inst.status_DEF)?.Context.GetValue(Fields.F_Status.Status_Value).AsInt(0) ?? 0;
                this.m_TextField_DefenseCount.SetVar("count", statusDEF.ToString()).FlushVars();
                this.m_Group.visible = statusDEF > 0;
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
        public void OnEnter()
        {
            this.visible = true;

        }
    }
}
