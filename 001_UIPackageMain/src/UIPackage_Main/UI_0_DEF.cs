/*
 * Binds the package component 0_DEF, which CreateInstance builds by name, and caches its first
 * controller and first transition after XML construction.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_0_DEF : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1hcyf9rh";

		public static UI_0_DEF CreateInstance()
		{
			return (UI_0_DEF)UIPackage.CreateObject("UIPackage_Main", "0_DEF");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
