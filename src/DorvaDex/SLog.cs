using System;
using System.Collections.Generic;

namespace DorvaDex
{
	/// <summary>
	/// The master class of log channels (see _Log): channels are declared inside it, and it holds the
	/// log file settings. No file is written until _logFilePath is set.
	/// </summary>
	public class SLog
	{
		public static string _logFilePath = null;
		public static LogHelper.LogLevel LogFileLevel = LogHelper.LogLevel.Warn;
	}

	public partial class LogHelper
	{
		private static readonly Dictionary<Type, LogLevel> channelLogLevels = new Dictionary<Type, LogLevel>();

		/// <summary>
		/// Sets the log level of one channel.
		/// </summary>
		public static void ChannelLogLevel(Type channel, LogLevel level)
		{
			channelLogLevels[channel] = level;
		}
	}
}
