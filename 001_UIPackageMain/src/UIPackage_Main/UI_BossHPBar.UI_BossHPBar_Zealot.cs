/*
 * Plays a die animation on an item in a list of HP bar items each time a monster dies, in the
 * order the monsters die. OnMonsterDie uses a running death count as the item index, so the first
 * death animates item 0, the second item 1, and so on. OnEnter shows the component, replays the
 * reset transition on every item and sets the count to zero. OnExit hides the component and also
 * sets the count to zero.
 */
using UnityEngine;
using DataSystem;
using Utility.DataSystem;
using Utility;
using FairyGUI;
using FairyGUI.Utils;
using UISystem;
using Fields;
using Utility.PoolSystem;
using EquipmentSystem;
using StatusSystem;
using UnityEngine.Events;
using Priority_Queue;
using MonsterSystem;

namespace UIPackage_Main
{
    public class UI_BossHPBar_Zealot : GProgressBar
    {
        public GList m_GList_HPBar_Zealot;
        public GTextField m_TextField_Name;
        public const string URL = "ui://oky0ubd1rogf9o0";
        
        public static UI_BossHPBar_Zealot CreateInstance()
        {
            return (UI_BossHPBar_Zealot)UIPackage.CreateObject("UIPackage_Main", "BossHPBar_Zealot");
        }
        
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
            m_GList_HPBar_Zealot = (GList)GetChildAt(0);
            m_TextField_Name = (GTextField)GetChildAt(1);
            OnCreate();
        }

        #region CustomCode

        private void OnCreate()
        {
        }

        private int diedMonsterCount;

        public void OnMonsterDie()
        {
            // Deaths while the component is hidden are not counted.
            if (visible)
            {
                var index = diedMonsterCount;
                // The count still grows when the index is past the last item, so deaths beyond the
                // end of the list play nothing.
                diedMonsterCount++;
                if (index >= 0 && index < m_GList_HPBar_Zealot.numItems)
                {
                    if (m_GList_HPBar_Zealot.GetChildAt(index) is UI_Item_HPBar_Zealot item_HPBar_Zealot)
                    {
                        item_HPBar_Zealot.m_Transition_Die.Play();
                    }
                }
            }
        }
        
        public void OnUpdate()
        {
        }
        
        public void OnEnter()
        {
            visible = true;
            foreach (GObject o in m_GList_HPBar_Zealot.GetChildren())
            {
                if (o is UI_Item_HPBar_Zealot child)
                {
                    child.m_Transition_Reset.Play();
                }
            }
            diedMonsterCount = 0;
        }

        public void OnExit()
        {
            visible = false;
            diedMonsterCount = 0;
        }

        #endregion
    }
}
