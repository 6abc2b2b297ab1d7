/*
 * Binds the package component boss_show_n, which CreateInstance builds by name, and caches its
 * first controller and first transition once XML construction finishes.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_boss_show_n : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1mru2fl";

		public static UI_boss_show_n CreateInstance()
		{
			return (UI_boss_show_n)UIPackage.CreateObject("UIPackage_Main", "boss_show_n");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
