/*
 * Binds the package component A30_god, which CreateInstance builds by name, and caches its first
 * controller and first transition after XML construction.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_A30_god : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1gakqe5";

		public static UI_A30_god CreateInstance()
		{
			return (UI_A30_god)UIPackage.CreateObject("UIPackage_Main", "A30_god");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
