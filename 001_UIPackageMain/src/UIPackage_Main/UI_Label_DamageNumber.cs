/*
 * Shows floating damage numbers over monsters, using labels drawn from a shared pool. Show fills a
 * pooled label with the number, a type page, a size scaled by damage and a per-monster offset,
 * then adds it to the root and plays its transition. When the transition ends, the label returns
 * to the pool and leaves both the root and the live list. The static Update must be called each
 * frame to keep each live label over its monster, or over the acid point for acid numbers, while
 * the monster's UPRef is valid.
 */
using System.Collections.Generic;
using CombatSystem;
using FairyGUI;
using FairyGUI.Utils;
using MonsterSystem;
using UISystem;
using UnityEngine;

namespace UIPackage_Main
{
    public class UI_Label_DamageNumber : GLabel
    {
        public Controller m_c_type;
        public Transition m_t0;
        public const string URL = "ui://oky0ubd1il8f19";

        /// <summary>
        /// Holds labels whose transition has not ended yet; Update walks this list and OnAnimDone
        /// removes from it.
        /// </summary>
        private static List<UI_Label_DamageNumber> labelDamageNumberList = new();
        /// <summary>
        /// miniScale and maxScale are the bounds that CalScaleByDamage clamps to.
        /// </summary>
        private static float                       miniScale             = 0.2f;
        private static float                       maxScale              = 4;
        
        private static GObjectPool _pool;

        private              Monster  monster;
        private              DamageNumberType numberType;
        private              Vector3  damageNumberPosOffset;

        public static UI_Label_DamageNumber CreateInstance()
        {
            return (UI_Label_DamageNumber)UIPackage.CreateObject("UIPackage_Main", "Label_DamageNumber");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_c_type = GetControllerAt(0);
            m_t0 = GetTransitionAt(0);
        }
        
        private static GObjectPool Pool
        {
            // The pool is created on first use, parented to Main.Inst's transform.
            get { return _pool ?? (_pool = new GObjectPool(Main.Inst.transform)); }
        }

        public static UI_Label_DamageNumber Show(Monster monster, Vector2 pos, decimal number, DamageNumberType numberType)
        {
            var labelDamageNumber = Pool.GetObject(URL) as UI_Label_DamageNumber;
            labelDamageNumberList.Add(labelDamageNumber);

            labelDamageNumber.monster         = monster;
            labelDamageNumber.numberType      = numberType;
            labelDamageNumber.text            = number.ToString();
            // The enum value selects the controller page directly, so DamageNumberType's order
            // must match m_c_type's page order.
            labelDamageNumber.m_c_type.selectedIndex =  (int)numberType;
            // The offset is taken once per show and reused by Update, so the number keeps the same
            // offset while it follows the monster.
            labelDamageNumber.damageNumberPosOffset = monster.Refresh_DamageNumberPosOffset();
            GRoot.inst.AddChild(labelDamageNumber);
            
            // Position is set before the first frame so the label does not appear at a stale spot.
            labelDamageNumber.position        = (monster.transform.position + labelDamageNumber.damageNumberPosOffset).WorldToUILocalPos();
            labelDamageNumber.visible         = true;
            labelDamageNumber.scale           = Vector2.one * CalScaleByDamage(number);

            // OnAnimDone is the completion callback and the only path that returns a label to the
            // pool.
            labelDamageNumber.m_t0.Play(labelDamageNumber.OnAnimDone);

            return labelDamageNumber;
        }
        
        private void OnAnimDone()
        {
            Pool.ReturnObject(this);
            GRoot.inst.RemoveChild(this);
            labelDamageNumberList.Remove(this);
        }
        
        private static float CalScaleByDamage(decimal damage)
        {
            // For zero or negative damage the logarithm is skipped and scale 1 is used.
            if (damage <= 0)
            {
                return 1;
            }
            
            // This is a base-20 log: 20 gives 1, 400 gives 2 and 8000 gives 3.
            var log        = System.Math.Log((double)damage, 20);
            // The rate is 5 divided by the camera height, and heights within 0.1 of zero use 1.
            // For example, damage 400 at height 10 gives 2 × 0.5 = 1.
            var cameraRate = System.Math.Abs(Main.GameCamera.height) <= 0.1f ? 1 : 5 / Main.GameCamera.height;
            log *= cameraRate;
            
            if (double.IsNaN(log))
            {
                log = 1;
            }

            // Results are clamped to 0.2 to 4: damage 1 gives log 0, which becomes 0.2, and a huge
            // hit stays at 4.
            return Mathf.Clamp((float)log, miniScale, maxScale);
        }
        
        public static void Update()
        {
            foreach (var labelDamageNumber in labelDamageNumberList)
            {
                // Labels whose monster is null, has no UPRef or is invalid stay where they last
                // were until their animation ends.
                if (labelDamageNumber.monster != null && labelDamageNumber.monster.UPRef != null)
                {
                    if (labelDamageNumber.monster.UPRef.IsValid)
                    {
                        switch (labelDamageNumber.numberType)
                        {
                            case DamageNumberType.Normal:
                            case DamageNumberType.Crit:
                            case DamageNumberType.Sputter:
                            default:
                                labelDamageNumber.position = (labelDamageNumber.monster.transform.position + labelDamageNumber.damageNumberPosOffset).WorldToUILocalPos();
                                break;
                            // Acid numbers follow AcidNumberPos and ignore the stored offset.
                            case DamageNumberType.Acid:
                                labelDamageNumber.position = labelDamageNumber.monster.AcidNumberPos.WorldToUILocalPos();
                                break;
                        }
                    }
                }
            }
        }
    }
}
