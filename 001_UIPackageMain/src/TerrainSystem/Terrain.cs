/*
 * Builds the terrain grid out of pooled Tile components placed in TileGroups, with each group
 * holding tiles and buildings in dictionaries keyed by local coordinate. Groups and tiles are
 * spawned through PoolManager and passed around as UPRef handles. A group converts local to world
 * coordinates through its Coord and Rotation4 orientation. As an IBuildable, a group can be
 * rotated, previewed, checked and placed on a TerrainObject. Its SaveData stores coordinate,
 * orientation and setting name, so the SaveData Spawn overload can rebuild it. WarFogManager sorts
 * fog cells into groups by (x + y) % 4 and draws one set of instanced meshes for each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuildingSystem;
using DataSystem;
using UnityEngine;
using Utility;
using Utility.DataSystem;
using Utility.Math;
using Utility.PoolSystem;
using static Utility.PoolSystem.UPRef;
using Utility.Random;
using Tile_TerrainLayers = DataSystem.TileSetting.TerrainLayers;

namespace TerrainSystem
{
    /// <summary>
    /// One grid cell. Its rules (layer, height, pass/fly/build flags) come from the assigned
    /// setting, and its position comes from the TileGroup it is parented to.
    /// </summary>
    public class Tile : MonoBehaviour
    {
        [SerializeField]
        private TileSettingObject settingObject;
        public static void SetSetting(Tile obj, TileSettingObject setting) => obj.settingObject = setting;
        /// <summary>
        /// Stores the pooled handle back on the component so the tile can later hand out a
        /// reference to itself, for example through UPRef.
        /// </summary>
        public static UPRef<Tile> Spawn(TileSetting setting)
        {
            var res = PoolManager.Spawn(setting.Prefab).GetComponent<Tile>();
            res.Component.UPRef = res;
            return res;
        }
        /// <summary>
        /// Places the tile under the group's Tiles transform, one world unit per cell on the XZ
        /// plane: local (2,3) sits at (2,0,3). Passing Null as the group leaves the tile with no
        /// parent.
        /// </summary>
        public static void SetTileGroup(UPRef<Tile> tileRef, UPRef<TileGroup> tileGroupRef, Vector2Int localCoord)
        {
            var tile = tileRef.Component;
            if (!tile) return;
            tile.TileGroupRef = tileGroupRef;
            tile.LocalCoord = localCoord;
            tile.transform.SetParent(tileGroupRef.Component?.Transform_Tiles);
            tile.transform.localPosition = new(localCoord.x, 0, localCoord.y);
            tile.transform.localRotation = new();
        }

        /// <summary>
        /// Read from the serialized setting object on every access, and each rule property below
        /// goes through it.
        /// </summary>
        public TileSetting Setting => settingObject.GetSetting();
        public Tile_TerrainLayers TerrainLayer => Setting.TerrainLayer;
        public float SurfaceHeight => Setting.SurfaceHeight;
        public bool CanPass => Setting.CanPass;
        public bool CanFly => Setting.CanFly;
        public bool CanBuild => Setting.CanBuild;
        public bool IsGround => TerrainLayer == Tile_TerrainLayers.Ground;
        public bool IsPlatform => TerrainLayer == Tile_TerrainLayers.Platform;

        public UPRef<Tile> UPRef { get; private set; }
        public UPRef<TileGroup> TileGroupRef { get; private set; }
        /// <summary>
        /// The building is not stored on the tile; it is looked up in the owning group at this
        /// tile's local coordinate, giving Null when there is no group.
        /// </summary>
        public UPRef<Building> BuildingRef => TileGroupRef.Component?.GetBuilding(LocalCoord) ?? Null;
        public Vector2Int LocalCoord { get; private set; }
        /// <summary>
        /// Without a group the local coordinate is returned as if it were a world coordinate.
        /// </summary>
        public Vector2Int Coord => TileGroupRef.Component?.LocalToWorldCoord(LocalCoord) ?? LocalCoord;
    }
    /// <summary>
    /// A pooled set of tiles and buildings that moves and rotates as one piece. It also acts as a
    /// placeable object during construction.
    /// </summary>
    public class TileGroup : MonoBehaviour, IPoolCallback, IBuildable
    {
        private static GameObject _prefab;
        /// <summary>
        /// Lazily built pool template: an inactive GameObject carrying only a TileGroup, hidden
        /// from the hierarchy and kept across scene loads. If Unity destroys it, the null check
        /// rebuilds it.
        /// </summary>
        private static GameObject Prefab
        {
            get
            {
                if (!_prefab)
                {
                    _prefab = new("TileGroupPrefab");
                    DontDestroyOnLoad(_prefab);
                    _prefab.hideFlags = HideFlags.HideInHierarchy;
                    _prefab.AddComponent<TileGroup>();
                    _prefab.SetActive(false);
                }
                return _prefab;
            }
        }

        /// <summary>
        /// Returns Null for a null setting. Tiles are added before buildings because CanAddBuilding
        /// needs a buildable tile at the same coordinate. Any tile or building that cannot be added
        /// is despawned at once, so nothing leaks from the pool. Coord is not set here.
        /// </summary>
        public static UPRef<TileGroup> Spawn(TileGroupSetting setting)
        {
            if (setting == null)
            {
                return Null;
            }
            var res = PoolManager.Spawn(Prefab).GetComponent<TileGroup>();
            var component = res.Component;
            component.UPRef = res;
            component.Setting = setting;
            component.Orientation = new();
            component.gameObject.name = setting.SettingName;
            foreach (var (localCoord, tileSetting) in setting.TileSettings)
            {
                var tileRef = Tile.Spawn(tileSetting);
                if (!component.TryAddTile(localCoord, tileRef))
                {
                    tileRef.Despawn();
                }
            }
            foreach (var (localCoord, buildingSetting) in setting.BuildingSettings)
            {
                var buildingRef = Building.Spawn(buildingSetting);
                // Every building coordinate in the setting needs a matching entry in
                // BuildingOrientations.
                buildingRef.Component.LocalOrientation = setting.BuildingOrientations[localCoord];
                if (!component.TryAddBuilding(localCoord, buildingRef))
                {
                    buildingRef.Despawn();
                }
            }
            return res;
        }
        /// <summary>
        /// Rebuilds a saved group from its setting name, coordinate and orientation. Only tiles are
        /// recreated here, not buildings, and the group is not parented to a terrain.
        /// </summary>
        public static UPRef<TileGroup> Spawn(SaveData data)
        {
            var setting = SettingCenter.GetSetting<TileGroupSetting>(data.settingName);
            if (setting == null)
            {
                return Null;
            }
            var res = PoolManager.Spawn(Prefab).GetComponent<TileGroup>();
            var component = res.Component;
            component.UPRef = res;
            component.Setting = setting;
            component.Coord = data.coord;
            component.Orientation = data.orientation;
            component.gameObject.name = setting.SettingName;
            foreach (var (localCoord, tileSetting) in setting.TileSettings)
            {
                var tileRef = Tile.Spawn(tileSetting);
                if (!component.TryAddTile(localCoord, tileRef))
                {
                    tileRef.Despawn();
                }
            }
            return res;
        }

        /// <summary>
        /// Rotates the local offset by the orientation, then shifts it by the group origin. For
        /// example, with no rotation, group (10,5) and local (2,1) give world (12,6).
        /// WorldToLocalCoord undoes this by subtracting the origin and applying -orientation.
        /// </summary>
        public static Vector2Int LocalToWorldCoord(Vector2Int groupCoord, Rotation4 orientation, Vector2Int localCoord) => groupCoord + orientation * localCoord;
        public static Vector2Int WorldToLocalCoord(Vector2Int groupCoord, Rotation4 orientation, Vector2Int worldCoord) => -orientation * (worldCoord - groupCoord);
        /// <summary>
        /// Parents the group under the terrain and places it at its coordinate on the XZ plane. The
        /// group's stored Coord must match this position for coordinate conversion to agree with
        /// what is drawn.
        /// </summary>
        public static void SetTerrainObject(UPRef<TileGroup> tileGroupRef, TerrainObject terrainObject, Vector2Int groupCoord)
        {
            var tileGroup = tileGroupRef.Component;
            if (!tileGroup) return;
            tileGroup.TerrainObject = terrainObject;
            tileGroup.Coord = groupCoord;
            tileGroup.transform.SetParent(terrainObject?.transform);
            tileGroup.transform.localPosition = new(groupCoord.x, 0, groupCoord.y);
        }
        /// <summary>
        /// Created on first use as a child at the group's origin (worldPositionStays is false), so
        /// tile local positions equal their local coordinates.
        /// </summary>
        public Transform Transform_Tiles
        {
            get
            {
                if (!_transform_tiles)
                {
                    var go = new GameObject("Tiles");
                    go.transform.SetParent(transform, false);
                    _transform_tiles = go.transform;
                }
                return _transform_tiles;
            }
        }
        public Transform Transform_Buildings
        {
            get
            {
                if (!_transform_buildings)
                {
                    var go = new GameObject("Buildings");
                    go.transform.SetParent(transform, false);
                    _transform_buildings = go.transform;
                }
                return _transform_buildings;
            }
        }
        public TileGroupSetting Setting { get; private set; }
        public bool CanOverlap => Setting.CanOverlap;
        public TerrainObject TerrainObject { get; private set; }
        /// <summary>
        /// Entries may hold handles whose pooled object is gone. CanAddTile treats such a slot as
        /// free, and CleanUpRefs_Tile drops them.
        /// </summary>
        private Dictionary<Vector2Int, UPRef<Tile>> tiles = new();
        private Dictionary<Vector2Int, UPRef<Building>> buildings = new();
        public IEnumerable<UPRef<Tile>> Tiles => tiles.Values;
        public IEnumerable<UPRef<Building>> Buildings => buildings.Values;
        private Transform _transform_tiles;
        private Transform _transform_buildings;
        public Vector2Int Coord { get; private set; }
        /// <summary>
        /// Setting the orientation also turns the transform about Y to the rotation's angle, so the
        /// visible rotation stays in step with coordinate conversion.
        /// </summary>
        private Rotation4 _orientation;
        public Rotation4 Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                transform.eulerAngles = new(0, value.Angle, 0);
            }
        }
        public UPRef<TileGroup> UPRef { get; private set; }

        public Vector2Int WorldToLocalCoord(Vector2Int worldCoord) => WorldToLocalCoord(Coord, Orientation, worldCoord);
        public Vector2Int LocalToWorldCoord(Vector2Int localCoord) => LocalToWorldCoord(Coord, Orientation, localCoord);

        #region Data
        /// <summary>
        /// A coordinate is free when it has no entry or its stored handle is no longer valid.
        /// </summary>
        public bool CanAddTile(Vector2Int localCoord) => !tiles.TryGetValue(localCoord, out var tileRef) || !tileRef;
        /// <summary>
        /// Uses Dictionary.Add, which throws if the key is already present. Callers must clear the
        /// slot first, as TryAddTile does with its Remove.
        /// </summary>
        public void AddTile(Vector2Int localCoord, UPRef<Tile> tileRef)
        {
            if (!tileRef) return;
            var tile = tileRef.Component;
            Tile.SetTileGroup(tileRef, UPRef, localCoord);
            tiles.Add(localCoord, tileRef);
        }
        /// <summary>
        /// Detaches any building at that coordinate without despawning it, then despawns the tile
        /// itself.
        /// </summary>
        public void RemoveTile(Vector2Int localCoord)
        {
            if (tiles.ContainsKey(localCoord))
            {
                RemoveBuilding(localCoord);
                tiles[localCoord].Despawn();
                tiles.Remove(localCoord);
            }
        }
        public bool TryAddTile(Vector2Int localCoord, UPRef<Tile> tileRef)
        {
            if (CanAddTile(localCoord))
            {
                tiles.Remove(localCoord);
                AddTile(localCoord, tileRef);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Takes a world coordinate. It fails when the group's setting has no tile there, or when
        /// the terrain already holds a tile on the same layer at that coordinate. It needs
        /// TerrainObject to be set.
        /// </summary>
        public bool TrySpawnTile(Vector2Int coord, out UPRef<Tile> tileRef)
        {
            tileRef = default;

            var localCoord = WorldToLocalCoord(coord);
            if (Setting.TileSettings.TryGetValue(localCoord) is var tileSetting and not null)
            {
                if (TerrainObject.Data.GetTile(tileSetting.TerrainLayer, coord)) return false;

                tileRef = Tile.Spawn(tileSetting);
                AddTile(localCoord, tileRef);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Acts only if this exact handle is the one stored at its own local coordinate. The tile
        /// is detached but left alive, so the caller owns it afterwards.
        /// </summary>
        public void RemoveTile(UPRef<Tile> tileRef)
        {
            if (!tileRef) return;
            var localCoord = tileRef.Component.LocalCoord;
            if (GetTile(localCoord) != tileRef) return;

            RemoveBuilding(localCoord);
            Tile.SetTileGroup(tileRef, Null, default);
            tiles.Remove(localCoord);
        }
        public UPRef<Tile> GetTile(Vector2Int localCoord) => tiles.TryGetValue(localCoord, out var tileRef) ? tileRef : Null;
        /// <summary>
        /// An empty coordinate counts as height 0.
        /// </summary>
        public float GetSurfaceHeight(Vector2Int localCoord) => GetTile(localCoord).Component?.SurfaceHeight ?? 0;
        public void CleanUpRefs_Tile() => tiles.RemoveAll((key, value) => !value);

        /// <summary>
        /// Needs all of the following: a valid building, an existing tile that allows building, no
        /// building already there, and the tile's layer equal to the layer the building must stand
        /// on.
        /// </summary>
        public bool CanAddBuilding(Vector2Int localCoord, UPRef<Building> buildingRef)
        {
            if (buildingRef)
            {
                var tile = GetTile(localCoord).Component;
                if (tile && tile.CanBuild && !GetBuilding(localCoord))
                {
                    if (tile.TerrainLayer == buildingRef.Component.Setting.CanBuildOn)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the indexer, so an existing entry at that coordinate is overwritten without a
        /// check.
        /// </summary>
        public void AddBuilding(Vector2Int localCoord, UPRef<Building> buildingRef)
        {
            if (!buildingRef) return;
            Building.SetTileGroup(buildingRef, UPRef, localCoord);
            buildings[localCoord] = buildingRef;
        }
        public bool TryAddBuilding(Vector2Int localCoord, UPRef<Building> buildingRef)
        {
            if (CanAddBuilding(localCoord, buildingRef))
            {
                AddBuilding(localCoord, buildingRef);
                return true;
            }
            return false;
        }
        public UPRef<Building> GetBuilding(Vector2Int localCoord) => buildings.TryGetValue(localCoord, out var buildingRef) ? buildingRef : Null;
        /// <summary>
        /// Like RemoveTile(UPRef), this ignores a handle that is not the one stored at its own
        /// coordinate. The building is detached, not despawned.
        /// </summary>
        public void RemoveBuilding(UPRef<Building> buildingRef)
        {
            if (!buildingRef) return;
            var localCoord = buildingRef.Component.LocalCoord;
            if (GetBuilding(localCoord) != buildingRef) return;

            Building.SetTileGroup(buildingRef, Null, default);
            buildings.Remove(localCoord);
        }
        public void RemoveBuilding(Vector2Int localCoord)
        {
            var buildingRef = GetBuilding(localCoord);
            if (!buildingRef) return;

            Building.SetTileGroup(buildingRef, Null, default);
            buildings.Remove(localCoord);
        }
        public void CleanUpRefs_Building() => buildings.RemoveAll((key, value) => !value);
        #endregion

        #region EliteBattle
        public bool TriggerAble => Setting.TriggerEliteBattle;

        /// <summary>
        /// Called when the group gets connected; it adds one elite level to the game data.
        /// </summary>
        public void OnConnected()
        {
            Main.Game.Data.InsertEliteLevel(false);
        }
        #endregion

        void IPoolCallback.OnSpawn()
        {
            Orientation = new();
        }
        /// <summary>
        /// Buildings are despawned before tiles, and both dictionaries are cleared, so a reused
        /// instance starts empty.
        /// </summary>
        void IPoolCallback.OnDespawn()
        {
            foreach (var (coord, buildingRef) in buildings)
            {
                buildingRef.Despawn();
            }
            buildings.Clear();
            foreach (var (coord, tileRef) in tiles)
            {
                tileRef.Despawn();
            }
            tiles.Clear();
        }
        /// <summary>
        /// Returns the group to the pool and hides the red-cross tips used while it was being
        /// placed.
        /// </summary>
        void IBuildable.Despawn()
        {
            UPRef.Despawn();
            ConstructionTipManager.Inst.HideSeveralRedCrossTip();
        }
        /// <summary>
        /// A null coordinate means the cursor is off the grid, so the preview is hidden rather than
        /// moved.
        /// </summary>
        void IBuildable.UpdatePosition(TerrainObject terrain, Vector2Int? coord)
        {
            if (coord is { } value)
            {
                gameObject.SetActive(true);
                transform.position = terrain.CoordToPosition(value);

                ConstructionTipManager.Inst.UpdateSeveralRedCrossTip(coord);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Turns by whole quarter steps: 1 adds one Rotation4.Right, and -1 turns back by one.
        /// </summary>
        void IBuildable.Rotate(int rotation) => Orientation += Rotation4.Right * rotation;
        /// <summary>
        /// Shows the red-cross tips for the target cells first, then asks the terrain data to add
        /// the group. The placement effect plays only when that succeeds.
        /// </summary>
        bool IBuildable.TryPlace(TerrainObject terrain, Vector2Int? coord)
        {
            if (coord is { } value)
            {
                ConstructionTipManager.Inst.ShowSeveralRedCrossTip(terrain, coord, UPRef);

                bool res;
                if ((res = terrain.Data.TryAddTileGroup(value, UPRef, true, true)))
                {
                    SpawnVFXPlace();
                }
                return res;
            }
            return false;
        }
        /// <summary>
        /// Every tile, rotated by the current orientation, must land inside the map. A group with
        /// no tiles passes.
        /// </summary>
        bool IBuildable.CanViewPlace(TerrainObject terrain, Vector2Int? coord)
        {
            if (coord is { } value)
            {
                foreach (var it in tiles.Keys)
                {
                    var worldCoord = LocalToWorldCoord(value, Orientation, it);
                    if (!terrain.Data.IsInMap(worldCoord))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up extra settings under the same name as the group's setting, spawns the placement
        /// effect at the group's position and rotation, and despawns it after the configured
        /// duration.
        /// </summary>
        public void SpawnVFXPlace()
        {
            if (!UPRef.IsValid) return;
            var setting = SettingCenter.GetSetting<TileGroupAdditionalSetting>(UPRef.Component.Setting.SettingName);
            if (setting == null) return;

            var go = setting.VFX_Place;
            if (!go) return;
            var poolItemRef = PoolManager.Spawn(go, poolItem =>
            {
                var t1 = poolItem.gameObject.transform;
                var t0 = transform;
                t1.position = t0.position;
                t1.rotation = t0.rotation;
            });
            TimedObjectsManager.Inst.TimedDespawn(poolItemRef, setting.duration_vfx_Place);
        }
        /// <summary>
        /// Same steps as SpawnVFXPlace, but using the removal effect and its duration.
        /// </summary>
        public void SpawnVFXRemove()
        {
            var setting = SettingCenter.GetSetting<TileGroupAdditionalSetting>(UPRef.Component.Setting.SettingName);
            if (setting == null) return;

            var go = setting.VFX_Remove;
            if (!go) return;
            var poolItemRef = PoolManager.Spawn(go, poolItem =>
            {
                var t1 = poolItem.gameObject.transform;
                var t0 = transform;
                t1.position = t0.position;
                t1.rotation = t0.rotation;
            });
            TimedObjectsManager.Inst.TimedDespawn(poolItemRef, setting.duration_vfx_Remove);
        }

        #region IO侧数据定义
        /// <summary>
        /// Enough to rebuild a group through Spawn(SaveData): tile layout comes from the named
        /// setting, and position and rotation come from coord and orientation.
        /// </summary>
        public class SaveData
        {
            public Vector2Int coord;
            public Rotation4 orientation;
            public string settingName;
            public bool isNewAdded;

            public SaveData() { }
            public SaveData(TileGroup tilegroup)
            {
                coord = tilegroup.Coord;
                orientation = tilegroup.Orientation;
                settingName = tilegroup.Setting.SettingName;
                // Records whether the terrain still lists this group among newly added buildables.
                isNewAdded = Main.Terrain.Data.NewAddedBuildable.Contains(tilegroup);
            }
        }
        #endregion
    }
    /// <summary>
    /// Draws war fog with instanced meshes. It builds one drawer set for each fog prefab and reuses
    /// them on every Draw.
    /// </summary>
    public static class WarFogManager
    {
        private static float height = 0f;
        private static string layer = "WarFog";

        /// <summary>
        /// Index i holds the drawers built from WarFog_List[i]. Draw picks a set by this index.
        /// </summary>
        private static List<HashSet<Utility.Graphic.MeshInstanceDrawer>> _drawerSet_List = new();
        private static Matrix4x4 m_inst;
        private static Utility.Graphic.MeshInstanceDrawer drawer;
        /// <summary>
        /// Makes a drawer for each child transform that has both a mesh and a material, keeping its
        /// world matrix. fogGoIndex is chosen at random in [0, WarFog_List.Count).
        /// </summary>
        static WarFogManager()
        {
            m_inst = InternalResources.WarFog.transform.localToWorldMatrix;

            foreach (var fog in InternalResources.WarFog_List)
            {
                var drawerSet = new HashSet<Utility.Graphic.MeshInstanceDrawer>();
                foreach (var transform in fog.GetComponentsInChildren<Transform>())
                {
                    var mesh = transform.GetComponent<MeshFilter>()?.sharedMesh;
                    var material = transform.GetComponent<Renderer>()?.sharedMaterial;
                    if (mesh && material)
                    {
                        var drawer = new Utility.Graphic.MeshInstanceDrawer()
                        {
                            mesh = mesh,
                            material = material,
                            castShadows = UnityEngine.Rendering.ShadowCastingMode.Off,
                            recieveShadows = false,
                            lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off,
                            layer = LayerMask.NameToLayer(layer),
                            originalMatrix4x4 = transform.localToWorldMatrix,
                            fogGoIndex = Utility.Random.SystemRandom.Inst.GetInt(0, InternalResources.WarFog_List.Count)
                        };
                        drawerSet.Add(drawer);
                    }
                }
                _drawerSet_List.Add(drawerSet);
            }
        }
        /// <summary>
        /// One unit per cell on the XZ plane, at a fixed fog height, offset from the given centre.
        /// </summary>
        private static Vector3 CoordToPosition(Vector2Int coord, Vector3 center)
        => center + new Vector3(coord.x, height, coord.y);

        /// <summary>
        /// Groups cells by (x + y) % 4. In C# the remainder keeps the sign of the sum, so the key
        /// is in -3..3 and Abs maps it to a list index 0..3. For example, cell (-3,1) has sum -2,
        /// key -2 and index 2. Keys 2 and -2 stay separate groups but draw with the same set. A
        /// group is skipped when TryGet gives no set for its index.
        /// </summary>
        public static void Draw(IEnumerable<Vector2Int> coords, Vector3 center)
        {
            var coordGroup = coords.GroupBy(coord => (coord.x + coord.y) % 4);

            foreach (var coordsIGrouping in coordGroup)
            {
                var drawerSet = _drawerSet_List.TryGet(Mathf.Abs(coordsIGrouping.Key));
                if (drawerSet is not null)
                {
                    foreach (var meshDrawer in drawerSet)
                    {
                        meshDrawer.Draw(coordsIGrouping, coord => Matrix4x4.Translate(CoordToPosition(coord, center)));
                    }
                }
            }

        }
    }
}
