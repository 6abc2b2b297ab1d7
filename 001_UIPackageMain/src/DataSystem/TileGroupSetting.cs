/*
 * Wraps a tile-group asset's fields for runtime use. Init turns its flat cellDataMap into three
 * lookups keyed by cell coordinates: the tile setting, the building setting and the building
 * orientation. Coordinates come from IndexToCoord and are shifted by gridCenter, so the centre
 * cell maps to (0,0). Cells whose tile or building index resolves to null are left out, so the
 * tile and building lookups can have different keys. Orientations exist only where a building
 * exists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Utility;
using Utility.DataSystem;
using Utility.Math;

namespace DataSystem {
    [Serializable]
    public class TileGroupSetting : Setting<TileGroupSettingObject>, IBuildableSetting {
        public enum Categorys {
            Ground,
            Ground_1x1,
            Platform,
            TerrainPiece,
        }

        public Categorys Category => SettingObject.category;
        public bool CanGainAsSupply => SettingObject.canGainAsSupply;
        public int? MinCount => SettingObject.minCount;
        public int? MaxCount => SettingObject.maxCount;
        public float DifficultyScore => SettingObject.difficultyScore;
        public int MapMargin => SettingObject.mapMargin;
        public float MapWeight => SettingObject.mapWeight;
        public bool TriggerEliteBattle => SettingObject.triggerEliteBattle;
        public int RequiredMinDifficulty => SettingObject.requiredMinDifficulty;
        public bool CanOverlap => SettingObject.canOverlap;

        public ReadOnlyDictionary<Vector2Int, TileSetting> TileSettings { get; private set; }
        public ReadOnlyDictionary<Vector2Int, BuildingSetting> BuildingSettings { get; private set; }
        public ReadOnlyDictionary<Vector2Int, Rotation4> BuildingOrientations { get; private set; }

        protected override void Init() {
            // Cell i gets IndexToCoord(i) minus gridCenter, so (3,2) with a centre of (2,2)
            // becomes (1,0). The array is built once and then reused by the three queries below.
            var coord_cellData = SettingObject.cellDataMap
                .Select((cellData, i) => new { i, coord = SettingObject.IndexToCoord(i) - SettingObject.gridCenter })
                .Select(a => {
                    return new { a, cellData = SettingObject.cellDataMap[a.i] };
                })
                .Select(a => { return (a.a.coord, a.cellData); })
                .ToArray();

            TileSettings = coord_cellData.Select(pair => {
                    return new { pair, tile = SettingObject.GetTileSetting(pair.cellData.tileIndex) };
                })
                .Where(a => a.tile != null)
                .Select(a => (a.pair.coord, a.tile))
                .ToDictionary(pair => pair.coord, pair => pair.tile.GetSetting(false))
                .ToReadOnly();

            BuildingSettings = coord_cellData.Select(pair => {
                    return new { pair, building = SettingObject.GetBuildingSetting(pair.cellData.buildingIndex) };
                })
                .Where(a => a.building != null)
                .Select(a => (a.pair.coord, a.building))
                .ToDictionary(pair => pair.coord, pair => pair.building.GetSetting(false))
                .ToReadOnly();

            BuildingOrientations = coord_cellData
                .Where(pair => BuildingSettings.TryGetValue(pair.coord, out var building))
                .Select(pair => (pair.coord, pair.cellData.buildingOrientation))
                .ToDictionary(pair => pair.coord, pair => pair.buildingOrientation)
                .ToReadOnly();

        }
    }
}
