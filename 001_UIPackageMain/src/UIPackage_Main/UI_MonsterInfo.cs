/*
 * Fills a monster info card from a monster setting. Refresh picks the card style from the current
 * level category. It takes the shown name and description from the language texts, falling back to
 * the setting name, and builds the icon path from the character package. To read the final max HP
 * and speed, it spawns a temporary monster with the given last-spawner flag, reads its field
 * values, and despawns it right away.
 */
using System.Globalization;
using DataSystem;
using FairyGUI;
using FairyGUI.Utils;
using Fields;
using MonsterSystem;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_MonsterInfo : GLabel
    {
        public Controller     m_controller_MonsterType;
        public GImage         m_0;
        public GImage         m_1;
        public GImage         m_2;
        public GRichTextField m_TextField_HP;
        public GRichTextField m_TextField_Speed;
        public GTextField     m_TextField_Desc;
        public const string URL = "ui://oky0ubd1ckkq3g";

        public static UI_MonsterInfo CreateInstance()
        {
            return (UI_MonsterInfo)UIPackage.CreateObject("UIPackage_Main", "MonsterInfo");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_controller_MonsterType = GetControllerAt(0);
            m_0 = (GImage)GetChildAt(0);
            m_1 = (GImage)GetChildAt(1);
            m_2 = (GImage)GetChildAt(2);
            m_TextField_HP = (GRichTextField)GetChildAt(5);
            m_TextField_Speed = (GRichTextField)GetChildAt(6);
            m_TextField_Desc = (GTextField)GetChildAt(7);
            OnCreate();
        }

        private void OnCreate()
        {
        }

        public void Refresh(MonsterSetting monsterSetting, bool isLastSpawn)
        {
            if (Main.Game?.Data?.LevelSetting?.Category != null)
            {
                // The category is clamped to the controller's page range: category 5 with 3 pages
                // selects page 2.
                m_controller_MonsterType.selectedIndex = Mathf.Clamp((int)Main.Game.Data.LevelSetting.Category, 0, m_controller_MonsterType.pageCount - 1);
            }
            

            TextSetting textSetting = null;
            // If the language setting or the key is missing, textSetting stays null and the
            // fallbacks below apply.
            Main.Game?.LanguageSetting?.Texts_Monster.TryGetValue(monsterSetting.SettingName, out textSetting);
            this.title = textSetting?.ShowName ?? monsterSetting.SettingName;
            icon       = UISystem.UIManager.URL_Prefix + UISystem.UIManager.PackageName_Character + "/" + monsterSetting.SettingName;

            MonsterSystem.Monster.SpawnParam spawnParam = new MonsterSystem.Monster.SpawnParam();
            spawnParam.fromLastSpawner = isLastSpawn;
            // HP and speed are read from a spawned monster rather than from the setting, so they
            // reflect whatever Spawn applies for this spawn parameter.
            var monster = MonsterSystem.Monster.Spawn(Main.Game?.Battle, monsterSetting, Vector2Int.zero, spawnParam);
            decimal hp = monster.Component.Context.GetValue(Fields.F_Monster.Monster_MaxHP).AsNumber();
            float  speed = monster.Component.Context.GetValue(Fields.F_Monster.Monster_Speed).AsFloat();
            // The monster is despawned right after its values are read, before anything is
            // displayed.
            monster.Despawn();

            // HP is floored and printed with the invariant culture, so 1234.9 shows as 1234; speed
            // uses the n2 pattern, so 3.456 shows as 3.46.
            m_TextField_HP.text  = decimal.Floor(hp).ToString(CultureInfo.InvariantCulture);
            m_TextField_Speed.text = speed.ToString("n2");
            // Without a language entry, the description shows the setting name followed by
            // "_Description".
            m_TextField_Desc.text = textSetting?.Description ?? monsterSetting.SettingName + "_Description";
        }
    }
}
