/*
 * Binds the package component 0_testsnake, which CreateInstance builds by name, and caches its
 * first controller and first transition once XML construction finishes.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_0_testsnake : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1k1ms9rl";

		public static UI_0_testsnake CreateInstance()
		{
			return (UI_0_testsnake)UIPackage.CreateObject("UIPackage_Main", "0_testsnake");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
