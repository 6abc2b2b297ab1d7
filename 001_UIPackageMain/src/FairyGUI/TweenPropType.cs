/*
 * Enumerates tweenable properties, from single axes and sizes to rotation, alpha and progress.
 */
namespace FairyGUI
{
	public enum TweenPropType
	{
		None,
		X,
		Y,
		Z,
		XY,
		Position,
		Width,
		Height,
		Size,
		ScaleX,
		ScaleY,
		Scale,
		Rotation,
		RotationX,
		RotationY,
		Alpha,
		Progress
	}
}
