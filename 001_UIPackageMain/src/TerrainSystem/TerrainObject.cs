/*
 * Holds one map's terrain state, converts between world and grid positions, answers tile queries,
 * builds a random map when a game starts and serves pathfinding. Entering a game calls
 * Data.OnEnterGame and then Map_Init, which places the ground group, scatters terrain pieces and
 * refreshes the pathfinder. Path queries go to one PathGraph per mover type. Each graph builds its
 * nodes, links and connected regions on the first query after a Clear, searches on demand and
 * hands back pooled Path objects. A Path.Position walks a path by distance and interpolates a
 * surface position between its nodes.
 */
#nullable enable

using BuildingSystem;
using DataSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;
using Utility.DataStructure;
using Utility.Math;
using Utility.PoolSystem;
using Utility.Random;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector2Int = UnityEngine.Vector2Int;
using Vector3 = UnityEngine.Vector3;
using Component = UnityEngine.Component;

namespace TerrainSystem
{
    public class TerrainObject : UnityEngine.MonoBehaviour
    {
        private Game Game => Main.Game;
        public TerrainData Data { get; private set; } = null!;
        /// <summary>
        /// A null core list makes the lifted comparison null &gt; 0, which is false, so HasCore is
        /// false rather than throwing.
        /// </summary>
        public bool HasCore => Data.BuildingRefs_Core?.Count > 0;
        public int SpawnerCount => Data.BuildingRefs_Spawner.Count;
        public PathIndicator PathIndicator { get; private set; } = null!;


        #region 尋路

        public enum PathfinderTypes
        {
            Standard,
            Fly,
        }

        /// <summary>
        /// Both keys are filled in Awake, so the indexer in GetPathGraph finds a graph for either
        /// enum value.
        /// </summary>
        private Dictionary<PathfinderTypes, PathGraph> pathGraphs = new();

        private void Awake()
        {
            // LoadData can later replace this Data; PathIndicator and the graphs keep the same
            // TerrainObject reference either way.
            Data = new TerrainData(this);
            PathIndicator = new PathIndicator(this);
            InitPathfind();
        }

        private void InitPathfind()
        {
            pathGraphs[PathfinderTypes.Standard] = new PathGraph();
            pathGraphs[PathfinderTypes.Fly] = new PathGraph_Fly();
        }

        #endregion

        #region 坐標處理

        /// <summary>
        /// 將世界座標轉換為地圖座標。
        /// </summary>
        public Vector2Int PositionToCoord(Vector3 worldPosition)
        {
            // Works in the terrain's local space, so its rotation and scale are undone before
            // rounding, and local z becomes the grid's y.
            var localPos = transform.InverseTransformPoint(worldPosition);

            // Adding 0.5 before flooring rounds to the nearest tile centre: local x 2.4 gives 2,
            // 2.5 gives 3, and -0.6 gives floor(-0.1) = -1.
            int x = UnityEngine.Mathf.FloorToInt(localPos.x + 0.5f);
            int y = UnityEngine.Mathf.FloorToInt(localPos.z + 0.5f);

            return new Vector2Int(x, y);
        }

        /// <summary>
        /// 將地圖座標轉換為世界座標。
        /// </summary>
        public Vector3 CoordToPosition(Vector2Int coord)
        {
            // The offset is added along world axes from transform.position with no rotation or
            // scale, whereas GetSurfacePosition goes through TransformPoint.
            return transform.position + new Vector3(coord.x, 0f, coord.y);
        }

        /// <summary>
        /// 將地圖座標轉換為世界表面座標。 Y為地形高度
        /// </summary>
        public Vector3 GetSurfacePosition(Vector2Int coord)
        {
            // A coord with no top tile component gets height 0, so void tiles still resolve to a
            // position on the base plane.
            float height = Data.GetTopTile(coord).Component?.SurfaceHeight ?? 0f;
            var pos = new Vector3(coord.x, height, coord.y);
            return transform.TransformPoint(pos);
        }
        #endregion

