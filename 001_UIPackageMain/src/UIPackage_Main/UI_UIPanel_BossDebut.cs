/*
 * Binds the boss-debut panel, a FairyGUI component with one controller and seventeen child
 * components, to typed fields. CreateInstance asks UIPackage to build the component by package and
 * component name, and construction reaches ConstructFromXML. That method calls the base setup
 * first, then casts each child at a fixed position to its generated type. The field order must
 * therefore match the child order in the package layout, or a cast fails. The component adds no
 * behaviour of its own.
 */
using static FSM_Main;
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
    public class UI_UIPanel_BossDebut : GComponent
    {
        public Controller m_c1;
        public UI_boss_show_n m_boss_show_n;
        public UI_A07_slime m_A07_slime;
        public UI_A07_sm m_A07_sm;
        public UI_A07_car m_A07_car;
        public UI_A17_snake m_A17_snake;
        public UI_A17_zealot m_A17_zealot;
        public UI_A17_sphere m_A17_sphere;
        public UI_A30_hero m_A30_hero;
        public UI_A30_god m_A30_god;
        public UI_A30_8hands m_A30_8hands;
        public UI_0_DEF m_0_DEF;
        public UI_0_eatmonster m_0_eatmonster;
        public UI_0_fly m_0_fly;
        public UI_0_HP m_0_HP;
        public UI_0_stopcar m_0_stopcar;
        public UI_0_higher m_0_higher;
        public UI_0_testsnake m_0_testsnake;
        public const string URL = "ui://oky0ubd1kxdffr";

        public static UI_UIPanel_BossDebut CreateInstance()
            =>  (UI_UIPanel_BossDebut)UIPackage.CreateObject("UIPackage_Main", "UIPanel_BossDebut");

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // m_c1 exposes controller 0 so callers can switch the panel's pages; nothing here
            // changes it.
            m_c1 = GetControllerAt(0);
            m_boss_show_n = (UI_boss_show_n)GetChildAt(0);
            m_A07_slime = (UI_A07_slime)GetChildAt(1);
            m_A07_sm = (UI_A07_sm)GetChildAt(2);
            m_A07_car = (UI_A07_car)GetChildAt(3);
            m_A17_snake = (UI_A17_snake)GetChildAt(4);
            m_A17_zealot = (UI_A17_zealot)GetChildAt(5);
            m_A17_sphere = (UI_A17_sphere)GetChildAt(6);
            m_A30_hero = (UI_A30_hero)GetChildAt(7);
            m_A30_god = (UI_A30_god)GetChildAt(8);
            m_A30_8hands = (UI_A30_8hands)GetChildAt(9);
            m_0_DEF = (UI_0_DEF)GetChildAt(10);
            m_0_eatmonster = (UI_0_eatmonster)GetChildAt(11);
            m_0_fly = (UI_0_fly)GetChildAt(12);
            m_0_HP = (UI_0_HP)GetChildAt(13);
            m_0_stopcar = (UI_0_stopcar)GetChildAt(14);
            m_0_higher = (UI_0_higher)GetChildAt(15);
            m_0_testsnake = (UI_0_testsnake)GetChildAt(16);
        }
    }
}
