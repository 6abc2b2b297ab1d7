/*
 * Fills a supply card button from an item and lets its animations switch touch input on and off.
 * ConstructFromXML must run first. It caches the side and card-type controllers, the name field
 * and two transitions by index, then installs the hooks. FrontSide reads and sets the side
 * controller. UpdateUI copies the item's icon path, name and building setting onto the card.
 */
using DataSystem;
using FairyGUI;
using FairyGUI.Utils;

namespace UIPackage_Main
{
    public class UI_Item_Supply : GButton
    {
        public Controller m_c_side;
        public Controller m_Controller_CardType;
        public GTextField m_Label_Name;
        public Transition m_t1;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1xc8q6h";

        public static UI_Item_Supply CreateInstance()
        {
            return (UI_Item_Supply)UIPackage.CreateObject("UIPackage_Main", "Item_Supply");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // These controller and child indices follow the package's component layout, and
            // controller index 1 is not cached; a changed layout breaks these lookups or casts.
            m_c_side = GetControllerAt(0);
            m_Controller_CardType = GetControllerAt(2);
            m_Label_Name = (GTextField)GetChildAt(3);
            m_t1 = GetTransitionAt(0);
            m_t0 = GetTransitionAt(1);
            OnCreate();
        }

        private void OnCreate()
        {
            // Timeline hooks named TouchEnable and TouchDisable in either transition toggle
            // touchable, so the card ignores clicks during those parts of an animation.
            m_t0.SetHook("TouchEnable", () => touchable = true);
            m_t0.SetHook("TouchDisable", () => touchable = false);
            m_t1.SetHook("TouchEnable", () => touchable = true);
            m_t1.SetHook("TouchDisable", () => touchable = false);
        }

        public bool FrontSide
        {
            // Only page 0 counts as the front; every other page reads as the back.
            get { return m_c_side.selectedIndex == 0; }
            set { m_c_side.selectedIndex = value ? 0 : 1; }
        }

        public BuildingSetting BuildingSetting { get; private set; }

        public void UpdateUI(Item item)
        {
            // A null item leaves the icon, name and BuildingSetting unchanged.
            if (item == null)
            {
                return;
            }

            // The icon URL is prefix, main package name, "/" and SettingName, so the icon resource
            // must carry the item's setting name exactly.
            icon = UISystem.UIManager.URL_Prefix + UISystem.UIManager.PackageName_Main + "/" +
                   item.SettingName;
            m_Label_Name.text = item.SettingName;
            BuildingSetting = item.BuildingSetting;
        }
    }
}
