/*
 * Shows the layered boss bar with a recovery gauge and a countdown. Each OnUpdate latches onto the
 * first battle monster once, names it and initializes the inner bar, then feeds it the boss HP. It
 * also reads three statuses from the monster. The first status's value over the third's, as a
 * percentage, fills the recovery bar, and the second status's lifetime is shown as the countdown,
 * hidden at zero. OnExit hides the component and clears the latch.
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
    public class UI_BossHPBar_Hero : GComponent
    {
        public UI_BossHPBar m_BossHPBar;
        public GTextField m_TextField_CountDown;
        public GProgressBar m_BossHPBar_HeroRecorver;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1j4kr9tg";

        private MonsterSystem.Monster monsterBossOrElite;
        private bool isHPBarInit;

        public static UI_BossHPBar_Hero CreateInstance()
        {
            return (UI_BossHPBar_Hero)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Hero");
        }

        /// <summary>
        /// Children are bound by position, so indices 0 to 2 must match the package component's
        /// child order.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            this.m_BossHPBar = (UI_BossHPBar)this.GetChildAt(0);
            this.m_TextField_CountDown = (GTextField)this.GetChildAt(1);
            this.m_BossHPBar_HeroRecorver = (GProgressBar)this.GetChildAt(2);
            this.m_t0 = this.GetTransitionAt(0);
            this.OnCreate();
        }

        private void OnCreate()
        {
        }

        /// <summary>
        /// This runs only until a monster is latched, and the layer count read with a default of 0
        /// goes straight into Init.
        /// </summary>
        private void FindBossOrElite()
        {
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

                // A missing storage, status or value reads as 0 in each of these three reads.
                var statusC_hero = this.monsterBossOrElite.StatusStorage?.GetStatus(UISystem.UIManager.Inst.status_C_hero)?.Context.GetValue(Fields.F_Status.Status_Value).AsInt(0) ?? 0;
                var statusC_hero1 = this.monsterBossOrElite.StatusStorage?.GetStatus(UISystem.UIManager.Inst.status_C_hero1)?.Context.GetValue(Fields.F_Status.Status_LifeTime).AsInt(0) ?? 0;
                var statusC_hero2 = this.monsterBossOrElite.StatusStorage?.GetStatus(UISystem.UIManager.Inst.status_C_hero2)?.Context.GetValue(Fields.F_Status.Status_Value).AsInt(0) ?? 0;
                // A zero third status gives an empty bar instead of a division by zero. For
                // example, values 30 and 120 give 25.
                this.m_BossHPBar_HeroRecorver.value = statusC_hero2 == 0 ? 0 : (double)statusC_hero / (double)statusC_hero2 * 100;
                this.m_TextField_CountDown.SetVar("count", statusC_hero1.ToString()).FlushVars();
                this.m_TextField_CountDown.visible = statusC_hero1 > 0;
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
