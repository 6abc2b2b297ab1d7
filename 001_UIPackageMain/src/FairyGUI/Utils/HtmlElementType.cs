/*
 * Enumerates kinds of HTML element, with a separate marker for where a link ends.
 */
using System;

namespace FairyGUI.Utils
{
	public enum HtmlElementType
	{
		Text,
		Link,
		Image,
		Input,
		Select,
		Object,
		LinkEnd
	}
}
