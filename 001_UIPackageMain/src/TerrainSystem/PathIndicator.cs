/*
 * Draws markers on a TerrainObject for the paths its spawners report: arrows for the turns along
 * each spawner's path, and road tiles along each standard-pathfinder path. Update rebuilds
 * everything in a fixed order. Clear despawns the pooled objects from the last pass, UpdateData
 * collects arrow entries and per-cell road connection masks from every spawner, CalcRoadInfo turns
 * each mask into a prefab and rotation, and Draw spawns them under the terrain. The objects set is
 * the only record of what was spawned, and Clear relies on it.
 */
using BuildingSystem;
using System.Collections.Generic;
using UnityEngine;
using Utility;
using Utility.Math;
using Utility.PoolSystem;
using static DataSystem.BuildingSetting;

namespace TerrainSystem
{
    public class PathIndicator
    {
        private TerrainObject terrain;
        private bool _enableArrow;
        /// <summary>
        /// Pool handles created by Spawn; Clear despawns each one, so every spawned marker must be
        /// added here.
        /// </summary>
        private HashSet<UPRef> objects = new();
        /// <summary>
        /// Set semantics drop an entry only when coordinate, rotation and prefab all match, so two
        /// paths turning differently on one cell both keep their arrows.
        /// </summary>
        private HashSet<(Vector2Int coord, Rotation4 rot, GameObject render)> arrowInfos = new();
        private HashSet<(Vector2Int coord, Rotation4 rot, GameObject render)> roadInfos = new();
        /// <summary>
        /// Per-cell bitmask of neighbours the road connects to, with bit n set for the direction
        /// whose DirIndex is n; masks from several paths are OR-ed together.
        /// </summary>
        private Dictionary<Vector2Int, int> roadStates = new();
        /// <summary>
        /// Arrows are lifted this far above the surface so they sit over road tiles, which are
        /// placed at height 0.
        /// </summary>
        private static float ArrowHeight = 0.2f;

        public PathIndicator(TerrainObject terrain)
        {
            this.terrain = terrain;
        }
        /// <summary>
        /// Changing the flag rebuilds immediately; assigning the current value does nothing.
        /// </summary>
        public bool EnableArrow { get => _enableArrow; set { if (_enableArrow != value) { _enableArrow = value; Update(); } } }
        public void Clear()
        {
            arrowInfos.Clear();
            roadStates.Clear();
            foreach (var obj in objects)
                obj.Despawn();
            objects.Clear();
        }
        public void Update()
        {
            //绘制前清空旧数据
            Clear();


            //更新数据
            {
                // Runs after Clear so no despawned objects are still tracked when new data is
                // built.
                UpdateData();
            }

            //绘制
            Draw();
        }
        private void UpdateData()
        {
            //清空旧数据
            {
                arrowInfos.Clear();
                roadInfos.Clear();
                roadStates.Clear();
            }


            //更新数据
            foreach (var obj in terrain.Data.BuildingRefs_Spawner)
            {
                // A reference whose component is not a Building_Spawner yields null here, and the
                // null-conditional calls then pass a null path, which both AddPath methods ignore.
                var spawner = obj.Component as Building_Spawner;
                //箭头数据
                if (EnableArrow)
                {
                    // Arrows use the spawner's default path and only appear while it reports a
                    // monster; road tiles always use the standard pathfinder's path.
                    if (spawner?.GetMonster() != null)
                        AddPath_Arrow(spawner?.GetPath());
                }
                //路面数据
                AddPath_Road(spawner?.GetPath(TerrainObject.PathfinderTypes.Standard));
            }

            //计算路面连接情况
            CalcRoadInfo();
        }
        private void Draw()
        {
            //绘制箭头
            if (EnableArrow)
            {
                foreach (var info in arrowInfos)
                    Spawn(info.render, info.coord, info.rot, ArrowHeight);
            }

            //绘制路面
            foreach (var info in roadInfos)
                Spawn(info.render, info.coord, info.rot, 0);
        }
        private void AddPath_Arrow(Path path)
        {
            // An arrow is only placed on a cell with no building component or a building whose
            // type is None.
            bool DrawArrow(Vector2Int coord)
            {
                var building = terrain.Data.GetBuilding(coord).Component;
                if (building == null || building.Setting.BuildingType == BuildingTypes.None)
                    return true;
                return false;
            }
            Rotation4 GetDir(Vector2 from, Vector2 to)
            {
                return new(to - from);
            }
            // A reversal or any other change that is neither straight nor a single right or left
            // step returns null, and no arrow is added.
            GameObject GetPrefab(Rotation4 from, Rotation4 to)
            {
                GameObject prefab = null;
                if (from == to)
                    prefab = InternalResources.Prefab_PathArrow_Forward;
                else if ((from + Rotation4.Right) == to)
                    prefab = InternalResources.Prefab_PathArrow_TurnRight;
                else if ((from + Rotation4.Left) == to)
                    prefab = InternalResources.Prefab_PathArrow_TurnLeft;
                return prefab;
            }

            if (path != null)
            {
                // The first and last nodes are skipped because each arrow needs both an incoming
                // and an outgoing direction.
                for (int i = 1; i < path.nodes.Count - 1; ++i)
                {
                    var backCoord = path.nodes[i].coord;
                    if (DrawArrow(backCoord))
                    {
                        var nextDir = GetDir(backCoord, path.nodes[i + 1].coord);
                        var curDir = GetDir(path.nodes[i - 1].coord, backCoord);
                        var prefab = GetPrefab(curDir, nextDir);
                        // The arrow is rotated by the incoming direction; the prefab shape alone
                        // shows the turn.
                        if (prefab != null)
                            arrowInfos.Add((backCoord, curDir, prefab));
                    }
                }
            }
        }
        /// <returns>item1 = render; item2 = rotation</returns>
        private (GameObject render, Rotation4 rotation) GetRoadInfo(Vector2Int coord, int state)
        {
            //计算链接数量
            int connectCount = GetConnectedCount(state);

            GameObject prefab = null;
            Rotation4 rot = new();
            var building = terrain.Data.GetBuilding(coord).Component;
            //绘制默认路
            if (building == null || building.Setting.RoadDrawType == RoadDrawTypes.Standard)
            {
                // A mask with 0 or 1 bits set matches no case, so the prefab stays null and Spawn
                // skips the cell.
                switch (connectCount)
                {
                    case 2://直路或转弯
                        {
                            // Opposite bits mean a straight road; any other two-bit mask has
                            // adjacent bits and is a turn.
                            if (state == 0b0101 || state == 0b1010)
                            {
                                prefab = InternalResources.Prefab_Road_Straight;
                                rot = GetRotation(0b1010, state).Value;
                            }
                            else
                            {
                                prefab = InternalResources.Prefab_Road_TurnLeft;
                                // Rotating 0b1100 step by step gives 0b1001, 0b0011 and 0b0110,
                                // which covers every adjacent pair, so Value is found for any
                                // 4-bit turn mask.
                                rot = GetRotation(0b1100, state).Value;
                            }
                            break;
                        }
                    case 3://T
                        {
                            prefab = InternalResources.Prefab_Road_TCross;
                            // The four rotations of 0b1011 are 0b0111, 0b1110 and 0b1101 plus
                            // itself, which covers every three-bit mask.
                            rot = GetRotation(0b1011, state).Value;
                            break;
                        }
                    case 4://X
                        {
                            prefab = InternalResources.Prefab_Road_Cross;
                            break;
                        }
                }
            }
            //绘制路节点
            else if (building.Setting.RoadDrawType == RoadDrawTypes.SpecialRoad)
                prefab = InternalResources.Prefab_Road_Node;

            return (prefab, rot);
        }
        private void AddPath_Road(Path path)
        {
            Rotation4 _GetDir(Vector2 _from, Vector2 _to)
            {
                return new(_to - _from);
            }

            if (path != null)
            {
                for (int i = 0; i < path.nodes.Count; ++i)
                {
                    var coord = path.nodes[i].coord;

                    // A missing key leaves state at 0, so the first visit to a cell starts from an
                    // empty mask.
                    roadStates.TryGetValue(coord, out int state);
                    //pre状态
                    if (i != 0)
                    {
                        var dir = _GetDir(coord, path.nodes[i - 1].coord);
                        // Direction is taken from this cell toward the neighbour, so both ends of
                        // a step mark the edge they share.
                        state |= 1 << dir.DirIndex;
                    }
                    //next状态
                    if (i != path.nodes.Count - 1)
                    {
                        var dir = _GetDir(coord, path.nodes[i + 1].coord);
                        state |= 1 << dir.DirIndex;
                    }
                    //保存
                    roadStates[coord] = state;
                }
            }
        }
        private void CalcRoadInfo()
        {
            foreach (var data in roadStates)
            {
                var coord = data.Key;
                var state = data.Value;

                var (render, rotation) = GetRoadInfo(coord, state);
                roadInfos.Add((coord, rotation, render));
            }
        }

