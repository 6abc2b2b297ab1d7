/*
 * Builds the game-settings panel from its FairyGUI package and loads every control from the saved
 * settings. ConstructFromXML binds the generated fields to children by fixed index and then calls
 * OnCreate. OnCreate attaches the view to the root, centered and hidden, and hooks up the button
 * clicks. It fills each control's option list before selecting the saved value in it. The
 * resolution combo is filled and set through the no-confirmation path before its handler is added,
 * so startup never opens the revert popup.
 */
using System.Collections.Generic;
using System.Linq;
using DataSystem;
using FairyGUI;
using FairyGUI.Utils;
using Utility;
using Utility.DataSystem;

namespace UIPackage_Main
{
    /// <summary>
    /// UI_<see cref="UI_UIView_GameSetting"/>
    /// </summary>
    public partial class UI_UIView_GameSetting : GComponent
    {
        public GButton m_Button_Close;
        public GComboBox m_ComboBox_Resolution;
        public GComboBox m_ComboBox_DisplayMode;
        public GComboBox m_ComboBox_Language;
        public GSlider m_Slider_Volume_BGM;
        public GSlider m_Slider_Volume_SFX;
        public GButton m_Button_BoundaryMovement;
        public GButton m_Btn_Shortcut;
        public GButton m_Btn_MainMenu;
        public GButton m_Btn_Restart;
        public UI_Panel_Shortcut m_Panel_Shortcut;
        public const string URL = "ui://oky0ubd1mnw783";

        /// <summary>
        /// The cast succeeds only when the package is set to build this item as this class;
        /// otherwise CreateObject returns a plain component and the cast throws.
        /// </summary>
        public static UI_UIView_GameSetting CreateInstance()
        {
            return (UI_UIView_GameSetting)UIPackage.CreateObject("UIPackage_Main", "UIView_GameSetting");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Indices are positions in the authored child list, and children 2 to 7 have no field.
            // Reordering children in the editor shifts these positions and breaks the casts.
            m_Button_Close = (GButton)GetChildAt(1);
            m_ComboBox_Resolution = (GComboBox)GetChildAt(8);
            m_ComboBox_DisplayMode = (GComboBox)GetChildAt(9);
            m_ComboBox_Language = (GComboBox)GetChildAt(10);
            m_Slider_Volume_BGM = (GSlider)GetChildAt(11);
            m_Slider_Volume_SFX = (GSlider)GetChildAt(12);
            m_Button_BoundaryMovement = (GButton)GetChildAt(13);
            m_Btn_Shortcut = (GButton)GetChildAt(14);
            m_Btn_MainMenu = (GButton)GetChildAt(15);
            m_Btn_Restart = (GButton)GetChildAt(16);
            m_Panel_Shortcut = (UI_Panel_Shortcut)GetChildAt(17);

            // Runs only after every field is bound, because OnCreate dereferences all of them.
            OnCreate();
        }

        private void OnCreate()
        {
            // The view is put on the root at creation but kept invisible; OnEnter only needs to
            // re-add it and show it.
            GRoot.inst.AddChild(this);
            Center();
            this.visible = false;

            #region 绑定Button事件
            this.m_Button_Close.onClick.Add(OnClicked_Btn_Close);
            this.m_Btn_Shortcut.onClick.Add(OnClicked_Btn_Shortcut);
            this.m_Btn_MainMenu.onClick.Add(OnClicked_Btn_MainMenu);
            this.m_Btn_Restart.onClick.Add(OnClicked_Btn_Restart);
            #endregion

            // Translates the base display-mode labels into each language, keyed by the language's
            // SettingName, so changing language can swap the combo's items without rebuilding
            // them.
            languageKey_DisplayModeArray_Dict = new Dictionary<string, string[]>();
            foreach (var languageSetting in SettingCenter.GetSettings<LanguageSetting>())
            {
                var array = displayModeArray.Select(displayMode => languageSetting.GetShowNameFromTexts_UI(displayMode)).ToArray();
                DictionaryEX.GetOrNew(languageKey_DisplayModeArray_Dict, languageSetting.SettingName, () => array);
            }
            // Items must be set before selectedIndex below. If the saved language has no entry,
            // the items authored in the editor stay.
            ChangeDisplayModeArray(CurrentLanguage);
            // A display-mode pick goes through the resolution handler, which reads both combos and
            // applies them together.
            this.m_ComboBox_DisplayMode.onChanged.Add(OnResolutionChanged);
            // Setting the index from code does not fire the handler, as only a user's pick raises
            // onChanged, so no revert popup is shown at startup.
            this.m_ComboBox_DisplayMode.selectedIndex = System.Convert.ToInt32(CurrentIsFullScreen);

            var languageSettings = SettingCenter.GetSettings<LanguageSetting>();
            // Items and values come from the same sequence in the same order, so row i shows
            // ShowName and stores SettingName.
            this.m_ComboBox_Language.items = languageSettings.Select(setting => setting.ShowName).ToArray();
            this.m_ComboBox_Language.values = languageSettings.Select(setting => setting.SettingName).ToArray();
            this.m_ComboBox_Language.onChanged.Add(OnLanguageChanged);
            // Setting the saved language from code shows it without firing its handler.
            this.m_ComboBox_Language.value = CurrentLanguage;

            // The label list must exist before TrySetResolution, which checks the saved label
            // against it.
            RefreshResolution();
            TrySetResolution(CurrentResolution, CurrentIsFullScreen);
            this.m_ComboBox_Resolution.onChanged.Add(OnResolutionChanged);

            // Values are assigned before the handlers are added, so loading them writes nothing
            // back to the save.
            this.m_Slider_Volume_BGM.value = CurrentVolume_BGM;
            this.m_Slider_Volume_SFX.value = CurrentVolume_SFX;
            this.m_Slider_Volume_BGM.onChanged.Add(OnVolume_BGM_Changed);
            this.m_Slider_Volume_SFX.onChanged.Add(OnVolume_SFX_Changed);

            this.m_Button_BoundaryMovement.onChanged.Add(OnBoundaryMovementChanged);
            this.m_Button_BoundaryMovement.selected = CurrentBoundaryMovement;
        }
    }
}
