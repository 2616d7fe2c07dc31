using UnityEngine;

public static class UtilitiesMath
{
	/// <summary>
	/// An out-of-range value jumps to the opposite bound: Wrap(11, 0, 10) returns 0.
	/// </summary>
	public static int Wrap(int inValue, int inMin, int inMax)
	{
		if (inValue > inMax)
		{
			inValue = inMin;
		}
		if (inValue < inMin)
		{
			inValue = inMax;
		}
		return inValue;
	}
}
