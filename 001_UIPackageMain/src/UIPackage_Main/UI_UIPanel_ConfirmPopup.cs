/*
 * Confirmation popup with a title and yes, no and close buttons. Show looks up each text key in
 * the UI language table, falling back to the key itself, stores the three callbacks and adds the
 * popup to GRoot. Clicking any button runs its stored callback and then removes the popup from
 * GRoot. Hide removes it without running any callback.
 */
namespace UIPackage_Main;

using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;
using DataSystem;
using UISystem;

public class UI_UIPanel_ConfirmPopup : GLabel
{
    public GButton m_Button_Yes;
    public GButton m_Button_No;
    public GButton m_Button_Close;
    public const string URL = "ui://oky0ubd1ckkq3f";

    public static UI_UIPanel_ConfirmPopup CreateInstance() {
        return (UI_UIPanel_ConfirmPopup)UIPackage.CreateObject("UIPackage_Main", "UIPanel_ConfirmPopup");
    }

    public UI_UIPanel_ConfirmPopup()
    {
    }

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        // Children 1, 2 and 4 are the buttons. OnCreate must run after these assignments because
        // it attaches click handlers to them.
        m_Button_Yes = (GButton)GetChildAt(1);
        m_Button_No = (GButton)GetChildAt(2);
        m_Button_Close = (GButton)GetChildAt(4);

        OnCreate();
    }


    void OnCreate() {
        m_Button_Yes.onClick.Add(OnClickYes);
        m_Button_No.onClick.Add(OnClickNo);
        m_Button_Close.onClick.Add(OnClickClose);
    }

    private System.Action? _yesAction;
    private System.Action? _noAction;
    private System.Action? _closeAction;


    /// <summary>
    /// The callback runs before removal, so a callback that shows this same instance again would
    /// have it removed right after. Callbacks stay stored until the next Show replaces them.
    /// </summary>
    void OnClickYes() {
        _yesAction?.Invoke();
        GRoot.inst.RemoveChild(this);
    }

    void OnClickNo() {
        _noAction?.Invoke();
        GRoot.inst.RemoveChild(this);
    }

    void OnClickClose() {
        _closeAction?.Invoke();
        GRoot.inst.RemoveChild(this);
    }



    public void Show(
        string panelTitleKey,
        string yesBtnTitleKey,
        string noBtnTitleKey,
        System.Action? yesAction,
        System.Action? noAction,
        System.Action? closeAction=null,
        bool closeBtnVisible=false)
    {

        TextSetting? textSetting_panelTitle = null;
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(panelTitleKey, out textSetting_panelTitle);

        TextSetting? textSetting_YesBtn = null;
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(yesBtnTitleKey, out textSetting_YesBtn);

        TextSetting? textSetting_NoBtn = null;
        Main.Game.LanguageSetting?.Texts_UI.TryGetValue(noBtnTitleKey, out textSetting_NoBtn);


        // A null LanguageSetting or a missing key leaves the TextSetting null, and the key itself
        // is shown.
        this.title = textSetting_panelTitle?.ShowName ?? panelTitleKey;
        m_Button_Yes.title = textSetting_YesBtn?.ShowName ?? yesBtnTitleKey;
        m_Button_No.title= textSetting_NoBtn?.ShowName ?? noBtnTitleKey;

        _yesAction=yesAction;
        _noAction=noAction;
        _closeAction=closeAction;

        // The close button is hidden unless asked for, and closeAction defaults to null.
        m_Button_Close.visible=closeBtnVisible;


        GRoot.inst.AddChild(this);
    }

    public void Hide() {
        GRoot.inst.RemoveChild(this);
    }

    /// <summary>
    /// Sets the title as given, without the language lookup that Show does.
    /// </summary>
    public void Update(string panelTitle) {
        title = panelTitle;
    }
}
