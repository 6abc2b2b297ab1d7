/*
 * Fills a building detail panel from a building setting: localized name and description, plus
 * turret combat stats when the setting yields a turret. ConstructFromXML binds the fields to
 * children by fixed index in the package layout, and it must finish before SetBuilding runs
 * because SetBuilding writes to those fields. SetBuilding creates a temporary building from the
 * setting only to read its computed stat values, then despawns it.
 */
namespace UIPackage_Main;

using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;
using DataSystem;
using UISystem;
using BuildingSystem;
using Fields;

public class UI_UIPanel_Building_Upgrade : GComponent
{
    public Controller m_Controller_BuildingType;
    public GTextField m_Label_Desc;
    public GList m_List_EquipmentSlots;
    public GTextField m_Label_AttackRange;
    public GTextField m_Label_MaxTargets;
    public UI_UIPanel_ConfirmPopup m_Label_ConfirmPopup;
    public GButton m_Button_Close;
    public GTextField m_Label_Name;
    public GTextField m_Label_Id;
    public GTextField m_Label_Attack;
    public GTextField m_Label_AttackInterval;
    public GTextField m_Label_CritChance;
    public GTextField m_Label_CritDamage;
    public GGroup m_Up;
    public GButton m_Btn_Craft;
    public GButton m_Btn_Upgrade;
    public GButton m_Btn_Remove;
    public GList m_GList_Functions;
    public GGroup m_Down;
    public Transition m_t0;
    public Transition m_t1;
    public const string URL = "ui://oky0ubd1ok329o5";

    public static UI_UIPanel_Building_Upgrade CreateInstance()
    {
        return (UI_UIPanel_Building_Upgrade)UIPackage.CreateObject("UIPackage_Main", "UIPanel_Building_Upgrade");
    }

    public UI_UIPanel_Building_Upgrade()
    {
    }

    /// <summary>
    /// Child indices follow the order of children in the package layout. Indices not read here,
    /// such as 0, 1 and 14 to 17, get no field. Reordering children in the layout breaks these
    /// casts.
    /// </summary>
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        this.m_Controller_BuildingType = this.GetControllerAt(0);
        this.m_Label_Desc = (GTextField)this.GetChildAt(2);
        this.m_List_EquipmentSlots = (GList)this.GetChildAt(3);
        this.m_Label_AttackRange = (GTextField)this.GetChildAt(4);
        this.m_Label_MaxTargets = (GTextField)this.GetChildAt(5);
        this.m_Label_ConfirmPopup = (UI_UIPanel_ConfirmPopup)this.GetChildAt(6);
        this.m_Button_Close = (GButton)this.GetChildAt(7);
        this.m_Label_Name = (GTextField)this.GetChildAt(8);
        this.m_Label_Id = (GTextField)this.GetChildAt(9);
        this.m_Label_Attack = (GTextField)this.GetChildAt(10);
        this.m_Label_AttackInterval = (GTextField)this.GetChildAt(11);
        this.m_Label_CritChance = (GTextField)this.GetChildAt(12);
        this.m_Label_CritDamage = (GTextField)this.GetChildAt(13);
        this.m_Up = (GGroup)this.GetChildAt(18);
        this.m_Btn_Craft = (GButton)this.GetChildAt(19);
        this.m_Btn_Upgrade = (GButton)this.GetChildAt(20);
        this.m_Btn_Remove = (GButton)this.GetChildAt(21);
        this.m_GList_Functions = (GList)this.GetChildAt(22);
        this.m_Down = (GGroup)this.GetChildAt(23);
        this.m_t0 = this.GetTransitionAt(0);
        this.m_t1 = this.GetTransitionAt(1);
        this.OnCreate();
    }

    void OnCreate()
    {

    }


    /// <summary>
    /// Returns false and changes nothing when the setting is null. Otherwise it returns true,
    /// whether or not the setting produced a turret.
    /// </summary>
    public bool SetBuilding(BuildingSetting? buildingSetting)
    {
        if (buildingSetting is null) {
            return false;
        }

        // If LanguageSetting is null or has no entry for the setting name, textSetting stays null.
        // The labels then fall back to the raw name, with "_Description" appended for the
        // description.
        TextSetting? textSetting = null;
        Main.Game.LanguageSetting?.Texts_Building.TryGetValue(buildingSetting.SettingName, out textSetting);

        this.m_Label_Id.text = buildingSetting.SettingName;
        this.m_Label_Name.text= textSetting?.ShowName ?? buildingSetting.SettingName;
        this.m_Label_Desc.text= textSetting?.Description_Effect ?? buildingSetting.SettingName + "_Description";

        // These four are hidden on every call, and nothing in this class shows them again.
        this.m_Btn_Craft.visible = false;
        this.m_Btn_Upgrade.visible = false;
        this.m_Btn_Remove.visible = false;
        this.m_List_EquipmentSlots.visible = false;



        // The spawned building only serves to compute the stats below. Despawn runs right after,
        // turret or not.
        var building = Building.Spawn(buildingSetting);
        var turret = building.Component as Building_Turret;
        // For other component types the stat labels keep whatever they showed before. Each label
        // text carries a "value" template variable that SetVar fills and FlushVars applies.
        if (turret != null) {
            // N0 rounds to a whole number with group separators, so 1234.6 shows as 1,235 in an
            // English culture. P0 on the next line multiplies by 100, so a crit chance of 0.25
            // shows as 25 percent.
            m_Label_Attack.SetVar("value", turret.Context.GetValue(Fields.F_Turret.AttackDamage, Utility.DataSystem.FieldComponents.All).ToString("N0")).FlushVars();
            m_Label_CritChance.SetVar("value", turret.Context.GetValue(Fields.F_Turret.CritChance, Utility.DataSystem.FieldComponents.All).ToString("P0")).FlushVars();
            // 1 is added to the stored multiplier before percent formatting, so 0.5 becomes 1.5
            // and shows as 150 percent.
            m_Label_CritDamage.SetVar("value", (turret.Context.GetValue(Fields.F_Turret.CritDamageMulti, Utility.DataSystem.FieldComponents.All).AsFloat() + 1f).ToString("P0")).FlushVars();
            m_Label_AttackRange.SetVar("value",turret.Context.GetValue(Fields.F_Turret.AttackRange, Utility.DataSystem.FieldComponents.All).ToString("N0")).FlushVars();
            m_Label_MaxTargets.SetVar("value",turret.Context.GetValue(Fields.F_Turret.AttackMaxTargets, Utility.DataSystem.FieldComponents.All).ToString("N0")).FlushVars();
            // Formatted with up to two decimals: 1.5 shows as 1.5, 2.0 as 2 and 0.333 as 0.33.
            m_Label_AttackInterval.SetVar("value",turret.Context.GetAttackInterval().ToString("0.##")).FlushVars();
        }
        building.Despawn();




        return true;
    }
}
