/*
 * Lists the monsters of the current level in a panel that the close button hides. Refresh picks
 * the data source from the level setting: the substitute list when substitutes are enabled, the
 * normal list for Normal levels, otherwise a single monster. It then sizes the list to match. The
 * item renderer reads whichever source Refresh left set.
 */
using FairyGUI;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace UIPackage_Main
{
    public class UI_UIPanel_MonsterInfo : GLabel
    {
        public GList m_list;
        public GButton m_Button_Close;
        public const string URL = "ui://oky0ubd1ckkq3e";
        public ReadOnlyCollection<DataSystem.MonsterSetting> MonsterSettings;
        DataSystem.MonsterSetting monsterSetting;

        public static UI_UIPanel_MonsterInfo CreateInstance()
        {
            return (UI_UIPanel_MonsterInfo)UIPackage.CreateObject("UIPackage_Main", "UIPanel_MonsterInfo");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_list = (GList)GetChildAt(1);
            m_Button_Close = (GButton)GetChildAt(2);

            OnCreate();
        }

        private void OnCreate()
        {
            m_Button_Close.onClick.Add(() => { visible = false; });

            // A single monster takes precedence over the list. The last row also gets true, e.g.
            // with 3 monsters only index 2 does.
            m_list.itemRenderer = (index, obj) => (obj as UI_MonsterInfo).Refresh(monsterSetting ?? MonsterSettings[index], (index == m_list.numItems - 1));
        }

        public void Refresh()
        {
            //Refresh list data
            DataSystem.LevelSetting tmp_LevelSetting = Main.Game.Data.LevelSetting;
            // The substitute list overrides the monster type check entirely.
            if (tmp_LevelSetting.EnableMonstersSubstitute)
            {
                this.MonsterSettings = tmp_LevelSetting.MonsterSettingsSubstitute;
                this.monsterSetting = null;
                m_list.numItems = this.MonsterSettings?.Count ?? 0;
            }
            else
            {
                if (tmp_LevelSetting.MonsterType == DataSystem.LevelSetting.MonsterTyps.Normal)
                {
                    this.MonsterSettings = tmp_LevelSetting.MonsterSettings;
                    this.monsterSetting = null;
                    m_list.numItems = this.MonsterSettings?.Count ?? 0;
                }
                else
                {
                    // Clearing the list leaves the renderer on the single monster; with no monster
                    // the list is emptied.
                    this.MonsterSettings = null;
                    this.monsterSetting = tmp_LevelSetting.MonsterSetting;
                    m_list.numItems = this.monsterSetting == null ? 0 : 1;
                }
            }
        }

        public void Update()
        {
        }
    }
}
