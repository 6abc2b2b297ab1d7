/*
 * Collects the events of one run as timestamped text lines in memory and writes them out as one
 * file at the end. GameStart clears the lines and sets the file name. Each Record and phase method
 * appends a line. GameEnd appends a last line and writes the whole list, so GameStart has to come
 * first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataSystem;
using MonsterSystem;
using SystemPluginSystem;
using Utility.DataSystem;

/// <summary>
/// The log of one run: a line per event, written to a file under Constants.Path_GameLogs when
/// the run ends.
/// </summary>
public class GameLog
{
    private readonly List<string> lines = new List<string>();
    private string fileName;
    private int battleLevelNumber;

    private void Log(string line)
    {
        // The time comes from Main.CurrentDataTime, which Main refreshes once per frame, so events
        // logged in the same frame get the same stamp.
        lines.Add($"[{Main.CurrentDataTime:HH:mm:ss}] {line}");
    }

    /// <summary>
    /// A null setting shows as an empty entry between the commas.
    /// </summary>
    private static string Names(IEnumerable<Setting> settings) => string.Join(", ", settings.Select(s => s?.SettingName));

    public void GameStart()
    {
        lines.Clear();
        // The name has one-second resolution, so two runs started in the same second get the same
        // name and the later GameEnd overwrites the earlier file.
        fileName = $"{Main.CurrentDataTime:yyyyMMdd_HHmmss}.log";
        Log($"Game start, difficulty {Main.Game.DifficultyLevel}");
    }

    public void GameEnd()
    {
        Log("Game end");
        Directory.CreateDirectory(Constants.Path_GameLogs);
        // The folder path and the name are joined by plain concatenation, so the file lands inside
        // the folder only when Path_GameLogs ends with a separator.
        File.WriteAllLines(Constants.Path_GameLogs + fileName, lines);
    }

    public void RecordWin() => Log("Win");
    public void RecordLose() => Log("Lose");
    public void RecordGiveUp() => Log("Give up");
    public void ConstructionStart() => Log($"Level {Main.Game.Data.LevelNumber} construction start");
    public void ConstructionEnd() => Log($"Level {Main.Game.Data.LevelNumber} construction end");
    public void BattleStart()
    {
        battleLevelNumber = Main.Game.Data.LevelNumber;
        Log($"Level {battleLevelNumber} battle start");
    }

    /// <summary>
    /// Names the level of the battle that started: the level number has moved on by now.
    /// </summary>
    public void BattleEnd() => Log($"Level {battleLevelNumber} battle end, life {Main.Game.Data.Life}");
    public void RecordPurchaseGround(int cost) => Log($"Purchase ground, cost {cost}");
    public void RecordSupply(IEnumerable<BuildingSetting> cards, BuildingSetting taken) => Log($"Supply [{Names(cards)}], took {taken?.SettingName}");
    public void RecordSupplyUpgrade(int level, int cost) => Log($"Supply level {level}, cost {cost}");
    public void RecordSystemPlugins(List<SystemPlugin> plugins) => Log($"System plugins offered [{string.Join(", ", plugins.Select(p => p.Setting?.SettingName))}]");
    public void RecordSystemPlugin_Take(SystemPlugin plugin) => Log($"System plugin taken {plugin.Setting?.SettingName}");
    public void RecordUpgradeTurret(BuildingSetting from, BuildingSetting to, int cost) => Log($"Upgrade {from?.SettingName} to {to?.SettingName}, cost {cost}");
    public void RecordCraftTurret(BuildingCraftSetting craft) => Log($"Craft {craft.Product?.SettingName}");
    public void RecordGainLoot(EquipmentSetting equipment) => Log($"Loot {equipment?.SettingName}");
    public void RecordTakeDamage(int damage, Monster monster) => Log($"Core took {damage} damage from {monster?.Setting?.SettingName}");
}
