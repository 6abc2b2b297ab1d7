/*
 * Full-screen battle view holding eight boss health-bar components, of which at most one is driven
 * at a time, chosen by the current monster's HP bar type. Creation through the package factory
 * runs ConstructFromXML, which binds the fields by child index, attaches the view to the root and
 * hides every bar. OnEnter picks a MonsterSetting from the level data and stores it. OnUpdate
 * reads that stored setting on each update, so nothing is forwarded until OnEnter has stored a
 * non-null setting. OnExit hides the view and calls OnExit on all eight bars, whatever the stored
 * type.
 */
using System.Linq;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
using DataSystem;

namespace UIPackage_Main
{
    public class UI_UIView_Game_Battle : GComponent
    {
        public Controller m_c1;
        public UI_BossHPBar_Normal m_BossHPBar_Normal;
        public UI_BossHPBar_Slime m_BossHPBar_Slime;
        public UI_BossHPBar_Zealot m_BossHPBar_Zealot;
        public UI_BossHPBar_DEF m_BossHPBar_DEF;
        public UI_BossHPBar_Hands8 m_BossHPBar_Hands8;
        public UI_BossHPBar_Hero m_BossHPBar_Hero;
        public UI_BossHPBar_Higher m_BossHPBar_Higher;
        public UI_BossHPBar_Sphere m_BossHPBar_Sphere;
        public const string URL = "ui://oky0ubd1cyfm1";

        /// <summary>
        /// Assigned only in OnEnter and never cleared. While it is null, OnUpdate logs a warning
        /// and forwards nothing.
        /// </summary>
        MonsterSetting monsterSetting = null;


        public static UI_UIView_Game_Battle CreateInstance()
        {
            return (UI_UIView_Game_Battle)UIPackage.CreateObject("UIPackage_Main", "UIView_Game_Battle");
        }

        public UI_UIView_Game_Battle()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Indices must match the child order in the package layout; a different component at
            // one of these positions makes its cast throw.
            m_c1 = GetControllerAt(0);
            m_BossHPBar_Normal = (UI_BossHPBar_Normal)GetChildAt(0);
            m_BossHPBar_Slime = (UI_BossHPBar_Slime)GetChildAt(1);
            m_BossHPBar_Zealot = (UI_BossHPBar_Zealot)GetChildAt(2);
            m_BossHPBar_DEF = (UI_BossHPBar_DEF)GetChildAt(3);
            m_BossHPBar_Hands8 = (UI_BossHPBar_Hands8)GetChildAt(4);
            m_BossHPBar_Hero = (UI_BossHPBar_Hero)GetChildAt(5);
            m_BossHPBar_Higher = (UI_BossHPBar_Higher)GetChildAt(6);
            m_BossHPBar_Sphere = (UI_BossHPBar_Sphere)GetChildAt(7);


            // Runs after the fields are assigned, because OnCreate reads them.
            OnCreate();
        }

        void OnCreate()
        {
            // Attaches itself to the root on creation and fills the screen. The Size relation
            // keeps it matching the root when the screen resizes.
            GRoot.inst.AddChild(this);
            this.MakeFullScreen();
            this.AddRelation(GRoot.inst, RelationType.Size);

            // All bars start hidden, and this view never sets any bar visible itself.
            m_BossHPBar_Normal.visible = false;
            m_BossHPBar_Slime.visible = false;
            m_BossHPBar_Zealot.visible = false;
            m_BossHPBar_DEF.visible = false;
            m_BossHPBar_Hands8.visible = false;
            m_BossHPBar_Hero.visible = false;
            m_BossHPBar_Higher.visible = false;
            m_BossHPBar_Sphere.visible = false;
        }



        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Logs on every update while no setting is stored, so the warning repeats each frame
            // until OnEnter succeeds.
            if (monsterSetting == null)
            {
                UnityEngine.Debug.LogWarning($"LevelSetting:{Main.Game?.Data?.LevelSetting}\t MonsterSetting:{Main.Game?.Data?.LevelSetting?.MonsterSetting}");
                return;
            }

            // Only the bar matching the type is updated. A type with no case here falls to default
            // and updates nothing.
            switch (monsterSetting.MonsterHpBarType)
            {
                case MonsterSetting.MonsterHPBarTypes.Normal:
                    m_BossHPBar_Normal.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Slime:
                    m_BossHPBar_Slime.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Zealot:
                    m_BossHPBar_Zealot.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.DEF:
                    m_BossHPBar_DEF.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Hands8:
                    m_BossHPBar_Hands8.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Hero:
                    m_BossHPBar_Hero.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Higher:
                    m_BossHPBar_Higher.OnUpdate();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Sphere:
                    m_BossHPBar_Sphere.OnUpdate();
                    break;
                default:
                    break;
            }
        }


        public void OnEnter()
        {
            this.visible = true;
            // If MonsterType is neither Single nor Normal, monsterSetting is not reassigned and
            // keeps whatever an earlier OnEnter stored, because OnExit never clears it.
            if (Main.Game.Data.LevelSetting.MonsterType == LevelSetting.MonsterTyps.Single)
            {
                // Single-monster level: uses the level's one MonsterSetting.
                monsterSetting = Main.Game.Data.LevelSetting.MonsterSetting;
            }
            else if (Main.Game.Data.LevelSetting.MonsterType == LevelSetting.MonsterTyps.Normal)
            {
                // Normal level: takes the first entry of MonsterSettings. An empty list yields
                // null, which then takes the warning-and-return path below.
                monsterSetting = Main.Game.Data.LevelSetting.MonsterSettings.FirstOrDefault();
            }

            if (monsterSetting == null)
            {
                UnityEngine.Debug.LogWarning($"monsterSetting:{monsterSetting}");
                return;
            }

            // Mirrors the switch in OnUpdate. Adding a bar type needs a field and binding, hiding
            // in OnCreate, a case in both switches and an OnExit call.
            switch (monsterSetting.MonsterHpBarType)
            {
                case MonsterSetting.MonsterHPBarTypes.Normal:
                    m_BossHPBar_Normal.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Slime:
                    m_BossHPBar_Slime.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Zealot:
                    m_BossHPBar_Zealot.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.DEF:
                    m_BossHPBar_DEF.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Hands8:
                    m_BossHPBar_Hands8.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Hero:
                    m_BossHPBar_Hero.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Higher:
                    m_BossHPBar_Higher.OnEnter();
                    break;
                case MonsterSetting.MonsterHPBarTypes.Sphere:
                    m_BossHPBar_Sphere.OnEnter();
                    break;
                default:
                    break;
            }
        }

        public void OnExit()
        {
            this.visible = false;
            // Every bar receives OnExit, not just the one that was entered, so each bar's OnExit
            // can run without a matching OnEnter.
            m_BossHPBar_Normal.OnExit();
            m_BossHPBar_Slime.OnExit();
            m_BossHPBar_Zealot.OnExit();
            m_BossHPBar_DEF.OnExit();
            m_BossHPBar_Hands8.OnExit();
            m_BossHPBar_Hero.OnExit();
            m_BossHPBar_Higher.OnExit();
            m_BossHPBar_Sphere.OnExit();
        }
    }
}
