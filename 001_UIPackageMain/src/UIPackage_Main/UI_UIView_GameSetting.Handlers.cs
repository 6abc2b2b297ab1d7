/*
 * Shows and hides the settings panel and reacts to its controls. Each control handler passes the
 * new value to a Current* property from the main partial part, which saves the metadata and
 * applies the effect. Resolution and display-mode picks go through SetResolution. It applies the
 * new mode at once and opens a confirm popup with a 15-second countdown. Keeping the change saves
 * it, while choosing revert or letting the countdown run out re-applies the saved values without
 * asking again. Entering, closing and the menu buttons also switch camera edge scrolling, the
 * restart button and the main-menu group on or off.
 */
using DataSystem;
using FairyGUI;
using FairyGUI.Utils;
using System;
using System.Linq;
using UISystem;
using UnityEngine;
using Utility;
using static Main;

namespace UIPackage_Main
{
    /// <summary>
    /// UI_<see cref="UI_UIView_GameSetting"/>
    /// </summary>
    public partial class UI_UIView_GameSetting : GComponent
    {
        public void OnEnter()
        {
            SingletonBehaviour<UIManager>.Inst.PlaySound_ButtonDown();
            GRoot.inst.AddChild(this);
            this.visible = true;
            Center();

            // Edge scrolling is paused while the panel is open. OnExit and Close set it back to
            // true whatever CurrentBoundaryMovement holds.
            Main.Game.GameCamera.enableBoundaryMovement = false;
        }

        public void OnExit()
        {
            this.visible = false;
            SingletonBehaviour<UIManager>.Inst.PlaySound_ButtonUp();

            Main.Game.GameCamera.enableBoundaryMovement = true;
        }

        private void OnResolutionChanged(EventContext context)
        {
            // Index 1 of the display-mode combo becomes true (full screen) and index 0 becomes
            // false. canRevert keeps its default, so the user gets the confirmation popup.
            SetResolution(this.m_ComboBox_Resolution.value, Convert.ToBoolean(this.m_ComboBox_DisplayMode.selectedIndex));
        }

        private void RefreshResolution()
        {
            if (this.resolutionLabels == null || this.resolutionLabels.Length != Screen.resolutions.Length)
            {
                // Keeps modes no larger than 1920x1080 in both dimensions and formats them as
                // "WIDTHxHEIGHT", for example "1600x900". Items and values are the same strings,
                // so the combo's value is the label itself.
                this.resolutionLabels =
                    Screen.resolutions.Where((Resolution r) => r.width <= 1920 && r.height <= 1080).Select((Resolution r) => string.Format("{0}x{1}", r.width, r.height)).ToArray();
                this.m_ComboBox_Resolution.items = this.resolutionLabels;
                this.m_ComboBox_Resolution.values = this.resolutionLabels;
            }
        }

        /// <summary>
        /// Does nothing before RefreshResolution has run. An unknown saved label falls back to the
        /// last kept label, and an empty list gives null, which SetResolution ignores.
        /// </summary>
        private void TrySetResolution(string resolution, bool isFullScreen)
        {
            if (this.resolutionLabels != null)
            {
                if (this.resolutionLabels.Contains(resolution))
                {
                    SetResolution(resolution, isFullScreen, false);
                }
                else
                {
                    SetResolution(this.resolutionLabels.LastOrDefault<string>(), isFullScreen, false);
                }
            }
        }

