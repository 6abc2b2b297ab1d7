/*
 * Extension helpers for FairyGUI: null-tolerant visibility and enable setters, world-to-UI
 * coordinate mapping, Chinese numeral spelling, package item lookup, and simulated or detected
 * clicks. The int and float numeral versions turn the number into digit text and pass it to the
 * string version.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace UISystem
{
    public static class FairyGUIEX
{
	public static void SetVisible(this GComponent gComponent, bool value)
	{
		if (gComponent != null)
		{
			gComponent.visible = value;
		}
	}

	public static void SetEnabled(this GComponent gComponent, bool value)
	{
		if (gComponent != null)
		{
			gComponent.enabled = value;
		}
	}
    /// <summary>
    /// 将Unity世界坐标转换为fairygui根组件下的本地坐标
    /// </summary>
    /// <param name="worldPos">Unity世界坐标</param>
    /// <returns> 目标2D相对坐标</returns>
    public static Vector2 WorldToUILocalPos(this Vector3 worldPos)
    {
        Vector2 temp = Camera.main.WorldToScreenPoint(worldPos);
        // Unity screen space starts at the bottom left, while FairyGUI global space starts at the
        // top left, so y is flipped before converting to root-local coordinates.
        temp.y = Screen.height - temp.y;
        return GRoot.inst.GlobalToLocal(temp);
    }
    public static string NumberToChinese(this string x)
	{
		string[] Dic = new string[]
		{
			"零",
			"一",
			"二",
			"三",
			"四",
			"五",
			"六",
			"七",
			"八",
			"九"
		};
		string[] Unit = new string[]
		{
			"",
			"十",
			"百",
			"千"
		};
		string[] DUnit = new string[]
		{
			"",
			"万",
			"亿",
			"万亿"
		};
		string rv = "";
		int currentIndex = 0;
		// Digits are split into four-digit groups from the right, and a shorter leading group
		// takes the remainder. For example, "12345" gives y = 1, p = 2 and groups "1" and "2345",
		// which yields 一万二千三百四十五.
		int y = x.Length % 4;
		int p = (y > 0) ? (x.Length / 4 + 1) : (x.Length / 4);
		for (int i = p; i > 0; i--)
		{
			int length = 4;
			if (i == p && y != 0) length = y;
			string z = x.Substring(currentIndex, length);
			for (int j = z.Length, k = 0; k < j; k++)
			{
				// Only digit characters are expected here; any other character makes
				// Convert.ToInt32 throw.
				int q = Convert.ToInt32(z.Substring(k, 1));
				if (q == 0)
				{
					if (Convert.ToInt32(x) == 0)
					{
						rv = Dic[0];
						return rv;
					}
					// A zero is written only if a nonzero digit follows within the group and rv
					// doesn't already end in 零, so "1005" becomes 一千零五.
					bool f = k < z.Length - 1 && Convert.ToInt32(z.Substring(k + 1, 1)) > 0;
					bool f2 = !rv.EndsWith(Dic[q]);
					if (f && f2) rv += Dic[q];
				}
				else
				{
					bool f3 = rv.EndsWith(Dic[0]) | rv.Length == 0;
					// A 1 in the tens place that starts the output or follows 零 drops its 一, so
					// "15" becomes 十五.
					bool f4 = q == 1 && f3 && k == j - 2;
					if (!f4) rv += Dic[q];
					rv += Unit[j - k - 1];
				}
			}
			currentIndex += length;
			// Lower groups that are all zero get no group unit, so no stray 万 is appended.
			if (i < p)
			{
				if (Convert.ToInt32(z) != 0) rv += DUnit[i -  1];
			}
			else
			{
				rv += DUnit[i - 1];
			}
		}
		return rv;
	}
	public static string NumberToChinese(this int x)
	{
		return x.ToString().NumberToChinese();
	}
	public static string NumberToChinese(this float x)
	{
		string s = x.ToString(System.Globalization.CultureInfo.InvariantCulture);
		int dot = s.IndexOf('.');
		if (dot < 0) return s.NumberToChinese();
		string rv = s.Substring(0, dot).NumberToChinese() + "点";
		// Each fractional digit is read out on its own, so 3.14 gives 三点一四.
		foreach (char c in s.Substring(dot + 1)) rv += (c - '0').NumberToChinese();
		return rv;
	}

	/// <summary>
	/// 检查资源是否存在
	/// </summary>
	public static bool IsResourceExist(string packageName, string resourceName)
	{
		if (packageName == null || resourceName == null) return false;
		var package = UIPackage.GetByName(packageName);
		if (package == null) return false;
		PackageItem packageItem = package.GetItemByName(resourceName);
		return packageItem != null;
	}

	public static void TranslateComponent(PackageItem item)
	{
	}
    /// <summary>
    /// 模拟点击FairyGUI.GButton类型组件
    /// </summary>
    /// <param name="takeEnableIntoConsideration">是否考虑按钮是否可用，默认考虑</param>
    /// <param name="hasDownEffect">是否有按下去的效果，默认有效果</param>
    public static void SimulateClick(this FairyGUI.GButton gButton, bool takeEnableIntoConsideration = true, bool hasDownEffect = true)
    {
        // If takeEnableIntoConsideration is false, a disabled button is still clicked.
        if (gButton != null && (!takeEnableIntoConsideration || gButton.enabled))
        {
            if (gButton != null)
            {
                gButton.FireClick(true);
                gButton.onClick.Call();
            }
        }
    }

    /// <summary>
    /// 判断按钮是否被点击或者rollOver 
    /// </summary>
    public static bool ClickOrRollOver(this GComponent gComponent)
    {
        if (gComponent == null) return false;
        GObject curTarget = GRoot.inst.touchTarget;
        // This is true when the current touch target is this component or any of its descendants.
        return gComponent == curTarget || gComponent.IsAncestorOf(curTarget);
    }
}
}
