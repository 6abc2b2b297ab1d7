namespace FairyGUI
{
	/// <summary>
	/// Vertical alignment types
	/// </summary>
	public enum VertAlignType
	{
		/// <summary>
		/// Top is zero, so an unset alignment reads as top.
		/// </summary>
		Top,
		Middle,
		Bottom
	}
}
