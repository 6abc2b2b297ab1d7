/*
 * Acid-damage row: binds a progress bar and four text fields by child index, starting at index 1,
 * after XML construction, and adds no refresh logic of its own.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_AttackInfo_Acid : GButton
	{
		public GProgressBar m_ProgressBar_AttackInfoAcid;
		public GTextField m_textField_Name;
		public GTextField m_textField_Damage;
		public GTextField m_textField_DPS;
		public GTextField m_textField_Attack;
		public const string URL = "ui://oky0ubd1snsl9k0";

		public static UI_AttackInfo_Acid CreateInstance()
		{
			return (UI_AttackInfo_Acid)UIPackage.CreateObject("UIPackage_Main", "AttackInfo_Acid");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_ProgressBar_AttackInfoAcid = (GProgressBar)GetChildAt(1);
			m_textField_Name = (GTextField)GetChildAt(2);
			m_textField_Damage = (GTextField)GetChildAt(3);
			m_textField_DPS = (GTextField)GetChildAt(4);
			m_textField_Attack = (GTextField)GetChildAt(5);
		}
	}
}
