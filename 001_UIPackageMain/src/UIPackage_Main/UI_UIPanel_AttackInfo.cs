/*
 * Battle damage panel with one list row per entry of the turret damage ranking and a fixed row for
 * acid damage, all read from Main.Game.Data.BattleData. Update is called repeatedly. It resizes
 * the list, which makes FairyGUI call Renderer_AttackInfo for the rows, and then recomputes the
 * acid row. Reset empties both, and Show and Hide only play button sounds.
 */
using BuildingSystem;
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using UISystem;
using UnityEngine;
using UnityEngine.Rendering;
using Utility.PoolSystem;
using Utility;

namespace UIPackage_Main
{
    public partial class UI_UIPanel_AttackInfo : GComponent
    {
        #region UI

        public GList m_list;
        public GButton m_Button_Close;
        public UI_AttackInfo_Acid m_AttackInfo_Acid;

        public const string URL = "ui://oky0ubd1vaul1a";

        public static UI_UIPanel_AttackInfo CreateInstance()
        {
            return (UI_UIPanel_AttackInfo)UIPackage.CreateObject("UIPackage_Main", "UIPanel_AttackInfo");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_list = (GList)GetChildAt(1);
            m_Button_Close = (GButton)GetChildAt(2);
            m_AttackInfo_Acid = (UI_AttackInfo_Acid)GetChildAt(3);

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

            m_Button_Close.onClick.Add(() =>
            {
                UIManager.Inst.UIView_Game.HidePanel_AttackInfo();
            });
        }

        private void Renderer_AttackInfo(int index, GObject obj)
        {
            if (obj is UI_AttackInfo attackInfo)
            {
                // The row index is the rank position in TurretDamageRankList; the row refreshes
                // itself from the entry it is given.
                var refDamage = Main.Game.Data.BattleData.TurretDamageRankList.TryGet(index);

                attackInfo.BuildingRef_Damage_tuple = refDamage;
                attackInfo.Refresh();
            }
        }

        #endregion

        #region Step

        /// <summary>
        /// Turret plus acid damage, recomputed on every Update and used as the base for the acid
        /// share.
        /// </summary>
        public decimal TotalDamage { get; set; } = 0;

        public List<UPRef<Building>> BuildingRef_List;

        public void Update()
        {
            // Runs during the battle state or whenever the game is loaded, so the numbers keep
            // updating outside battle once loaded.
            if (Main.FSMAgent?.State?.Script is FSM_Main.State_Game_Battle || Main.Game.IsLoaded)
            {
                m_list.numItems = Main.Game.Data.BattleData.TurretDamageRankList.Count;

                Update_AcidInfo();
            }
        }

        private void Update_AcidInfo()
        {
            var battleTime = Main.Game.Data.BattleData.BattleTimeRecord;

            TotalDamage = Main.Game.Data.BattleData.TotalDamage + Main.Game.Data.BattleData.TotalAcidDamage;

            // Example: acid 249.3 rounds up to 250; with 1000 turret damage the total is 1249.3,
            // the bar shows 250 / 1249.3 * 100 ≈ 20, and a battle time of 10 gives 25.
            var damageValue = Math.Ceiling(Main.Game.Data.BattleData.TotalAcidDamage);
            
            // A battle time of zero or less gives zero instead of dividing by it.
            var dpsValue = battleTime > 0f ? damageValue / (decimal)battleTime : 0m;

            var progress = Mathf.Clamp((float)(TotalDamage > 0m ? damageValue / TotalDamage * 100 : 0m), 0f, 100f);

            m_AttackInfo_Acid.m_ProgressBar_AttackInfoAcid.value = (double)progress;
            // Zero values show blank text; others use grouped digits without decimals in invariant
            // culture, such as "1,250".
            m_AttackInfo_Acid.m_textField_Damage.text = damageValue > 0m ? damageValue.ToString("n0", CultureInfo.InvariantCulture) : "";
            m_AttackInfo_Acid.m_textField_DPS.text = dpsValue > 0m ? dpsValue.ToString("n0", CultureInfo.InvariantCulture) : "";
        }

        private void Reset_AcidInfo()
        {
            m_AttackInfo_Acid.m_ProgressBar_AttackInfoAcid.value = 0;
            m_AttackInfo_Acid.m_textField_Damage.text = "";
            m_AttackInfo_Acid.m_textField_DPS.text = "";
        }

        public void Show()
        {
            UIManager.Inst.PlaySound_ButtonDown();
        }

        public void Hide()
        {
            UIManager.Inst.PlaySound_ButtonUp();
        }

        public void Reset()
        {
            m_list.numItems = 0;

            Reset_AcidInfo();
        }

        #endregion

    }
}