        /// <summary>
        /// Expects "WIDTHxHEIGHT". Any string that does not split into exactly two parts is
        /// ignored, and non-numeric parts make Convert.ToInt32 throw.
        /// </summary>
        private void SetResolution(string resolution, bool isFullScreen, bool canRevert = true)
        {
            if (!string.IsNullOrEmpty(resolution))
            {
                var array = resolution.Split('x');
                if (array.Length == 2)
                {
                    if (canRevert)
                    {
                        // The saved values are captured before the preview. Nothing is written to
                        // the save until the user picks keep.
                        var resolutionStringOriginal = CurrentResolution;
                        var fullScreenOriginal = CurrentIsFullScreen;
                        int width = Convert.ToInt32(array[0]), height = Convert.ToInt32(array[1]);
                        Screen.SetResolution(width, height, isFullScreen);

                        // Tweens from 15 down to 0 over 15 seconds. Each update writes the value
                        // rounded by N0 into the popup's count variable, so 7.6 shows as "8". On
                        // completion it hides the popup and restores the captured values.
                        var tweener = GTween.To(15, 0, 15).OnUpdate(a => 
                        {
                            SingletonBehaviour<UIManager>.Inst.UIPanelConfirmPopup.GetTextField().SetVar("count", $"{a.value.x:N0}").FlushVars();
                        }).OnComplete(() =>
                        {
                            SingletonBehaviour<UIManager>.Inst.HideConfirmPopup();
                            SetResolution(resolutionStringOriginal, fullScreenOriginal, false);
                        });

                        // The {count=15} default shows 15 until the first tween update. The first
                        // callback keeps the change and the second reverts it.
                        SingletonBehaviour<UIManager>.Inst.ShowConfirmPopup("{count=15}秒后还原", "保留更改", "还原", () => 
                        {
                            // Kill(false) stops the tween without completing it, so its OnComplete
                            // revert never runs after the user has answered.
                            tweener.Kill(false);
                            SingletonBehaviour<UIManager>.Inst.HideConfirmPopup();

                            CurrentResolution = resolution;
                            CurrentIsFullScreen = isFullScreen;

                            this.m_ComboBox_Resolution.value = resolution;
                            // The display mode is written back as its index: true becomes 1 and
                            // false becomes 0.
                            this.m_ComboBox_DisplayMode.selectedIndex = Convert.ToInt32(isFullScreen);
                        },
                        () => 
                        {
                            tweener.Kill(false);
                            SingletonBehaviour<UIManager>.Inst.HideConfirmPopup();

                            // Goes through the no-revert path, which also puts the combos back to
                            // the old selections.
                            SetResolution(resolutionStringOriginal, fullScreenOriginal, false);
                        }, null, false);
                    }
                    else
                    {
                        // The no-confirmation path saves first, then syncs both combos, then
                        // resizes the screen.
                        CurrentResolution = resolution;
                        CurrentIsFullScreen = isFullScreen;

                        this.m_ComboBox_Resolution.value = resolution;
                        this.m_ComboBox_DisplayMode.selectedIndex = Convert.ToInt32(isFullScreen);

                        int width = Convert.ToInt32(array[0]), height = Convert.ToInt32(array[1]);
                        Screen.SetResolution(width, height, isFullScreen);
                    }
                }
            }
        }

        private void OnLanguageChanged(EventContext context)
        {
            // The setter also relabels the display-mode combo and switches the GUI text.
            CurrentLanguage = m_ComboBox_Language.value;
        }

        private void OnVolume_BGM_Changed(EventContext context)
        {
            // The slider value is a double and is narrowed to float for storage.
            CurrentVolume_BGM = (float)this.m_Slider_Volume_BGM.value;
        }

        private void OnVolume_SFX_Changed(EventContext context)
        {
            CurrentVolume_SFX = (float)this.m_Slider_Volume_SFX.value;
        }

        private void OnBoundaryMovementChanged(EventContext context)
        {
            CurrentBoundaryMovement = this.m_Button_BoundaryMovement.selected;
        }

        private void OnClicked_Btn_Shortcut()
        {
            this.m_Panel_Shortcut.Show();
        }

        private void OnClicked_Btn_MainMenu()
        {
            // Hides the panel and shows the restart button again, which the main menu hides while
            // it opens this panel. It also shows the main-menu group.
            Main.Game.GameGiveUp();
            this.visible = false;

            this.m_Btn_Restart.visible = true;
            SingletonBehaviour<UIManager>.Inst.UIView_MainMenu.m_Group.visible = true;
        }

        private void OnClicked_Btn_Restart()
        {
            Main.Game.GameRestart();
            this.visible = false;

            this.m_Btn_Restart.visible = true;
            SingletonBehaviour<UIManager>.Inst.UIView_MainMenu.m_Group.visible = true;
        }

        private void OnClicked_Btn_Close()
        {
            // Unlike OnExit, closing plays no sound and also turns shortcuts back on.
            this.visible = false;

            this.m_Btn_Restart.visible = true;
            SingletonBehaviour<UIManager>.Inst.UIView_MainMenu.m_Group.visible = true;

            ShortcutManager.Inst.enableShortcut = true;
            Main.Game.GameCamera.enableBoundaryMovement = true;
        }
    }
}
