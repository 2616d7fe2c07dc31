using System;
using UnityEngine;
using UnityObject = UnityEngine.Object;

public static class UtilitiesColor
{
	/// <summary>
	/// Scales each channel by 255 and truncates, so 0.5 gives 127, which is "7f". Alpha and the '#'
	/// prefix are left out.
	/// </summary>
	public static string ColorToRGBHex(Color color)
	{
		var r = ((int) (color.r * 255)).ToString("x2");
		var g = ((int) (color.g * 255)).ToString("x2");
		var b = ((int) (color.b * 255)).ToString("x2");

		return r + g + b;
	}
}
