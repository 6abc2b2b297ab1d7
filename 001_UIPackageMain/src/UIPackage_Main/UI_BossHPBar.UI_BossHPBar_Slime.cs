/*
 * Shows one boss HP bar that takes its name and scale from the first monster but is filled with
 * the summed HP of all living monsters. FindBossOrElite sets the name and calls Init once with
 * that first monster's maximum HP and bar count. Every later OnUpdate sets the bar to totalHP.
 * OnExit hides the component and clears the monster, so setup repeats next time.
 */
using UnityEngine;
using DataSystem;
using Utility.DataSystem;
using Utility;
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
    public class UI_BossHPBar_Slime : GComponent
    {
        public UI_BossHPBar m_BossHPBar;
        public const string URL = "ui://oky0ubd1j4kr9tn";
        
        public static UI_BossHPBar_Slime CreateInstance()
        {
            return (UI_BossHPBar_Slime)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Slime");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_BossHPBar = (UI_BossHPBar)GetChildAt(0);
            OnCreate();
        }

        #region CustomCode

        private void OnCreate()
        {
        }
        /// <summary>
        /// Sums the HP of every living monster, so three living monsters at 40, 30 and 10 give 80.
        /// If the game, the battle or the list is null, it yields 100.
        /// </summary>
        decimal totalHP => Main.Game?.Battle?.Monsters_Living?.Sum(upRefMonster => upRefMonster.Component.HP) ?? 100;

        private Monster monsterBossOrElite;
        private bool isHPBarInit;
        private void FindBossOrElite()
        {
            if (monsterBossOrElite == null)
            {
                monsterBossOrElite = Main.Game.Battle.Monsters?.FirstOrDefault();
                if (monsterBossOrElite != null)
                {
                    TextSetting text = null;
                    Main.Game.LanguageSetting?.Texts_Monster.TryGetValue(monsterBossOrElite.Setting.SettingName, out text);
                    m_BossHPBar.m_TextField_Name.text = text?.ShowName ?? monsterBossOrElite.Setting.SettingName;
                    var hpBarTotalCount = monsterBossOrElite.Context.GetValue(F_Monster.Monster_HPBarTotalCount).AsInt(0);
                    m_BossHPBar.Init(monsterBossOrElite.HP_Max, hpBarTotalCount);
                    
                    isHPBarInit = true;
                }
            }
        }

        public void OnUpdate()
        {
            FindBossOrElite();
            // Only the flag is checked, because the value shown does not read the first monster.
            if (isHPBarInit)
            {
                m_BossHPBar.SetValue(totalHP);
            }
        }
        
        public void OnExit()
        {
            visible = false;
            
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
