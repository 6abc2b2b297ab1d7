/*
 * Drives one named boss HP bar for the first monster in the battle. On the first OnUpdate that
 * finds a monster, FindBossOrElite sets the name, initializes the bar with the monster's maximum
 * HP and bar count, and marks the bar ready. Later updates only push the current HP into the bar.
 * OnExit hides the component and clears the monster, so the next battle sets the bar up again.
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
    public class UI_BossHPBar_Normal : GComponent
    {
        public UI_BossHPBar m_BossHPBar;
        public const string URL = "ui://oky0ubd1j4kr9tm";
        
        public static UI_BossHPBar_Normal CreateInstance()
        {
            return (UI_BossHPBar_Normal)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Normal");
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
                    // When the language lookup finds no entry, text stays null and the raw setting
                    // name is shown.
                    Main.Game.LanguageSetting?.Texts_Monster.TryGetValue(monsterBossOrElite.Setting.SettingName, out text);
                    m_BossHPBar.m_TextField_Name.text = text?.ShowName ?? monsterBossOrElite.Setting.SettingName;
                    var hpBarTotalCount = monsterBossOrElite.Context.GetValue(F_Monster.Monster_HPBarTotalCount).AsInt(0);
                    // Init runs once per found monster, so a later change to the maximum HP is not
                    // picked up until OnExit clears the monster.
                    m_BossHPBar.Init(monsterBossOrElite.HP_Max, hpBarTotalCount);
                    
                    isHPBarInit = true;
                }
            }
        }

        public void OnUpdate()
        {
            FindBossOrElite();
            if (isHPBarInit && monsterBossOrElite != null)
            {
                m_BossHPBar.SetValue(monsterBossOrElite.HP);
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
