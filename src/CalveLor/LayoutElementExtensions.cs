/*
 * Copies, restores and scales the six size settings of a UI LayoutElement; GetValues snapshots
 * them into a struct that SetValues writes back, so values changed by Scale can be restored
 * exactly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalveLor
{
	public struct LayoutElementValues
	{
		public float minWidth, minHeight, preferredWidth, preferredHeight, flexibleWidth, flexibleHeight;

		public LayoutElementValues(LayoutElement e)
		{
			this.minWidth = e.minWidth;
			this.minHeight = e.minHeight;
			this.preferredWidth = e.preferredWidth;
			this.preferredHeight = e.preferredHeight;
			this.flexibleWidth = e.flexibleWidth;
			this.flexibleHeight = e.flexibleHeight;
		}
	}

	public static class LayoutElementExtensions
	{
		/// <summary>
		/// Flexible weights scale too, so a scale of 2 turns flexibleWidth 1 into 2; a scale of 0
		/// zeroes all six, which scaling again cannot undo.
		/// </summary>
		public static void Scale(this LayoutElement e, float scale)
		{
			e.minWidth *= scale;
			e.minHeight *= scale;
			e.preferredWidth *= scale;
			e.preferredHeight *= scale;
			e.flexibleWidth *= scale;
			e.flexibleHeight *= scale;
		}

		public static LayoutElementValues GetValues(this LayoutElement e)
		{
			return new LayoutElementValues(e);
		}

		public static void SetValues(this LayoutElement e, LayoutElementValues values)
		{
			e.minWidth = values.minWidth;
			e.minHeight = values.minHeight;
			e.preferredWidth = values.preferredWidth;
			e.preferredHeight = values.preferredHeight;
			e.flexibleWidth = values.flexibleWidth;
			e.flexibleHeight = values.flexibleHeight;
		}
	}
}
