/*
 * Binds the package component 0_HP, which CreateInstance builds by name, and caches its first
 * controller and first transition after XML construction.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_0_HP : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1l6ht9r5";

		public static UI_0_HP CreateInstance()
		{
			return (UI_0_HP)UIPackage.CreateObject("UIPackage_Main", "0_HP");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
