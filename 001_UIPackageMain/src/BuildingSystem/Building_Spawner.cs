/*
 * A building that, once a battle starts, releases monsters at its grid coordinate on a fixed
 * interval until a planned number is reached. Its position among the terrain's valid spawners
 * (index and count) selects the monster and base count from the level setting, and a game context
 * multiplier scales that count. OnEnterBattle must run before UpdateSpawn, because it resets the
 * counters and caches the plan. UpdateSpawn is then called repeatedly against the battle clock.
 * Path queries use the monster's pathfinder type, and LookAtPath uses that path to set the
 * building's facing.
 */
using System.Collections.Generic;
using Utility.Math;
using DataSystem;
using Fields;
using TerrainSystem;
using UnityEngine;

namespace BuildingSystem
{
    public class Building_Spawner : Building
    {

        protected LevelSetting LevelSetting => Main.Game.Data.LevelSetting;
        public bool SpawnIsDone { get; protected set; }
        private int spawnedCount;
        private int plannedCount;
        private bool isLastSpawner;
        private float nextSpawnTime;

        public TerrainObject.PathfinderTypes? GetPathfinderType()
        {
            var monster = GetMonster();
            if (monster == null) return null;
            return monster.PathfinderType;
        }
        public Path GetPath()
        {
            // When no monster resolves, GetValueOrDefault falls back to the enum's default value
            // instead of failing.
            var pathfinderType = GetPathfinderType().GetValueOrDefault();
            return Terrain?.GetPath(pathfinderType, Coord);
        }

        public Path GetPath(TerrainObject.PathfinderTypes pathfinderType)
        {
            return Terrain?.GetPath(pathfinderType, Coord);
        }

        public float GetPathLength()
        {
            // -1 stands for a null path, including when Terrain is null.
            return GetPath()?.TotalLength ?? -1;
        }

        public void LookAtPath()
        {
            var path = GetPath();
            if (path != null && path.nodes.Count > 1)
            {
                // The facing follows the step from the first node to the second; a path with fewer
                // than two nodes leaves orientation unchanged.
                var dir = path.nodes[1].coord - path.nodes[0].coord;
                LocalOrientation = new Rotation4(dir);
            }
        }

        public MonsterSetting GetMonster()
        {
            // Without terrain, index -1 and count 0 are still passed to the level setting.
            int index = Terrain?.Data.GetSpawnerIndex(UPRef) ?? -1;
            int count = Terrain?.Data.GetValidSpawnerCount() ?? 0;
            var monster = this.Game.Data.LevelSetting.GetMonster(index, count);
            return monster;
        }

        public int GetMonsterCount()
        {
            int index = Terrain?.Data.GetSpawnerIndex(UPRef) ?? -1;
            int count = Terrain?.Data.GetValidSpawnerCount() ?? 0;
            var number = this.Game.Data.LevelSetting.GetMonsterCount(index, count);

            // The multiplier is applied as an integer, so a base of 5 with a multiplier of 2 gives
            // 10.
            number *= this.Game.Context.GetValue(Fields.F_Game.Game_MonsterCountMulti).AsInt();

            return number;
        }

        public bool IsLastSpawner()
        {
            int index = Terrain?.Data.GetSpawnerIndex(UPRef) ?? -1;
            int count = Terrain?.Data.GetValidSpawnerCount() ?? 0;
            // True only for the final index, e.g. index 2 of 3 valid spawners; an index of -1
            // never qualifies.
            return index >= 0 && index == count - 1;
        }

        public override void OnEnterBattle(Game game)
        {
            base.OnEnterBattle(game);
            SpawnIsDone = false;

            plannedCount = GetMonsterCount();
            isLastSpawner = IsLastSpawner();
            spawnedCount = 0;
            // Zero lets the first UpdateSpawn call spawn at once when battle time is non-negative.
            nextSpawnTime = 0;
        }
        public virtual void UpdateSpawn(Game game)
        {
            if (SpawnIsDone) return;

            if (game.Battle.Time >= nextSpawnTime)
            {
                // The next spawn is timed from the current time, not the previous schedule, so
                // spawns stay at least one interval apart.
                nextSpawnTime = game.Battle.Time + LevelSetting.MonsterSpawnInterval;
                var startPoint = this.transform.position;
                var monster = GetMonster();

                if (monster != null)
                {
                    var param = new MonsterSystem.Monster.SpawnParam()
                    {
                        fromLastSpawner = isLastSpawner,
                    };
                    game.Battle.SpawnMonster(monster, Coord, param);
                    spawnedCount += 1;
                    // If plannedCount is zero or less, spawning stops after the first monster.
                    if (spawnedCount >= plannedCount)
                    {
                        SpawnIsDone = true;
                    }
                }
                else
                {
                    // A spawner with no monster ends its spawning at once.
                    SpawnIsDone = true;
                }
            }
        }

    }
}
