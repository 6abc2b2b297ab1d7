/*
 * Shows one building's share of the battle damage as a progress bar. A caller sets the building
 * and damage tuple, then calls Refresh. Refresh divides the building's damage by the battle total
 * of normal plus acid damage and shows the result as a percentage.
 */
using BuildingSystem;
using FairyGUI;
using FairyGUI.Utils;
using System;
using System.Numerics;
using UnityEngine;
using Utility.PoolSystem;

namespace UIPackage_Main
{
    public class UI_Item_AttackInfo_Thumbnail : GButton
    {
        public GProgressBar m_ProgressBar_AttackInfoNormal;
        public const string URL = "ui://oky0ubd1vccg9mi";

        public static UI_Item_AttackInfo_Thumbnail CreateInstance()
        {
            return (UI_Item_AttackInfo_Thumbnail)UIPackage.CreateObject("UIPackage_Main", "Item_AttackInfo_Thumbnail");
        }

        public UI_Item_AttackInfo_Thumbnail()
        {
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_ProgressBar_AttackInfoNormal = (GProgressBar)GetChildAt(0);
            OnCreate();
        }

        private void OnCreate()
        {

        }

        /// <summary>
        /// Only the damage part of the tuple is read by Refresh; the building reference is kept for
        /// callers.
        /// </summary>
        public (UPRef<Building> building, decimal damage) BuildingRef_Damage_tuple { get; set; }
        public decimal TotalDamage { get; set; }
        public void Refresh()
        {
            var damage = BuildingRef_Damage_tuple.damage;
            // Acid damage counts toward the total, so each building's share is measured against
            // both damage kinds together.
            TotalDamage = Main.Game.Data.BattleData.TotalDamage + Main.Game.Data.BattleData.TotalAcidDamage;
            // For example, damage 25 of a total of 200 gives 12.5. A total of zero gives 0 instead
            // of dividing. The result is clamped to the range 0 to 100.
            float percent = Mathf.Clamp(
                (float)(Math.Abs(TotalDamage) > 0 ? (damage / TotalDamage) * 100 : 0), 0, 100);
            m_ProgressBar_AttackInfoNormal.value = percent;
        }
    }
}
