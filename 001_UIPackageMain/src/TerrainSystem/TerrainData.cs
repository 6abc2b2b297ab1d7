/*
 * Keeps the live map model: which tile groups are placed, which tile sits on each layer at each
 * grid coordinate, which building stands on each coordinate, and which coordinates are fogged or
 * visible. Placement goes through Can, Try and Add methods for tile groups, tiles and buildings.
 * These check map bounds, visibility and layer occupancy, then register each piece in the
 * coordinate dictionaries and in the type and setting indexes. Most changes end in
 * UpdatePathfinder, which rebuilds the path field, re-ranks spawners and raises a UI event; bulk
 * operations pass false and rebuild once at the end. On save, groups and buildings are flattened
 * into SaveData, and on load the model is cleared and rebuilt from it.
 */
using BuildingSystem;
using DataSystem;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using Utility;
using Utility.DataStructure;
using Utility.Math;
using Utility.PoolSystem;
using static Utility.PoolSystem.UPRef;

using Fields;

namespace TerrainSystem
{
    /// <summary>
    /// Only members marked JsonProperty are written: saveData and the two fog sets. Every
    /// coordinate dictionary and index is rebuilt from saveData in OnDeserializedMethod.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TerrainData
    {
        ///<summary>refered to Terrain singleton</summary>
        private TerrainObject terrain;

        // Tile Groups & Tiles
        public ReadOnlyCollection<UPRef<TileGroup>> TileGroupRefs { get; }
        /// <summary>
        /// Backing list for TileGroupRefs, which is created over it once in the constructor. Groups
        /// are appended in AddTileGroup and taken out in RemoveTileGroup.
        /// </summary>
        private List<UPRef<TileGroup>> tileGroups = new List<UPRef<TileGroup>>();

        // save/load data
        [JsonProperty] private SaveData saveData;

        // aesthetic stuffs
        public System.Collections.Generic.HashSet<IBuildable> NewAddedBuildable = new System.Collections.Generic.HashSet<IBuildable>();

        // helper

        /// <summary>
        /// dictionary used for trigger activation testing
        /// if any of these region is connect to spawner, connect
        /// </summary>
        private Dictionary<Vector2Int, HashSet<UPRef<TileGroup>>> tileGroups_triggerDict = new Dictionary<Vector2Int, HashSet<UPRef<TileGroup>>>();
        /// <summary>
        /// Holds the world coordinates found blocked by the last UpdateCannotAddTileCoordList call.
        /// It is cleared at the start of each call, so it only ever describes the most recent
        /// query.
        /// </summary>
        public readonly List<Vector2Int> cannotAddTileCoordList = new List<Vector2Int>();

        // outdated major collections held by TerrainData.
        // IEnumerable apis kept for compatibility
        public IEnumerable<Vector2Int> Coords => tileDict_top.Keys;
        /// <summary>
        /// Yields one tile per coordinate, the topmost one, not every layer.
        /// </summary>
        public IEnumerable<UPRef<Tile>> TileRefs => tileDict_top.Values;
        /// <summary>
        /// Keyed by the coord passed to AddBuilding. RemoveBuilding looks entries up by the
        /// building's own Coord, so the two must match.
        /// </summary>
        public IEnumerable<UPRef<Building>> BuildingRefs => buildingDict.Values;

        // collection(s) that should be used from now on
        private Dictionary<
            TileSetting.TerrainLayers,
            Vector2Int,
            UPRef<Tile>> tileDict = new Dictionary<
                TileSetting.TerrainLayers,
                Vector2Int,
                UPRef<Tile>>();
        /// <summary>
        /// Topmost tile per coordinate. A Platform tile outranks a Ground tile; AddTile and
        /// RemoveTile keep this in step with tileDict.
        /// </summary>
        private Dictionary<Vector2Int, UPRef<Tile>> tileDict_top = new Dictionary<Vector2Int, UPRef<Tile>>();
        private Dictionary<Vector2Int, UPRef<Building>> buildingDict = new Dictionary<Vector2Int, UPRef<Building>>();

        /// <summary>
        /// Each of these indexes computes its key from the building's component when a ref is added
        /// or removed. RemoveBuilding therefore has to run while that component is still set.
        /// </summary>
        private SetDictionary<BuildingSetting.BuildingTypes, UPRef<Building>> buildings_byType
            = new SetDictionary<BuildingSetting.BuildingTypes, UPRef<Building>>
                (bref => bref.Component.Setting.BuildingType);
        private SetDictionary<BuildingSetting, UPRef<Building>> buildings_bySetting
            = new SetDictionary<BuildingSetting, UPRef<Building>>
                (bref => bref.Component.Setting);

        /// <summary>
        /// Only Building_Turret components are put here; AddBuilding and RemoveBuilding check the
        /// type before touching it.
        /// </summary>
        private SetDictionary<Building_TurretSetting.TurretTypes, UPRef<Building>> turrets_byType =
            new SetDictionary<Building_TurretSetting.TurretTypes, UPRef<Building>>
                (t => t.Component.Setting.TurretSetting.TurretType);

        public ReadOnlySetDictionary<BuildingSetting, UPRef<Building>> BuildingRefs_BySetting { get; }
        public ReadOnlySetDictionary<BuildingSetting.BuildingTypes, UPRef<Building>> BuildingRefs_ByType { get; }

        public ReadOnlySet<UPRef<Building> > BuildingRefs_Core => BuildingRefs_ByType.GetReadonlySet(
                        BuildingSetting.BuildingTypes.Core, true);
        public ReadOnlySet<UPRef<Building> > BuildingRefs_Spawner => BuildingRefs_ByType.GetReadonlySet(
                        BuildingSetting.BuildingTypes.Spawner, true);
        public ReadOnlySet<UPRef<Building> > BuildingRefs_Turret => BuildingRefs_ByType.GetReadonlySet(
                        BuildingSetting.BuildingTypes.Turret, true);
        public ReadOnlySet<UPRef<Building> > BuildingRefs_Teleporter => BuildingRefs_ByType.GetReadonlySet(
                        BuildingSetting.BuildingTypes.Teleporter, true);

        private ReadOnlySetDictionary<
            Building_TurretSetting.TurretTypes,
            UPRef<Building>>
                TurretRefs_byType { get; }

        public ReadOnlySet<UPRef<Building> > TurretRefs_Beacon => TurretRefs_byType.GetReadonlySet(
                        Building_TurretSetting.TurretTypes.Beacon, true);

        // spawner 
        private Dictionary<UPRef<Building>, int> spawnersOrderDict = new Dictionary<UPRef<Building>, int>();

        /// <summary>
        /// machanics that stores all fogged tiles
        /// </summary>
        [JsonProperty] private HashSet<Vector2Int> foggedTiles = new HashSet<Vector2Int>();
        public IEnumerable<Vector2Int> WarFogCoords => foggedTiles;
        /// <summary>
        /// The visibility tests read only this set. foggedTiles is kept alongside it but is not
        /// consulted by the placement checks.
        /// </summary>
        [JsonProperty] private HashSet<Vector2Int> visibleTiles = new HashSet<Vector2Int>();

        /// <summary>
        /// The read-only views are built once here. The terrain reference is not serialized, so
        /// after loading it is reset from Main.Terrain.
        /// </summary>
        public TerrainData(TerrainObject terrain)
        {
            this.terrain = terrain;

            TileGroupRefs = tileGroups.ToReadOnly();

            BuildingRefs_BySetting = buildings_bySetting.ToReadOnly();
            BuildingRefs_ByType = buildings_byType.ToReadOnly();
            TurretRefs_byType = turrets_byType.ToReadOnly();
        }

        public void OnEnterGame()
        {
            WarFog_Init();
        }

        public void OnExitGame()
        {
            Clear();
        }

        public void Clear()
        {
            // Walks backwards because RemoveTileGroup removes the group from tileGroups, which
            // would shift the indices of a forward loop.
            for (int i = tileGroups.Count - 1; i >= 0; i--)
            {
                var tileGroupRef = tileGroups[i];
                // Passes false so the pathfinder is rebuilt once after the loop and not once per
                // group.
                RemoveTileGroup(tileGroupRef, false);
                // The group is despawned only after RemoveTileGroup has read its tiles and
                // buildings.
                tileGroupRef.Despawn();
            }

            NewAddedBuildable.Clear();

            // The pathfinder is rebuilt once, now that every group is gone. Clear does not reset
            // the fog sets.
            terrain.UpdatePathField();

            spawnersOrderDict.Clear();

            terrain.PathIndicator.Update();
        }

        public void UpdatePathfinder()
        {
            // The path field is rebuilt first, because the spawner ranking, the indicator and each
            // spawner's LookAtPath all run after it.
            terrain.UpdatePathField();

            UpdateSpawnersList();
            terrain.PathIndicator.Update();

            foreach (var bref in BuildingRefs_Spawner)
            {
                // The cast is not checked; every building of type Spawner here is used as a
                // Building_Spawner.
                var spawner = bref.Component as Building_Spawner;
                spawner.LookAtPath();
            }

            // Raises the connect event only when every spawner has a path, and the disconnect
            // event otherwise, including when there are no spawners.
            SingletonBehaviour<UISystem.UIManager>.Inst.InvokeInstantEvent(AllSpawnerConnected() ? Events_UI.OnSpawnerConnect : Events_UI.OnSpawnerDisconnect);
        }

        public bool IsInMap(Vector2Int coord)
        {
            // The map is a square, inclusive on both ends. For example, a radius of 3 accepts x
            // and y from -3 to 3, which is 7 by 7 = 49 coordinates.
            int mapRadius = Main.GameSetting.MapRadius;
            return coord.x >= -mapRadius && coord.x <= mapRadius
                && coord.y >= -mapRadius && coord.y <= mapRadius;
        }

        public bool UpdateCannotAddTileCoordList(Vector2Int coord, UPRef<TileGroup> tileGroupRef, bool visibleOnly = true)
        {
            // Lists each tile of the group that would be blocked at coord, in world coordinates,
            // for highlighting. The method always returns false, so its result is the filled list.
            cannotAddTileCoordList.Clear();
            TileGroup tileGroup = tileGroupRef.Component;
            if (tileGroup != null)
            {
                foreach (var tileRef in tileGroup.Tiles)
                {
                    var tile = tileRef.Component;
                    if(tile != null)
                    {
                        var globalCoord = TileGroup.LocalToWorldCoord(coord, tileGroup.Orientation, tile.LocalCoord);
                        // Out-of-map and fogged tiles are always listed. A tile on an occupied
                        // layer is listed only when the group cannot overlap.
                        if (!IsInMap(globalCoord))
                            cannotAddTileCoordList.Add(globalCoord);
                        else if (!IsVisible(globalCoord))
                            cannotAddTileCoordList.Add(globalCoord);
                        else if (!CanAddTile(globalCoord, tileRef, visibleOnly) && !tileGroup.CanOverlap)
                            cannotAddTileCoordList.Add(globalCoord);
                    }
                }
            }
            return false;
        }

        public bool CanAddTileGroup(Vector2Int coord, UPRef<TileGroup> tileGroupRef, bool visibleOnly = true)
        {
            // Refreshes cannotAddTileCoordList as a side effect, so the list matches this check.
            UpdateCannotAddTileCoordList(coord, tileGroupRef, visibleOnly);
            TileGroup tileGroup = tileGroupRef.Component;
            if (tileGroup != null)
            {
                int availableCount = 0;
                foreach (var tileRef in tileGroup.Tiles)
                {
                    var tile = tileRef.Component;
                    if (tile != null)
                    {
                        var globalCoord = TileGroup.LocalToWorldCoord(coord, tileGroup.Orientation, tile.LocalCoord);
                        // A tile outside the map or not visible rejects the whole group. This
                        // applies even when visibleOnly is false and even when the group can
                        // overlap.
                        if (!IsInMap(globalCoord))
                            return false;
                        if (!IsVisible(globalCoord))
                            return false;

                        if (CanAddTile(globalCoord, tileRef, visibleOnly))
                            availableCount += 1;
                        else
                        {
                            // A blocked tile is tolerated only for overlapping groups, and such
                            // tiles are dropped later in AddTileGroup.
                            if (!tileGroup.CanOverlap)
                                return false;
                        }
                    }
                }
                // At least one tile must be placeable. For example, an overlapping group of three
                // tiles with two blocked still passes with availableCount 1, but one with all
                // three blocked fails.
                if (availableCount > 0)
                    return true;
            }
            return false;
        }

        public void AddTileGroup(Vector2Int coord, UPRef<TileGroup> tileGroupRef, bool updatePathfinder = true)
        {
            TileGroup tileGroup = tileGroupRef.Component;
            if (tileGroup)
            {
                // Places the group on the terrain at coord before its tiles are read. Tiles are
                // then registered at each tile's own Coord, not at the coord argument.
                TileGroup.SetTerrainObject(tileGroupRef, terrain, coord);
                tileGroups.Add(tileGroupRef);
                Trigger_RecordRegion(tileGroupRef);

                // Tiles that cannot be added are collected first and removed from the group after
                // the loop, so the group's tile collection is not changed while it is being
                // iterated.
                using(var iv = BufferList<UPRef<Tile>>.Spawn())
                {
                    foreach (var tileRef in tileGroup.Tiles)
                    {
                        // Passes visibleOnly false, so tiles go in regardless of fog. The
                        // group-level checks are expected to have run already.
                        if (!TryAddTile(tileRef.Component.Coord, tileRef, false))
                            iv.Add(tileRef);
                    }
                    foreach (var tileRef in iv)
                    {
                        tileGroup.RemoveTile(tileRef);
                    }
                }


                // add building after all tiles has ensured added
                // to avoid terrian missing errors (when testing connectivity)
                foreach (var bref in tileGroup.Buildings)
                {
                    // Neither the world orientation nor the pathfinder is updated per building;
                    // the single UpdatePathfinder below covers the whole group.
                    AddBuilding(bref.Component.Coord, bref, false, false);
                }

                if (updatePathfinder)
                    UpdatePathfinder();
            }
        }

        public bool TryAddTileGroup(Vector2Int coord, UPRef<TileGroup> tileGroupRef, bool updatePathfinder = true, bool visibleOnly = true)
        {
            if (CanAddTileGroup(coord, tileGroupRef, visibleOnly))
            {
                // AddTileGroup repeats none of the checks, so calling it directly skips bounds,
                // fog and overlap tests.
                AddTileGroup(coord, tileGroupRef, updatePathfinder);
                return true;
            }
            return false;
        }

        public UPRef<TileGroup> GetTileGroup(Vector2Int coord)
        {
            // Finds the group through the topmost tile at coord. A coordinate without a tile
            // yields Null.
            var tile = GetTopTile(coord).Component;
            if (tile)
                return tile.TileGroupRef;
            return Null;
        }

        /// <summary>
        /// find exact spawned TileGroup from given setting and coord
        /// </summary>
        public UPRef<TileGroup> GetTileGroup(Vector2Int coord, TileGroupSetting setting)
        {
            // A linear scan over every placed group. It needs an exact match on both coord and
            // setting, and it reads Component without a null check.
            foreach (var tg in tileGroups)
            {
                var tileGroup = tg.Component;
                if (tileGroup.Coord == coord && tileGroup.Setting == setting)
                    return tg;
            }
            return Null;
        }

        public void RemoveTileGroup(UPRef<TileGroup> tileGroupRef, bool updatePathfinder = true)
        {
            TileGroup tileGroup = tileGroupRef.Component;
            if (tileGroup)
            {
                // Takes the group out of the newly added set first, so the RefillCoord calls below
                // cannot respawn tiles from this same group.
                NewAddedBuildable.Remove(tileGroupRef.Component);
                foreach (var bref in tileGroup.Buildings)
                {
                    // Buildings go before tiles, and with removeFromTileGroup false, so the
                    // group's own building collection is left as is while it is being iterated.
                    RemoveBuilding(bref, false, false);
                }
                foreach (var tref in tileGroup.Tiles)
                {
                    if (tref)
                    {
                        var coord = tref.Component.Coord;
                        RemoveTile(tref, false);
                        // After a tile leaves, a newly added group may put one of its own tiles
                        // onto the freed coordinate.
                        RefillCoord(coord);
                    }
                }
                tileGroups.Remove(tileGroupRef);

                // Runs after the tiles are gone. Trigger_FillRegionBuffer still reads the group's
                // tile collection, which RemoveTile with false leaves in place.
                Trigger_RemoveRegion(tileGroupRef);

                if (updatePathfinder)
                    UpdatePathfinder();
            }
        }

        private void RefillCoord(Vector2Int coord)
        {
            // Takes the first group in NewAddedBuildable that can spawn a tile at coord and adds
            // just that one tile. HashSet iteration order is unspecified, so which group wins is
            // not fixed.
            foreach (var buildable in NewAddedBuildable)
            {
                if (buildable is TileGroup tileGroup && tileGroup.TrySpawnTile(coord, out var tileRef))
                {
                    // Calls AddTile directly, skipping the layer and visibility checks in
                    // CanAddTile.
                    AddTile(coord, tileRef);
                    break;
                }
            }
        }

        #region Trigger Area

        /// <summary>
        /// trigger records connect event of certain map area
        /// </summary>
        public void Trigger_RecordRegion(UPRef<TileGroup> tileGroupRef)
        {
            TileGroup tileGroup = tileGroupRef.Component;
            // Only groups flagged TriggerAble are recorded; other groups leave
            // tileGroups_triggerDict untouched.
            if (tileGroup && tileGroup.TriggerAble)
            {
                using (var cache = BufferSet<Vector2Int>.Spawn())
                {
                    Trigger_FillRegionBuffer(tileGroupRef, cache);
                    foreach (var coord in cache)
                    {
                        // GetOrNew creates the set for a coordinate the first time it is seen, so
                        // one coordinate can point at several groups.
                        tileGroups_triggerDict.GetOrNew(coord).Add(tileGroupRef);
                    }
                }
            }
        }

        /// <summary>
        /// trigger records connect event of certain map area
        /// </summary>
        public void Trigger_RemoveRegion(UPRef<TileGroup> tileGroupRef)
        {
            TileGroup tileGroup = tileGroupRef.Component;
            if (tileGroup && tileGroup.TriggerAble)
            {
                using (var cache = BufferSet<Vector2Int>.Spawn())
                {
                    Trigger_FillRegionBuffer(tileGroupRef, cache);
                    foreach (var coord in cache)
                    {
                        // Empty sets are left in the dictionary after removal.
                        tileGroups_triggerDict.GetOrNew(coord).Remove(tileGroupRef);
                    }
                }
            }
        }

        /// <summary>
        /// Collects each tile coordinate of the group plus its four orthogonal neighbours, so a
        /// path reaching next to the group also counts. A set is used so overlapping neighbours
        /// appear once. Besides filling the set, it also adds the group under each collected
        /// coordinate.
        /// </summary>
        private void Trigger_FillRegionBuffer(UPRef<TileGroup> tileGroupRef, HashSet<Vector2Int> set)
        {
            TileGroup tileGroup = tileGroupRef.Component;
            if (tileGroup)
            {
                foreach (var tref in tileGroup.Tiles)
                {
                    var tile = tref.Component;
                    if (tile)
                    {
                        var coord = tile.Coord;
                        set.Add(coord);
                        set.Add(coord + Vector2Int.up);
                        set.Add(coord + Vector2Int.down);
                        set.Add(coord + Vector2Int.left);
                        set.Add(coord + Vector2Int.right);
                    }
                }
                foreach (var coord in set)
                {
                    tileGroups_triggerDict.GetOrNew(coord).Add(tileGroupRef);
                }
            }
        }

        public void Trigger_TestRegions()
        {
            // Matches are gathered into a set before anything changes. Trigger_RemoveRegion edits
            // tileGroups_triggerDict, which is being enumerated in the first loop, and the set
            // lets each group appear once even when several of its cells are reachable.
            using (var cache = BufferSet<UPRef<TileGroup>>.Spawn())
            {
                foreach (var pair in tileGroups_triggerDict)
                {
                    // A group fires when any of its recorded cells has a Standard path.
                    if (terrain.HasPath(TerrainObject.PathfinderTypes.Standard, pair.Key))
                    {
                        foreach (var tileGroup in pair.Value)
                        {
                            cache.Add(tileGroup);
                        }
                    }
                }

                foreach (var tileGroup in cache)
                {
                    tileGroup.Component?.OnConnected();
                    // Unregisters the group right after it fires, so each trigger fires once per
                    // recording.
                    Trigger_RemoveRegion(tileGroup);
                }
            }
        }

        #endregion

        private bool CanAddTile(Vector2Int coord, UPRef<Tile> tileRef, bool visibleOnly)
        {
            if (tileRef)
            {
                // The coordinate must be free on this tile's layer. A Platform tile is also
                // refused under an existing building, while a Ground tile under a building is
                // allowed.
                if (visibleOnly && !IsVisible(coord))
                    return false;
                var layer = tileRef.Component.TerrainLayer;
                // cannot place same layer tiles
                if (tileDict.TryGetValue(layer, coord, out var _tileRef) && _tileRef)
                    return false;
                // cannot place at platform where has building
                if (layer == TileSetting.TerrainLayers.Platform && GetBuilding(coord))
                    return false;
                return true;
            }
            return false;
        }

        private void AddTile(Vector2Int coord, UPRef<Tile> tileRef)
        {
            if (tileRef)
            {
                var layer = tileRef.Component.TerrainLayer;
                // Every tile is indexed by both layer and coordinate, so a Ground and a Platform
                // tile can share one coordinate.
                tileDict.Add(layer, coord, tileRef);

                // Top-tile rule: a Platform tile replaces a Ground top tile, and any other
                // combination keeps the existing top. For example, Ground then Platform at (0,0)
                // gives a Platform top, while Platform then Ground keeps the Platform.
                if (tileDict_top.TryGetValue(coord, out var _tileRef) && _tileRef)
                {
                    if (_tileRef.Component.TerrainLayer == TileSetting.TerrainLayers.Ground)
                    {
                        if (layer == TileSetting.TerrainLayers.Platform)
                        {
                            tileDict_top[coord] = tileRef;
                        }
                    }
                }
                else
                {
                    tileDict_top[coord] = tileRef;
                }
            }
        }

        private bool TryAddTile(Vector2Int coord, UPRef<Tile> tileRef, bool visibleOnly)
        {
            if (CanAddTile(coord, tileRef, visibleOnly))
            {
                AddTile(coord, tileRef);
                return true;
            }
            return false;
        }

        private void RemoveTile(UPRef<Tile> tileRef, bool removeFromTileGroup)
        {
            if (tileRef)
            {
                var tile = tileRef.Component;

                var layer = tile.TerrainLayer;
                var coord = tile.Coord;

                // RemoveTileGroup passes false because it is already discarding the whole group;
                // RemoveBuilding uses the same flag.
                if (removeFromTileGroup)
                    tileRef.Component.TileGroupRef.Component?.RemoveTile(tileRef);

                // Removes an entry only if it still holds this exact tile, so a stale ref cannot
                // evict a different tile at that coordinate.
                if (tileDict.TryGetValue(layer, coord, out var bottomTileref) && bottomTileref == tileRef)
                {
                    tileDict.Remove(layer, coord);
                }

                if (tileDict_top.TryGetValue(coord, out var topTileref) && topTileref == tileRef)
                {
                    // When the top tile leaves, the remaining layers are re-scanned so a Ground
                    // tile left under a removed Platform becomes the top.
                    tileDict_top.Remove(coord);
                    var res = _GetTopTile(coord);
                    if (res)
                        tileDict_top[coord] = res;
                }
            }
        }

        /// <summary>
        /// Recomputes the top from tileDict, checking Platform first and then Ground. Layers other
        /// than these two are never chosen.
        /// </summary>
        private UPRef<Tile> _GetTopTile(Vector2Int coord)
        {
            UPRef<Tile> tileRef = Null;
            if (tileDict.TryGetValue(TileSetting.TerrainLayers.Platform, coord, out tileRef) && tileRef)
                return tileRef;
            if (tileDict.TryGetValue(TileSetting.TerrainLayers.Ground, coord, out tileRef) && tileRef)
                return tileRef;
            return Null;
        }

        public UPRef<Tile> GetTopTile(Vector2Int coord)
        {
            // Missing coordinates give Null rather than throwing, matching the other getters.
            if (!tileDict_top.TryGetValue(coord, out var tileRef))
                return Null;
            return tileRef;
        }

        public UPRef<Tile> GetTile(TileSetting.TerrainLayers layer, Vector2Int coord)
        {
            if (!tileDict.TryGetValue(layer, coord, out var tileRef))
                return Null;
            return tileRef;
        }

        public bool CanAddBuilding(Vector2Int coord, UPRef<Building> buildingRef, bool visibleOnly = true)
        {
            if (buildingRef)
            {
                if (visibleOnly && !IsVisible(coord))
                    return false;

                // A building needs a tile group under it. The check is delegated to that group in
                // its local coordinates, and an empty coordinate is rejected.
                var tileGroup = GetTileGroup(coord).Component;
                if(tileGroup != null)
                {
                    Vector2Int localCoord = tileGroup.WorldToLocalCoord(coord);
                    return tileGroup.CanAddBuilding(localCoord, buildingRef);
                }
            }
            return false;
        }

        /// <summary>
        /// - You can choose to preserve original orientation
        /// </summary>
        public void AddBuilding(Vector2Int coord, UPRef<Building> buildingRef, bool preserveWorldOrientation = false, bool updatePathfinder = true)
        {
            if (buildingRef)
            {
                Building building = buildingRef.Component;
                // A building that already has a group, such as one added from AddTileGroup, is
                // only indexed here and not attached again.
                if (!building.TileGroupRef)
                {
                    TileGroup tileGroup = GetTileGroup(coord).Component;
                    if(tileGroup != null)
                    {
                        Vector2Int localCoord = tileGroup.WorldToLocalCoord(coord);
                        // The orientation is computed before tileGroup.AddBuilding and assigned
                        // after it. With preserveWorldOrientation true, the group's orientation is
                        // subtracted from the local one, so the building keeps the facing it had
                        // in world space instead of turning with the group.
                        Rotation4 ori = preserveWorldOrientation ?
                            building.LocalOrientation - tileGroup.Orientation : building.LocalOrientation;
                        tileGroup.AddBuilding(localCoord, buildingRef);

                        building.LocalOrientation = ori;
                    }
                }

                // Dictionary.Add throws if coord already holds a building, so a coordinate can
                // carry at most one building.
                buildingDict.Add(coord, buildingRef);

                buildings_byType.Add(buildingRef);

                // A turret is indexed in turrets_byType as well as the type and setting indexes.
                if (buildingRef.Component is Building_Turret)
                {
                    turrets_byType.Add(buildingRef);
                }

                buildings_bySetting.Add(buildingRef);

                if (updatePathfinder)
                    UpdatePathfinder();
            }
        }

        public bool TryAddBuilding(Vector2Int coord, UPRef<Building> buildingRef, bool preserveWorldOrientation = false, bool updatePathfinder = true, bool visibleOnly = true)
        {
            // TryAddBuilding is the checked entry point; AddBuilding itself does no visibility or
            // occupancy test.
            if (CanAddBuilding(coord, buildingRef, visibleOnly))
            {
                AddBuilding(coord, buildingRef, preserveWorldOrientation, updatePathfinder);
                return true;
            }
            return false;
        }

        public void RemoveBuilding(UPRef<Building> buildingRef, bool removeFromTileGroup, bool updatePathfinder = true)
        {
            if (buildingRef)
            {
                // The coordinate is read from the building, so it must equal the coord that was
                // used in AddBuilding for the buildingDict entry to be found.
                var coord = buildingRef.Component.Coord;

                if (removeFromTileGroup)
                {
                    TileGroup tileGroup = buildingRef.Component.TileGroupRef.Component;
                    if(tileGroup)
                    {
                        tileGroup.RemoveBuilding(buildingRef);
                    }
                }

                // Takes the building out of the newly added set, which RefillCoord and loading
                // also use.
                NewAddedBuildable.Remove(buildingRef.Component);
                buildingDict.Remove(coord);

                buildings_byType.Remove(buildingRef);

                if (buildingRef.Component is Building_Turret)
                {
                    turrets_byType.Remove(buildingRef);
                }

                buildings_bySetting.Remove(buildingRef);

                if (updatePathfinder)
                    UpdatePathfinder();
            }
        }

        public UPRef<Building> GetBuilding(Vector2Int coord)
        {
            if (!buildingDict.TryGetValue(coord, out var bref))
                return Null;
            return bref;
        }

        private void UpdateSpawnersList()
        {
            spawnersOrderDict.Clear();
            // Ranks spawners by path length, shortest first. Gold spawners and spawners with a
            // negative length are left out, and a component that is not a Building_Spawner gets -1
            // and is dropped too. For example, lengths 12, 5 and -1 give ranks 5→0 and 12→1, and
            // the third spawner is left out.
            var sorted = from buildingRef in BuildingRefs_Spawner
                         select (buildingRef, spawner: buildingRef.Component as Building_Spawner) into a
                         select (a, pathLength: a.spawner?.GetPathLength() ?? -1f) into b
                         where !b.a.spawner.Setting.IsGoldSpawner && b.pathLength >= 0f
                         orderby b.pathLength
                         select b.a.buildingRef;

            int order = 0;
            foreach (var bref in sorted)
            {
                spawnersOrderDict[bref] = order;
                order += 1;
            }
        }

        /// <summary>
        /// Get index of the spawner Requires that pathIndicator is valid
        /// return -1 if invalid
        /// </summary>
        public int GetSpawnerIndex(UPRef<Building> buildingRef)
        {
            // Returns -1 for gold spawners, unreachable spawners, or any building that was absent
            // at the last UpdateSpawnersList.
            if (!spawnersOrderDict.TryGetValue(buildingRef, out var order))
                return -1;
            return order;
        }

        public int GetValidSpawnerCount()
        {
            // Counts only ranked spawners, so gold and unreachable ones are not included.
            return spawnersOrderDict.Count;
        }

        public int GetBuildingCount(BuildingSetting setting)
        {
            return BuildingRefs_BySetting.GetCount(setting);
        }

        public bool AllSpawnerConnected()
        {
            // With no spawners the answer is false, so the UI reports disconnected.
            if (BuildingRefs_Spawner.Count == 0)
                return false;

            foreach (var bref in BuildingRefs_Spawner)
            {
                var b = bref.Component;
                // Spawners with a null component are skipped rather than counted as disconnected.
                if (b != null && !Main.Game.Terrain.HasPath(TerrainObject.PathfinderTypes.Standard, b.Coord))
                {
                    return false;
                }
            }
            return true;
        }

        public IEnumerable<Building_Turret> GetTurretsInRange(Vector2Int center, int range)
        {
            // Offsets come from the circle range table for the given range and are shifted to
            // center. The query is lazy, so buildings are looked up each time it is enumerated.
            return from offset in RangeTableData.GetRangeSet(Building_TurretSetting.RangeTypes.Circle, range, -1)
                   select offset + center into _coord
                   select (_coord, GetBuilding(_coord).Component) into a
                   where a.Component is Building_Turret
                   select a.Component as Building_Turret;
        }

        #region WarFog

        private void WarFog_Init()
        {
            foggedTiles.Clear();
            visibleTiles.Clear();

            // With random map objects on, the fogged square is one cell wider than the map on each
            // side, and nothing is visible until OpenFog runs. For example, a radius of 3 fogs x
            // and y from -4 to 4, which is 9 by 9 = 81 cells.
            if (Main.Game.PerDifficultySetting.DifficultySetting.EnableRandomMapObjects)
            {
                var mapRadius = Main.GameSetting.MapRadius;
                for (int x = -mapRadius - 1; x <= +mapRadius + 1; x++)
                    for (int y = -mapRadius - 1; y <= +mapRadius + 1; y++)
                        foggedTiles.Add(new Vector2Int(x, y));
            }
            else
            {
                OpenMap();
            }
        }

        public void OpenFog(Vector2Int center, int radius)
        {
            // Reveals a square of side 2*radius+1 around center that is not clipped to the map. A
            // radius of 0 reveals only center, and a negative radius reveals nothing.
            for (int x = -radius; x <= +radius; x++)
            {
                for (int y = -radius; y <= +radius; y++)
                {
                    var coord = new Vector2Int(center.x + x, center.y + y);
                    foggedTiles.Remove(coord);
                    visibleTiles.Add(coord);
                }
            }
        }

        public void OpenFog(IEnumerable<Vector2Int> centers, int radius)
        {
            foreach (var center in centers)
            {
                OpenFog(center, radius);
            }
        }

        public void OpenFog(UPRef<TileGroup> tileGroupRef, int radius)
        {
            var tileGroup = tileGroupRef.Component;
            if (tileGroup)
            {
                foreach (var tileRef in tileGroup.Tiles)
                {
                    var tile = tileRef.Component;
                    // The tile component is read without a null check, unlike in the visibility
                    // test below.
                    var coord = tile.Coord;
                    OpenFog(coord, radius);
                }
            }
        }

        public void OpenMap()
        {
            // Makes exactly the map square visible and clears all fog, replacing whatever was
            // revealed before.
            foggedTiles.Clear();
            visibleTiles.Clear();
            var mapRadius = Main.GameSetting.MapRadius;
            for (int x = -mapRadius; x <= +mapRadius; x++)
            {
                for (int y = -mapRadius; y <= +mapRadius; y++)
                {
                    visibleTiles.Add(new Vector2Int(x, y));
                }
            }
        }

        public bool IsVisible(Vector2Int coord)
        {
            // Visibility comes only from visibleTiles, so a coordinate outside both fog sets
            // counts as not visible.
            return visibleTiles.Contains(coord);
        }

        public bool IsVisible(UPRef<Building> buildingRef)
        {
            var building = buildingRef.Component;
            // A null building component counts as not visible.
            return building && visibleTiles.Contains(building.Coord);
        }

        public bool IsVisible(UPRef<TileGroup> tileGroupRef, bool fullyVisible)
        {
            var tileGroup = tileGroupRef.Component;
            if (tileGroup)
            {
                // With fullyVisible, every non-null tile must be visible; without it, any one
                // visible tile is enough. Null tiles are skipped. A group with no tiles gives true
                // when fullyVisible is set and false otherwise.
                foreach (var tileRef in tileGroup.Tiles)
                {
                    var tile = tileRef.Component;
                    if(tile)
                    {
                        var coord = tile.Coord;
                        if (visibleTiles.Contains(coord))
                        {
                            if (fullyVisible)
                                continue;
                            else
                                return true;
                        }
                        else
                        {
                            if (fullyVisible)
                                return false;
                        }
                    }
                }
                if (fullyVisible)
                    return true;
            }
            return false;
        }

        #endregion

        [OnSerializing]
        private void OnSerializingMethod(StreamingContext context)
        {
            // A fresh SaveData is built on each save from the live groups and buildings, skipping
            // null components. It is held only while the serializer runs.
            saveData = new SaveData();
            
            foreach (var tileGroupRef in TileGroupRefs)
            {
                var tileGroup = tileGroupRef.Component;
                if(tileGroup != null)
                    saveData.tilegroups.Add(new TileGroup.SaveData(tileGroup));
            }

            foreach (var refBuilding in BuildingRefs)
            {
                var building = refBuilding.Component;
                if(building != null)
                    saveData.buildings.Add(new Building.SaveData(building));
            }
        }

        public class SaveData
        {
            public List<TileGroup.SaveData> tilegroups = new List<TileGroup.SaveData>();
            public List<Building.SaveData> buildings = new List<Building.SaveData>();
        }

        [OnSerialized]
        private void OnSerializedMethod(StreamingContext context)
        {
            // Dropped after writing, so the live object does not keep the snapshot.
            saveData = null;
        }

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // The terrain field is not serialized, so it is taken from Main.Terrain before Clear,
            // which uses it.
            terrain = Main.Terrain;
            // Clear removes any groups already present before rebuilding; the fog sets have
            // already been restored by this point and are left alone.
            Clear();

            foreach (var tileGroupSaveData in saveData.tilegroups)
            {
                var spawned = TileGroup.Spawn(tileGroupSaveData);
                // Groups are restored first with no pathfinder update, so buildings below find the
                // tiles and groups they need under their coordinates.
                AddTileGroup(tileGroupSaveData.coord, spawned, false);
                if (tileGroupSaveData.isNewAdded)
                {
                    NewAddedBuildable.Add(spawned.Component);
                }
            }

            // add buildings
            foreach (var buildingSaveData in saveData.buildings)
            {
                var spawned = Building.Spawn(buildingSaveData);
                // Restored with preserveWorldOrientation true, so the group's orientation is
                // subtracted from the saved orientation when the building is attached to a group.
                // The pathfinder is not updated here.
                AddBuilding(buildingSaveData.coord, spawned, true, false);
                if (buildingSaveData.isNewAdded)
                {
                    NewAddedBuildable.Add(spawned.Component);
                }
            }
        }
    }
}
