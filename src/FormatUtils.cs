/*
 * Turns a count of seconds into display text in four styles: clock digits, a comma list of every
 * non-zero unit, a space-separated list capped at a number of units, and a single largest unit.
 * Each method peels off whole days, hours and minutes by floor division and carries the remainder
 * to the next unit. No state is shared between the methods. Negative input returns a fixed zero
 * string.
 */
using System;

public class FormatUtils
{
	/// <summary>
	/// Hours are not wrapped at 24 and are dropped when zero: 3725 gives "01:02:05", 125 gives
	/// "02:05" and 90000 gives "25:00:00".
	/// </summary>
	public static string TimeDigital(long time)
	{
		double timeInSeconds = time;

		int HOUR_IN_SECONDS = 60 * 60;
		double hours = Math.Floor(timeInSeconds / HOUR_IN_SECONDS);
		timeInSeconds = timeInSeconds % HOUR_IN_SECONDS;

		int MINUTE_IN_SECONDS = 60;
		double minutes = Math.Floor(timeInSeconds / MINUTE_IN_SECONDS);
		timeInSeconds = timeInSeconds % MINUTE_IN_SECONDS;

		// A single digit gets a leading zero, so each field is at least two characters wide.
		string hourDigits = hours < 10 ? ("0" + hours) : ("" + hours);
		string minuteDigits = minutes < 10 ? ("0" + minutes) : ("" + minutes);
		string secondDigits = timeInSeconds < 10 ? ("0" + timeInSeconds) : ("" + timeInSeconds);

		if (time < 0)
		{
			return "00:00";
		}

		if (hours > 0)
		{
			return hourDigits + ":" + minuteDigits + ":" + secondDigits;
		}
		return minuteDigits + ":" + secondDigits;
	}

	/// <summary>
	/// Lists each non-zero unit from days down to seconds, separated by commas: 90061 gives "1d,
	/// 1h, 1m, 1s", 3660 gives "1h, 1m", and 0 gives an empty string because every unit is skipped.
	/// </summary>
	public static string TimeFull(long time)
	{
		double timeInSeconds = time;

		int DAY_IN_SECONDS = 60 * 60 * 24;
		double days = Math.Floor(timeInSeconds / DAY_IN_SECONDS);
		timeInSeconds = timeInSeconds % DAY_IN_SECONDS;

		int HOUR_IN_SECONDS = 60 * 60;
		double hours = Math.Floor(timeInSeconds / HOUR_IN_SECONDS);
		timeInSeconds = timeInSeconds % HOUR_IN_SECONDS;

		int MINUTE_IN_SECONDS = 60;
		double minutes = Math.Floor(timeInSeconds / MINUTE_IN_SECONDS);
		timeInSeconds = timeInSeconds % MINUTE_IN_SECONDS;

		if (time < 0)
		{
			return "0s";
		}

		string result = string.Empty;

		if (days > 0)
		{
			result += (string.Empty + days + "d");
		}

		if (hours > 0)
		{
			if(result.Length > 0)
				result += ", ";

			result += (string.Empty + hours + "h");
		}

		if (minutes > 0)
		{
			if (result.Length > 0)
				result += ", ";

			result += (string.Empty + minutes + "m");
		}

		if (timeInSeconds > 0)
		{
			if (result.Length > 0)
				result += ", ";

			result += (string.Empty + timeInSeconds + "s");
		}

		return result;
	}

	/// <summary>
	/// A unit counts toward the limit only when it is non-zero, so skipped units don't use it up:
	/// with the default of 2, 90061 gives "1d 1h" and 86405 gives "1d 5s".
	/// </summary>
	public static string TimeConcise(long time, int maxSigFigs = 2)
	{
		double timeInSeconds = time;
		int DAY_IN_SECONDS = 60 * 60 * 24;
		double days = Math.Floor(timeInSeconds / DAY_IN_SECONDS);
		timeInSeconds = timeInSeconds % DAY_IN_SECONDS;

		int HOUR_IN_SECONDS = 60 * 60;
		double hours = Math.Floor(timeInSeconds / HOUR_IN_SECONDS);
		timeInSeconds = timeInSeconds % HOUR_IN_SECONDS;

		int MINUTE_IN_SECONDS = 60;
		double minutes = Math.Floor(timeInSeconds / MINUTE_IN_SECONDS);
		timeInSeconds = timeInSeconds % MINUTE_IN_SECONDS;

		if (time < 0)
		{
			return "0s";
		}

		String result = String.Empty;
		int idx = 1;

		if (days > 0)
		{
			result += (string.Empty + days + "d");
			// idx is this unit's position in the output; once it reaches maxSigFigs, the smaller
			// units are left off.
			if (idx++ >= maxSigFigs)
			{
				return result;
			}
		}

		if (hours > 0)
		{
			if (idx > 1)
				result += " ";

			result += (string.Empty + hours + "h");
			if (idx++ >= maxSigFigs)
			{
				return result;
			}
		}

		if (minutes > 0)
		{
			if (idx > 1)
				result += " ";

			result += (string.Empty + minutes + "m");
			if (idx++ >= maxSigFigs)
			{
				return result;
			}
		}

		if (timeInSeconds > 0)
		{
			if (idx > 1)
				result += " ";

			result += (string.Empty + timeInSeconds + "s");
			if (idx++ >= maxSigFigs)
			{
				return result;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns only the largest non-zero unit, rounded down: 7199 gives "1h", and anything below
	/// 60, including 0, gives "under 1m".
	/// </summary>
	public static string TimeBallpark(long time)
	{
		double timeInSeconds = time;

		var DAY_IN_SECONDS = 60 * 60 * 24;
		double days = Math.Floor(timeInSeconds / DAY_IN_SECONDS);
		timeInSeconds = timeInSeconds % DAY_IN_SECONDS;

		var HOUR_IN_SECONDS = 60 * 60;
		double hours = Math.Floor(timeInSeconds / HOUR_IN_SECONDS);
		timeInSeconds = timeInSeconds % HOUR_IN_SECONDS;

		var MINUTE_IN_SECONDS = 60;
		double minutes = Math.Floor(timeInSeconds / MINUTE_IN_SECONDS);
		timeInSeconds = timeInSeconds % MINUTE_IN_SECONDS;

		if (time < 0)
		{
			return "0s";
		}

		if (days > 0)
		{
			return (string.Empty + days + "d");
		}

		if (hours > 0)
		{
			return (string.Empty + hours + "h");
		}

		if (minutes > 0)
		{
			return (string.Empty + minutes + "m");
		}

		return ("under 1m");
	}
}
