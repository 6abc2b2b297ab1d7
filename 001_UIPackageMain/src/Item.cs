using DataSystem;
using Newtonsoft.Json;
using Utility.DataSystem;

/// <summary>
/// A stack of one building or tile group in the hand.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Item
{
    /// <summary>
    /// The card types, in the order of the hand card's type pages.
    /// </summary>
    public enum Categorys
    {
        None,
        Ground,
        Platform,
        Building,
        Equipment,
        TileGroup,
    }

    public Item(BuildingSetting setting)
    {
        BuildingSetting = setting;
        Count = 1;
    }

    public Item(TileGroupSetting setting)
    {
        TileGroupSetting = setting;
        Count = 1;
    }

    [JsonConstructor]
    private Item() { }

    [JsonProperty]
    public BuildingSetting BuildingSetting { get; private set; }
    [JsonProperty]
    public TileGroupSetting TileGroupSetting { get; private set; }
    [JsonProperty]
    public int Count { get; set; }

    public IBuildableSetting Obj => (IBuildableSetting)BuildingSetting ?? TileGroupSetting;
    public string SettingName => ((Setting)BuildingSetting ?? TileGroupSetting)?.SettingName;

    /// <summary>
    /// Ground and platform tile groups have their own card types; other tile groups are TileGroup.
    /// </summary>
    public Categorys Category
    {
        get
        {
            if (BuildingSetting != null)
                return Categorys.Building;
            switch (TileGroupSetting?.Category)
            {
                case null: return Categorys.None;
                case TileGroupSetting.Categorys.Ground: return Categorys.Ground;
                case TileGroupSetting.Categorys.Platform: return Categorys.Platform;
                default: return Categorys.TileGroup;
            }
        }
    }
}
