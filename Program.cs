/*
 * Builds the scene on plain GameObjects, one new object per manager component, then wires the Main
 * behaviour to a camera and a terrain, and only after all of that hands standard input and output
 * to the command loop.
 */
using System;
using System.Collections.Generic;
using UISystem;
using UnityEngine;
using Utility.TaskSystem;
using TerrainSystem;
using BuildingSystem;

/// <summary>
/// The host's part of the start: builds the scene's objects, then runs the player loop on the
/// commands typed on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        BuildScene();
        // Runs only after BuildScene has returned, so every command is read with all of the
        // scene's objects already in place.
        CommandLoop.Run(Console.In, Console.Out);
    }

    public static void BuildScene()
    {
        new GameObject("UIManager").AddComponent<UIManager>();
        new GameObject("ShortcutManager").AddComponent<ShortcutManager>();
        new GameObject("TimedObjectsManager").AddComponent<TimedObjectsManager>();
        new GameObject("ConstructionTipManager").AddComponent<ConstructionTipManager>();
        new GameObject("TaskManager").AddComponent<TaskManager>();
        new GameObject("InternalResources").AddComponent<InternalResources>();
        var camera = new GameObject("GameCamera");
        camera.AddComponent<Camera>();
        var main = new GameObject("Main");
        main.AddComponent<AudioSource>();
        var mainBehaviour = main.AddComponent<global::Main>();
        // The GameCamera component goes on the same object as the Camera added above, and its
        // range and angle fields are set only after AddComponent has returned.
        mainBehaviour.gameCamera = camera.AddComponent<GameCamera>();
        mainBehaviour.gameCamera.range_min = new Vector2(-10, -10);
        mainBehaviour.gameCamera.range_max = new Vector2(10, 10);
        mainBehaviour.gameCamera.depressionAngle_List = new List<float> { 65, 80 };
        mainBehaviour.terrainObject = new GameObject("Terrain").AddComponent<TerrainObject>();
    }
}
