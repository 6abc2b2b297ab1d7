/*
 * Draws a boss health bar split into stacked layers, each a slice of the maximum HP, with an "×N"
 * counter showing how many layers remain. Init cuts the maximum into layer sizes. SetValue finds
 * the layer and remainder for a new HP, moves the top image there at once, and tweens the bottom
 * and light images from the old HP to the new one over half a second. SetIndex and UpdateTopHpBar
 * recolor the images whenever the shown layer changes, cycling through five colors. OnUpdate runs
 * each frame: it latches onto the first monster of a single-monster level, initializes once, then
 * feeds HP in until OnExit clears the latch.
 */
using FairyGUI;
using FairyGUI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utility;
using UIPackage_Main;
using Fields;

namespace UIPackage_Main
{
	public class UI_BossHPBar : GProgressBar
	{
		public Controller m_Controller_TopColor;
		public Controller m_Controller_Type;
		public GImage m_ImageNext;
		public GImage m_ImageBottom;
		public GImage m_ImageLight;
		public GImage m_ImageTop;
		public GTextField m_TextField_Count;
		public GTextField m_TextField_Name;
		public const string URL = "ui://oky0ubd1lv1t7";

		/// <summary>
		/// These are aliases of the m_ images and text field, set in OnCreate, and the rest of the
		/// class works through them.
		/// </summary>
		public GImage imageTop;
		public GImage imageLight;
		public GImage imageBottom;
		public GImage imageNext;
		public GTextField textCount;

		/// <summary>
		/// This is the HP the bottom and light images currently show. The running tween writes it
		/// on every step, so the next SetValue starts from the animated value, not the last target.
		/// </summary>
		private decimal _nowValue;

		//HPBar总数
		private List<decimal> _maxHpList = new List<decimal>();
		//等级
		private int _index = int.MaxValue;
		/// <summary>
		/// _currentIndex and _currentValue hold the target layer and the HP left inside it, and
		/// they drive the top image. _index is the layer the animated images show, and it starts at
		/// int.MaxValue. That start never equals a list index, so UpdateTopHpBar cannot read the
		/// empty list before Init.
		/// </summary>
		private int _currentIndex;
		private decimal _currentValue;
		/// <summary>
		/// This amount is taken off each red, green and blue byte of a top color to make the darker
		/// bottom shade.
		/// </summary>
		private int _colorOffset = 40;

		/// <summary>
		/// These five top colors are picked by layer index modulo 5.
		/// </summary>
		private Color32[] _topColors = new Color32[]
		{
		new Color32(0xA6, 0x26, 0x1F, 0xFF),
		new Color32(0x85, 0x27, 0x71, 0xFF),
		new Color32(0x19, 0x73, 0x87, 0xFF),
		new Color32(0xC5, 0x76, 0x00, 0xFF),
		new Color32(0x5E, 0x9C, 0x14, 0xFF)
		};

		private enum Type
		{
			Top=0,
			Bottom=1,
		}
		private MonsterSystem.Monster bossOrElite;
		/// <summary>
		/// This is set once FindBossOrElite has called Init, and OnUpdate feeds HP only after that.
		/// </summary>
		private bool isHPBarInit;

		public static UI_BossHPBar CreateInstance()
		{
			return (UI_BossHPBar)UIPackage.CreateObject("UIPackage_Main", "BossHPBar");
		}

		/// <summary>
		/// Children are bound by their position in the package component, so that child order must
		/// match these indices. OnCreate runs last because it reads the bound fields.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			this.m_Controller_TopColor = this.GetControllerAt(0);
			this.m_Controller_Type = this.GetControllerAt(1);
			this.m_ImageNext = (GImage)this.GetChildAt(1);
			this.m_ImageBottom = (GImage)this.GetChildAt(2);
			this.m_ImageLight = (GImage)this.GetChildAt(3);
			this.m_ImageTop = (GImage)this.GetChildAt(4);
			this.m_TextField_Count = (GTextField)this.GetChildAt(5);
			this.m_TextField_Name = (GTextField)this.GetChildAt(6);
			this.OnCreate();
		}

