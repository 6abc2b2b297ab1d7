/*
 * Drives the game process from the main menu with typed commands and checks the text dumps printed
 * by ui and the files left in the data folder. Tests that share one GameProcess run it more than
 * once, so each later run starts from what the earlier run saved.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Starts a new run and answers No in the confirm popup, which the next test sets against a
        /// Yes answer.
        /// </summary>
        public static readonly string[] StartGame =
        {
            "click UIView_MainMenu/Btn_Start/Btn_ConcreteItem", "click UIPanel_ConfirmPopup/Button_No", "wait 1",
        };
        const string Arrow = "click UIView_MainMenu/Btn_Start/Label_Difficulty/Btn_";

        [Fact]
        public void ArrowsChooseTheDifficultyAndRefuseALockedOne()
        {
            // Right, right, then left gives 1, 1, 0, so the second right arrow leaves the
            // difficulty unchanged.
            var output = new GameProcess().Run(Arrow + "RightArrow", "ui", Arrow + "RightArrow", "ui", Arrow + "LeftArrow", "ui");
            var labels = Regex.Matches(output, "Label_Difficulty \"(Difficulty \\d)\"").Select(m => m.Groups[1].Value);
            Assert.Equal(new[] { "Difficulty 1", "Difficulty 1", "Difficulty 0" }, labels);
        }

        [Fact]
        public void NewGameStartsWithEitherTutorialAnswer()
        {
            // Answering No opens the construction view with the Core and the Spawner, and a ground
            // tile at the origin.
            var output = new GameProcess().Run(StartGame.Concat(new[] { "ui", "scene" }).ToArray());
            Assert.Contains("UI_UIView_Game_Construction", output);
            Assert.Contains("Label_Name \"Core\"", output);
            Assert.Contains("Label_Name \"Spawner\"", output);
            Assert.Contains("Terrain/Ground_3x3/Tiles/Tile_Ground(Clone) (0, 0, 0)", output);

            // Answering Yes also reaches level 1.
            output = new GameProcess().Run("click UIView_MainMenu/Btn_Start/Btn_ConcreteItem", "click UIPanel_ConfirmPopup/Button_Yes", "wait 1", "ui");
            Assert.Contains("TextField_Level \"Level 1\"", output);
        }

        [Fact]
        public void FinalChallengeStartsOnlyWhenUnlocked()
        {
            var game = new GameProcess();
            Assert.Contains("GButton Btn_ConcreteItem enabled=false", FinalChallenge(game.Run("ui")));
            // The file is written between two runs of the same instance, so the second run reads
            // difficulty 3 as unlocked.
            Directory.CreateDirectory(Path.Combine(game.DataDir, "Save"));
            File.WriteAllText(Path.Combine(game.DataDir, "Save/Data"), "{\"PlayerData\":{\"statistics_perDifficulty\":{\"3\":{\"unlock\":true}}}}");
            var output = game.Run("ui", "click UIView_MainMenu/Btn_FinalChallenge/Btn_ConcreteItem", "wait 1", "ui");
            Assert.DoesNotContain("enabled=false", FinalChallenge(output));
            Assert.Contains("TextField_Level \"Level 1\"", output);
            Assert.Contains("\"difficulty_lastPlayed\": 3", game.File("Save/Data"));
        }

        /// <summary>
        /// Returns the line just after the first line that mentions Btn_FinalChallenge. First
        /// throws if there is no such line.
        /// </summary>
        static string FinalChallenge(string output) =>
            output.Split('\n').SkipWhile(l => !l.Contains("Btn_FinalChallenge")).Skip(1).First();

        [Fact]
        public void MainMenuFromSettingsSavesAndContinueResumesTheRun()
        {
            var game = new GameProcess();
            var output = ConstructionTests.Run(game, "click UIView_Game/Btn_Option", "click UIView_GameSetting/Btn_MainMenu", "wait 1", "ui");
            Assert.Contains("\"_levelSetting\": \"Level_1\"", game.File("Save/GameData"));
            // Only the text after the last GRoot marker, the final dump, is checked, so the head
            // bars from the earlier run do not count.
            Assert.DoesNotContain("Label_BuildingHeadBar", output.Substring(output.LastIndexOf("GRoot GRoot")));

            output = game.Run("ui", "click UIView_MainMenu/Btn_ContinueGame/Btn_ConcreteItem", "wait 1", "ui");
            // The newline right after Btn_ConcreteItem means that line carries no enabled=false,
            // so Continue is offered.
            Assert.Contains("UI_Button_ContinueGame Btn_ContinueGame \"继续游戏\" button=up Controller_SubItem=p0\n      GButton Btn_ConcreteItem\n", output);
            Assert.Contains("TextField_Level \"Level 1\"", output);
            Assert.Contains("Label_BuildingHeadBar \"Core\"", output);
        }

        [Fact]
        public void RestartFromSettingsStartsAFreshRun()
        {
            var game = new GameProcess();
            var output = game.Run(StartGame.Concat(new[] { "click UIView_Game/Btn_Option", "click UIView_GameSetting/Btn_Restart", "wait 1", "ui" }).ToArray());
            Assert.Contains("TextField_Level \"Level 1\"", output);
            // Single requires that exactly one log file exists.
            var log = game.File(Path.Combine("GameLogs", Directory.GetFiles(Path.Combine(game.DataDir, "GameLogs")).Select(Path.GetFileName).Single()));
            Assert.Contains("Give up", log);
        }

        [Fact]
        public void CodexListsTheSavedStatisticsAndShowsTooltips()
        {
            var output = new GameProcess().Run("click UIView_MainMenu/Btn_Illustration/Btn_ConcreteItem",
                "hover UIView_MainMenu/Panel_Illustration/ScrollPane_Illustration/GList_Item_Equipment/2", "ui");
            // The newline after the icon shows that item 2 has no enabled=false, whereas item 4
            // does.
            Assert.Contains("[2] GButton Button_ListItem icon=ui://UIPackage_Main/Equip_Power\n", output);
            Assert.Contains("[4] GButton Button_ListItem icon=ui://UIPackage_Main/Equip_Rare enabled=false", output);
            Assert.Contains("GButton Button_ListItem \"Plugin_Life\" enabled=false", output);
            Assert.Contains("icon=ui://UIPackage_Main/Gun enabled=false", output);
            Assert.Contains("UI_Tooltip_BackpackItem EquipmentInfo \"Equip_Power\"", output);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            var game = new GameProcess();
            var output = game.Run("click UIView_MainMenu/Btn_Setting/Btn_ConcreteItem",
                "click UIView_GameSetting/ComboBox_Resolution/1", "click UIPanel_ConfirmPopup/Button_Yes",
                "click UIView_GameSetting/ComboBox_DisplayMode/0", "wait 16",
                "click UIView_GameSetting/Slider_Volume_BGM/0.5", "click UIView_GameSetting/Button_BoundaryMovement",
                "click UIView_GameSetting/ComboBox_Language/1", "ui");
            // After language index 1, the Start label differs from the one StartTests expects at
            // launch.
            Assert.Contains("UI_Button_Start Btn_Start \"Start\"", output);
            var meta = game.File("Save/MetaData");
            Assert.Contains("\"resolution\": \"1366x768\"", meta);
            Assert.Contains("\"fullScreen\": true", meta);
            Assert.Contains("\"volume_bgm\": 0.5", meta);
            Assert.Contains("\"boundaryMovement\": false", meta);

            // A second run of the same instance reads MetaData back into the settings controls.
            output = game.Run("click UIView_MainMenu/Btn_Setting/Btn_ConcreteItem", "ui");
            Assert.Contains("UI_Button_Start Btn_Start \"Start\"", output);
            Assert.Contains("GComboBox ComboBox_Resolution \"1366x768\"", output);
            Assert.Contains("GSlider Slider_Volume_BGM value=0.5/1", output);
        }

        [Fact]
        public void ShortcutRebindIsAppliedAndSaved()
        {
            var game = new GameProcess();
            const string row = "UIView_GameSetting/Panel_Shortcut/GList_ItemShortcut/0";
            var output = game.Run("click UIView_MainMenu/Btn_Setting/Btn_ConcreteItem", "click UIView_GameSetting/Btn_Shortcut",
                "click " + row, "key F", "click UIView_GameSetting/Panel_Shortcut/Button_Apply", "ui", "click UIPanel_ConfirmPopup/Button_Yes");
            Assert.Contains("UIPanel_ConfirmPopup \"按键冲突，确定要应用吗？\"", output);
            Assert.Contains("\"UI_CenterCamera\": {\n      \"_KeyCode\": 102", game.File("Save/MetaData"));
        }

        [Fact]
        public void CreditsOpenAndCloseAndQuitEnds()
        {
            var output = new GameProcess().Run("click UIView_MainMenu/Button_Credits/Btn_ConcreteItem", "ui",
                "click UIView_MainMenu/Panel_Credits", "ui", "click UIView_MainMenu/Btn_Quit/Btn_ConcreteItem", "ui");
            // Three parts mean two dumps. Part 0 is the text before the first dump, and the third
            // ui after Quit prints nothing.
            var dumps = output.Split("GRoot GRoot");
            Assert.Equal(3, dumps.Length);
            Assert.Contains("GLabel Panel_Credits", dumps[1]);
            Assert.DoesNotContain("Panel_Credits", dumps[2]);
        }
    }
}
