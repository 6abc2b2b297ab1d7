/*
 * Defines a pooled, placeable building. The static Spawn methods take an instance from
 * PoolManager, either fresh from a BuildingSetting or restored from SaveData, and SetTileGroup
 * then parents it to a tile group at a local coordinate. Pool callbacks run the setup and teardown
 * steps for each aspect in a fixed order: on create, graphic then animation then transform; on
 * spawn, graphic then transform; on despawn, child pool items, graphic, transform, then effects.
 * The IBuildable methods move, rotate and place the building while it is being constructed. Each
 * frame, Update refreshes the head-bar UI, keeps the idle animation looping, advances a
 * self-sustain effect cooldown and toggles the outline highlight when mouse hover changes.
 * Building_Core adds hurt and death timelines and sounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataSystem;
using EquipmentSystem;
using StatusSystem;
using TerrainSystem;
using UIPackage_Main;
using UISystem;
using UnityEngine;
using UnityEngine.Playables;
using Utility;
using Utility.DataSystem;
using Utility.Math;
using Utility.PoolSystem;
using static Fields.Events_UI;
using Fields;

namespace BuildingSystem
{
    /// <summary>
    /// A pooled scene object that also serves as its own construction preview: until SetTileGroup
    /// gives it a tile group it counts as under construction.
    /// </summary>
    public class Building :
        MonoBehaviour, IPoolCallbackFull, IBuildable
    {
        /// <summary>
        /// Writes the private serialized setting object. Setting, and everything derived from it,
        /// reads through this field, and OnCreate_Transform reads Setting.Model, so it must be
        /// assigned before the instance is created.
        /// </summary>
        public static void SetSetting(Building obj, BuildingSettingObject setting)
        {
            obj.settingObject = setting;
        }

        /// <summary>
        /// Resets LocalOrientation to default so a reused pool instance does not keep the rotation
        /// it had last time; the setter also rewrites the transform's euler angles.
        /// </summary>
        public static UPRef<Building> Spawn(BuildingSetting setting)
        {
            var poolItemRef =
                PoolManager.Spawn(setting.Prefab).GetComponent<Building>();
            var building = poolItemRef.Component;
            building.UPRef = poolItemRef;
            building.LocalOrientation = default;
            return poolItemRef;
        }

        /// <summary>
        /// Returns null when no BuildingSetting matches the saved name. Otherwise the saved
        /// rotation becomes the local orientation, and turrets also reload their own saved data.
        /// </summary>
        public static UPRef<Building> Spawn(SaveData data)
        {
            var setting = SettingCenter.GetSetting<BuildingSetting>(data.settingName);
            if (setting == null)
                return null;
            var poolItemRef =
                PoolManager.Spawn(setting.Prefab).GetComponent<Building>();
            var building = poolItemRef.Component;
            building.LocalOrientation = data.rotation;
            building.UPRef = poolItemRef;
            if (building is Building_Turret building_Turret)
                building_Turret.LoadData(data);
            return poolItemRef;
        }

        /// <summary>
        /// Places the building inside the tile group at localCoord, using the tile surface height
        /// as Y. For example, coord (3,5) with surface height 1.5 gives local position (3, 1.5, 5).
        /// If the group component is gone, the parent becomes null and the height falls back to 0.
        /// </summary>
        public static void SetTileGroup(UPRef<Building> buildingRef, UPRef<TileGroup> tileGroupRef, Vector2Int localCoord)
        {
            var building = buildingRef.Component;
            if (building != null)
            {
                building.TileGroupRef = tileGroupRef;
                building.LocalCoord = localCoord;
                building.transform.SetParent(tileGroupRef.Component?.Transform_Buildings);
                building.transform.localPosition = new Vector3(localCoord.x, tileGroupRef.Component?.GetSurfaceHeight(localCoord) ?? 0, localCoord.y);
            }
        }

        #region 回调
        /// <summary>
        /// Explicit interface members forward to protected virtual methods so subclasses such as
        /// Building_Core can extend them with base calls.
        /// </summary>
        void IPoolCallback.OnSpawn()
        {
            OnSpawn();
        }
        protected virtual void OnSpawn()
        {
            OnSpawn_Graphic();
            OnSpawn_Transform();
        }
        void IPoolCallback.OnDespawn()
        {
            OnDespawn();
        }
        protected virtual void OnDespawn()
        {
            // GetComponentsInChildren includes this object's own pool item, so the check skips it
            // and only nested pooled children (such as attached effects) are returned to the pool.
            foreach (var item in GetComponentsInChildren<UnityPoolItem>())
            {
                if (item.gameObject != gameObject)
                    item.Despawn();
            }
            OnDespawn_Graphic();
            OnDespawn_Transform();

            OnDeSpawn_Effect();
        }
        void IPoolCallbackFull.OnCreate()
        {
            OnCreate();
        }
        /// <summary>
        /// Runs once per pooled instance, not on every spawn, so component lookups and the single
        /// reusable MaterialPropertyBlock are cached here.
        /// </summary>
        protected virtual void OnCreate()
        {
            AudioSource = gameObject.GetOrAddComponent<AudioSource>();
            Renderer = this.GetComponentInChildren<Renderer>();
            ID_Outline_Color = Shader.PropertyToID("_Outline_Color");
            ID_Outline_Width = Shader.PropertyToID("_Outline_Width");
            block = new();

            OnCreate_Graphic();
            OnCreate_Animation();
            OnCreate_Transform();
        }
        /// <summary>
        /// The pool's destroy callback does nothing; cleanup happens in the protected OnDestroy,
        /// which Unity calls as a message and which disposes the animation player.
        /// </summary>
        void IPoolCallbackFull.OnDestroy()
        {
        }
        protected virtual void OnDestroy()
        {
            OnDestroy_Animation();
        }
        protected virtual void Awake()
        {
        }
        protected virtual void Start()
        {
        }
        #endregion

        #region Interface Implement
        /// <summary>
        /// Returns the preview instance to the pool and clears the placement tip that was shown
        /// while it was being positioned.
        /// </summary>
        void IBuildable.Despawn()
        {
            UPRef.Despawn();
            ConstructionTipManager.Inst.HideRedCrossTip();
        }
        /// <summary>
        /// A null coord means the cursor is not over a valid cell, so the preview is hidden instead
        /// of moved.
        /// </summary>
        void IBuildable.UpdatePosition(TerrainObject terrain, Vector2Int? coord)
        {
            if (coord != null)
            {
                gameObject.SetActive(true);
                transform.position = terrain.GetSurfacePosition(coord.Value);
                ConstructionTipManager.Inst.UpdateRedCrossTip(coord.Value);
            }
            else
                gameObject.SetActive(false);
        }
        /// <summary>
        /// Turns by Rotation4.Right multiplied by the given step count, so a negative count turns
        /// the other way.
        /// </summary>
        void IBuildable.Rotate(int rotation)
        {
            LocalOrientation += Rotation4.Right * rotation;
        }
        /// <summary>
        /// Fails when coord is null or the setting forbids placing. The red-cross tip is shown
        /// before the add is attempted, so it appears whether or not the add succeeds.
        /// </summary>
        bool IBuildable.TryPlace(TerrainObject terrain, Vector2Int? coord)
        {
            if (coord != null && Setting.CanPlace)
            {
                ConstructionTipManager.Inst.ShowRedCrossTip(terrain, coord, UPRef);

                // The place effect plays only when the add succeeds.
                var success = terrain.Data.TryAddBuilding(coord.Value, UPRef);
                if(success)
                {
                    SpawnVFXPlace();
                }
                return success;
            }
            else
                return false;
        }
        /// <summary>
        /// Checks only that the cell lies inside the map, not Setting.CanPlace, so a preview can be
        /// shown where placing will later fail.
        /// </summary>
        bool IBuildable.CanViewPlace(TerrainObject terrain, Vector2Int? coord)
        {
            if (coord != null && terrain.Data.IsInMap(coord.Value))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 公共属性
        protected Game Game => Main.Game;
        protected GameSetting GameSetting => Main.GameSetting;
        #endregion

        #region 组件
        public Renderer Renderer { get; private set; }
        public AudioSource AudioSource { get; private set; }
        #endregion

        #region 逻辑属性
        /// <summary>
        /// 被选中
        /// </summary>
        public bool Selected => Game.Construction.SelectedBuilding == UPRef;
        /// <summary>
        /// 是否被构造
        /// </summary>
        public bool IsUnderConstruction => gameObject.activeInHierarchy && !TileGroupRef;
        /// <summary>
        /// 当前鼠标位置是否位于这个建筑处
        /// </summary>
        public bool IsMouseHovered => Game.MouseCoord == Coord;

        /// <summary>
        /// Reads the serialized setting object on every access, with no caching.
        /// </summary>
        public BuildingSetting Setting => settingObject.GetSetting();

        public bool CanPass => Setting.CanPass;
        public bool CanFly => Setting.CanFly;
        public BuildingSetting.RemoveTypes RemoveType => Setting.RemoveType;

        /// <summary>
        /// 是否有升级目标
        /// </summary>
        public bool HasUpgrade => Setting.UpgradeTarget != null;
        public int UpgradeCost => Setting.UpgradeCost;
        public BuildingSetting UpgradeTarget => Setting.UpgradeTarget;
        /// <summary>
        /// 是否可以升级
        /// 1,BuildingSetting.CanAlwaysUpgrade=true
        /// 2,BuildingSetting.CanAlwaysUpgrade=false,而且Game_CanUpgradeTurret=true
        /// </summary>
        public bool CanUpgrade
        {
            get
            {
                if (HasUpgrade)
                {
                    if (Setting.CanAlwaysUpgrade)
                        return true;
                    else
                        return Game.Context.GetValue(Fields.F_Game.Game_CanUpgradeTurret).AsBool();
                }
                else
                    return false;
            }
        }

        public bool HasCraftRecipe =>
            GameSetting.CraftSettingLookup_ByComponent.Contains(Setting);
        /// <summary>
        /// 是否可以制作子装备
        /// </summary>
        public IEnumerable<BuildingCraftSetting> CraftRecipes =>
            GameSetting.CraftSettingLookup_ByComponent[Setting];
        #endregion

        #region 内容

        /// <summary>
        /// Handle for this instance inside the pool, assigned by the Spawn methods; Selected and
        /// the placement calls compare or pass this value.
        /// </summary>
        public UPRef<Building> UPRef { get; private set; }
        /// <summary>
        /// 指向所处的TileGroup
        /// </summary>
        public UPRef<TileGroup> TileGroupRef { get; private set; }
        /// <summary>
        /// 指向Building所处的Tile
        /// </summary>
        public UPRef<Tile> TileRef => TileGroupRef.Component?.GetTile(LocalCoord) ?? null;
        /// <summary>
        /// 指向Building所处的Terrain
        /// </summary>
        public TerrainObject Terrain => TileGroupRef.Component?.TerrainObject;

        /// <summary>
        /// 地块内的局部坐标
        /// </summary>
        public Vector2Int LocalCoord { get; private set; }
        /// <summary>
        /// 全局坐标
        /// </summary>
        public Vector2Int Coord => TileGroupRef.Component?.LocalToWorldCoord(LocalCoord) ?? LocalCoord;

        /// <summary>
        /// Backing field for LocalOrientation; always write through the property so the transform
        /// rotation stays in sync.
        /// </summary>
        private Rotation4 _orientation;
        /// <summary>
        /// 建筑朝向
        /// </summary>
        public Rotation4 LocalOrientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                transform.localEulerAngles = new Vector3(0, value.Angle, 0);
            }
        }
        /// <summary>
        /// 全局朝向
        /// </summary>
        public Rotation4 Orientation =>
            LocalOrientation + (TileGroupRef.Component?.Orientation ?? default);

        #endregion

        #region 战斗回调
        /// <summary>
        /// Subclasses that override the battle hooks must call base, or the self-sustain effect and
        /// model reset will not run.
        /// </summary>
        public virtual void OnEnterBattle(Game game)
        {
            OnEnterBattle_Effect();
        }
        public virtual void OnExitBattle(Game game)
        {
            OnExitBattle_Effect();
            OnExitBattle_Transform();
        }
        public virtual void OnFrameStart(Game game)
        {

        }
        /// <summary>
        /// 当开始建造时，调用这个IBuildable
        /// </summary>
        /// <param name="game"></param>
        public virtual void OnConstructionStart(Game game)
        {

        }
        #endregion

        #region 每帧行为
        /// <summary>
        /// Compares hover state with the previous frame so the outline is rewritten only when hover
        /// starts or ends, not every frame.
        /// </summary>
        public virtual void Update()
        {
            OnUpdate_Graphic(Game);
            OnUpdate_Animation();
            OnUpdate_Effect();
            if (IsMouseHovered != IsMouseHovered_LastFrame)
            {
                if (IsMouseHovered)
                    RollOver(this);
                else
                    RollOut(this);
                IsMouseHovered_LastFrame = IsMouseHovered;
            }
        }
        /// <summary>
        /// A null clip setting falls back to the default struct, whose clip is empty, so nothing
        /// plays. Volume is the clip scale times the saved SFX volume, for example 0.5 × 0.8 = 0.4.
        /// </summary>
        public void PlayAudio(BuildingAudioSetting.AudioClipSetting? audioClipSetting)
        {
            var setting = audioClipSetting ?? default;
            var clip = setting.clip;
            if (clip)
            {
                AudioSource.PlayOneShot(clip, setting.volumeScale * SaveCenter.MetaData.volume_sfx);
            }
        }
        #endregion

        #region 外显
        /// <summary>
        /// 缓存,IsMouseHovered检测
        /// </summary>
        private bool IsMouseHovered_LastFrame = false;
        /// <summary>
        /// Reused for both highlight states; reading the renderer's current block first keeps any
        /// other per-renderer properties already set on it.
        /// </summary>
        private MaterialPropertyBlock block;
        /// <summary>
        /// Sets the outline colour and width to the highlight values through the property block,
        /// leaving the shared material unchanged.
        /// </summary>
        private void RollOver(Building building) // 鼠标滑过
        {
            if (building.Renderer)
            {
                building.Renderer.GetPropertyBlock(block);
                block.SetColor(ID_Outline_Color, highlight_Color);
                block.SetFloat(ID_Outline_Width, highlight_Width);
                building.Renderer.SetPropertyBlock(block);
            }
        }
        /// <summary>
        /// Puts the outline back to the normal colour and width.
        /// </summary>
        private void RollOut(Building building) // 鼠标移出
        {
            if (building.Renderer)
            {
                building.Renderer.GetPropertyBlock(block);
                block.SetColor(ID_Outline_Color, normal_Color);
                block.SetFloat(ID_Outline_Width, normal_Width);
                building.Renderer.SetPropertyBlock(block);
            }
        }
        #endregion

        #region 蒙皮动画
        /// <summary>
        /// Wraps the first Animator found under the building; PlayAnimClip and the idle loop drive
        /// it.
        /// </summary>
        protected CharacterAnimPlayer animPlayer;
        private void OnCreate_Animation()
        {
            animPlayer = new CharacterAnimPlayer(GetComponentInChildren<Animator>());
        }
        /// <summary>
        /// Whenever the current clip finishes, or there is no player at all, the idle clip is
        /// requested again, so idle loops between other clips.
        /// </summary>
        private void OnUpdate_Animation()
        {
            animPlayer?.Update(Time.deltaTime);

            if (animPlayer?.IsDone ?? true)
                PlayAnimClip(Setting.AnimClip_Idle);
        }
        private void OnDestroy_Animation()
        {
            animPlayer?.Dispose();
        }
        #endregion

        #region 关键骨骼(局部transform)
        /// <summary>
        /// Caches child lookups by path, including null results, so a missing child is searched for
        /// only once.
        /// </summary>
        private readonly Dictionary<string, Transform> transformDict = new();
        private void OnCreate_Transform()
        {
            // Registers the model's Animator transform under the key "Model". Dictionary.Add
            // throws if the key already exists, which relies on OnCreate running once. With no
            // model set, "Model" is later resolved as a deep child path.
            if (Setting.Model != null)
            {
                transformDict.Add("Model", transform.FindChildWithTypeAndName<Animator>(Setting.Model?.name)?.transform);
            }
        }
        /// <summary>
        /// Realigns the model with the building root so it does not keep a facing from earlier use.
        /// </summary>
        private void OnSpawn_Transform()
        {
            // 模型初始状态不带旋转
            ModelTransform.rotation = transform.rotation;
        }
        /// <summary>
        /// Realigns the model on the way back to the pool as well, so a pooled instance is stored
        /// unrotated.
        /// </summary>
        private void OnDespawn_Transform()
        {
            ModelTransform.rotation = transform.rotation;
        }
        private void OnExitBattle_Transform()
        {
            // 模型初始状态不带旋转
            ModelTransform.rotation = transform.rotation;
        }
        /// <summary>
        /// Lazily resolves and caches a deep child by name or path; a miss is cached as null.
        /// </summary>
        public Transform GetTransform(string path)
        {
            if (!transformDict.ContainsKey(path))
            {
                transformDict[path] = transform.FindDeepChild(path);
            }

            return transformDict[path];
        }

        /// <summary>
        /// Falls back to the building's own transform when no model or root child exists, so
        /// callers always get a transform.
        /// </summary>
        public Transform ModelTransform => GetTransform("Model") ?? transform;
        public Transform RootTransform => GetTransform("Root") ?? transform;
        #endregion

        #region 特异性函数
        /// <summary>
        /// Manual rotation is allowed only while the cursor is over a placed building and no battle
        /// is running.
        /// </summary>
        public void Rotate()
        {
            if (IsMouseHovered && !IsUnderConstruction && !Main.Game.Battle.InBattle)
                LocalOrientation += Rotation4.Right;
        }

        /// <summary>
        /// Starting the attack clip first removes the self-sustain effect and starts its cooldown.
        /// </summary>
        protected void PlayAnimClip(AnimationClip clip)
        {
            if (clip == Setting.AnimClip_Attack)
                InActive_SelfSustain_Effect();
            animPlayer?.PlayClip(clip);
        }
        #endregion

        #region 效果相关
        /// <summary>
        /// Delay passed to TimedDespawn for effects; it is also the fallback duration
        /// SpawnCraft_Effect returns.
        /// </summary>
        public virtual float EffectDespawnDelay => 5;
        protected virtual int EffectLevel => 0;
        /// <summary>
        /// The VFX variant is chosen by EffectLevel, which is 0 here; subclasses can override it to
        /// pick other variants.
        /// </summary>
        protected BuildingVFXSetting VfxSetting => Setting?.GeneralVFXSetting?.VFXSettings?.TryGet(EffectLevel);
        private GameObject SelfSustainEffect => VfxSetting?.SelfSustainEffect;
        private GameObject Upgrade_Effect => VfxSetting?.Upgrade_Effect;
        private GameObject Craft_Effect => VfxSetting?.Craft_Effect;
        private UPRef SelfSustain_Effect_UPRef { get; set; }

        /// <summary>
        /// Parents the effect without keeping world position and resets its local transform, so it
        /// sits at the building origin and moves with it. All particle systems, including children,
        /// are started.
        /// </summary>
        private void Spawn_SelfSustain_Effect()
        {
            if (SelfSustainEffect != null)
            {
                SelfSustain_Effect_UPRef =
                    PoolManager.Spawn(SelfSustainEffect,
                    poolItem =>
                    {
                        poolItem.gameObject.transform.SetParent(transform, false);
                        poolItem.gameObject.transform.Reset();
                    });
                foreach (var item in SelfSustain_Effect_UPRef.GameObject.GetComponentsInChildren<ParticleSystem>())
                    item?.Play(true);
            }
        }
        /// <summary>
        /// Stops emission and clears live particles at once, then returns the effect to the pool
        /// after EffectDespawnDelay.
        /// </summary>
        private void DeSpawn_SelfSustain_Effect()
        {
            if (SelfSustain_Effect_UPRef.IsValid)
            {
                foreach (var item in SelfSustain_Effect_UPRef.GameObject.GetComponentsInChildren<ParticleSystem>())
                    item?.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                TimedObjectsManager.Inst.TimedDespawn(SelfSustain_Effect_UPRef, EffectDespawnDelay);
            }
        }
        /// <summary>
        /// Plays at the root transform's position but is not parented, so it stays put if the
        /// building moves.
        /// </summary>
        public void SpawnUpgrade_Effect()
        {
            if (Upgrade_Effect != null)
            {
                var effect = PoolManager.Spawn(Upgrade_Effect,
                    poolItem =>
                    {
                        poolItem.gameObject.transform.position = RootTransform.position;
                    });
                TimedObjectsManager.Inst.TimedDespawn(effect, EffectDespawnDelay);
            }
        }
        /// <summary>
        /// Lazily cached timeline on the building itself; its length sets how long crafting lasts.
        /// </summary>
        private PlayableDirector _playableDirector_Craft;
        private PlayableDirector PlayableDirector_Craft =>
            _playableDirector_Craft ?? (_playableDirector_Craft = GetComponentInChildren<PlayableDirector>());
        /// <summary>
        /// 播放制作特效
        /// </summary>
        /// <returns>返回特效时长</returns>
        public float SpawnCraft_Effect()
        {
            // Only the spawned effect's timeline is played here. If the effect prefab has no
            // PlayableDirector, the Play call fails.
            if (Craft_Effect != null)
            {
                var effect = PoolManager.Spawn(Craft_Effect,
                    poolItem =>
                    {
                        poolItem.gameObject.transform.position = transform.position;
                        poolItem.gameObject.transform.rotation = transform.rotation;
                    });
                var vfxPlayableDirector = effect.GameObject.GetComponentInChildren<PlayableDirector>();
                vfxPlayableDirector.Play();
                TimedObjectsManager.Inst.TimedDespawn(effect, EffectDespawnDelay);
            }
            // 建筑本身制作特效的时间
            return PlayableDirector_Craft != null ? (float)PlayableDirector_Craft.duration : EffectDespawnDelay;
        }
        /// <summary>
        /// Skipped for instances without a valid pool handle, so only pooled buildings show the
        /// placement effect. Its lifetime comes from the VFX setting, not EffectDespawnDelay.
        /// </summary>
        public void SpawnVFXPlace()
        {
            if (UPRef.IsValid)
            {
                var vfxPlace = VfxSetting?.VFX_Place;
                if (vfxPlace)
                {
                    var effect = PoolManager.Spawn(
                        vfxPlace,
                        poolItem =>
                        {
                            poolItem.gameObject.transform.position = transform.position;
                            poolItem.gameObject.transform.rotation = transform.rotation;
                        });
                    TimedObjectsManager.Inst.TimedDespawn(effect, VfxSetting.duration_vfx_Place);
                }
            }
        }
        /// <summary>
        /// Unlike the place effect, this does not check the pool handle.
        /// </summary>
        public void SpawnVFXRemove()
        {
            var vfxRemove = VfxSetting?.VFX_Remove;
            if (vfxRemove)
            {
                var effect = PoolManager.Spawn(
                    vfxRemove,
                    poolItem =>
                    {
                        poolItem.gameObject.transform.position = transform.position;
                        poolItem.gameObject.transform.rotation = transform.rotation;
                    });
                TimedObjectsManager.Inst.TimedDespawn(effect, VfxSetting.duration_vfx_Remove);
            }

        }

        /// <summary>
        /// Cooldown handling applies only when the VFX setting enables it; it is off when there is
        /// no setting.
        /// </summary>
        private bool SelfSustainEnableOnlyInIdle => VfxSetting?.SelfSustainCoolDownEnable ?? false;
        /// <summary>
        /// Defaults to 0.2 when no VFX setting exists.
        /// </summary>
        private float SelfSustain_CoolDown => VfxSetting?.SelfSustain_CoolDown ?? 0.2f;

        /// <summary>
        /// Re-spawns the effect when its cooldown ends, only if cooldown handling is enabled, the
        /// handle is still valid and a battle is running.
        /// </summary>
        private void Active_SelfSustain_Effect()
        {
            if (SelfSustain_Effect_UPRef.IsValid && SelfSustainEnableOnlyInIdle &&
                Main.Game.Battle.InBattle)
            {
                Spawn_SelfSustain_Effect();
            }
        }
        /// <summary>
        /// Removes the effect and starts the cooldown countdown; OnUpdate_Effect later brings it
        /// back.
        /// </summary>
        private void InActive_SelfSustain_Effect()
        {
            if (SelfSustain_Effect_UPRef.IsValid && SelfSustainEnableOnlyInIdle &&
                Game.Battle.InBattle)
            {
                DeSpawn_SelfSustain_Effect();
                cooldownTimer = SelfSustain_CoolDown;
            }
        }

        /// <summary>
        /// Time left before the self-sustain effect returns. At 0 or below no countdown is running.
        /// </summary>
        private float cooldownTimer;
        private void OnDeSpawn_Effect()
        {
            DeSpawn_SelfSustain_Effect();
        }
        private void OnEnterBattle_Effect()
        {
            Spawn_SelfSustain_Effect();
        }
        private void OnExitBattle_Effect()
        {
            DeSpawn_SelfSustain_Effect();
        }
        /// <summary>
        /// Counts down in battle time, not Unity frame time. For example, a 0.2 cooldown with 0.05
        /// battle delta per frame reactivates on the fourth frame.
        /// </summary>
        private void OnUpdate_Effect()
        {
            if (cooldownTimer > 0)
            {
                cooldownTimer -= Game.Battle.Time_Delta;
                if (cooldownTimer <= 0)
                {
                    Active_SelfSustain_Effect();
                }
            }
        }
        #endregion

        #region UI
        /// <summary>
        /// Created on first access by the lazy property, so even hiding the bar creates one.
        /// </summary>
        private UI_Label_BuildingHeadBar buildingHeadBar;
        private UI_Label_BuildingHeadBar BuildingHeadBar => buildingHeadBar ?? (buildingHeadBar = UI_Label_BuildingHeadBar.CreateInstance());
        private void OnCreate_Graphic()
        {
            // Computed once at creation: true only for turrets whose turret type is BaseTurret or
            // SynthesisTurret. OnUpdate_Graphic uses it to decide turret head-bar visibility.
            isTurret = Setting.BuildingType == BuildingSetting.BuildingTypes.Turret &&
                       (Setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.BaseTurret ||
                        Setting.TurretSetting.TurretType == Building_TurretSetting.TurretTypes.SynthesisTurret);
        }
        private void OnSpawn_Graphic()
        {
            BuildingHeadBar.title = Setting?.SettingName;
            // The icon URL is the UI prefix, then the main package name, "/" and the setting name,
            // so icons must be published under the setting's name.
            BuildingHeadBar.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/" + Setting?.SettingName;
            // Clamps the building-type index to the controller's pages. For example, type value 5
            // with 3 pages selects page 2.
            BuildingHeadBar.m_Controller_BuildingType.selectedIndex = Setting == null ? 0 : Mathf.Clamp((int)Setting.BuildingType, 0, BuildingHeadBar.m_Controller_BuildingType.pageCount - 1);
        }
        private void OnDespawn_Graphic()
        {
            BuildingHeadBar.visible = false;
        }
        /// <summary>
        /// Turrets show the bar only when the thumbnail toggle is on and isTurret holds. Core shows
        /// life and shield. Other types keep their current visibility.
        /// </summary>
        private void OnUpdate_Graphic(Game game)
        {
            if (BuildingHeadBar == null)
                return;

            switch (Setting.BuildingType)
            {
                case BuildingSetting.BuildingTypes.Turret:
                    BuildingHeadBar.visible = UIManager.Inst.toggleBuildingInfoThumbnail &&
                                              isTurret;
                    break;
                case BuildingSetting.BuildingTypes.Core:
                    // Negative life is clamped to 0 so the list never gets a negative item count.
                    BuildingHeadBar.m_GList_CoreLife.numItems = Mathf.Max(Main.Game.Data.Life, 0);
                    BuildingHeadBar.visible = true;
                    BuildingHeadBar.m_Image_Shield.visible = Main.Game.Data.ShieldCount > 0;
                    break;
            }

            BuildingHeadBar.Update(this);
            BuildingHeadBar.scale = Vector2.one * CalScaleByHeight();
        }
        private const float miniScale = 0.1f, maxScale = 10f;
        /// <summary>
        /// The scale is inversely proportional to camera height: height 12 gives 0.5, and height
        /// 0.3 gives 20, clamped to 10. Heights within 0.1 of zero use 1 to avoid dividing by near
        /// zero.
        /// </summary>
        private static float CalScaleByHeight()
        {
            var scale = Math.Abs(Main.GameCamera.height) <= 0.1f ? 1f : 6f / Main.GameCamera.height;
            if (float.IsNaN(scale))
            {
                scale = 1f;
            }
            return Mathf.Clamp(scale, miniScale, maxScale);
        }
        private bool isTurret = false;

        #endregion

        #region 转储
        /// <summary>
        /// Snapshot used to rebuild a building through Spawn(SaveData).
        /// </summary>
        [Serializable]
        public class SaveData
        {
            public Vector2Int coord;
            public Rotation4 rotation;

            public string settingName;
            /// <summary>
            /// 此建筑是否是新添加的
            /// </summary>
            public bool isNewAdded;

            /// <summary>
            /// 建筑内置的装备(可以是已经生成子装备的建筑)
            /// </summary>
            public List<Equipment> equipments;
            public StatusStorage statusStorage;

            /// <summary>
            /// Leaves every field at its default value.
            /// </summary>
            public SaveData() { }
            /// <summary>
            /// Stores the global coordinate and orientation, not the tile-local ones. Turrets also
            /// copy their equipment into a new list and store their status storage.
            /// </summary>
            public SaveData(Building building)
            {
                coord = building.Coord;
                rotation = building.Orientation;
                settingName = building.Setting.SettingName;
                isNewAdded = Main.Terrain.Data.NewAddedBuildable.Contains(building);

                if (building is Building_Turret building_Turret)
                {
                    equipments = building_Turret.Equipments.ToList();
                    statusStorage = building_Turret.StatusStorage;
                }
            }
        }

        /// <summary>
        /// 基建设置
        /// </summary>
        [SerializeField]
        private BuildingSettingObject settingObject;
        #endregion

        #region 自定义

        private int ID_Outline_Color = Shader.PropertyToID("_Outline_Color");
        private int ID_Outline_Width = Shader.PropertyToID("_Outline_Width");
        /// <summary>
        /// Public fields, so the normal and highlight outline colours and widths can be set per
        /// prefab in the inspector.
        /// </summary>
        public Color normal_Color = Color.black;  // 非高亮状态的轮廓颜色
        public Color highlight_Color = Color.black;  // 鼠标滑动时，高亮轮廓的颜色
        public float normal_Width = 0.02f;  // 非高亮状态的轮廓厚度（值越大，轮廓厚度越大）
        public float highlight_Width = 0.11f; // 高亮状态的轮廓厚度（值越大，轮廓厚度越大）

        #endregion
    }

    /// <summary>
    /// The core building: adds hurt and death timeline playback and sounds on top of the base
    /// building.
    /// </summary>
    public class Building_Core : Building
    {
        /// <summary>
        /// Stops both timelines and turns off play-on-awake so a reused core does not replay hurt
        /// or death when spawned.
        /// </summary>
        protected override void OnSpawn()
        {
            base.OnSpawn();
            if (_PlayableDirector_Hurt)
            {
                _PlayableDirector_Hurt.playOnAwake = false;
                _PlayableDirector_Hurt.Stop();
            }

            if (_PlayableDirector_Die)
            {
                _PlayableDirector_Die.playOnAwake = false;
                _PlayableDirector_Die.Stop();
            }
        }
        /// <summary>
        /// Rewinds the death timeline to 0 and evaluates both timelines, so their first frame is
        /// applied and a pooled core is not stored in its dead pose.
        /// </summary>
        protected override void OnDespawn()
        {
            base.OnDespawn();
            if (_PlayableDirector_Die != null)
            {
                _PlayableDirector_Die.time = 0;
            }
            _PlayableDirector_Hurt?.Evaluate();
            _PlayableDirector_Die?.Evaluate();
        }

        #region 特效
        private PlayableDirector _playableDirector_Hurt;
        private PlayableDirector _playableDirector_Die;
        /// <summary>
        /// Lazily finds the hurt timeline under a named child. A miss stays null and is searched
        /// for again on every access.
        /// </summary>
        private PlayableDirector _PlayableDirector_Hurt
        {
            get
            {
                return _playableDirector_Hurt ??= transform.FindDeepChild("fx_hexin_shoushang")?.GetComponentInChildren<PlayableDirector>();
            }
        }
        private PlayableDirector _PlayableDirector_Die
        {
            get
            {
                return _playableDirector_Die ??= transform.FindDeepChild("fx_hexin_siwang")?.GetComponentInChildren<PlayableDirector>();
            }
        }
        /// <summary>
        /// Stop before Play restarts the hurt timeline from the beginning even if a previous hit is
        /// still playing.
        /// </summary>
        public void OnHurt()
        {
            UIManager.Inst.InvokeInstantEvent(UI_OnCoreHurt);
            Audio_PlayOnHurt();
            if (_PlayableDirector_Hurt)
            {
                _PlayableDirector_Hurt.Stop();
                _PlayableDirector_Hurt.Play();
            }
        }
        public void OnDie()
        {
            Audio_PlayOnDie();
            _PlayableDirector_Die?.Stop();
            _PlayableDirector_Die?.Play();
        }


        #endregion

        #region 声音
        /// <summary>
        /// A missing audio setting passes null, which PlayAudio treats as no clip.
        /// </summary>
        private void Audio_PlayOnHurt()
        {
            this.PlayAudio(Setting.AudioSetting?.ClipSetting_CoreHurt);
        }
        private void Audio_PlayOnDie()
        {
            this.PlayAudio(Setting.AudioSetting?.ClipSetting_CoreDie);
        }
        #endregion
    }
}
