/*
 * Binds a supply information panel: six progress bars, six weight text fields and a list, each
 * taken from a fixed child index of the package layout. No data is written in this class; the
 * public fields are filled by other code.
 */
using FairyGUI;
using Fields;


namespace UIPackage_Main
{
    public class UI_UIPanel_SupplyInfo : GComponent
    {
        public UI_ProgressBar_SupplyInfo m_ProgressBar_SupplyInfo1;
        public UI_ProgressBar_SupplyInfo m_ProgressBar_SupplyInfo2;
        public UI_ProgressBar_SupplyInfo m_ProgressBar_SupplyInfo3;
        public UI_ProgressBar_SupplyInfo m_ProgressBar_SupplyInfo4;
        public UI_ProgressBar_SupplyInfo m_ProgressBar_SupplyInfo5;
        public UI_ProgressBar_SupplyInfo m_ProgressBar_SupplyInfo6;
        public GTextField m_TextField_Weight1;
        public GTextField m_TextField_Weight2;
        public GTextField m_TextField_Weight3;
        public GTextField m_TextField_Weight4;
        public GTextField m_TextField_Weight5;
        public GTextField m_TextField_Weight6;
        public GList m_list;
        public const string URL = "ui://oky0ubd1ijcs6o";

        public static UI_UIPanel_SupplyInfo CreateInstance()
        {
            return (UI_UIPanel_SupplyInfo)UIPackage.CreateObject("UIPackage_Main", "UIPanel_SupplyInfo");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Child 0 is not bound; the bars take indices 1 to 6 in order, so bar N is child N.
            m_ProgressBar_SupplyInfo1 = (UI_ProgressBar_SupplyInfo)GetChildAt(1);
            m_ProgressBar_SupplyInfo2 = (UI_ProgressBar_SupplyInfo)GetChildAt(2);
            m_ProgressBar_SupplyInfo3 = (UI_ProgressBar_SupplyInfo)GetChildAt(3);
            m_ProgressBar_SupplyInfo4 = (UI_ProgressBar_SupplyInfo)GetChildAt(4);
            m_ProgressBar_SupplyInfo5 = (UI_ProgressBar_SupplyInfo)GetChildAt(5);
            m_ProgressBar_SupplyInfo6 = (UI_ProgressBar_SupplyInfo)GetChildAt(6);
            // Weight field N is child N plus 6, e.g. field 1 is child 7 and field 6 is child 12.
            m_TextField_Weight1 = (GTextField)GetChildAt(7);
            m_TextField_Weight2 = (GTextField)GetChildAt(8);
            m_TextField_Weight3 = (GTextField)GetChildAt(9);
            m_TextField_Weight4 = (GTextField)GetChildAt(10);
            m_TextField_Weight5 = (GTextField)GetChildAt(11);
            m_TextField_Weight6 = (GTextField)GetChildAt(12);
            // The list is the last bound child at index 13; every cast here throws during
            // construction if the layout order changes.
            m_list = (GList)GetChildAt(13);
        }
    }
}
