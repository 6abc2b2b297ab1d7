/*
 * Enumerates the kinds of tag an XML token can be.
 */
using System;

namespace FairyGUI.Utils
{
	public enum XMLTagType
	{
		Start,
		End,
		Void,
		CDATA,
		Comment,
		Instruction
	}
}
