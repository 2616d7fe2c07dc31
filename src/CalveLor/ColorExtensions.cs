/*
 * Returns a copy of a color with only alpha replaced.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalveLor
{
	public static class ColorExtensions 
	{
		public static Color WithAlpha(this Color c, float a)
		{
			return new Color(c.r, c.g, c.b, a);
		}
	}
}