        #region 地圖
        /// <summary> 是否可以通過 </summary>
        public bool CanPass(Vector2Int coord)
        {
            // The top tile must exist and be passable; an empty building slot then counts as
            // passable, otherwise the building decides.
            if (Data.GetTopTile(coord).Component?.CanPass ?? false)
                return Data.GetBuilding(coord).Component?.CanPass ?? true;
            return false;
        }

        /// <summary> 是否可以穿越 </summary>
        public bool CanFly(Vector2Int coord)
        {
            // Flying also needs a tile on the Ground layer at this coord, even when the top tile
            // says it can be flown over.
            if (Data.GetTile(TileSetting.TerrainLayers.Ground, coord))
            {
                if (Data.GetTopTile(coord).Component?.CanFly ?? false)
                    return Data.GetBuilding(coord).Component?.CanFly ?? true;
            }
            return false;
        }

        /// <summary> 是否可以建造 </summary>
        public bool CanBuild(Vector2Int coord) => (Data.GetTopTile(coord).Component?.CanBuild ?? false) && !Data.GetBuilding(coord);

        /// <summary>检查是否為虛空</summary>
        public bool IsVoid(Vector2Int coord) => !Data.GetTopTile(coord);

        /// <summary>检查是否為地面</summary>
        public bool IsGround(Vector2Int coord) => Data.GetTopTile(coord).Component?.IsGround ?? false;

        /// <summary>检查是否為平台</summary>
        public bool IsPlatform(Vector2Int coord) => Data.GetTopTile(coord).Component?.IsPlatform ?? false;

        /// <summary>检查是否為地圖外緣</summary>
        public bool IsEdge(Vector2Int coord) => !IsVoid(coord) && (
            IsVoid(coord + Vector2Int.up)
            || IsVoid(coord + Vector2Int.down)
            || IsVoid(coord + Vector2Int.left)
            || IsVoid(coord + Vector2Int.right)
            );

        /// <summary> 檢查是否為傳送器 </summary>
        public bool IsTeleporter(Vector2Int coord)
        {
            // A coord with no building component is never a teleporter.
            var building = Data.GetBuilding(coord).Component;
            return building != null && building.Setting.BuildingType == BuildingSetting.BuildingTypes.Teleporter;
        }
        #endregion

        #region 生成地圖
        /// <summary>
        /// Counts successful placements per piece setting during Map_Init so MaxCount can take a
        /// setting out of its pool.
        /// </summary>
        private Dictionary<TileGroupSetting, int> mapObjectPool = new();
        /// <summary>
        /// Pieces with a DifficultyScore of zero or more go here; a score of exactly 0 counts as
        /// positive.
        /// </summary>
        private List<TileGroupSetting> mapObj_posPool = new();
        private List<TileGroupSetting> mapObj_negPool = new();

        /// <summary>
        /// Coords within a margin of an already placed group; a new group with any tile on one of
        /// these is rejected.
        /// </summary>
        private HashSet<Vector2Int> map_invalidTiles = new();
        /// <summary>
        /// Scratch set shared by Map_FillTileCache and Map_CanPlace, so a result must be used
        /// before the next fill.
        /// </summary>
        private HashSet<Vector2Int> map_tilesCache = new();

