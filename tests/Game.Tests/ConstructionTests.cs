/*
 * Exercises the construction phase through GameProcess command scripts: placing hand items and
 * building the path, rotating, upgrading, crafting, removing, supply cards, buying ground,
 * equipment, plugin rewards, the battle start condition and fog. Setup is the shared opening that
 * BattleTests also uses, whole or in slices by index, so reordering or inserting commands in it
 * changes those tests too. Run prefixes Setup to a test's commands, Last isolates the final "ui"
 * dump, and Fogged reads the fogged tiles from the saved game data.
 */
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class ConstructionTests
    {
        /// <summary>
        /// A new game at difficulty 0, the plugin reward passed over, then the core (picked by key 1) at (1,1), the spawner at
        /// (-1,-1), two platforms at (2,0) and (2,1) carrying the Gun and the Cannon.
        /// </summary>
        public static readonly string[] Setup =
        {
            "click UIView_MainMenu/Btn_Start/Btn_ConcreteItem",
            "click UIPanel_ConfirmPopup/Button_No",
            "wait 1",
            "click UIView_Game_Construction/UIPanel_SystemPluginReward/Button_Confirm",
            "key Alpha1",
            "point 1 1",
            "lclick",
            "click UIView_Game_Construction/UIPanel_Items/List/0",
            "point -1 -1",
            "lclick",
            "click UIView_Game_Construction/UIPanel_Items/List/1",
            "point 2 0",
            "lclick",
            "point 2 1",
            "lclick",
            "rclick",
            "click UIView_Game_Construction/UIPanel_Items/List/2",
            "point 2 0",
            "lclick",
            "click UIView_Game_Construction/UIPanel_Items/List/2",
            "point 2 1",
            "lclick",
        };
        /// <summary>
        /// Path prefix for the construction view's controls in click, rclick, drag and hover
        /// commands.
        /// </summary>
        const string View = "UIView_Game_Construction/";

        /// <summary>
        /// Public so other tests can run Setup on a GameProcess they prepared or will reuse.
        /// </summary>
        public static string Run(GameProcess game, params string[] commands) => game.Run(Setup.Concat(commands).ToArray());
        static string Run(params string[] commands) => Run(new GameProcess(), commands);
        /// <summary>
        /// Keeps the output from the last "GRoot GRoot" on; with no marker LastIndexOf gives -1 and
        /// Substring throws.
        /// </summary>
        static string Last(string output) => output.Substring(output.LastIndexOf("GRoot GRoot"));

        [Fact]
        public void ConstructionPhaseShowsTheLevelAndItsValues()
        {
            var output = new GameProcess().Run(MainMenuTests.StartGame.Concat(new[] { "ui" }).ToArray());
            Assert.Contains("UI_UIPanel_LevelArrivalNotification UIPanel_LevelArrivalNotification", output);
            Assert.Contains("TextField_Level \"Level 1\"", output);
            // A new game starts with 10 currency; the later tests measure each cost from this
            // value.
            Assert.Contains("GLabel Label_Currency \"10\"", output);
            Assert.Contains("GTextField title \"1\"", output);
        }

        [Fact]
        public void HandItemsArePlacedAndThePathIsBuilt()
        {
            var output = Run("scene", "ui");
            // Grid point (1,1) appears in the scene as (1, 0, 1); a building on a platform sits at
            // height 0.5.
            Assert.Contains("Building_Core(Clone) (1, 0, 1)", output);
            Assert.Contains("Building_Spawner(Clone) (-1, 0, -1)", output);
            Assert.Contains("Terrain/Platform_1x1/Buildings/Building_Gun(Clone) (2, 0.5, 0)", output);
            Assert.Contains("Terrain/PathArrow_Forward(Clone)", output);
            // Only the last dump is checked, so earlier dumps may still list the core in hand.
            Assert.DoesNotContain("Label_Name \"Core\"", Last(output));
            Assert.Contains("Label_Name \"Universal\"", Last(output));
        }

        [Fact]
        public void ACardThatCannotBePlacedStaysAndRightClickCancels()
        {
            // Ground_3x3 at (5,5) is never placed: the card stays in hand and the right-click
            // clears the selection.
            var output = Run("click " + View + "UIPanel_Items/List/0", "point 5 5", "lclick", "rclick", "scene", "ui");
            Assert.DoesNotContain("Ground_3x3 (5, 0, 5)", output);
            Assert.Contains("Label_Name \"Ground_3x3\"", Last(output));
            Assert.DoesNotContain("selected button=down", Last(output));
        }

        [Fact]
        public void RTurnsTheHoveredBuilding()
        {
            var output = Run("point 2 0", "key R", "scene");
            // R turns the building under the pointer by 90 degrees.
            Assert.Contains("Building_Gun(Clone) (2, 0.5, 0) rotation 90", output);
        }

        [Fact]
        public void ABuildingPanelShowsStatsAndUpgradePaysTheCost()
        {
            // Clicking the Gun opens its panel; function 0 upgrades it to Gun2 and lowers the
            // currency from 10 to 5.
            var output = Run("point 2 0", "lclick", "ui", "click " + View + "UIPanel_Building/GList_Functions/0", "ui");
            Assert.Contains("GTextField Label_Attack \"Attack 10\"", output);
            Assert.Contains("[1] UI_EquipmentSlot EquipmentSlot", output);
            Assert.Contains("GTextField Label_Name \"Gun2\"", Last(output));
            Assert.Contains("GLabel Label_Currency \"5\"", Last(output));

            // Upgrading the Cannon the same way leaves the currency at 10 and the Cannon in place.
            output = Run("point 2 1", "lclick", "click " + View + "UIPanel_Building/GList_Functions/0", "scene", "ui");
            Assert.Contains("Building_Cannon(Clone) (2, 0.5, 1)", output);
            Assert.Contains("GLabel Label_Currency \"10\"", Last(output));
        }

        [Fact]
        public void CraftTakesTheComponentsAndAddsTheProduct()
        {
            // Function 1 on the Gun uses up both turrets and puts a Laser in hand.
            var output = Run("point 2 0", "lclick", "click " + View + "UIPanel_Building/GList_Functions/1", "scene", "ui");
            Assert.DoesNotContain("Building_Gun(Clone)", output);
            Assert.DoesNotContain("Building_Cannon(Clone)", output);
            Assert.Contains("Label_Name \"Laser\"", Last(output));

            // After the Gun becomes Gun2, crafting from the Cannon asks for confirmation; Yes uses
            // up the Universal card instead of the Gun.
            output = Run("point 2 0", "lclick", "click " + View + "UIPanel_Building/GList_Functions/0",
                "point 2 1", "lclick", "click " + View + "UIPanel_Building/GList_Functions/1", "ui",
                "click UIPanel_ConfirmPopup/Button_Yes", "scene", "ui");
            Assert.Contains("UIPanel_ConfirmPopup \"是否使用万能零件合成\"", output);
            Assert.DoesNotContain("Building_Cannon(Clone)", output);
            Assert.DoesNotContain("Label_Name \"Universal\"", Last(output));
            Assert.Contains("Label_Name \"Laser\"", Last(output));
        }

        [Fact]
        public void CraftTableListsRecipesWithOwnedCounts()
        {
            // Y opens the craft table, whose recipes show how many of each component are owned.
            var output = Run("key Y", "ui");
            Assert.Contains("UI_CraftComponent product icon=ui://UIPackage_Main/Laser", output);
            Assert.Matches("label_name \"Gun\"\\s+GTextField label_count \"1\"", output);
        }

        [Fact]
        public void RemoveTakesBackWhatWasPlacedThisLevel()
        {
            // F turns remove mode on, the click takes the Gun back into the hand, and the second F
            // turns it off.
            var output = Run("key F", "point 2 0", "lclick", "key F", "scene", "ui");
            Assert.DoesNotContain("Building_Gun(Clone)", output);
            Assert.Contains("Label_Name \"Gun\"", Last(output));
            // Function 2 in the building panel removes the Cannon as well.
            output = Run("point 2 1", "lclick", "click " + View + "UIPanel_Building/GList_Functions/2", "scene");
            Assert.DoesNotContain("Building_Cannon(Clone)", output);
        }

        [Fact]
        public void SupplyCardsAreFlippedAndTaken()
        {
            // T opens the supply draw, then list items 0, 1 and 2 are clicked, with item 2 clicked
            // twice.
            var output = Run("key T", "wait 0.5", "ui",
                "click " + View + "UIPanel_DrawCard/list/0", "click " + View + "UIPanel_DrawCard/list/1",
                "click " + View + "UIPanel_DrawCard/list/2", "click " + View + "UIPanel_DrawCard/list/2", "wait 0.5", "ui");
            Assert.Contains("[8] UI_Item_Supply Item_Supply icon=ui://UIPackage_Main/Gun c_side=Back", output);
            Assert.Contains("Label_Name \"Gun\"", Last(output));
            // Once the cards are taken the draw button is disabled.
            Assert.Contains("UI_Button_DrawCard Btn_DrawCard button=up Controller_Notification=Normal enabled=false", Last(output));
        }

        [Fact]
        public void SupplyLevelUpgradeIsPaidAndChangesTheOdds()
        {
            // The upgrade costs 5 (10 to 5), and hovering the level button shows the odds, with
            // bar 1 at 33.33 at level 2.
            var output = Run("click " + View + "Btn_UpgradeSupplyLevel", "hover " + View + "Button_SupplyLevel", "wait 0.5", "ui");
            Assert.Contains("GLabel Label_Currency \"5\"", output);
            Assert.Contains("GButton Button_SupplyLevel \"2\"", output);
            Assert.Contains("[1] UI_ProgressBar_SupplyInfo ProgressBar_SupplyInfo value=33.33/100", output);
        }

        [Fact]
        public void BuyGroundPaysForThreePieces()
        {
            // Buying ground costs 3, lowering the currency from 10 to 7.
            var output = Run("click " + View + "Btn_BuyGround", "ui");
            Assert.Contains("GLabel Label_Currency \"7\"", output);
            Assert.Contains("Label_Name \"Ground_1x1\"", output);
            // Split yields one more part than there are matches, so 5 parts minus 2 gives 3, which
            // needs four TileGroup occurrences in the output.
            Assert.Equal(3, output.Split("Controller_CardType=TileGroup").Length - 2);
        }
    
        [Fact]
        public void EquipmentIsEquippedAndUnequippedByClickAndByDrag()
        {
            // Path prefix of the building panel's equipment slots, indexed from 0.
            const string slot = View + "UIPanel_Building/List_EquipmentSlots/";
            // With the Gun's panel and the backpack open, clicking an item then slot 0 equips it.
            // A right-click on the slot unequips it, and dragging the item to slot 1 equips it
            // again.
            var output = Run("point 2 0", "lclick", "key U", "click " + View + "UIPanel_Backpack/List/0", "click " + slot + "0", "ui",
                "rclick " + slot + "0", "ui", "drag " + View + "UIPanel_Backpack/List/0 " + slot + "1", "ui");
            var dumps = output.Split("GRoot GRoot");
            Assert.Contains("GTextField Label_Attack \"Attack 15\"", dumps[1]);
            Assert.Contains("[0] UI_EquipmentSlot EquipmentSlot icon=ui://UIPackage_Main/Equip_Power", dumps[1]);
            // Equipping moved the only backpack item out, so the backpack list is empty.
            Assert.DoesNotContain("Button_BackpackItem", dumps[1]);
            Assert.Contains("GTextField Label_Attack \"Attack 10\"", dumps[2]);
            Assert.Contains("GTextField Label_Attack \"Attack 15\"", dumps[3]);
        }

        [Fact]
        public void PluginRewardIsOfferedRefreshedAndTaken()
        {
            var output = new GameProcess().Run(MainMenuTests.StartGame.Concat(new[] { "ui",
                "click " + View + "UIPanel_SystemPluginReward/Button_Refresh", "ui",
                "click " + View + "UIPanel_SystemPluginReward/list/0", "click " + View + "UIPanel_SystemPluginReward/Button_Confirm",
                "key I", "ui" }).ToArray());
            var dumps = output.Split("GRoot GRoot");
            // An entry at index 2 means at least three plugins are offered.
            Assert.Matches("\\[2\\] UI_SystemPlugin SystemPlugin", dumps[1]);
            // After one refresh the refresh button is disabled.
            Assert.Contains("GButton Button_Refresh enabled=false", dumps[2]);
            // Group 1 is the quoted name of plugin 0 after the refresh, the one taken next.
            var taken = Regex.Match(dumps[2], "\\[0\\] UI_SystemPlugin SystemPlugin (\"\\w+\")").Groups[1].Value;
            Assert.Contains("[0] UI_Button_SystemPluginItem Button_SystemPluginItem " + taken, dumps[3]);
            Assert.DoesNotContain("UIPanel_SystemPluginReward", dumps[3]);
        }

        [Fact]
        public void BattleStartsOnlyWhenTheMapAllowsIt()
        {
            // Space is pressed first before the core and spawner exist and then after all of
            // Setup, with a dump after each.
            var output = new GameProcess().Run(Setup.Take(4).Concat(new[] { "key Space", "wait 2", "ui" })
                .Concat(Setup.Skip(4)).Concat(new[] { "key Space", "wait 2", "ui" }).ToArray());
            var dumps = output.Split("GRoot GRoot");
            // Without a core and spawner the start button is disabled and no battle view opens.
            Assert.Contains("UI_Button_StartBattle Btn_StartBattle button=up Controller_HasDrawnCard=p0 enabled=false", dumps[1]);
            Assert.DoesNotContain("UIView_Game_Battle", dumps[1]);
            Assert.Contains("UI_UIView_Game_Battle UIView_Game_Battle", dumps[2]);
            Assert.Contains("Controller_LevelOrTime=Time", dumps[2]);
        }

        [Fact]
        public void FogOpensAroundWhatWasPlacedWhenConstructionEnds()
        {
            var game = new GameProcess();
            // Opening the options and going to the main menu writes the game to Save/GameData; the
            // two commands share one string, separated by a newline.
            const string save = "click UIView_Game/Btn_Option\nclick UIView_GameSetting/Btn_MainMenu";
            Run(game, save);
            // Before any battle, tile (4,0) is listed as fogged in the save.
            Assert.True(Fogged(game, 4, 0));
            // The saved game is continued and its first battle is waited out, so construction ends
            // and level 2 is saved.
            game.Run("click UIView_MainMenu/Btn_ContinueGame/Btn_ConcreteItem", "wait 1", "key Space", "wait 20", save);
            Assert.Contains("_levelSetting\": \"Level_2\"", game.File("Save/GameData"));
            Assert.False(Fogged(game, 4, 0));
        }

        /// <summary>
        /// True when terrainData.foggedTiles in the saved game holds an entry with this x and y; it
        /// throws if the file or those properties are missing.
        /// </summary>
        static bool Fogged(GameProcess game, int x, int y) =>
            JsonDocument.Parse(game.File("Save/GameData")).RootElement.GetProperty("terrainData").GetProperty("foggedTiles")
                .EnumerateArray().Any(t => t.GetProperty("x").GetInt32() == x && t.GetProperty("y").GetInt32() == y);
    }
}
