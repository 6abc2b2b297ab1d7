/*
 * Spawns a monster from the building's monster setting at its global coordinate once per battle.
 * Only standard levels actually spawn one. The SpawnIsDone flag is cleared on battle entry and set
 * after the first attempt.
 */
using DataSystem;
using StatusSystem;
namespace BuildingSystem
{
    public class Building_GoldSpawner : Building_Spawner
    {
        #region 特异性函数
        private MonsterSetting MonsterSetting => Setting.MonsterSetting;
        #endregion
        /// <summary>
        /// Clears the flag after the base entry logic so each battle can spawn once.
        /// </summary>
        public override void OnEnterBattle(Game game)
        {
            base.OnEnterBattle(game);
            SpawnIsDone = false;
        }
        public override void UpdateSpawn(Game game)
        {
            if (SpawnIsDone)
                return;
            // Without a monster setting the flag stays false, so the check repeats on every call.
            if (MonsterSetting != null)
            {
                switch (LevelSetting.Category)
                {
                    case LevelSetting.Categorys.Standard:
                        game.Battle.SpawnMonster(
                            MonsterSetting,
                            Coord, default);
                        break;
                    default:
                        break;
                }
                // The flag is set even for other level categories, so a skipped battle
                // does not spawn later.
                SpawnIsDone = true;
            }
        }
    }
}