        private void Map_Init()
        {
            var setting = Game.PerDifficultySetting;

            #region 地板

            // 地板生成
            var tileGroup = TileGroup.Spawn(Game.Rnd.GetElement(setting.TilegroupSettings_ByCategory[TileGroupSetting.Categorys.Ground]));
            // The ground group always sits at the origin, before any terrain piece, so pieces are
            // tested against it.
            Data.AddTileGroup(Vector2Int.zero, tileGroup);
            // Uses a fixed margin of 3 instead of the group's MapMargin, so pieces stay at least
            // four steps away from every ground tile.
            Map_MarkInvalidTiles(tileGroup, 3);
            Data.OpenFog(tileGroup, Game.GameSetting.MapVisualRange);
            #endregion

            #region 地圖物件
            // Returning here also skips the pathfinder update and the clearing of scratch state
            // further down.
            if (!setting.TilegroupSettings_ByCategory.TryGetValue(TileGroupSetting.Categorys.TerrainPiece, out var list) || !setting.DifficultySetting.EnableRandomMapObjects)
                return;

            // 初始化池
            mapObjectPool.Clear();
            mapObj_posPool.Clear();
            mapObj_negPool.Clear();
            foreach (var s in list)
            {
                // Dictionary.Add throws if the same setting appears twice in the list.
                mapObjectPool.Add(s, 0);
                if (s.DifficultyScore >= 0f)
                    mapObj_posPool.Add(s);
                if (s.DifficultyScore < 0f)
                    mapObj_negPool.Add(s);
            }

            // 生成必要的物件 (MinCount)
            foreach (var s in list)
            {
                if (s.MinCount != null)
                {
                    // Each required copy gets 30 random spots; a copy that fits nowhere is dropped
                    // without retry, and successes still count toward MaxCount.
                    for (int i = 0; i < s.MinCount.Value; i++)
                    {
                        Map_TryPlaceTerrainPiece(s, 30);
                    }
                }
            }

            // 生成隨機物件
            float currentDifficultyScore = setting.DifficultySetting.MapDifficultyScore;
            // The running score steers each pick: at or below 0 a positive piece is drawn, above 0
            // a negative one. Starting at -2, a 1.5 piece leaves -0.5, still positive-pool; a
            // further 1.0 piece makes 0.5, so the next pick is negative. Only placed pieces change
            // the score.
            for (int i = 0; i < Game.GameSetting.MapRandomTilegroupMaxCount; i++)
            {
                var s = Game.Rnd.GetWeightedElement(currentDifficultyScore <= 0f ? mapObj_posPool : mapObj_negPool, Map_GetWeight);
                if (Map_TryPlaceTerrainPiece(s, 3))
                    currentDifficultyScore += s.DifficultyScore;
            }

            // Runs once after all pieces are placed, so pathing sees the final layout.
            Data.UpdatePathfinder();
            #endregion

            #region 清除暫存

            // 清除暫存
            mapObjectPool.Clear();
            mapObj_posPool.Clear();
            mapObj_negPool.Clear();
            map_invalidTiles.Clear();
            map_tilesCache.Clear();
            #endregion
        }

        private void Map_MarkInvalidTiles(TileGroup tilegroup, int? margin = null)
        {
            // Callers that pass no margin use the group's own MapMargin; the ground group passes
            // 3.
            margin ??= tilegroup.Setting.MapMargin;
            foreach (var tile in tilegroup.Tiles)
            {
                // Skips empty tile slots in the group.
                if(!tile) continue;
                var coord = tile.Component.Coord;
                foreach (var c in Map_FillTileCache(coord, margin.Value))
                {
                    map_invalidTiles.Add(c);
                }
            }
        }

        /// <summary>
        /// Adds every coord whose Manhattan distance from coord is at most margin: margin 0 gives 1
        /// coord, 1 gives 5, 2 gives 13. A negative margin adds nothing. With clear false the
        /// diamonds of several tiles pile up in the same shared set.
        /// </summary>
        private HashSet<Vector2Int> Map_FillTileCache(Vector2Int coord, int margin, bool clear = true)
        {
            if(clear)
                map_tilesCache.Clear();
            for (int offsetX = -margin; offsetX <= margin; offsetX++)
            {
                for (int offsetY = -margin; offsetY <= margin; offsetY++)
                {
                    if (UnityEngine.Mathf.Abs(offsetX) + UnityEngine.Mathf.Abs(offsetY) <= margin)
                    {
                        map_tilesCache.Add(coord + new Vector2Int(offsetX, offsetY));
                    }
                }
            }

            return map_tilesCache;
        }

        private float Map_GetWeight(TileGroupSetting setting) => setting.MapWeight;