		private void OnCreate()
		{
			this.imageTop = this.m_ImageTop;
			this.imageLight = this.m_ImageLight;
			this.imageBottom = this.m_ImageBottom;
			this.imageNext = this.m_ImageNext;
			this.textCount = this.m_TextField_Count;
			// The light image starts fully transparent, and UpdateHpBar keeps its fill equal to
			// the bottom image's fill.
			this.imageLight.alpha = 0;
		}

		/// <summary>
		/// Each layer takes ceiling(maxValue / count), and the last layer takes what is left. For
		/// example, 1000 over 3 layers gives [334, 334, 332], and the remainder at index 2 is the
		/// layer that empties first. count must be at least 1, because zero divides by zero and
		/// leaves no layer to index.
		/// </summary>
		public void Init(decimal maxValue, int count)
		{
			this._nowValue = maxValue;
            this._maxHpList.Clear();
			var averageValue = Math.Ceiling(maxValue / count);
			var tmpValue = maxValue;
            for (int i = 0; i < count; i++)
			{
                this._maxHpList.Add(tmpValue > averageValue ? averageValue : tmpValue);
				tmpValue -= averageValue;
            }
			this._currentIndex = count-1;
			this._currentValue = this._maxHpList[this._currentIndex];
            this.SetIndex(count-1);
		}

		/// <summary>
		/// The layer is found by subtracting layer sizes from index 0 upward. With [334, 334, 332],
		/// an HP of 700 leaves 32 in layer 2. An HP above the total keeps the previous layer and
		/// value.
		/// </summary>
		public void SetValue(decimal nowValue)
		{
			var oldValue = this._nowValue;
			var tmpValue = nowValue;
			for (int i = 0; i < this._maxHpList.Count; i++)
			{
				if (tmpValue > this._maxHpList[i])
				{
					tmpValue -= this._maxHpList[i];
				}
				else
				{
					this._currentIndex = i;
					this._currentValue = tmpValue;
					break;
				}

			}
			// The top image jumps to the target now, while the tween below drains the bottom and
			// light images after it.
			this.UpdateTopHpBar();

			// Each call starts a new 0.5 second float tween from the HP currently shown. Every
			// step repeats the layer search on the tweened value and passes the layer and its
			// remainder to UpdateHpBar.
			GTween.To((float)oldValue, (float)nowValue, 0.5f).OnUpdate(
				delegate(GTweener tweener)
				{
					this._nowValue = (decimal)tweener.value.x;
					var hp = (decimal)tweener.value.x;
					for (int i = 0; i < this._maxHpList.Count; i++)
					{
						if (hp > this._maxHpList[i])
						{
							hp -= this._maxHpList[i];
						}
						else
						{
							this.UpdateHpBar(i,(float)hp);
							break;
						}

					}

					return;
				}
            );
		}

		/// <summary>
		/// Fill is the share of the layer still left, so 166 of 332 gives 0.5. SetIndex runs only
		/// when the tween crosses into another layer.
		/// </summary>
		private void UpdateHpBar(int index, float value)
		{
			var newAmount = value / (float)this._maxHpList[index];
			this.imageBottom.fillAmount = newAmount;
            this.imageLight.fillAmount = newAmount;
			if (this._index != index)
			{
				this.SetIndex(index);
			}
		}

		/// <summary>
		/// This recolors the shown layer and puts the next lower layer's top color, at full fill,
		/// behind it. Layer 0 has nothing behind it. The counter shows value + 1, so layer 2 reads
		/// ×3.
		/// </summary>
		private void SetIndex(int value)
		{
			this._index = value;
			this.UpdateTopHpBar();
            this.imageBottom.color = GetColorByIndex(this._index, Type.Bottom);
			if (this._index > 0)
			{
				this.imageNext.color = GetColorByIndex(this._index-1, Type.Top);
				this.imageNext.fillAmount = 1;
            }
			else
			{

                this.imageNext.fillAmount = 0;
            }
			this.textCount.text = "×" + (this._index + 1);
		}

