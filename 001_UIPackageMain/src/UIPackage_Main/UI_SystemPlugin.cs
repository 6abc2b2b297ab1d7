/*
 * Shows one system plugin on a button: its localized name and two effect descriptions, each with a
 * timing readout whose page a controller picks from the effect's time type. ConstructFromXML binds
 * the child widgets by position and then calls OnCreate, and UpdateUI writes through those fields,
 * so it must come after construction. UpdateUI looks up localized text by the setting name and
 * falls back to the raw name. It then runs the same timing logic once for effect 1 and once for
 * effect 2, measuring count-down windows from the current level in Main.Game.Data.
 */
using BuildingSystem;
using DataSystem;
using FairyGUI;
using static FSM_Main;
using SystemPluginSystem;
using UISystem;
using UnityEngine;
using Utility;
using Utility.DataSystem;
using Vector2 = UnityEngine.Vector2;

namespace UIPackage_Main
{
    /// <summary>
    /// 系統外掛介面
    /// </summary>
    public partial class UI_SystemPlugin : GButton
    {
        #region UI

        /// <summary>
        /// Its selected index is set straight from the EffectTimeTypes value, so its pages must
        /// follow that enum's order.
        /// </summary>
        public Controller m_Controller_TimeType_1;

        public Controller m_Controller_TimeType_2;

        public GTextField m_TextField_Desc1;

        public GTextField m_TextField_Delay1;
        public GTextField m_TextField_Duration1;
        public GGroup m_CountDown1;
        public GTextField m_TextField_LevelRange1;
        public GGroup m_LevelRange1;

        public GTextField m_TextField_Infinite1;
        public GGroup m_Infinite1;

        public GTextField m_TextField_Invalid1;
        public GGroup m_Invalid1;

        public GTextField m_TextField_Desc2;
        
        public GTextField m_TextField_Delay2;
        public GTextField m_TextField_Duration2;
        public GGroup m_CountDown2;
        public GTextField m_TextField_LevelRange2;
        public GGroup m_LevelRange2;

        public GTextField m_TextField_Infinite2;
        public GGroup m_Infinite2;

        public GTextField m_TextField_Invalid2;
        public GGroup m_Invalid2;

        public const string URL = "ui://oky0ubd1lv1tc";

        /// <summary>
        /// Builds a new instance from the package; the cast throws if the created component is of
        /// another type.
        /// </summary>
        public static UI_SystemPlugin CreateInstance()
        {
            return (UI_SystemPlugin)UIPackage.CreateObject("UIPackage_Main", "SystemPlugin");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // The base call must run first, since it creates the children and controllers that the
            // lookups below read.
            base.ConstructFromXML(xml);

            // Controllers and children are taken by position in the editor layout, so reordering
            // them there shifts these indices, and a child of another type makes its cast throw.
            m_Controller_TimeType_1 = GetControllerAt(1);
            m_Controller_TimeType_2 = GetControllerAt(2);
            m_TextField_Desc1 = (GTextField)GetChildAt(3);
            m_TextField_Delay1 = (GTextField)GetChildAt(5);
            m_TextField_Duration1 = (GTextField)GetChildAt(6);
            m_CountDown1 = (GGroup)GetChildAt(7);
            m_TextField_LevelRange1 = (GTextField)GetChildAt(9);
            m_LevelRange1 = (GGroup)GetChildAt(10);
            m_TextField_Infinite1 = (GTextField)GetChildAt(11);
            m_Infinite1 = (GGroup)GetChildAt(13);
            m_TextField_Invalid1 = (GTextField)GetChildAt(15);
            m_Invalid1 = (GGroup)GetChildAt(16);
            m_TextField_Desc2 = (GTextField)GetChildAt(18);
            m_TextField_Delay2 = (GTextField)GetChildAt(20);
            m_TextField_Duration2 = (GTextField)GetChildAt(21);
            m_CountDown2 = (GGroup)GetChildAt(22);
            m_TextField_LevelRange2 = (GTextField)GetChildAt(24);
            m_LevelRange2 = (GGroup)GetChildAt(25);
            m_TextField_Infinite2 = (GTextField)GetChildAt(26);
            m_Infinite2 = (GGroup)GetChildAt(28);
            m_TextField_Invalid2 = (GTextField)GetChildAt(30);
            m_Invalid2 = (GGroup)GetChildAt(31);

            OnCreate();
        }

        #endregion

        #region Method

        /// <summary>
        /// 建構時的程式、方法
        /// </summary>
        private void OnCreate()
        {

        }

        #endregion

        #region Step

        /// <summary>
        /// Holds the last plugin passed to UpdateUI; it is assigned before the null check, so a
        /// null call clears it.
        /// </summary>
        private SystemPlugin plugin;

