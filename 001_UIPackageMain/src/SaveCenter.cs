using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Statistics;
using Utility.Json;

/// <summary>
/// The saves: the player's data, the settings (meta data) and the saved game, each a JSON file at
/// its path in Constants.
/// </summary>
public static class SaveCenter
{
    public class SaveData
    {
        public Statistics_Player PlayerData = new Statistics_Player();
    }

    public class MetaSaveData
    {
        public string resolution = "1920x1080";
        public bool fullScreen = true;
        public string LanguageKey = "Chinese";
        public float volume_bgm = 1f;
        public float volume_sfx = 1f;
        public bool boundaryMovement = true;
        public Dictionary<string, KeyConfig> action_KeyConfig_Dict = new Dictionary<string, KeyConfig>();
    }

    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        Formatting = Formatting.Indented,
        Converters = { new Vector2IntConverter(), new Rotation4Converter() },
    };

    public static SaveData Data { get; private set; } = new SaveData();
    public static MetaSaveData MetaData { get; private set; } = new MetaSaveData();
    public static GameData GameData { get; set; } = new GameData();

    /// <summary>
    /// Reads the player's data and the meta data; a missing file gives the defaults.
    /// </summary>
    public static void Load()
    {
        MetaData = Read<MetaSaveData>(Constants.Path_MetaData) ?? new MetaSaveData();
        Data = Read<SaveData>(Constants.Path_Data) ?? new SaveData();
    }

    public static void Save() => Write(Constants.Path_Data, Data);
    public static void SaveMetaData() => Write(Constants.Path_MetaData, MetaData);
    public static void SaveGame() => Write(Constants.Path_SaveGame, GameData);

    /// <summary>
    /// The loaded game becomes GameData as it is read (GameData's deserialization hooks).
    /// </summary>
    public static void LoadGame() => Read<GameData>(Constants.Path_SaveGame);

    public static void DeleteSaveGame() => File.Delete(Constants.Path_SaveGame);
    public static bool SaveGameExist() => File.Exists(Constants.Path_SaveGame);

    private static T Read<T>(string path) where T : class
    {
        return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings) : null;
    }

    private static void Write(string path, object data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(data, settings));
    }
}