        private bool Map_TryPlaceTerrainPiece(TileGroupSetting setting, int chances = 1)
        {
            // A null setting yields false without spawning anything.
            if (setting == null)
                return false;

            bool success = false;
            int radius = Game.GameSetting.MapRadius;
            var tileGroup = TileGroup.Spawn(setting);
            // One orientation is chosen per call and kept for every attempt.
            tileGroup.Component.Orientation = (Rotation4)Game.Rnd.GetInt(0, 3);

            for (int i = 0; i < chances; i++)
            {
                // Candidate origins are drawn within the square of MapRadius; Map_CanPlace still
                // checks the whole margin footprint against that square.
                Vector2Int coord = new Vector2Int(
                    Game.Rnd.GetInt(-radius, radius),
                    Game.Rnd.GetInt(-radius, radius));
                // Moves the same unattached group to each candidate coord so Map_CanPlace can read
                // its tiles' coords before the group is added.
                TileGroup.SetTerrainObject(tileGroup, null, coord);
                if (Map_CanPlace(tileGroup))
                {
                    Data.AddTileGroup(coord, tileGroup);
                    // Marks around the placed group with its own MapMargin, so later pieces keep
                    // that distance.
                    Map_MarkInvalidTiles(tileGroup.Component);
                    success = true;
                    break;
                }
            }
            // A group that fit nowhere goes back to the pool instead of staying as an unplaced
            // object.
            if (!success)
                tileGroup.Despawn();
            else
            {
                mapObjectPool[setting]++;
                // Once a setting reaches MaxCount it leaves the pool matching its score sign, so
                // later weighted picks can no longer draw it.
                if (setting.MaxCount != null && mapObjectPool[setting] >= setting.MaxCount.Value)
                    (setting.DifficultyScore >= 0f ? mapObj_posPool : mapObj_negPool).Remove(setting);
            }
            return success;
        }

        /// <summary>
        /// 放置檢查
        /// </summary>
        private bool Map_CanPlace(TileGroup tileGroup)
        {
            // Starts from an empty cache because the fills below pass clear = false to build the
            // union of all tiles' margins.
            map_tilesCache.Clear();
            int margin = tileGroup.Setting.MapMargin;
            foreach (var tile in tileGroup.Tiles)
            {
                var coord = tile.Component.Coord;
                Map_FillTileCache(coord, margin, false);
                // A tile on an invalid coord rejects at once, before any later tile's margin is
                // added.
                if (map_invalidTiles.Contains(coord))
                    return false;
            }

            int radius = Game.GameSetting.MapRadius;
            // The margin ring must also be empty and inside the map. With radius 10 and margin 2,
            // a tile at x = 9 puts x = 11 in the cache and is rejected, so pieces end at least
            // margin tiles inside the border.
            foreach (var coord in map_tilesCache)
            {
                // 是否重叠
                if (Data.GetTopTile(coord))
                    return false;

                // 是否過界
                if (coord.x > radius || coord.x < -radius || coord.y > radius || coord.y < -radius)
                    return false;
            }

            return true;
        }
        #endregion

        #region 資料

        public void LoadData(TerrainData data)
        {
            // Only Data is swapped; cached path graphs are not cleared here.
            Data = data;
        }

        #endregion

        #region 生命週期

        public void OnEnterGame()
        {
            Data.OnEnterGame();
            // Data.OnEnterGame runs first so Map_Init adds tile groups to data that has already
            // been set up.
            Map_Init();
        }

        public void OnExitGame()
        {
            Data.OnExitGame();
        }

        public void OnEnterBattle()
        {

        }

        public void OnExitBattle()
        {

        }

        private void Update()
        {
            // Redraws the war fog every frame from the current fog coords and this object's
            // position.
            WarFogManager.Draw(Data.WarFogCoords, transform.position);
        }

        #endregion

        #region 尋路
        private PathGraph GetPathGraph(PathfinderTypes type)
        {
            var graph = pathGraphs[type];
            // Init returns at once when the graph is already built, so only the first query after
            // a Clear pays for the rebuild.
            graph.Init(this);
            return graph;
        }

        public void UpdatePathField()
        {
            // Clearing disposes each graph's cached paths, so Path objects from earlier GetPath
            // calls go back to the pool; the graphs rebuild on their next query.
            foreach (var g in pathGraphs.Values)
                g.Clear();
        }

        /// <inheritdoc cref="PathGraph.HasPath(Vector2Int)"/>
        public bool HasPath(PathfinderTypes pathfinderType, Vector2Int coord)
        {
            // Uses the single-coord overload, which needs this coord to reach every core.
            return GetPathGraph(pathfinderType).HasPath(coord);
        }

