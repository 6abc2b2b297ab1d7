/*
 * Declares UILoadCallback, a callback delegate taking no arguments and returning nothing.
 */
namespace FairyGUI
{
	public delegate void UILoadCallback();
}
