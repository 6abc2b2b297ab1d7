/*
 * Binds the package component A07_car, which CreateInstance builds by name, and caches its first
 * controller and first transition after XML construction.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_A07_car : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1ezfwef";

		public static UI_A07_car CreateInstance()
		{
			return (UI_A07_car)UIPackage.CreateObject("UIPackage_Main", "A07_car");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
