/*
 * Gives code access to prefabs and textures by fixed Resources paths. The static properties call
 * Resources.Load on every access, so each read does a new lookup, and a missing asset reads as
 * null. The only instance state is the body size prefab list, filled in Awake, and Inst points at
 * that instance from then on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataSystem;
using UnityEngine;

/// <summary>
/// The prefabs and textures the game's code uses directly, loaded from Resources by path.
/// </summary>
public class InternalResources : MonoBehaviour
{
    public static InternalResources Inst { get; private set; }

    public static GameObject Prefab_Monster => Resources.Load<GameObject>("Prefabs/Monster");
    public static GameObject Prefab_MouseLocateEffect => Resources.Load<GameObject>("Prefabs/MouseLocateEffect");
    public static GameObject Prefab_PathArrow_Forward => Resources.Load<GameObject>("Prefabs/PathArrow_Forward");
    public static GameObject Prefab_PathArrow_TurnRight => Resources.Load<GameObject>("Prefabs/PathArrow_TurnRight");
    public static GameObject Prefab_PathArrow_TurnLeft => Resources.Load<GameObject>("Prefabs/PathArrow_TurnLeft");
    public static GameObject Prefab_Road_Straight => Resources.Load<GameObject>("Prefabs/Road_Straight");
    public static GameObject Prefab_Road_TurnLeft => Resources.Load<GameObject>("Prefabs/Road_TurnLeft");
    public static GameObject Prefab_Road_TCross => Resources.Load<GameObject>("Prefabs/Road_TCross");
    public static GameObject Prefab_Road_Cross => Resources.Load<GameObject>("Prefabs/Road_Cross");
    public static GameObject Prefab_Road_Node => Resources.Load<GameObject>("Prefabs/Road_Node");
    public static GameObject RangeIndicator => Resources.Load<GameObject>("Prefabs/RangeIndicator");
    public static GameObject WarFog => Resources.Load<GameObject>("Prefabs/WarFog");
    /// <summary>
    /// Every prefab in the WarFogs folder, as a new list on each access.
    /// </summary>
    public static List<GameObject> WarFog_List => Resources.LoadAll<GameObject>("Prefabs/WarFogs").ToList();
    public static Texture2D Tex_Cursor_Normal => Resources.Load<Texture2D>("Textures/Cursor_Normal");
    public static Texture2D Tex_Cursor_Pressed => Resources.Load<Texture2D>("Textures/Cursor_Pressed");
    public static Texture2D Tex_cursorRemove_normal => Resources.Load<Texture2D>("Textures/CursorRemove_Normal");
    public static Texture2D Tex_CursorRemove_Pressed => Resources.Load<Texture2D>("Textures/CursorRemove_Pressed");

    /// <summary>
    /// The body size colliders, indexed by MonsterSetting.MonsterBodySizes.
    /// </summary>
    public List<GameObject> monsterBodySize_List;

    private void Awake()
    {
        // Set before anything reads Inst; a second instance's Awake would replace it.
        Inst = this;
        // Enum.GetNames lists names in the order of their values, so an element's index matches
        // its size's number while the values run 0, 1, 2 and so on; a size named Big would load
        // Prefabs/MonsterBodySize_Big.
        monsterBodySize_List = Enum.GetNames(typeof(MonsterSetting.MonsterBodySizes))
            .Select(size => Resources.Load<GameObject>("Prefabs/MonsterBodySize_" + size)).ToList();
    }
}
