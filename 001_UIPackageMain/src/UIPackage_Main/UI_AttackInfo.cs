/*
 * A button row that shows one building's share of battle damage: its name, its damage, its damage
 * per second and a percentage bar. Child fields are bound by index after XML construction. Refresh
 * combines BuildingRef_Damage_tuple with the battle's elapsed time and damage totals.
 */
using FairyGUI;
using FairyGUI.Utils;
using UISystem;
using UnityEngine;
using Utility;
using Utility.PoolSystem;
using System.Globalization;
using BuildingSystem;

namespace UIPackage_Main
{
	public class UI_AttackInfo : GButton
	{
        public GProgressBar m_ProgressBar_AttackInfoNormal;
        public GTextField m_textField_Name;
        public GTextField m_textField_Damage;
        public GTextField m_textField_DPS;
        public GTextField m_textField_Attack;
        public const string URL = "ui://oky0ubd1vaul1b";

		public static UI_AttackInfo CreateInstance()
		{
			return (UI_AttackInfo)UIPackage.CreateObject("UIPackage_Main", "AttackInfo");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// Child 0 is not bound; the indexes follow the component's child order.
			m_ProgressBar_AttackInfoNormal = (GProgressBar)GetChildAt(1);
			m_textField_Name = (GTextField)GetChildAt(2);
			m_textField_Damage = (GTextField)GetChildAt(3);
			m_textField_DPS = (GTextField)GetChildAt(4);
			m_textField_Attack= (GTextField)GetChildAt(5);
			OnCreate();
		}

		private void OnCreate()
		{

		}

		public (UPRef<Building> buildingRef, decimal damage) BuildingRef_Damage_tuple { get; set; }

		public void Refresh()
		{
			var time = Main.Game.Battle.Time;
			var totalDMG = Main.Game.Data.BattleData.TotalDamage + Main.Game.Data.BattleData.TotalAcidDamage;
			var ownDmg = BuildingRef_Damage_tuple.damage;
			// A battle time of zero or less gives a DPS of 0 instead of a division by zero.
			var dps = time > 0 ? ownDmg / (decimal)time : 0;

			// An invalid reference sets the name to null instead of reading the building's
			// setting.
			m_textField_Name.text = BuildingRef_Damage_tuple.buildingRef.IsValid ? BuildingRef_Damage_tuple.buildingRef.Component.Setting.SettingName: null;
			m_textField_DPS.text = dps.ToString("n0", CultureInfo.InvariantCulture);
			m_textField_Damage.text = ownDmg.ToString("n0", CultureInfo.InvariantCulture);

			// Acid damage counts toward the total, so 250 of a combined 1000 gives 25. A zero
			// total gives 0, and the clamp keeps the bar within 0 to 100.
			var percent = Mathf.Clamp((float)(totalDMG > 0 ? ownDmg / totalDMG * 100 : 0), 0, 100);
			m_ProgressBar_AttackInfoNormal.value = percent;

		}
	}
}
