using System;

public static class UtilitiesString
{
	/// <summary>
	/// Uppercases only the first character; a one-character string is uppercased whole, and null
	/// returns null.
	/// </summary>
	public static string Capitalize (this string inString)
	{
		if (inString == null)
		{
			return null;
 		}

		if (inString.Length > 1)
		{
			return Char.ToUpper(inString[0]) + inString.Substring(1);
		}

		return inString.ToUpper();
	}
}