        /// <summary>
        /// A null prefab returns default without spawning or tracking anything.
        /// </summary>
        private UPRef Spawn(GameObject prefab, Vector2Int coord, Rotation4 rotation, float dh)
        {
            if (prefab == null)
                return default;

            var item = PoolManager.Spawn(prefab);
            var render = item.GameObject;
            render.transform.parent = terrain.transform;
            // dh is added along the terrain's local up after the surface position for the cell is
            // looked up.
            render.transform.localPosition = terrain.GetSurfacePosition(coord) + Vector3.up * dh;
            render.transform.localRotation = Quaternion.Euler(0, rotation.Angle, 0);
            objects.Add(item);
            return item;
        }
        private int GetConnectedCount(int state)
        {
            int count = 0;
            // Only bits 0 to 3 are counted, so any higher bits in state are ignored.
            for (int i = 0; i < 4; ++i)
                count += (state & (1 << i)) > 0 ? 1 : 0;
            return count;
        }
        /// <param name="fromState">形状原始状态</param>
        /// <param name="toState">预期状态</param>
        /// <returns>从原始状态旋转为预期状态需要的旋转量</returns>
        private Rotation4? GetRotation(int fromState, int toState)
        {
            // Tries at most four quarter turns and returns how many were needed; null means no
            // rotation of fromState equals toState.
            for (int i = 0; i < 4; ++i)
            {
                if (fromState == toState)
                    return (Rotation4)i;
                //不同则向右旋转90度, 再继续比较
                fromState = RotateState(fromState);
            }
            return null;
        }
        private int RotateState(int s, int r = 1)
        {
            // Clamping keeps the shift within 8 bits, so a 4-bit state never loses bits; r = 4
            // returns the state unchanged.
            r = MathEX.Clamp(r, 0, 4);
            // 1101 (1111)
            // →
            // 1110 (1111)
            s <<= r;
            // Bits pushed past bit 3 by the shift are kept here and wrapped back to the low end.
            // For example, 0b1101 shifts to 0b11010, a is 0b10000, the low nibble is 0b1010, and
            // adding 1 gives 0b1011.
            int a = 0b_1111_0000 & s;
            s &= 0b_0000_1111;
            s += a >> 4;
            return s;
        }
    }
}
