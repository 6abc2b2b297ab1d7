/*
 * Shows a speed reading and a countdown instead of an HP bar, tied to the first monster in the
 * battle. Once a monster is found, each OnUpdate reads two values: the value of the status named
 * by UIManager.Inst.status_B_sphere on that monster, and the battle time. It writes both into the
 * count variable of the two text fields. OnExit hides the component and clears the monster.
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
    public class UI_BossHPBar_Sphere : GComponent
    {
        public GTextField m_TextField_Speed;
        public GTextField m_TextField_CountDown;
        public GGroup m_Group;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1j4kr9tf";
        
        public static UI_BossHPBar_Sphere CreateInstance()
        {
            return (UI_BossHPBar_Sphere)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Sphere");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_TextField_Speed = (GTextField)GetChildAt(3);
            m_TextField_CountDown = (GTextField)GetChildAt(4);
            m_Group = (GGroup)GetChildAt(5);
            m_t0 = GetTransitionAt(0);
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
                    isHPBarInit = true;
                }
            }
        }

        public void OnUpdate()
        {
            FindBossOrElite();
            if (isHPBarInit && monsterBossOrElite != null)
            {
                var status = monsterBossOrElite.StatusStorage?.GetStatus(UIManager.Inst.status_B_sphere);
                // With no status storage or no such status, speed is 0; negative values are raised
                // to 0.
                var speed = status?.Context.GetValue(F_Status.Status_Value).AsFloat() ?? 0;
                speed = Mathf.Max(speed, 0);

                // Counts down from 25 using battle time and is held within 0 to 25, so at a battle
                // time of 7.4 it is 17.6.
                var countDown = Mathf.Clamp(25f - Main.Game.Battle.Time, 0, 25);
                
                // N0 rounds to a whole number, so 17.6 shows as 18, while speed keeps two
                // decimals, so 1.5 shows as 1.50. FlushVars applies the new variable to the text.
                m_TextField_CountDown.SetVar("count", countDown.ToString("N0")).FlushVars();
                m_TextField_Speed.SetVar("count", speed.ToString("N2")).FlushVars();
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
