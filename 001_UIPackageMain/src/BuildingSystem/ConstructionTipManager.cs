/*
 * Shows placement-conflict hints over the terrain while something is being built. A building whose
 * cell is rejected gets one red-cross tip, and a tile group gets a pooled set of tips, one per
 * rejected tile. The Show methods ask the terrain data whether placement is allowed, place tips at
 * surface positions converted to UI coordinates, and scale them by camera height. The Update
 * methods hide the tips whenever the coordinate changes, and the Show methods must be called again
 * to bring them back.
 */
using System.Collections.Generic;
using FairyGUI;
using FairyGUI.Utils;
using TerrainSystem;
using UIPackage_Main;
using UISystem;
using UnityEngine;
using Utility;
using Utility.PoolSystem;
using Math = System.Math;
// ReSharper disable All

namespace BuildingSystem
{
    /// <summary>
    /// 建造提示器
    /// </summary>
    public class ConstructionTipManager : SingletonBehaviour<ConstructionTipManager>
    {
        #region 建造冲突提示
        /// <summary>
        /// Bounds for CalScaleByHeight: a tip never shrinks below a tenth of its size or grows past
        /// ten times it.
        /// </summary>
        private static float miniScale = 0.1f;
        private static float maxScale = 10;

        private Vector2Int lastBuildingCoord;

        //红叉提示窗口
        private UIPackage_Main.UI_Component_RedCrossTip _ui_Component_RedCrossTip;

        /// <summary>
        /// Created on first access and then reused, so one component backs every ShowRedCrossTip
        /// call.
        /// </summary>
        private UIPackage_Main.UI_Component_RedCrossTip UI_Component_RedCrossTip => _ui_Component_RedCrossTip ?? (_ui_Component_RedCrossTip = UI_Component_RedCrossTip.CreateInstance());

        public void ShowRedCrossTip(TerrainObject terrain, Vector2Int? buildingCoord, UPRef<Building> UPRef)
        {
            if (buildingCoord != null)
            {
                // When placement is allowed the tip is only hidden and stays a child of GRoot.
                if (!terrain.Data.CanAddBuilding((Vector2Int)buildingCoord, UPRef, true))
                {
                    GRoot.inst.AddChild(UI_Component_RedCrossTip);
                    UI_Component_RedCrossTip.position = terrain.GetSurfacePosition((Vector2Int)buildingCoord).WorldToUILocalPos();
                    UI_Component_RedCrossTip.m_t0.Play();
                    // Scale is recomputed from the current camera height each time the tip is
                    // shown.
                    UI_Component_RedCrossTip.scale = Vector2.one * CalScaleByHeight();
                    UI_Component_RedCrossTip.visible = true;
                }
                else
                {
                    UI_Component_RedCrossTip.visible = false;
                }
            }
        }


        public void HideRedCrossTip()
        {
            UI_Component_RedCrossTip.visible = false;
        }

        //建筑位置改变时刷新位置
        public void UpdateRedCrossTip(Vector2Int? buildingCoord)
        {
            // A null coord never clears the tip, and repeating the same coord does nothing. Moving
            // from (3,4) to (3,5) hides it once. Since lastBuildingCoord starts at (0,0), a first
            // coord of (0,0) counts as unchanged.
            if (buildingCoord != null && buildingCoord != lastBuildingCoord)
            {
                lastBuildingCoord = (Vector2Int)buildingCoord;
                HideRedCrossTip();
            }
        }

        #endregion 建造冲突提示

        #region 建造区域覆盖提示

        private Vector2Int lastTileGroupCoord;
        private static GObjectPool _pool;
        private static GObjectPool Pool => _pool ?? (_pool = new GObjectPool(Main.Inst.transform));
        /// <summary>
        /// Tips for tile-group conflicts; PoolLoadBalance keeps their count equal to the number of
        /// rejected tiles.
        /// </summary>
        private readonly List<UI_Component_RedCrossTip> redCrossTipList = new List<UI_Component_RedCrossTip>();

