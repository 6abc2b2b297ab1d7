/*
 * Tooltip for a system plugin setting: its localized name and two effect descriptions, each with a
 * timing readout whose page a controller picks from the effect's time type. ConstructFromXML binds
 * the widgets by position and calls OnCreate, and UpdateUI then fills them and keeps no state
 * between calls. Count-down windows start from levelNumber_OnGain, the level the caller passes in,
 * and are compared with the current level from Main.Game.Data. The same setting therefore shows
 * different readouts depending on when it was gained.
 */
using BuildingSystem;
using FairyGUI;
using static FSM_Main;
using SystemPluginSystem;
using DataSystem;
using UISystem;
using UnityEngine;
using Utility;
using Vector2 = UnityEngine.Vector2;

namespace UIPackage_Main
{
    public partial class UI_Tooltip_SystemPluginItem : GLabel
    {
        #region UI

        /// <summary>
        /// Its selected index is set from the EffectTimeTypes value, so its pages must follow that
        /// enum's order; this component takes its controllers from positions 0 and 1.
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

        public const string URL = "ui://oky0ubd1w5go9jc";

        public static UI_Tooltip_SystemPluginItem CreateInstance()
        {
            return (UI_Tooltip_SystemPluginItem)UIPackage.CreateObject("UIPackage_Main", "Tooltip_SystemPluginItem");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Children are taken by position in the editor layout, so reordering them there shifts
            // these indices, and a child of another type makes its cast throw.
            m_Controller_TimeType_1 = GetControllerAt(0);
            m_Controller_TimeType_2 = GetControllerAt(1);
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

        #region UI Update

        /// <summary>
        /// levelNumber_OnGain is the level both count-down windows are measured from. A null
        /// setting returns with the widgets unchanged.
        /// </summary>
        public void UpdateUI(SystemPluginSetting systemPluginSetting, int levelNumber_OnGain)
        {
            if (systemPluginSetting is null)
            {
                return;
            }

            TextSetting textSetting = null;

            // A missing language setting or unknown name leaves textSetting null, and the texts
            // below fall back to the setting name.
            Main.Game.LanguageSetting?.Texts_SystemPlugin.TryGetValue(systemPluginSetting.SettingName, out textSetting);

            // The title falls back on a null or empty ShowName, the descriptions only on null.
            title = !string.IsNullOrEmpty(textSetting?.ShowName) ? textSetting.ShowName : systemPluginSetting.SettingName;

            m_TextField_Desc1.text = textSetting?.Description_Effect ?? systemPluginSetting.SettingName + "_Description";

            // Set before the switch, which may replace it with Invalid once a count-down window
            // has ended.
            m_Controller_TimeType_1.selectedIndex = (int)systemPluginSetting.EffectTimeType_1;

            #region Setting1

            // Instant and Infinite fill in no numbers; the controller page alone covers them.
            switch (systemPluginSetting.EffectTimeType_1)
            {
                case SystemPluginSetting.EffectTimeTypes.CountDown:
                    int levelNumber_Now = Main.Game.Data.LevelNumber;
                    // The start level is the gain level plus the delay, and the end level adds the
                    // duration on top.
                    var effectDelayLevelNumber = levelNumber_OnGain + systemPluginSetting.EffectDelay_1;
                    var effectDurationLevelNumber = levelNumber_OnGain + systemPluginSetting.EffectDelay_1 + systemPluginSetting.EffectDuration_1;

                    // Example: gained at level 5 with delay 2 and duration 3, start is 7 and end
                    // 10. At level 6 this branch shows 7, the level the effect starts at.
                    if (levelNumber_Now < effectDelayLevelNumber)
                    {
                        m_TextField_Delay1.visible = true;
                        m_TextField_Duration1.visible = false;
                        m_TextField_Delay1.SetVar("count", effectDelayLevelNumber.ToString()).FlushVars();
                    }
                    else if (effectDelayLevelNumber <= levelNumber_Now && levelNumber_Now < effectDurationLevelNumber)
                    {
                        // At level 8 the same setting lands here and shows 10 - 8 = 2 levels left.
                        m_TextField_Delay1.visible = false;
                        m_TextField_Duration1.visible = true;
                        var number = effectDurationLevelNumber - levelNumber_Now;
                        m_TextField_Duration1.SetVar("count", number.ToString()).FlushVars();
                    }
                    else
                    {
                        // At level 10 or later the window has ended, so the Invalid page replaces
                        // the count-down page.
                        m_Controller_TimeType_1.selectedIndex = (int)SystemPluginSetting.EffectTimeTypes.Invalid;
                    }

                    break;
                case SystemPluginSetting.EffectTimeTypes.LevelRange:
                    // x fills count1 and y fills count2 of the text template, shown as set and not
                    // offset by the gain level.
                    var count1 = systemPluginSetting.EffectLevelNumberRange_1.x;
                    var count2 = systemPluginSetting.EffectLevelNumberRange_1.y;
                    m_TextField_LevelRange1.SetVar("count1", count1.ToString()).FlushVars();
                    m_TextField_LevelRange1.SetVar("count2", count2.ToString()).FlushVars();
                    break;
                case SystemPluginSetting.EffectTimeTypes.Instant:

                    break;
                case SystemPluginSetting.EffectTimeTypes.Infinite:

                    break;
            }

            #endregion

            // Effect 2 runs the same steps with the _2 settings and widgets, falling back to the
            // same "_Description" text as effect 1.
            m_TextField_Desc2.text = textSetting?.Description_Effect2 ?? systemPluginSetting.SettingName + "_Description";

            m_Controller_TimeType_2.selectedIndex = (int)systemPluginSetting.EffectTimeType_2;

            #region Setting2

            switch (systemPluginSetting.EffectTimeType_2)
            {
                case SystemPluginSetting.EffectTimeTypes.CountDown:
                    int levelNumber_Now = Main.Game.Data.LevelNumber;
                    // Same window rule as effect 1: before the start level the start level is
                    // shown, inside the window the levels left, and after it the Invalid page.
                    var effectDelayLevelNumber = levelNumber_OnGain + systemPluginSetting.EffectDelay_2;
                    var effectDurationLevelNumber = levelNumber_OnGain + systemPluginSetting.EffectDelay_2 + systemPluginSetting.EffectDuration_2;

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
                    var count1 = systemPluginSetting.EffectLevelNumberRange_2.x;
                    var count2 = systemPluginSetting.EffectLevelNumberRange_2.y;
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