        /// <inheritdoc cref="PathGraph.GetPath(Vector2Int)"/>
        public Path? GetPath(PathfinderTypes pathfinderType, Vector2Int coord)
        {
            return GetPathGraph(pathfinderType).GetPath(coord);
        }

        #endregion

    }



    /// <summary>
    /// Pooled route of grid nodes, each storing the cost of its step and its running total;
    /// TotalLength is the last node's running total. Steps (A,0), (B,1), (C,1) give totals 0, 1, 2
    /// and TotalLength 2.
    /// </summary>
    public class Path : IPoolCallback, IDisposable
    {
        public struct PathNode
        {
            public Vector2Int coord;
            public float d_fromLast;
            public float d_fromStart;
        }

        /// <summary>
        /// Cursor along a Path measured by distance from the start; Move updates the node index,
        /// position and direction together.
        /// </summary>
        public struct Position
        {
            public Position(Path path, int nodeIndex)
            {
                this = default;
                this.path = path;
                this.nodeIndex = nodeIndex;
                // The position always starts at the path's first coord whatever nodeIndex is
                // passed; direction stays zero until the first Move.
                position = path.terrain.GetSurfacePosition(path.StartCoord);
            }
            Path path;
            int nodeIndex;
            float d_fromLastCoord;
            float d_fromStart;
            Vector2 direction;
            Vector3 position;

            public bool IsDone => d_fromStart >= path.TotalLength;
            /// <summary>距离上一个坐标节点的距离</summary>
            public float DistanceFromLastCoord => d_fromLastCoord;
            /// <summary>距离路径起点的距离</summary>
            public float DistanceFromStart => d_fromStart;
            /// <summary>未走过的路这的长度</summary>
            public float DistanceRemain => path.TotalLength - d_fromStart;
            public Vector2Int CoordOfLastNode => path.nodes[nodeIndex].coord;
            public Vector3 Pos => position;
            public Vector2 Dir => direction;

            /// <summary>
            /// d may be negative to walk backward. Results past either end clamp to the start or
            /// end node with no leftover distance.
            /// </summary>
            public void Move(float d)
            {
                float percentage = 0f;
                d_fromStart += d;
                // 出界
                if (d_fromStart <= 0f)
                {
                    d_fromLastCoord = 0f;
                    d_fromStart = 0f;
                    nodeIndex = 0;
                }
                else if (d_fromStart >= path.TotalLength)
                {
                    d_fromLastCoord = 0f;
                    d_fromStart = path.TotalLength;
                    nodeIndex = path.nodes.Count - 1;
                }
                else
                {
                    d_fromLastCoord += d;
                    // The current segment's length is the next node's step cost, the distance from
                    // nodeIndex to nodeIndex + 1.
                    float lastNodeDuration = path.nodes.TryGet(nodeIndex + 1, ListEX.ClampOption.Default).d_fromLast;

                    // 正向增減
                    while (d_fromLastCoord > lastNodeDuration)
                    {
                        if (nodeIndex < path.nodes.Count - 1)
                        {
                            nodeIndex++;
                            d_fromLastCoord -= lastNodeDuration;
                            lastNodeDuration = path.nodes.TryGet(nodeIndex + 1, ListEX.ClampOption.Default).d_fromLast;
                        }
                        else
                        {
                            d_fromLastCoord = 0f;
                        }
                    }

                    // 逆向增減
                    while (d_fromLastCoord < 0f)
                    {
                        if (nodeIndex > 0)
                        {
                            lastNodeDuration = path.nodes[nodeIndex].d_fromLast;
                            d_fromLastCoord += lastNodeDuration;
                            nodeIndex--;
                        }
                        else
                        {
                            d_fromLastCoord = 0f;
                        }
                    }

                    // Fraction of the current segment covered, used below to blend between the two
                    // nodes' surface positions.
                    percentage = d_fromLastCoord / lastNodeDuration;
                }

                var node = path.nodes[nodeIndex];
                var node2 = path.nodes.TryGet(nodeIndex + 1, ListEX.ClampOption.TryGetLast);
                // The grid step from this node to the next, converted to Vector2, gives the facing
                // direction.
                direction = node2.coord - node.coord;
                position = Vector3.Lerp(path.terrain.GetSurfacePosition(node.coord), path.terrain.GetSurfacePosition(node2.coord), percentage);
            }
        }

