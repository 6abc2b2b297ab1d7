/*
 * Popup with a title, three option buttons and a close button, offering a choice among three
 * actions. Show looks up the title and each button text in the UI language table, falling back to
 * the key itself. It stores one callback per button and adds the popup to GRoot. Clicking any of
 * the four buttons runs its stored callback, which may be null, and then removes the popup from
 * GRoot. Stored callbacks are only replaced by the next Show.
 */
namespace UIPackage_Main;

using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;
using DataSystem;
using UISystem;

public class UI_UIPanel_ConfirmPopup3Option : GLabel
{
    public GButton m_Button_Close;
    public GButton m_Button_1;
    public GButton m_Button_2;
    public GButton m_Button_3;
    public const string URL = "ui://oky0ubd1cfhb9p5";

    public static UI_UIPanel_ConfirmPopup3Option CreateInstance()
    {
        return (UI_UIPanel_ConfirmPopup3Option)UIPackage.CreateObject("UIPackage_Main", "UIPanel_ConfirmPopup3Option");
    }

    public UI_UIPanel_ConfirmPopup3Option()
    {
    }

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        // Here the close button is child 1 and the option buttons follow at 2 to 4. OnCreate needs
        // these set first to attach its handlers.
        m_Button_Close = (GButton)GetChildAt(1);
        m_Button_1 = (GButton)GetChildAt(2);
        m_Button_2 = (GButton)GetChildAt(3);
        m_Button_3 = (GButton)GetChildAt(4);

        OnCreate();
    }

    void OnCreate() {
        m_Button_1.onClick.Add(OnClickBtn1);
        m_Button_2.onClick.Add(OnClickBtn2);
        m_Button_3.onClick.Add(OnClickBtn3);
        m_Button_Close.onClick.Add(OnClickClose);
    }


    private System.Action? _action1;
    private System.Action? _action2;
    private System.Action? _action3;
    private System.Action? _closeAction;

    /// <summary>
    /// Removal comes after the callback, so a callback that calls Show on this same popup would see
    /// it removed again at once.
    /// </summary>
    void OnClickBtn1() {
        _action1?.Invoke();
        GRoot.inst.RemoveChild(this);
    }

    void OnClickBtn2() {
        _action2?.Invoke();
        GRoot.inst.RemoveChild(this);
    }

    void OnClickBtn3() {
        _action3?.Invoke();
        GRoot.inst.RemoveChild(this);
    }

    void OnClickClose() {
        _closeAction?.Invoke();
        GRoot.inst.RemoveChild(this);
    }


    public void Show(
        string panelTitleKey,
        string btnTitleKey1,
        string btnTitleKey2,
        string btnTitleKey3,
        System.Action? action1,
        System.Action? action2,
        System.Action? action3,
        System.Action? closeAction=null,
        bool closeBtnVisible=false)
    {

        TextSetting? textSetting_panelTitle = null;
        // A null LanguageSetting or a missing key leaves the TextSetting null, and the key itself
        // becomes the shown text.
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(panelTitleKey, out textSetting_panelTitle);

        TextSetting? textSetting_1 = null;
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(btnTitleKey1, out textSetting_1);

        TextSetting? textSetting_2 = null;
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(btnTitleKey2, out textSetting_2);

        TextSetting? textSetting_3 = null;
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(btnTitleKey3, out textSetting_3);


        this.title = textSetting_panelTitle?.ShowName ?? panelTitleKey;
        m_Button_1.title = textSetting_1?.ShowName ?? btnTitleKey1;
        m_Button_2.title= textSetting_2?.ShowName ?? btnTitleKey2;
        m_Button_3.title= textSetting_3?.ShowName ?? btnTitleKey3;

        _action1=action1;
        _action2=action2;
        _action3=action3;
        _closeAction=closeAction;

        // Hidden by default. Because closeAction also defaults to null, a visible close button
        // with no callback only dismisses the popup.
        m_Button_Close.visible=closeBtnVisible;

        GRoot.inst.AddChild(this);
    }

}
