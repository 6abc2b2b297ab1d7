/*
 * Lists the kinds of action a transition can hold, and declares TransitionHook, a callback
 * delegate that takes no arguments and returns nothing.
 */
using FairyGUI.Utils;
using UnityEngine;
using UnityEngine.Playables;
using Utility;

namespace FairyGUI
{
	/// <summary>
	/// Transition action type.
	/// </summary>
	public enum TransitionActionType
	{
		XY,
		Size,
		Scale,
		Pivot,
		Alpha,
		Rotation,
		Color,
		Animation,
		Visible,
		Sound,
		Transition,
		Shake,
		ColorFilter,
		Skew,
		Text,
		Icon,
		Unknown
	}

	public delegate void TransitionHook();

}
