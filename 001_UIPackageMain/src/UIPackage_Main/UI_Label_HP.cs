/*
 * Shows a monster HP bar, added to the root when built, that follows the monster's head. Update
 * must be called with the monster each frame. For a living monster it sets visibility from the
 * setting, value and max from HP, and position from HeadBarPos through the main camera; a dead
 * monster hides the bar.
 */
using FairyGUI;
using FairyGUI.Utils;
using MonsterSystem;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{ 
    public class UI_Label_HP : GProgressBar
    {
        public GGraph m_bg;
        public const string URL = "ui://oky0ubd1lq24z";

        public static UI_Label_HP CreateInstance()
        {
            return (UI_Label_HP)UIPackage.CreateObject("UIPackage_Main", "Label_HP");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_bg = (GGraph)GetChildAt(0);
            OnCreate();
        }
        
        private void OnCreate()
        {
            GRoot.inst.AddChild(this);
        }

        public void Update(Monster monster)
        {
            if (monster.Alive)
            {
                visible = monster.Setting.HeadHPBar_visible;
                // HP and max are decimals, so they are cast to double for the progress bar.
                value   = (double)monster.HP;
                max     = (double)monster.HP_Max;

                var pos = Camera.main.WorldToScreenPoint(monster.HeadBarPos);
                // The screen y is flipped into FairyGUI's top-down space, as in the building head
                // bar.
                pos.y      = Screen.height - pos.y;
                GRoot.inst.GlobalToLocal(pos);
                this.position = GRoot.inst.GlobalToLocal(pos);
            }
            else
            {
                visible = false;
            }
            
        }
    }
}
