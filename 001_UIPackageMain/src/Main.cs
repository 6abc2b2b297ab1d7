/*
 * Sets up the shared static state in Start and then drives the main state machine each frame.
 * Order matters in Start: the saves are loaded before their volume is read, and the state machine
 * is entered last, once every static it may use is set.
 */
using System;
using System.Linq;
using UnityEngine;
using DataSystem;
using TerrainSystem;
using UISystem;
using Utility.DataSystem;

/// <summary>
/// Starts the game: loads the saves and the settings, creates the Game, enters the main state
/// machine, and updates it every frame.
/// </summary>
public class Main : SingletonBehaviour<Main>
{
    public bool enableSteam = true;
    public TerrainObject terrainObject;
    public GameCamera gameCamera;

    public static Game Game { get; private set; }
    public static FSM_Main.Agent FSMAgent { get; private set; }
    public static GameLog GameLog { get; private set; }
    public static GameSetting GameSetting { get; private set; }
    public static TerrainObject Terrain { get; private set; }
    public static GameCamera GameCamera { get; private set; }
    public static AudioSource AudioSource { get; private set; }
    public static DateTime CurrentDataTime { get; private set; } = DateTime.Now;
    /// <summary>
    /// Seconds of game time since the start.
    /// </summary>
    public static float WorldTime { get; private set; }

    private void Start()
    {
        SaveCenter.Load();
        // Null when no GameSetting is defined.
        GameSetting = SettingCenter.GetSettings<GameSetting>().FirstOrDefault();
        Terrain = terrainObject;
        GameCamera = gameCamera;
        GameLog = new GameLog();
        // Needs an AudioSource on the same object; its volume comes from the saved meta data.
        AudioSource = GetComponent<AudioSource>();
        AudioSource.volume = SaveCenter.MetaData.volume_bgm;
        Game = new Game();

        UIManager.Inst.InitGameSetting();
        StatisticsManager.Init();
        SteamCenter.Init();

        FSMAgent = FSM_Main.GetAgent();
        FSMAgent.EnterFSM();
    }

    private void Update()
    {
        // Time.deltaTime follows Time.timeScale, so WorldTime stands still while the time scale is
        // zero.
        WorldTime += Time.deltaTime;
        // Refreshed before the state machine update, so anything logged this frame uses this
        // frame's time.
        CurrentDataTime = DateTime.Now;
        FSMAgent.Update();
        SteamCenter.Update();
    }

    public static void Quit()
    {
        Application.Quit();
    }
}
