/*
 * Asset data for a tile group: its category, supply and count limits, map placement values, the
 * tile and building settings it uses, and a painted grid of cells. The grid is a flat cellDataMap
 * stored row by row, with gridSize giving its width and height. SetGridSize resizes it,
 * SetGridCenter picks a center inside it, and CoordToIndex and IndexToCoord convert between cell
 * positions and array indices. Each CellData refers to tileSettings and buildingSettings by list
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataSystem;
using Utility.Math;
using Utility.Serializable;
using Utility;

namespace DataSystem
{
    public class TileGroupSettingObject : SettingScriptableObject<TileGroupSetting>
    {
        public TileGroupSetting.Categorys category = TileGroupSetting.Categorys.Platform;
        public bool canGainAsSupply = true;
        public NullableInt minCount = (int?)null;
        public NullableInt maxCount = (int?)null;
        public float difficultyScore;
        public int mapMargin;
        public float mapWeight = 1;
        public bool triggerEliteBattle;
        public bool canOverlap;
        public int requiredMinDifficulty;
        public List<TileSettingObject> tileSettings = new List<TileSettingObject>();
        public List<BuildingSettingObject> buildingSettings = new List<BuildingSettingObject>();
        public Vector2Int gridSize = new Vector2Int(1, 1);
        public Vector2Int gridCenter = new Vector2Int(0, 0);

        /// <summary>
        /// Its length is meant to equal gridSize.x * gridSize.y. It starts as one default cell to
        /// match the default 1x1 size, and SetGridSize keeps it matching.
        /// </summary>
        [SerializeField]
        public CellData[] cellDataMap = new CellData[] { CellData.Default };

        /// <summary>
        /// The equality check runs before clamping. With gridSize (1,2), passing (0,2) still
        /// rebuilds, because (0,2) differs from (1,2) even though it clamps to (1,2). Any real
        /// resize wipes every cell. gridCenter is left as it is, and only SetGridCenter clamps it
        /// against the current size.
        /// </summary>
        public void SetGridSize(Vector2Int size)
        {
            if (size == this.gridSize)
            {
                return;
            }

            int x = size.x;
            int y = size.y;

            x = x < 1 ? 1 : x;
            y = y < 1 ? 1 : y;

            //修改网格大小必然导致原来的绘制的内容清除
            this.gridSize = new Vector2Int(x, y);
            this.cellDataMap = new CellData[x * y];
            for (int i = 0; i < this.cellDataMap.Length; i++)
            {
                this.cellDataMap[i] = CellData.Default;
            }
        }
        /// <summary>
        /// Clamps each axis to 0..size-1. With gridSize (3,2), center (5,-1) becomes (2,0).
        /// </summary>
        public void SetGridCenter(Vector2Int center)
        {
            center.x = center.x < 0 ? 0 : center.x;
            center.x = center.x >= this.gridSize.x ? this.gridSize.x - 1 : center.x;
            center.y = center.y < 0 ? 0 : center.y;
            center.y = center.y >= this.gridSize.y ? this.gridSize.y - 1 : center.y;

            this.gridCenter = center;
        }
        /// <summary>
        /// Row-major with no bounds check. With width 3, (2,1) maps to 5. An x outside 0..width-1
        /// lands in a neighbouring row or past the array.
        /// </summary>
        public int CoordToIndex(Vector2Int coord)
        {
            return coord.x + this.gridSize.x * coord.y;
        }

        /// <summary>
        /// Inverse of CoordToIndex. With width 3, index 5 gives y = 1 and x = 5 - 3 = 2, so (2,1).
        /// </summary>
        public Vector2Int IndexToCoord(int index)
        {
            int y = index / this.gridSize.x;
            return new Vector2Int(index - y * this.gridSize.x, y);
        }

        public TileSettingObject GetTileSetting(int tileIndex)
        {
            return this.tileSettings.TryGet(tileIndex);
        }

        public BuildingSettingObject GetBuildingSetting(int buildingIndex)
        {
            return this.buildingSettings.TryGet(buildingIndex);
        }

        [Serializable]
        public struct CellData
        {
            public int tileIndex;
            public int buildingIndex;
            public Rotation4 buildingOrientation;

            /// <summary>
            /// Both indices are -1, which points at no entry in tileSettings or buildingSettings.
            /// The orientation is Rotation4's default value.
            /// </summary>
            public static CellData Default
            {
                get
                {
                    return new CellData()
                    {
                        tileIndex = -1,
                        buildingIndex = -1,
                        buildingOrientation = new Rotation4()
                    };
                }
            }
        }
    }
}
