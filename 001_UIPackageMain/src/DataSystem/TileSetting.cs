/*
 * Declares the editable asset for one tile type and the runtime setting that exposes some of its
 * fields read-only. By default a tile is passable, flyable and buildable, and autoPrefab is on.
 * The model and autoPrefab fields are not exposed by TileSetting.
 */
using System;
using DataSystem;
using UnityEngine;

namespace DataSystem {
    [Serializable]
    [CreateAssetMenu(fileName = "TileSetting", menuName = "CustomAssets/Setting_OnGame/TileSetting", order = 1)]
    public class TileSettingObject : Utility.DataSystem.SettingScriptableObject<TileSetting> {
        public GameObject prefab;
        public GameObject model;
        public bool autoPrefab = true;
        public TileSetting.TerrainLayers terrainLayer;
        public bool canPass = true;
        public bool canFly = true;
        public bool canBuild = true;
        public float surfaceHeight;
    }

    [Serializable]
    public class TileSetting : Utility.DataSystem.Setting<TileSettingObject> {
        public enum TerrainLayers {
            Ground,
            Platform
        }

        public GameObject Prefab => SettingObject.prefab;
        public TerrainLayers TerrainLayer => SettingObject.terrainLayer;
        public bool CanPass => SettingObject.canPass;
        public bool CanFly => SettingObject.canFly;
        public bool CanBuild => SettingObject.canBuild;
        public float SurfaceHeight => SettingObject.surfaceHeight;
    }
}
