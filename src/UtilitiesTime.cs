/*
 * Converts between DateTime and whole seconds since the Unix epoch in UTC. The reverse cast
 * truncates fractional seconds toward zero.
 */
using System;
using UnityObject = UnityEngine.Object;

public static class UtilitiesTime
{
	public static DateTime DateTimeFromUnixTimestamp(long unixTime)
	{
		return (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddSeconds(unixTime);
	}

	public static long UnixTimestampFromDateTime(DateTime inDateTime)
	{
		double unixTimestamp = (inDateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

		return (long)unixTimestamp;
	}
}