        /// <summary>
        /// A null plugin returns before any widget is touched, leaving the previous texts and pages
        /// in place.
        /// </summary>
        public void UpdateUI(SystemPlugin systemPlugin)
        {
            plugin = systemPlugin;

            if (systemPlugin is null)
            {
                return;
            }

            TextSetting textSetting = null;

            // A missing language setting or an unknown name leaves textSetting null, and every
            // text below then falls back to the setting name.
            Main.Game.LanguageSetting?.Texts_SystemPlugin.TryGetValue(systemPlugin.Setting.SettingName, out textSetting);

            // Unlike the descriptions, the title also falls back when ShowName is an empty string.
            title = !string.IsNullOrEmpty(textSetting?.ShowName) ? textSetting.ShowName : systemPlugin.Setting.SettingName;

            // Falls back only on a null description; the fallback is the setting name with
            // "_Description" appended.
            m_TextField_Desc1.text = textSetting?.Description_Effect ?? systemPlugin.Setting.SettingName + "_Description";

            // Set before the switch, which may replace it with Invalid for a count-down that has
            // no window left.
            m_Controller_TimeType_1.selectedIndex = (int)systemPlugin.Setting.EffectTimeType_1;

            #region Setting1

            // Instant and Infinite fill in no numbers, so for them the controller page is the
            // whole readout.
            switch (systemPlugin.Setting.EffectTimeType_1)
            {
                case SystemPluginSetting.EffectTimeTypes.CountDown:
                    // Both bounds are measured from the current level, so the delay branch is
                    // taken whenever EffectDelay_1 is above zero.
                    int levelNumber_Now = Main.Game.Data.LevelNumber;
                    var effectDelayLevelNumber = levelNumber_Now + systemPlugin.Setting.EffectDelay_1;
                    var effectDurationLevelNumber = levelNumber_Now + systemPlugin.Setting.EffectDelay_1 + systemPlugin.Setting.EffectDuration_1;

                    // Example: level 5, delay 2, duration 3 gives a start of 7 and an end of 10; 5
                    // < 7, so the delay text shows 7, the level the effect starts at, not the
                    // levels left.
                    if (levelNumber_Now < effectDelayLevelNumber)
                    {
                        m_TextField_Delay1.visible = true;
                        m_TextField_Duration1.visible = false;
                        m_TextField_Delay1.SetVar("count", effectDelayLevelNumber.ToString()).FlushVars();
                    }
                    else if (effectDelayLevelNumber <= levelNumber_Now && levelNumber_Now < effectDurationLevelNumber)
                    {
                        // With delay 0 and duration 3 at level 5, start is 5 and end 8, so this
                        // branch shows 8 - 5 = 3 levels left.
                        m_TextField_Delay1.visible = false;
                        m_TextField_Duration1.visible = true;
                        var number = effectDurationLevelNumber - levelNumber_Now;
                        m_TextField_Duration1.SetVar("count", number.ToString()).FlushVars();
                    }
                    else
                    {
                        // Reached only when EffectDelay_1 and EffectDelay_1 plus EffectDuration_1
                        // are both zero or less, such as both zero.
                        m_Controller_TimeType_1.selectedIndex = (int)SystemPluginSetting.EffectTimeTypes.Invalid;
                    }

                    break;
                case SystemPluginSetting.EffectTimeTypes.LevelRange:
                    // x fills count1 and y fills count2 of the text template, shown as set with no
                    // offset from the current level.
                    var count1 = systemPlugin.Setting.EffectLevelNumberRange_1.x;
                    var count2 = systemPlugin.Setting.EffectLevelNumberRange_1.y;
                    m_TextField_LevelRange1.SetVar("count1", count1.ToString()).FlushVars();
                    m_TextField_LevelRange1.SetVar("count2", count2.ToString()).FlushVars();
                    break;
                case SystemPluginSetting.EffectTimeTypes.Instant:

                    break;
                case SystemPluginSetting.EffectTimeTypes.Infinite:

                    break;
            }

            #endregion
            
            // Effect 2 repeats the effect 1 steps with the _2 settings and widgets, using the same
            // "_Description" fallback text.
            m_TextField_Desc2.text = textSetting?.Description_Effect2 ?? systemPlugin.Setting.SettingName + "_Description";

            m_Controller_TimeType_2.selectedIndex = (int)systemPlugin.Setting.EffectTimeType_2;

            #region Setting2

            // Same count-down rule as effect 1: a positive EffectDelay_2 shows the start level, a
            // delay of zero or less with a positive sum shows levels left, otherwise the Invalid
            // page.
            switch (systemPlugin.Setting.EffectTimeType_2)
            {
                case SystemPluginSetting.EffectTimeTypes.CountDown:
                    int levelNumber_Now = Main.Game.Data.LevelNumber;
                    var effectDelayLevelNumber = levelNumber_Now + systemPlugin.Setting.EffectDelay_2;
                    var effectDurationLevelNumber = levelNumber_Now + systemPlugin.Setting.EffectDelay_2 + systemPlugin.Setting.EffectDuration_2;

                    if (levelNumber_Now < effectDelayLevelNumber)
                    {
                        m_TextField_Delay2.visible = true;
                        m_TextField_Duration2.visible = false;
                        m_TextField_Delay2.SetVar("count", effectDelayLevelNumber.ToString()).FlushVars();
                    }
                    else if (effectDelayLevelNumber <= levelNumber_Now && levelNumber_Now < effectDurationLevelNumber)
                    {
                        m_TextField_Delay2.visible = false;
                        m_TextField_Duration2.visible = true;
                        var number = effectDurationLevelNumber - levelNumber_Now;
                        m_TextField_Duration2.SetVar("count", number.ToString()).FlushVars();
                    }
                    else
                    {
                        m_Controller_TimeType_2.selectedIndex = (int)SystemPluginSetting.EffectTimeTypes.Invalid;
                    }

                    break;
                case SystemPluginSetting.EffectTimeTypes.LevelRange:
                    var count1 = systemPlugin.Setting.EffectLevelNumberRange_2.x;
                    var count2 = systemPlugin.Setting.EffectLevelNumberRange_2.y;
                    m_TextField_LevelRange2.SetVar("count1", count1.ToString()).SetVar("count2", count2.ToString()).FlushVars();
                    break;
                case SystemPluginSetting.EffectTimeTypes.Instant:

                    break;
                case SystemPluginSetting.EffectTimeTypes.Infinite:

                    break;
            }

            #endregion
        }

        #endregion
    }
}
