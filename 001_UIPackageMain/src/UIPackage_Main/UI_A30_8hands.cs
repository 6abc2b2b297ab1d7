/*
 * Binds the package component A30_8hands, which CreateInstance builds by name, and caches its
 * first controller and first transition once XML construction finishes.
 */
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
	public class UI_A30_8hands : GComponent
	{
		public Controller m_c1;
		public Transition m_t0;
		public const string URL = "ui://oky0ubd1oy4ge7";

		public static UI_A30_8hands CreateInstance()
		{
			return (UI_A30_8hands)UIPackage.CreateObject("UIPackage_Main", "A30_8hands");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_c1 = GetControllerAt(0);
			m_t0 = GetTransitionAt(0);
		}
	}
}