        #region 物件池
        static SimplePool<Path> Pool { get; } = new(() => new Path());

        public float TileSize { get; set; } = 1f;
        #endregion

        public TerrainObject terrain = null!;
        public List<PathNode> nodes = new();


        public static Path Spawn(TerrainObject terrain, IEnumerable<(Vector2Int, float)> datas)
        {
            // OnSpawn has already emptied nodes, so the new path holds only these entries.
            var path = Pool.Spawn();
            path.terrain = terrain;
            float total = 0f;
            // Entries must be in start-to-end order, since running totals add up in enumeration
            // order. An empty sequence leaves no nodes, and StartCoord and TotalLength then throw.
            foreach ((var coord, float dtime) in datas)
            {
                total += dtime;
                PathNode tilePath = new()
                {
                    coord = coord,
                    d_fromStart = total,
                    d_fromLast = dtime,
                };
                path.nodes.Add(tilePath);
            }
            return path;
        }
        public Vector2Int StartCoord => nodes[0].coord;
        public float TotalLength => nodes[nodes.Count - 1].d_fromStart;

        private Path() { }

        void IPoolCallback.OnSpawn()
        {
            nodes.Clear();
        }

        void IPoolCallback.OnDespawn()
        {
            nodes.Clear();
            // Drops the terrain reference so a pooled path holds no terrain.
            terrain = null!;
        }

        public bool Contains(Vector2Int coord)
        {
            return nodes.Any(node => node.coord == coord);
        }

        public void Dispose()
        {
            // The path must not be used after this, as the pool may hand it out again.
            Pool.Despawn(this);
        }

        /// <summary>
        /// 連接兩個路線
        /// </summary>
        public void Concat(Path other)
        {
            var last = nodes[nodes.Count - 1];
            if (last.coord == other.nodes[0].coord)
            {
                last.d_fromLast = other.nodes[0].d_fromLast;
                float d = last.d_fromStart;
                foreach (var node in other.nodes)
                {
                    var node1 = node;
                    node1.d_fromStart += d;
                    nodes.Add(node1);
                }
            }
            else
            {
                // Only paths that meet end to start can be joined; anything else throws.
                throw new Exception("Cannot concat path, the fist coord of the other path must be the same of the last coord");
            }
        }

        /// <summary>
        /// 創建紀錄路線進度的狀態
        /// </summary>
        public Position NewPosition()
        {
            return new Position(this, 0);
        }
    }

    /// <summary>
    /// Grid graph for one mover type. Init builds nodes from kept coords, links the four orthogonal
    /// neighbours and teleporters, and labels connected regions. GetPath then searches inside a
    /// region.
    /// </summary>
    public class PathGraph
    {
        protected struct NeighborData
        {
            public PathNode node;
            /// <summary>
            /// 1 for grid neighbours, 0 for teleporter links.
            /// </summary>
            public float pathCost;

            public NeighborData(PathNode node, float pathCost)
            {
                this.node = node;
                this.pathCost = pathCost;
            }
        }
        protected class PathNode : IPoolCallback
        {

            public PathNode() { }
            public Vector2Int coord;
            public List<NeighborData> neighbors = new();
            /// <summary>
            /// -1 until Init assigns the id of this node's connected region.
            /// </summary>
            public int partitionId = -1;

            void IPoolCallback.OnDespawn()
            {
                neighbors.Clear();
            }

            void IPoolCallback.OnSpawn()
            {
                neighbors.Clear();
                partitionId = -1;
            }
        }

        /// <summary>
        /// Static, so node objects are shared between all graph instances through one pool.
        /// </summary>
        private static SimplePool<PathNode> Pool { get; } = new();
        protected Dictionary<Vector2Int, PathNode> nodes = new();
        /// <summary>
        /// Coords of the core buildings, filled in Init; every route query is measured against
        /// these.
        /// </summary>
        protected List<Vector2Int> distinations = new();
        protected bool inited;
        /// <summary>
        /// Cache for the one-argument GetPath, keyed by start coord; unreachable starts are cached
        /// as null. The graph owns these paths and disposes them in Clear.
        /// </summary>
        protected Dictionary<Vector2Int, Path> paths = new();
        protected TerrainObject terrain = null!;
        /// <summary>
        /// Scratch priority list for GetPath, reused across calls and emptied at the end of each
        /// search.
        /// </summary>
        private SortedLinkedList<float, PathNode> sortedLinkedList = new();

