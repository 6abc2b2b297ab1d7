/*
 * Shows the current level's icon and the icons of the next ten queued levels. Each icon URL is
 * built from the package prefix, a Level_ prefix and the level setting's name. Update rebuilds
 * every icon on each call.
 */
using FairyGUI;
using UISystem;
using Utility;


namespace UIPackage_Main
{
    public class UI_UIPanel_NextTenLevelType : GComponent
    {
        public GList m_list;
        public UI_Item_LevelType m_CurrentItem_LevelType;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1lrge7q";

        public static UI_UIPanel_NextTenLevelType CreateInstance()
        {
            return (UI_UIPanel_NextTenLevelType)UIPackage.CreateObject("UIPackage_Main", "UIPanel_NextTenLevelType");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_list = (GList)GetChildAt(2);
            m_CurrentItem_LevelType = (UI_Item_LevelType)GetChildAt(3);
            m_t0 = GetTransitionAt(0);
        }

        public void Update()
        {
            RefreshNextTenLevelType();
        }

        private void RefreshNextTenLevelType()
        {
            // Null-conditionals turn a missing game, data or level setting into a URL ending in
            // Level_ with no name.
            m_CurrentItem_LevelType.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/Level_" + Main.Game?.Data?.LevelSetting?.SettingName;

            // Each of the ten slots is cleared first, so a queue shorter than ten leaves the later
            // slots blank; queue entry i fills child i.
            for (int i = 0; i < 10; i++)
            {
                if (m_list.GetChildAt(i) is UI_Item_LevelType tmp_item)
                {
                    tmp_item.icon = null;
                    DataSystem.LevelSetting tmp_LevelSetting = Main.Game.Data.LevelQueue.TryGet(i, ListEX.ClampOption.None);
                    if (tmp_LevelSetting != null)
                    {
                        tmp_item.icon = UIManager.URL_Prefix + UIManager.PackageName_Main + "/Level_" + tmp_LevelSetting.SettingName;
                    }
                }
            }
        }

        private bool IsEliteOrBoss(DataSystem.LevelSetting.Categorys category)
        {
            return category == DataSystem.LevelSetting.Categorys.Elite || category == DataSystem.LevelSetting.Categorys.Boss;
        }
    }
}
