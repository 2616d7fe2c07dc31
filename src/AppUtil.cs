using UnityEngine;

/// <summary>
/// App-wide helpers: number formatting for labels, opening URLs and scheduling local notifications
/// on the device.
/// </summary>
public static class AppUtil
{
	private static readonly string[] kLargeNumberSuffixes = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp" };

	/// <summary>
	/// Shortens a number with a thousands suffix, e.g. 1234567 gives "1.2M" with one decimal, or
	/// "1M" without decimals. Trailing zeros are dropped.
	/// </summary>
	public static string FormatLargeNumberAsString(this double inValue, bool inShowDecimal = true, int inDecimals = 1)
	{
		int suffix = 0;
		while (System.Math.Abs(inValue) >= 1000.0 && suffix < kLargeNumberSuffixes.Length - 1)
		{
			inValue /= 1000.0;
			suffix++;
		}

		string number = inShowDecimal
			? inValue.ToString("0." + new string('#', inDecimals), System.Globalization.CultureInfo.InvariantCulture)
			: System.Math.Floor(inValue).ToString("0", System.Globalization.CultureInfo.InvariantCulture);
		return number + kLargeNumberSuffixes[suffix];
	}

	public static string FormatLargeNumberAsString(this float inValue)
	{
		return FormatLargeNumberAsString((double)inValue);
	}

	/// <summary>
	/// The same text as characters, for TMP's SetCharArray.
	/// </summary>
	public static char[] FormatLargeNumberNoAlloc(this double inValue, bool inShowDecimal = true, int inDecimals = 1)
	{
		return FormatLargeNumberAsString(inValue, inShowDecimal, inDecimals).ToCharArray();
	}

	public static char[] FormatLargeNumberNoAlloc(this float inValue)
	{
		return FormatLargeNumberNoAlloc((double)inValue);
	}

	public static void OpenURL(string inUrl, string inTarget)
	{
		Application.OpenURL(inUrl);
	}

	/// <summary>
	/// Schedules a local notification on the device, inDelaySeconds from now; a notification with the
	/// same id replaces the earlier one.
	/// </summary>
	public static void scheduleNotification(string inId, long inDelaySeconds, string inTitle, string inMessage)
	{
		using (AndroidJavaClass notifications = new AndroidJavaClass("com.castaway.LocalNotifications"))
		{
			notifications.CallStatic("schedule", inId, inDelaySeconds, inTitle, inMessage);
		}
	}
}