        /// <summary>
        /// 显示红叉, TileGroup冲突提示
        /// </summary>
        /// <param name="terrain"></param>
        /// <param name="tileGroupCoord"></param>
        /// <param name="UPRef"></param>
        public void ShowSeveralRedCrossTip(TerrainObject terrain, Vector2Int? tileGroupCoord, UPRef<TileGroup> UPRef)
        {
            if (tileGroupCoord != null)
            {
                if (!terrain.Data.CanAddTileGroup((Vector2Int)tileGroupCoord, UPRef, true))
                {
                    //生成提示窗口
                    PoolLoadBalance(terrain.Data.cannotAddTileCoordList.Count);
                    //填充提示位置
                    for (int i = 0; i < redCrossTipList.Count; ++i)
                    {
                        var crossTip = redCrossTipList.TryGet(i);
                        var coord = terrain.Data.cannotAddTileCoordList.TryGet(i);
                        if (crossTip != null)
                        {
                            GRoot.inst.AddChild(crossTip);
                            crossTip.position = terrain.GetSurfacePosition(coord).WorldToUILocalPos();
                            crossTip.m_t0.Play();
                            crossTip.scale = Vector2.one * CalScaleByHeight();
                            crossTip.visible = true;
                        }
                    }
                }
                else
                {
                    HideSeveralRedCrossTip();
                }
            }
        }
        /// <summary>
        /// Tips are hidden but kept, so the next show reuses them without touching the pool.
        /// </summary>
        public void HideSeveralRedCrossTip()
        {
            for (int i = 0; i < redCrossTipList.Count; ++i)
            {
                var crossTip = redCrossTipList.TryGet(i);
                if (crossTip != null)
                {
                    crossTip.visible = false;
                }
            }
        }
        public void UpdateSeveralRedCrossTip(Vector2Int? tileGroupCoord)
        {
            // Same change test as UpdateRedCrossTip, applied to the tile-group coordinate.
            if (tileGroupCoord != null && tileGroupCoord != lastTileGroupCoord)
            {
                lastTileGroupCoord = (Vector2Int)tileGroupCoord;
                HideSeveralRedCrossTip();
            }
        }
        /// <summary>
        /// Grows or shrinks redCrossTipList by the difference from the wanted count. With 5 tips
        /// and 2 rejected tiles, delta is 3 and the last three tips go back to the pool. With 2
        /// tips and 5 tiles, three are fetched from it.
        /// </summary>
        private void PoolLoadBalance(int cannotAddTileCoordCount)
        {
            int delta = Mathf.Abs(cannotAddTileCoordCount - redCrossTipList.Count);
            bool moreCount = cannotAddTileCoordCount > redCrossTipList.Count;
            for (int i = 0; i < delta; ++i)
            {
                if (moreCount)
                {
                    var obj = Pool.GetObject(UI_Component_RedCrossTip.URL) as UI_Component_RedCrossTip;
                    redCrossTipList.Add(obj);
                    GRoot.inst.AddChild(obj);
                }
                else//lessCount
                {
                    // Taking from the end lets the remaining tips keep their indexes.
                    var obj = redCrossTipList.TryGet(redCrossTipList.Count - 1);
                    redCrossTipList.Remove(obj);
                    Pool.ReturnObject(obj);
                    GRoot.inst.RemoveChild(obj);
                }
            }
        }
        #endregion

        /// <summary>
        /// Scale is inversely proportional to camera height and equals 1 at height 6. Height 12
        /// gives 0.5 and height 3 gives 2, while height 0.5 gives 12, which is clamped to 10.
        /// Heights within 0.1 of zero use 1, so there is no division by a value near zero.
        /// </summary>
        private static float CalScaleByHeight()
        {
            var scale = Math.Abs(Main.GameCamera.height) <= 0.1f
                ? 1
                : 6 / Main.GameCamera.height;
            // A NaN height yields NaN, which Mathf.Clamp would pass through unchanged, so it is
            // replaced with 1.
            if (float.IsNaN(scale)) { scale = 1; }

            return Mathf.Clamp(scale, miniScale, maxScale);
        }
        #region 鼠标定位Effect
        private UPRef mouseHoverEffect_UPRef;

        private UPRef MouseHoverEffect_UPRef =>
                mouseHoverEffect_UPRef.GameObject != null ?
                mouseHoverEffect_UPRef :
                (mouseHoverEffect_UPRef = PoolManager.Spawn(InternalResources.Prefab_MouseLocateEffect));

        public void ShowMouseHoverEffect(TerrainObject terrain, Vector2Int? coord)
        {
        }

        #endregion
    }
}
