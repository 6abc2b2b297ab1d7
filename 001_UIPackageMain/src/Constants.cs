/*
 * Builds the save and log paths under Unity's streaming assets folder, and looks up the Monster
 * and AttackRange layer indices once, when the class is first used.
 */
using UnityEngine;

public static class Constants
{
    public const uint SteamId = 0;
    public static readonly string RootFolder = Application.streamingAssetsPath + "/";
    public static readonly string SaveFolder = RootFolder + "Save" + "/";
    public static readonly string Path_MetaData = SaveFolder + "MetaData";
    public static readonly string Path_Data = SaveFolder + "Data";
    public static readonly string Path_SaveGame = SaveFolder + "GameData";
    public static readonly string Path_GameLogs = RootFolder + "GameLogs" + "/";
    /// <summary>
    /// NameToLayer returns -1 for a layer name not defined in the project's layer settings.
    /// </summary>
    public static readonly int Layer_Monster = LayerMask.NameToLayer("Monster");
    public static readonly int Layer_AttackRange = LayerMask.NameToLayer("AttackRange");
}