		/// <summary>
		/// The top image shows the target fill only while the animated layer equals the target
		/// layer, and stays empty while the tween is still on a higher layer. A zero-sized layer
		/// gives a fill of zero.
		/// </summary>
		private void UpdateTopHpBar()
		{
			if (this._index == this._currentIndex)
			{
				this.imageTop.fillAmount = this._maxHpList[this._currentIndex] == 0 ? 0 : (float)(this._currentValue / this._maxHpList[this._currentIndex]);
				this.imageTop.color = GetColorByIndex(this._index, Type.Top);
            }
			else
			{
                this.imageTop.fillAmount = 0;
            }
            this.imageBottom.color = GetColorByIndex(this._index, Type.Bottom);
        }

		/// <summary>
		/// The layer wraps into the five colors, so layer 7 uses entry 2. Bottom darkens each
		/// channel of that entry by _colorOffset and makes it opaque.
		/// </summary>
		private Color GetColorByIndex(int index ,Type type)
		{
			var index2 = index%5;
			switch (type)
			{
				case Type.Top:
					return _topColors[index2];
				case Type.Bottom:
					return new Color((_topColors[index2].r - _colorOffset)/255f, (_topColors[index2].g - _colorOffset) / 255f, (_topColors[index2].b - _colorOffset) / 255f,1);
                default:
					return Color.white;
			}
		}

		/// <summary>
		/// This is the summed HP of living monsters, or 100 when the game, battle or living list is
		/// missing.
		/// </summary>
		private decimal totalHP
		{
			get { return Main.Game?.Battle?.Monsters_Living?.Sum(upRefMonster => upRefMonster.Component.HP) ?? 100; }
        }
		private decimal totalCount
		{
			get { return Main.Game?.Battle?.Monsters_Living?.Count() ?? 100; }
        }
		/// <summary>
		/// This acts only for single-monster levels with a Normal or Slime bar. It latches onto the
		/// first battle monster and shows its localized name, or its setting name when the text
		/// table has no entry. It then calls Init with the monster's maximum HP and configured
		/// layer count, and after that it does nothing until OnExit clears the monster.
		/// </summary>
		private void FindBossOrElite()
		{
			if (Main.Game.Data.LevelSetting.MonsterType == DataSystem.LevelSetting.MonsterTyps.Single)
			{
				if (Main.Game.Data.LevelSetting.MonsterSetting.MonsterHpBarType == DataSystem.MonsterSetting.MonsterHPBarTypes.Normal
					|| Main.Game.Data.LevelSetting.MonsterSetting.MonsterHpBarType == DataSystem.MonsterSetting.MonsterHPBarTypes.Slime)
				{
					if (this.bossOrElite == null)
					{
						bossOrElite = Main.Game.Battle.Monsters?.FirstOrDefault();
						if (this.bossOrElite != null)
						{
							var textSetting = null as DataSystem.TextSetting;
							Main.Game.LanguageSetting?.Texts_Monster.TryGetValue(this.bossOrElite.Setting.SettingName, out textSetting);
							this.m_TextField_Name.text = textSetting?.ShowName ?? this.bossOrElite.Setting.SettingName;
							var HPBarTotalCount = this.bossOrElite.Context.GetValue(Fields.F_Monster.Monster_HPBarTotalCount).AsInt(0);

							this.Init(this.bossOrElite.HP_Max, HPBarTotalCount);
							this.isHPBarInit = true;
						}

					}
				}
			}
        }

		public void OnUpdate()
		{
			this.FindBossOrElite();
            if (this.isHPBarInit)
			{
				// Normal follows the latched monster's own HP. Slime feeds the living monsters'
				// total HP into layers sized from the latched monster's maximum. Other bar types
				// do nothing.
				switch (Main.Game.Data.LevelSetting.MonsterSetting.MonsterHpBarType)
				{
					case DataSystem.MonsterSetting.MonsterHPBarTypes.Normal:
						if (!this.bossOrElite)
						{
							return;
						}
						this.SetValue(this.bossOrElite.HP);
						break;
					case DataSystem.MonsterSetting.MonsterHPBarTypes.Slime:
						this.SetValue(this.totalHP);
						break;

                }


            }
        }

		/// <summary>
		/// Clearing the latch makes the next OnUpdate find a monster and call Init again.
		/// </summary>
		public void OnExit()
		{
			this.visible = false;
			this.isHPBarInit = false;
			this.bossOrElite = null;
		}
		public void OnEnter()
		{
			this.visible = true;

        }
    }
}
