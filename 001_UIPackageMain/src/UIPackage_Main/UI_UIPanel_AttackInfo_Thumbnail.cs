/*
 * Compact form of the attack info panel: one list row per entry of the turret damage ranking in
 * Main.Game.Data.BattleData, with no acid row. Update sets the row count, which makes FairyGUI
 * call Renderer_AttackInfo for the rows, and Reset empties the list.
 */
using FairyGUI;
using static FSM_Main;
using UISystem;
using UnityEngine;
using UnityEngine.Rendering;
using Utility;

namespace UIPackage_Main
{
    public partial class UI_UIPanel_AttackInfo_Thumbnail : GComponent
    {
        #region UI

        public GList m_list;

        public const string URL = "ui://oky0ubd1l5ht9j2";

        public static UI_UIPanel_AttackInfo_Thumbnail CreateInstance()
        {
            return (UI_UIPanel_AttackInfo_Thumbnail)UIPackage.CreateObject("UIPackage_Main", "UIPanel_AttackInfo_Thumbnail");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_list = (GList)GetChildAt(0);

            OnCreate();
        }

        #endregion

        #region Method

        /// <summary>
        /// 建構時的程式、方法
        /// </summary>
        private void OnCreate()
        {
            m_list.itemRenderer = Renderer_AttackInfo;
        }

        private void Renderer_AttackInfo(int index, GObject obj)
        {
            if (obj is UI_Item_AttackInfo_Thumbnail attackInfo)
            {
                // The row index is the rank position; the thumbnail item refreshes itself from the
                // entry it is given.
                var refDamage = Main.Game.Data.BattleData.TurretDamageRankList.TryGet(index);

                attackInfo.BuildingRef_Damage_tuple = refDamage;
                attackInfo.Refresh();
            }
        }

        #endregion

        #region Step

        public void Update()
        {
            // Refreshes during battle or whenever the game is loaded, the same condition the full
            // panel uses.
            if (Main.FSMAgent?.State?.Script is FSM_Main.State_Game_Battle || Main.Game.IsLoaded)
            {
                m_list.numItems = Main.Game.Data.BattleData.TurretDamageRankList.Count;
            }
        }

        public void Reset()
        {
            m_list.numItems = 0;
        }
        
        #endregion
    }
}
