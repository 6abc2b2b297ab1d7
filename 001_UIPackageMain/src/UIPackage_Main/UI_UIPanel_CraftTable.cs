/*
 * Lists every building craft recipe. UpdateUI sets the list item count to the number of
 * BuildingCraftSetting entries. The list then calls Renderer_CraftRecipe for each index, which
 * hands that recipe to the item and refreshes it.
 */
namespace UIPackage_Main;


using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;
using DataSystem;
using UISystem;

using Utility.DataSystem;

public class UI_UIPanel_CraftTable : GComponent
{
    public GList m_list;
    public const string URL = "ui://oky0ubd1lq2415";
    public static UI_UIPanel_CraftTable CreateInstance()
    {
        return (UI_UIPanel_CraftTable)UIPackage.CreateObject("UIPackage_Main", "UIPanel_CraftTable");
    }

    public UI_UIPanel_CraftTable()
    {
    }

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        m_list = (GList)GetChildAt(1);


        OnCreate();
    }

    void OnCreate()
    {
        m_list.itemRenderer = Renderer_CraftRecipe;
    }

    /// <summary>
    /// List index i maps to index i of the settings list, so the two must keep the same order and
    /// count. Each item must be a UI_CraftRecipe.
    /// </summary>
    void Renderer_CraftRecipe(int index, GObject obj)
    {
        var item = obj as UI_CraftRecipe;

        var settings = SettingCenter.GetSettings<BuildingCraftSetting>();
        item.BuildingCraftSetting = settings[index];
        item.UpdateUI();
    }

    public void UpdateUI()
    {
        m_list.numItems = SettingCenter.GetSettings<BuildingCraftSetting>().Count;
    }
}
