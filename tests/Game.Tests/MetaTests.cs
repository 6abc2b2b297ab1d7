/*
 * Plays short runs and checks what they leave behind: achievements, statistics, game logs,
 * tutorial steps, data-driven effects, item dialogs and debug keys. Most runs use the same
 * GameProcess more than once, so saved data carries into the next run.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class MetaTests
    {
        const string View = "UIView_Game_Construction/";
        static readonly string[] ToMainMenu = { "click UIView_Game/Btn_Option", "click UIView_GameSetting/Btn_MainMenu", "wait 1" };
        /// <summary>
        /// Index 0 is the text before the first dump, so dumps[1] is the first ui output.
        /// </summary>
        static string[] Dumps(string output) => output.Split("GRoot GRoot");

        [Fact]
        public void AnAchievementIsUnlockedOnceSavedAndStoredOnSteam()
        {
            var game = new GameProcess();
            var output = ConstructionTests.Run(game, "key Space", "wait 9");
            Assert.Contains("Unlocked Achievement: Achievement_FirstLevel", output);
            Assert.Contains("Achievement Achievement_FirstLevel unlocked", output);
            Assert.Matches("\"achievements_unlocked\": \\[\\s+\"Achievement_FirstLevel\"", game.File("Save/Data"));

            // The second run in the same data folder unlocks nothing again, because the saved
            // achievement is read back.
            output = ConstructionTests.Run(game, "key Space", "wait 9");
            Assert.DoesNotContain("Unlocked Achievement", output);
        }

        [Fact]
        public void ARunRecordsItsStatisticsAndWritesItsLog()
        {
            var game = new GameProcess();
            ConstructionTests.Run(game, new[] { "key Space", "wait 9" }.Concat(ToMainMenu).ToArray());
            // The kill count is stored under the Test difficulty key, and Single requires exactly
            // one log file.
            Assert.Matches("\"Test\": \\{\\s+\"count_kill\": 2", game.File("Save/Data"));
            var log = File.ReadAllText(Directory.GetFiles(Path.Combine(game.DataDir, "GameLogs")).Single());
            Assert.Contains("Game start, difficulty 0", log);
            Assert.Contains("Level 1 battle start", log);
            Assert.Contains("Level 1 battle end", log);
            Assert.EndsWith("Game end\n", log);

            // Continue resumes the saved run. Kill totals add up across runs, and each run writes
            // its own log file.
            game.Run(new[] { "click UIView_MainMenu/Btn_ContinueGame/Btn_ConcreteItem", "wait 1", "key Space", "wait 10" }.Concat(ToMainMenu).ToArray());
            Assert.Matches("\"MonsterKillTotalCount\": 4", game.File("Save/Data"));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(game.DataDir, "GameLogs")).Length);
        }

        [Fact]
        public void TheTutorialShowsItsDialogsImagesAndHudPartsAfterTheHoverTime()
        {
            // The first dump shows the opening dialog and image without Btn_DrawCard. Half a
            // second of hovering is not enough for the next dialog, and one more second shows it
            // together with Btn_DrawCard.
            var output = new GameProcess().Run("click UIView_MainMenu/Btn_Start/Btn_ConcreteItem", "click UIPanel_ConfirmPopup/Button_Yes", "wait 1", "ui",
                "hover " + View + "Btn_CraftTable", "wait 0.5", "ui", "wait 1", "ui");
            var dumps = Dumps(output);
            Assert.Contains("Lable_DialogueEntry \"欢迎！先把核心和出怪点放到地图上。\"", dumps[1]);
            Assert.Contains("Panel_ShowImage icon=ui://UIPackage_Main/Teach_Map", dumps[1]);
            Assert.DoesNotContain("Btn_DrawCard", dumps[1]);
            Assert.DoesNotContain("合成表列出所有配方。", dumps[2]);
            Assert.Contains("Lable_DialogueEntry \"合成表列出所有配方。\"", dumps[3]);
            Assert.Contains("Btn_DrawCard", dumps[3]);

            // Answering No gives no tutorial dialog at all.
            output = new GameProcess().Run(MainMenuTests.StartGame.Concat(new[] { "ui" }).ToArray());
            Assert.DoesNotContain("Lable_DialogueEntry", output);
        }

        [Fact]
        public void EffectorsAndEventActionsChangeTheValuesAsTheDataSays()
        {
            // Uses the first ten Setup commands, then places, buys and equips before a battle. The
            // three dumps are checked for lifetime, HP and currency.
            var output = new GameProcess().Run(ConstructionTests.Setup.Take(10).Concat(new[] {
                "click " + View + "UIPanel_Items/List/1", "point 2 0", "lclick", "rclick", "click " + View + "UIPanel_Items/List/2", "point 2 0", "lclick",
                "click " + View + "Btn_BuyGround", "rclick", "point 2 0", "lclick", "click " + View + "UIPanel_Building/GList_Functions/0",
                "key U", "click " + View + "UIPanel_Backpack/List/0", "click " + View + "UIPanel_Building/List_EquipmentSlots/0", "ui", "rclick",
                "key Space", "wait 1.5", "ui", "wait 8", "ui" }).ToArray());
            var dumps = Dumps(output);
            Assert.Matches("EquipmentSlot icon=ui://UIPackage_Main/Equip_Power\\s+GTextField label_lifetime \"5\"", dumps[1]);
            Assert.Contains("UI_Label_HP Label_HP value=50/50", dumps[2]);
            Assert.Contains("GLabel Label_Currency \"14\"", dumps[3]);
        }

        [Fact]
        public void PickFromListDialogsDuplicateRemoveAndBan()
        {
            var game = new GameProcess();
            // The backpack slot and list index are appended to these prefixes in the commands
            // below.
            const string backpack = "click " + View + "UIPanel_Backpack/List/";
            const string pick = "click Panel_ChooseTurret/GList_Equipment/";
            var output = ConstructionTests.Run(game, new[] { "key Space", "wait 9", "key U",
                backpack + "2", "ui", pick + "0", "click Panel_ChooseTurret/Button_1", "key U", "key U", "ui",
                backpack + "2", pick + "0", "ui", pick + "1", "click Panel_ChooseTurret/Button_1", "key U", "key U", "ui",
                backpack + "1", pick + "2", "click Panel_ChooseTurret/Button_1" }.Concat(ToMainMenu).ToArray());
            var dumps = Dumps(output);
            Assert.Contains("Panel_ChooseTurret \"选择要复制的装备\"", dumps[1]);
            Assert.DoesNotContain("icon=ui://UIPackage_Main/20", dumps[2]);
            Assert.Contains("[4] UI_Button_BackpackItem Button_BackpackItem icon=ui://UIPackage_Main/Equip_Power", dumps[2]);
            // The negative lookahead fails if the rest of the confirm button's line contains
            // enabled=false.
            Assert.Matches("GButton Button_1 \"确定\"(?![^\\n]*enabled=false)", dumps[3]);
            // Two lines of any text may lie between slot 0, now Scrap, and slot 1, now Ban.
            Assert.Matches("\\[0\\] UI_Button_BackpackItem Button_BackpackItem icon=ui://UIPackage_Main/Equip_Scrap\\s+.*\\s+.*\\s+\\[1\\] UI_Button_BackpackItem Button_BackpackItem icon=ui://UIPackage_Main/Equip_Ban", dumps[4]);
            Assert.Contains("\"CannotDrawnCardCategory\": \"C\"", game.File("Save/GameData"));
        }

        [Fact]
        public void BRemovesTheSpawnersAndTheDebugActionsPrint()
        {
            var output = ConstructionTests.Run(new GameProcess(), "scene", "key B", "scene");
            // The text before the last UIManager marker still holds spawners and the text after it
            // holds none, so key B removed them.
            Assert.Contains("Building_Spawner(Clone)", output.Substring(0, output.LastIndexOf("\nUIManager ")));
            Assert.DoesNotContain("Building_Spawner(Clone)", output.Substring(output.LastIndexOf("\nUIManager ")));

            output = ConstructionTests.Run(new GameProcess(), "key Space", "wait 9");
            // A debug action prints its string and value when the battle ends.
            Assert.Contains("str:battle end\nvalue:200\n", output);
        }
    }
}
