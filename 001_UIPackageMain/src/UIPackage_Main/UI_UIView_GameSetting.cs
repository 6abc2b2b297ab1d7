/*
 * Holds the settings view's state and the properties that link each setting to
 * SaveCenter.MetaData. Every setter stores the value, saves the metadata at once and applies its
 * runtime effect. Startup loading and the control handlers both go through these properties.
 * Display-mode labels are looked up per language in a dictionary that is built at creation.
 */
using System.Collections.Generic;


using FairyGUI;
using UnityEngine;
using Utility.DataSystem;

using static Main;

namespace UIPackage_Main
{
    public partial class UI_UIView_GameSetting : GComponent
    {
        /// <summary>
        /// Labels in combo index order: index 0 is windowed and index 1 is full screen, matching
        /// Convert.ToInt32 of the full-screen flag.
        /// </summary>
        private static readonly string[] displayModeArray = {"窗口", "全屏"};
        /// <summary>
        /// Holds the "WIDTHxHEIGHT" labels and stays null until RefreshResolution runs.
        /// </summary>
        private string[] resolutionLabels;
        private Dictionary<string, string[]> languageKey_DisplayModeArray_Dict;

        /// <summary>
        /// Stored as the combo label, for example "1280x720", and parsed again whenever it is
        /// applied.
        /// </summary>
        private string CurrentResolution
        {
            get => SaveCenter.MetaData.resolution;
            set
            {
                SaveCenter.MetaData.resolution = value;
                SaveCenter.SaveMetaData();
            }
        }

        private bool CurrentIsFullScreen
        {
            get
            {
                // Reading the flag also sets the cursor lock: the cursor is confined to the window
                // in windowed mode and free in full screen.
                Cursor.lockState = SaveCenter.MetaData.fullScreen ? CursorLockMode.None : CursorLockMode.Confined;
                return SaveCenter.MetaData.fullScreen;
            }
            set
            {
                SaveCenter.MetaData.fullScreen = value;
                SaveCenter.SaveMetaData();
                Cursor.lockState = SaveCenter.MetaData.fullScreen ? CursorLockMode.None : CursorLockMode.Confined;
            }
        }
        private string CurrentLanguage
        {
            get => SaveCenter.MetaData.LanguageKey;
            set
            {
                SaveCenter.MetaData.LanguageKey = value;
                SaveCenter.SaveMetaData();
                // Saves first, then relabels the display-mode combo, then has the UI manager
                // switch its texts.
                ChangeDisplayModeArray(value);
                SingletonBehaviour<UISystem.UIManager>.Inst.ChangeGUIText(value);
            }
        }

        private float CurrentVolume_BGM
        {
            get => SaveCenter.MetaData.volume_bgm;
            set
            {
                // The chained assignment stores the value and sets the music source's volume to
                // the same number.
                Main.AudioSource.volume = SaveCenter.MetaData.volume_bgm = value;
                SaveCenter.SaveMetaData();
            }
        }

        private float CurrentVolume_SFX
        {
            get => SaveCenter.MetaData.volume_sfx;
            set
            {
                SaveCenter.MetaData.volume_sfx = value;
                // UI sounds play at half the stored value, so 0.8 gives 0.4.
                GRoot.inst.soundVolume = value / 2;
                SaveCenter.SaveMetaData();
            }
        }

        private bool CurrentBoundaryMovement
        {
            get => SaveCenter.MetaData.boundaryMovement;
            set
            {
                SaveCenter.MetaData.boundaryMovement = value;
                SaveCenter.SaveMetaData();
            }
        }
        
        public void Init()
        {
        }

        private void ChangeDisplayModeArray(string languageKey)
        {
            // The dictionary must already exist. An unknown key leaves the current items
            // unchanged.
            if (languageKey_DisplayModeArray_Dict.TryGetValue(languageKey, out string[] displayModeArray))
            {
                m_ComboBox_DisplayMode.items = displayModeArray;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
        }
    }
}