        public void Clear()
        {
            // Resetting inited makes the next Init rebuild from the current terrain.
            inited = false;
            foreach (var n in nodes.Values)
                Pool.Despawn(n);
            nodes.Clear();
            distinations.Clear();

            foreach (var path in paths)
            {
                path.Value?.Dispose();
            }
            paths.Clear();
        }

        public void Init(TerrainObject terrain)
        {
            // Runs once until Clear, even if the terrain has changed since.
            if (inited)
                return;

            inited = true;
            this.terrain = terrain;

            // 得到所有終點
            foreach (var building in terrain.Data.BuildingRefs_Core)
            {
                distinations.Add(building.Component.Coord);
            }

            // 沒有終點, 不必做路徑
            if (distinations.Count <= 0)
                return;

            // 建立節點
            foreach (var coord in terrain.Data.Coords)
            {
                var tile = terrain.Data.GetTopTile(coord);
                if (KeepNode(coord))
                {
                    var node = Pool.Spawn();
                    node.coord = coord;
                    nodes[coord] = node;
                }
            }

            // 建立相鄰節點
            using (var tempSet = BufferSet<Vector2Int>.Spawn())
            {
                foreach (var node in nodes.Values)
                {
                    // 相鄰節點
                    CollectCoord(node.coord, tempSet);
                    foreach (var nCoord in tempSet)
                    {
                        // A link needs the target both allowed by CanAddAsNeighbor and kept as a
                        // node, so links off the map or into blocked tiles are dropped.
                        if (CanAddAsNeighbor(node.coord, nCoord) && nodes.TryGetValue(nCoord, out var nNode))
                            node.neighbors.Add(new NeighborData(nNode, 1f));
                    }
                    tempSet.Clear();

                    // 處理傳送門
                    if (terrain.IsTeleporter(node.coord))
                    {
                        foreach (var building in terrain.Data.BuildingRefs_Teleporter)
                        {
                            var dstCoord = building.Component.Coord;
                            if (dstCoord != node.coord && CanAddAsNeighbor(node.coord, dstCoord))
                            {
                                node.neighbors.Add(new NeighborData(nodes[dstCoord], 0f));
                            }
                        }
                    }
                }
            }

            // 分類所有節點
            using (var exploredSet = BufferSet<PathNode>.Spawn())
            {
                using (var unexploredList = BufferQueue<PathNode>.Spawn())
                {
                    int id = -1;
                    foreach (var node in nodes.Values)
                    {
                        if (!exploredSet.Contains(node))
                        {
                            id++;
                            unexploredList.Enqueue(node);
                            while (unexploredList.Count > 0)
                            {
                                var node1 = unexploredList.Dequeue();
                                node1.partitionId = id;
                                exploredSet.Add(node1);
                                foreach (var link in node1.neighbors)
                                {
                                    if (!exploredSet.Contains(link.node))
                                    {
                                        unexploredList.Enqueue(link.node);
                                        exploredSet.Add(link.node);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 填入 <paramref name="set"/> 該格子週遍的4格格子
        /// </summary>
        protected virtual void CollectCoord(Vector2Int coord, HashSet<Vector2Int> set)
        {
            set.Add(coord + Vector2Int.up);
            set.Add(coord + Vector2Int.down);
            set.Add(coord + Vector2Int.left);
            set.Add(coord + Vector2Int.right);
        }

        protected virtual bool CanAddAsNeighbor(Vector2Int from, Vector2Int to) => terrain.CanPass(to);
        protected virtual bool KeepNode(Vector2Int coord) => terrain.CanPass(coord);

        /// <summary>
        /// 是否存在路徑
        /// </summary>
        public bool HasPath(Vector2Int from, Vector2Int to)
        {
            var fromNode = nodes.TryGetValue(from);
            var toNode = nodes.TryGetValue(to);
            if (fromNode == null || toNode == null)
                return false;

            // 不是同一區域
            if (fromNode.partitionId != toNode.partitionId)
                return false;

            return true;
        }

        /// <summary>
        /// 到終點最近的一條路徑是否存在
        /// </summary>
        public bool HasPath(Vector2Int from)
        {
            if (distinations.Count <= 0)
                return false;

            foreach (var d in distinations)
            {
                if (!HasPath(from, d))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 尋找短距離路線
        /// </summary>
        public Path? GetPath(Vector2Int from, Vector2Int to)
        {
            // The region check guarantees the search below reaches the target, so pathOrigin[to]
            // exists when backtracking.
            if (!HasPath(from, to))
                return null;

            using (var pathOrigin = BufferDict<PathNode, (float cost, PathNode? from, float addCost)>.Spawn())
            {
                var node = nodes[from];
                sortedLinkedList.Add(0f, node);
                pathOrigin[node] = (0f, null, 0f);
                // Expands the cheapest pending node first and stops when the target is popped.
                // Each node's cost, predecessor and step cost are recorded only when it is first
                // reached. When from equals to, the search stops at once and the path has a single
                // node of length 0.
                while (sortedLinkedList.Count > 0)
                {
                    var pop = sortedLinkedList.Pop();
                    var node2 = pop.Value;

                    if (node2.coord == to)
                        break;

                    foreach (var neighbor in node2.neighbors)
                    {
                        if (!pathOrigin.ContainsKey(neighbor.node))
                        {
                            float cost = pathOrigin[node2].cost + neighbor.pathCost;
                            pathOrigin[neighbor.node] = (cost, node2, neighbor.pathCost);
                            sortedLinkedList.Add(cost, neighbor.node);
                        }
                    }
                }
                sortedLinkedList.Clear();

                using (var list = BufferStack<(Vector2Int, float)>.Spawn())
                {
                    // 從終點往起點建立顯示Stack
                    var node3 = nodes[to];
                    do
                    {
                        var data = pathOrigin[node3];
                        // Entries are pushed from the target back to the start, so the start, with
                        // step cost 0, is pushed last.
                        list.Push((node3.coord, data.addCost));
                        node3 = data.from;
                    } while (node3 != null);


                    return Path.Spawn(terrain, list);
                }
            }
        }

        /// <summary>
        /// 到終點最近的尋找短距離路線
        /// </summary>
        public Path? GetPath(Vector2Int from)
        {
            // A cached entry, null included, is returned without searching again.
            if (!paths.TryGetValue(from, out var path))
            {
                // 不存在路徑
                if (!HasPath(from))
                    path = null;
                else if (distinations.Count == 1)
                    path = GetPath(from, distinations[0]);
                else if (distinations.Count == 2)
                {
                    // 得到第一段路徑與終點
                    var d1 = distinations[0];
                    var d2 = distinations[1];
                    var path1 = GetPath(from, d1);
                    var path2 = GetPath(from, d2);
                    // With two cores, the closer core is visited first, and a tie goes to the
                    // second. The leg between the cores is appended so the route passes both. If
                    // the first leg is 4 and the second 6, the result is path1 plus the path from
                    // d1 to d2. The unused path and the joining leg go back to the pool.
                    if (path1.TotalLength < path2.TotalLength)
                    {
                        using (var p2 = GetPath(d1, d2))
                        {
                            path1.Concat(p2);
                            path2.Dispose();
                            path = path1;
                        }
                    }
                    else
                    {
                        using (var p2 = GetPath(d2, d1))
                        {
                            path2.Concat(p2);
                            path1.Dispose();
                            path = path2;
                        }
                    }
                }

                // The cached path stays owned by the graph until Clear disposes it.
                paths[from] = path;
            }
            return path;
        }
    }

    /// <summary>
    /// Same graph built from CanFly, so flying movers can cross tiles that block walkers and their
    /// regions can join areas that are separate for walkers.
    /// </summary>
    public class PathGraph_Fly : PathGraph
    {
        protected override bool CanAddAsNeighbor(Vector2Int from, Vector2Int to) => terrain.CanFly(to);
        protected override bool KeepNode(Vector2Int coord) => terrain.CanFly(coord);
    }
}
