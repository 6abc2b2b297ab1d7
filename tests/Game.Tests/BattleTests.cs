/*
 * Drives the game through scripted command lists and checks battle behaviour from the text it
 * prints: monster movement and damage, core life, speed, the damage ranking, panels, the camera,
 * elite levels, game over and game win. Each test builds its commands from
 * ConstructionTests.Setup, from a prefix of it, or from StartAt, which picks a difficulty first.
 * It runs them in a GameProcess and splits the output on "GRoot GRoot" so each "ui" command's dump
 * can be checked on its own. The game-win tests write a save file into the process's DataDir
 * before running, and some tests call Run more than once on the same GameProcess.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Setup with a core, a spawner and both turrets, followed by the test's own commands.
        /// </summary>
        static string[] Setup(params string[] commands) => ConstructionTests.Setup.Concat(commands).ToArray();
        /// <summary>The core and the spawner only, no turrets.</summary>
        static string[] Bare(params string[] commands) => ConstructionTests.Setup.Take(10).Concat(commands).ToArray();
        /// <summary>
        /// Split returns the text before the first marker as element 0, so a test that issues three
        /// "ui" commands reads dumps[1] to dumps[3].
        /// </summary>
        static string[] Dumps(string output) => output.Split("GRoot GRoot");
        /// <summary>
        /// Core life is the number of Icon_CoreLife entries in one dump: 3 at the start, 2 after a
        /// monster has reached the core.
        /// </summary>
        static int Life(string dump) => Regex.Matches(dump, "Icon_CoreLife").Count;

        [Fact]
        public void TurretsKillTheMonstersThatWalkThePath()
        {
            // Two "scene" dumps 0.2 s apart catch a monster in motion, the "ui" at 1.6 s catches a
            // damaged monster, and the last "ui" comes after 8 more seconds with the backpack
            // opened by U.
            var output = new GameProcess().Run(Setup("key Space", "wait 0.8", "scene", "wait 0.2", "scene", "wait 0.6", "ui", "wait 8", "key U", "ui"));
            // The x and z groups are captured, but the whole matched line is compared, so two
            // different lines mean the first listed monster moved between the two scene dumps.
            var positions = Regex.Matches(output, @"\nMonster\(Clone\) \(([-\d.]+), [-\d.]+, ([-\d.]+)\)").Select(m => m.Value).ToArray();
            Assert.True(positions.Length >= 2 && positions[0] != positions[1]);
            var dumps = Dumps(output);
            // [12]\d? accepts HP 1, 2 and 10 to 29 out of 30, meaning the monster was hit but is
            // still alive.
            Assert.Matches("UI_Label_HP Label_HP value=[12]\\d?/30", dumps[1]);
            Assert.Contains("UI_Label_DamageNumber Label_DamageNumber", dumps[1]);
            Assert.Contains("TextField_Level \"Level 2\"", dumps[2]);
            // Life is still 3 after the level, so no monster reached the core.
            Assert.Equal(3, Life(dumps[2]));
            // The backpack list has an entry at index 1 after the level ends.
            Assert.Contains("[1] UI_Button_BackpackItem", dumps[2]);
        }

        [Fact]
        public void AMonsterAtTheCoreCostsLife()
        {
            // Bare places only the core and the spawner, so nothing stops the monsters on the
            // path.
            var output = new GameProcess().Run(Bare("ui", "key Space", "wait 10", "ui"));
            var dumps = Dumps(output);
            Assert.Equal(3, Life(dumps[1]));
            // One life is lost by the time the battle ends, and the game goes on to level 2
            // instead of ending.
            Assert.Equal(2, Life(dumps[2]));
            Assert.Contains("TextField_Level \"Level 2\"", dumps[2]);
        }

        [Fact]
        public void SpeedButtonsAndKeysScaleTheBattleTime()
        {
            // F3 is pressed after 1 s of battle, and the X2 button is clicked after the first
            // dump.
            var output = new GameProcess().Run(Bare("key Space", "wait 1", "key F3", "wait 0.5", "ui", "click UIView_Game/Button_Speed_X2", "ui"));
            var dumps = Dumps(output);
            Assert.Contains("UI_UIView_Game UIView_Game Controller_Speed=X4", dumps[1]);
            // At least 2 s of battle time after 1.5 s of waiting means the F3 setting made battle
            // time run faster.
            Assert.True(int.Parse(Regex.Match(dumps[1], "TextField_BattleTime \"(\\d+)s\"").Groups[1].Value) >= 2);
            Assert.Contains("UI_UIView_Game UIView_Game Controller_Speed=X2", dumps[2]);
        }

        [Fact]
        public void RankingListsTurretsByDamageAndPTogglesTheMonsterPanel()
        {
            // O opens the damage ranking, then P is pressed twice, with a dump after each step.
            var output = new GameProcess().Run(Setup("key Space", "wait 8", "key O", "ui", "key P", "ui", "key P", "ui"));
            var dumps = Dumps(output);
            // Each match is one AttackInfo row, with the turret name in group 1 and its damage in
            // group 2.
            var rows = Regex.Matches(dumps[1], "\\] UI_AttackInfo AttackInfo\\s+.*\\s+GTextField textField_Name \"(\\w+)\"\\s+GTextField textField_Damage \"(\\d+)\"");
            // The names are sorted before the comparison, so this checks only which turrets are
            // listed; the order is checked next.
            Assert.Equal(new[] { "Cannon", "Gun" }, rows.Select(m => m.Groups[1].Value).OrderBy(n => n));
            // The first row has at least the damage of the second, so the ranking puts the highest
            // damage first.
            Assert.True(int.Parse(rows[0].Groups[2].Value) >= int.Parse(rows[1].Groups[2].Value));
            Assert.DoesNotContain("UI_MonsterInfo MonsterInfo", dumps[2]);
            Assert.Contains("UI_MonsterInfo MonsterInfo \"Test\"", dumps[3]);
        }

        [Fact]
        public void EscClosesTheOpenPanelsElseOpensTheOptions()
        {
            // U opens the backpack. The first Escape must close it and the monster info panel
            // without opening the options; the second Escape, with nothing left open, opens the
            // options.
            var output = new GameProcess().Run(Setup("key U", "ui", "key Escape", "ui", "key Escape", "ui"));
            var dumps = Dumps(output);
            Assert.Contains("UI_UIPanel_Backpack UIPanel_Backpack", dumps[1]);
            Assert.Contains("UI_MonsterInfo MonsterInfo", dumps[1]);
            Assert.DoesNotContain("UIPanel_Backpack", dumps[2]);
            Assert.DoesNotContain("UI_MonsterInfo MonsterInfo", dumps[2]);
            Assert.DoesNotContain("UIView_GameSetting", dumps[2]);
            Assert.Contains("UI_UIView_GameSetting UIView_GameSetting", dumps[3]);
        }

        [Fact]
        public void CtrlTogglesTurretHeadBars()
        {
            // Before Ctrl only the core's head bar is shown; after it, the Gun's bar appears with
            // the Turret building type.
            var output = new GameProcess().Run(Setup("ui", "key LeftControl", "ui"));
            var dumps = Dumps(output);
            Assert.DoesNotContain("Label_BuildingHeadBar \"Gun\"", dumps[1]);
            Assert.Contains("Label_BuildingHeadBar \"Core\"", dumps[1]);
            Assert.Equal(3, Life(dumps[1]));
            Assert.Contains("Label_BuildingHeadBar \"Gun\" Controller_BuildingType=Turret", dumps[2]);
        }

        [Fact]
        public void CameraMovesTurnsZoomsCentresTiltsAndScrollsAtTheEdge()
        {
            // Scene dumps are taken at the start, after W, Q, a scroll step and one frame, after
            // H, after Mouse2, and after a second Mouse2 followed by half a second with the mouse
            // at x 1919.
            var output = new GameProcess().Run(Setup("scene", "key W", "key Q", "scroll 1", "frames 1", "scene", "key H", "scene", "key Mouse2", "scene", "key Mouse2", "mouse 1919 500", "wait 0.5", "scene"));
            // One entry per "scene" dump, in command order, holding the camera's position text and
            // any rotation.
            var camera = Regex.Matches(output, "\nGameCamera (.*)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal("(0, 5, -2.33)", camera[0]);
            // Scrolling lowered the height to 4 and Q turned the camera 45 degrees; x and z are
            // left free because the move and the turn both change them.
            Assert.Matches(@"\([-\d.]+, 4, [-\d.]+\) rotation 45", camera[1]);
            // H returns the camera to exactly its starting position.
            Assert.Equal("(0, 5, -2.33)", camera[2]);
            // Mouse2 keeps the height at 5 and moves z from -2.33 to -0.88.
            Assert.Equal("(0, 5, -0.88)", camera[3]);
            // The second Mouse2 restores z to -2.33, and holding the mouse at x 1919 for 0.5 s
            // moves x to 1.5.
            Assert.Equal("(1.5, 5, -2.33)", camera[4]);
        }

        [Fact]
        public void ATriggerTileGroupConnectedToThePathInsertsAnEliteLevel()
        {
            // Hand slot 3 is placed at (-2, -1), beside the spawner at (-1, -1), after the first
            // battle; the next battle then announces an elite level.
            var output = new GameProcess().Run(Setup("key Space", "wait 8",
                "click UIView_Game_Construction/UIPanel_Items/List/3", "point -2 -1", "lclick", "key Space", "wait 10", "ui"));
            Assert.Contains("CurrentItem_LevelType icon=ui://UIPackage_Main/Level_Level_Elite", output);
            Assert.Contains("UIPanel_LevelArrivalNotification Controller_Type=Elite", output);
            Assert.Contains("TextField_Level \"Level 2\"", output);

            // In the test level the queue is empty, so the elite level becomes the next one.
            output = new GameProcess().Run(Setup("key Space", "wait 10", "key Space", "wait 10", "key Space", "wait 10",
                "click UIView_Game/UIPanel_TryEnterTestLevel/Button_1", "wait 1",
                "click UIView_Game_Construction/UIPanel_Items/List/3", "point -2 -1", "lclick", "key Space", "wait 10", "ui"));
            // The elite level is at index 0 of the level-type list, the front of the queue.
            Assert.Contains("[0] UI_Item_LevelType Item_LevelType icon=ui://UIPackage_Main/Level_Level_Elite", output);
        }

        /// <summary>
        /// Each arrow click raises the difficulty by one before the start button.
        /// Setup.Skip(4).Take(6) then places only the core and the spawner, leaving out the popup
        /// and plugin-reward clicks and the turrets.
        /// </summary>
        static string[] StartAt(int difficulty, params string[] commands) =>
            Enumerable.Repeat("click UIView_MainMenu/Btn_Start/Label_Difficulty/Btn_RightArrow", difficulty)
                .Concat(new[] { "click UIView_MainMenu/Btn_Start/Btn_ConcreteItem", "wait 1" })
                .Concat(ConstructionTests.Setup.Skip(4).Take(6)).Concat(commands).ToArray();

        [Fact]
        public void GameOverOffersMainMenuAndRestart()
        {
            var game = new GameProcess();
            // At difficulty 1 with no turrets, the first battle ends in a loss; Restart must
            // return to construction with the core back in hand.
            var output = game.Run(StartAt(1, "key Space", "wait 10", "ui", "click UIView_Game/UIPanel_GameOver/Btn_Restart", "wait 1", "ui"));
            var dumps = Dumps(output);
            Assert.Contains("UI_UIPanel_GameOver UIPanel_GameOver Controller_Result=Lose", dumps[1]);
            Assert.DoesNotContain("UIPanel_GameOver", dumps[2]);
            Assert.Contains("Label_Name \"Core\"", dumps[2]);

            // The same GameProcess runs a second session, this time leaving by the game-over
            // panel's main menu button.
            output = game.Run(StartAt(1, "key Space", "wait 10", "click UIView_Game/UIPanel_GameOver/Btn_MainMenu", "wait 1", "ui"));
            Assert.Contains("UI_UIView_MainMenu UIView_MainMenu", Dumps(output)[1]);
            // The trailing space keeps names such as UIView_Game_Construction from matching, so
            // only the game view itself must be gone.
            Assert.DoesNotContain("UIView_Game ", Dumps(output)[1]);
        }

        /// <summary>
        /// Writes a save in which difficulties 0 to 2 are unlocked and 3 is locked, so StartAt(2,
        /// ...) can pick difficulty 2; it must be called before the first Run.
        /// </summary>
        static GameProcess UnlockedDifficulty2()
        {
            var game = new GameProcess();
            // File.WriteAllText does not create missing folders, so Save must exist first.
            Directory.CreateDirectory(Path.Combine(game.DataDir, "Save"));
            File.WriteAllText(Path.Combine(game.DataDir, "Save/Data"),
                "{\"PlayerData\":{\"statistics_perDifficulty\":{\"0\":{\"unlock\":true},\"1\":{\"unlock\":true},\"2\":{\"unlock\":true},\"3\":{\"unlock\":false}}}}");
            return game;
        }

        /// <summary>
        /// Places platforms at (2,0) and (2,1), then a card from hand slot 1 on each; slot 1 is
        /// used throughout, where Setup uses slot 2 for the turrets.
        /// </summary>
        static readonly string[] Turrets =
        {
            "click UIView_Game_Construction/UIPanel_Items/List/1", "point 2 0", "lclick", "point 2 1", "lclick", "rclick",
            "click UIView_Game_Construction/UIPanel_Items/List/1", "point 2 0", "lclick",
            "click UIView_Game_Construction/UIPanel_Items/List/1", "point 2 1", "lclick",
        };

        /// <summary>
        /// Difficulty 2 is won through its test level; the final challenge that it unlocks has none, so it is
        /// won when its last level (the boss, with its debut) is cleared.
        /// </summary>
        [Fact]
        public void GameWinUnlocksProgressAndTheNextDifficulty()
        {
            var game = UnlockedDifficulty2();
            // Two battles win difficulty 2 and the first "ui" shows the win panel. The next
            // difficulty is then entered and Setup.Skip(3) builds its map, starting at the
            // plugin-reward confirm. Two more battles bring the boss debut, seen in the second
            // "ui", and one more brings the win seen in the third.
            var output = game.Run(StartAt(2, Turrets.Concat(new[] { "key Space", "wait 10", "key Space", "wait 15", "ui",
                "click UIView_Game/UIPanel_GameWin/Btn_EnterNextDifficulty", "wait 1" }).Concat(ConstructionTests.Setup.Skip(3))
                .Concat(new[] { "key Space", "wait 10", "key Space", "wait 10", "ui", "key Space", "wait 10", "ui",
                "click UIView_Game/UIPanel_GameWin/Btn_MainMenu", "wait 1" }).ToArray()));
            var dumps = Dumps(output);
            Assert.Contains("UI_UIPanel_GameWin UIPanel_GameWin Controller_UnlockProgress=Unlock", dumps[1]);
            Assert.Contains("TextField_UnlockDifficulty \"Unlocked difficulty 3\"", dumps[1]);
            Assert.Contains("icon=ui://UIPackage_Main/Equip_Rare", dumps[1]);
            Assert.Contains("Item_SystemPluginUnlock \"Plugin_Life\"", dumps[1]);
            // The save already records difficulty 3 as last played before its run is won.
            Assert.Contains("\"difficulty_lastPlayed\": 3", game.File("Save/Data"));

            Assert.Contains("UIPanel_BossDebut c1=A07_slime", dumps[2]);
            Assert.Contains("UI_UIPanel_GameWin UIPanel_GameWin", dumps[3]);
            Assert.Contains("\"difficulty_lastPassed\": 3", game.File("Save/Data"));
            // Every file in GameLogs is read; one of them must record a win at difficulty 3.
            var logs = Directory.GetFiles(Path.Combine(game.DataDir, "GameLogs")).Select(File.ReadAllText);
            Assert.Contains(logs, log => log.Contains("difficulty 3") && log.Contains("] Win\n"));
        }

        [Fact]
        public void GameWinPanelReturnsToTheMenuOrRestarts()
        {
            var game = UnlockedDifficulty2();
            // Without turrets, difficulty 2 still reaches the win panel after two battles, but the
            // panel shows NoUnlock.
            var output = game.Run(StartAt(2, "key Space", "wait 10", "key Space", "wait 15", "ui",
                "click UIView_Game/UIPanel_GameWin/Btn_Restart", "wait 1", "ui"));
            var dumps = Dumps(output);
            Assert.Contains("UIPanel_GameWin Controller_UnlockProgress=NoUnlock", dumps[1]);
            Assert.Contains("Label_Name \"Core\"", dumps[2]);
            output = game.Run(StartAt(2, "key Space", "wait 10", "key Space", "wait 15", "click UIView_Game/UIPanel_GameWin/Btn_MainMenu", "wait 1", "ui"));
            // The whole output is searched because this session issues only one "ui" dump.
            Assert.Contains("UI_UIView_MainMenu UIView_MainMenu", output);
        }

        [Fact]
        public void TheTestLevelIsOfferedEnteredAndLeft()
        {
            // Three battles with only the core and spawner lead to the test-level offer. Accepting
            // it, opening the options and choosing the popup's Button_2 returns to the main menu.
            var output = new GameProcess().Run(Bare("key Space", "wait 10", "key Space", "wait 10", "key Space", "wait 10", "ui",
                "click UIView_Game/UIPanel_TryEnterTestLevel/Button_1", "wait 1", "ui",
                "click UIView_Game/Btn_Option", "ui", "click UIPanel_ConfirmPopup3Option/Button_2", "wait 1", "ui"));
            var dumps = Dumps(output);
            // The offer's prompt text is matched verbatim, so any change to that string fails this
            // test.
            Assert.Contains("UIPanel_TryEnterTestLevel \"是否进入测试关卡（如不进入，则本次游玩不会获得奖励）\"", dumps[1]);
            Assert.Contains("TextField_TestLevel", dumps[2]);
            Assert.Contains("UIPanel_ConfirmPopup3Option \"是否退出测试关卡（如退出，则本次游玩不会获得奖励）\"", dumps[3]);
            Assert.Contains("UI_UIView_MainMenu UIView_MainMenu", dumps[4]);
        }
    }
}
