using UnityEngine;
using System;

using System.Reflection;
using System.IO;

namespace DorvaDex
{
	/*
	 * Custom logger. The full level provides all log levels for maximum targeting granularity.
	 * This system also supports arbitrarily-deep Channels so less-important logs can be muted individually.
	 *
	 * The static log functions are _Log<ChannelClass>., so it should feel familiar.
	 *
	 * Usage:
	 *
	 * Create a Channel class. This class should be declared inside of SLog to ensure all channels are level-limited by their appropriate levels:
	 * 
	 *  class SLog 
	 *  {
	 *    public class MyChannel : _Log<MyChannel> {}
	 *  }
	 *
	 * Supports LogLevels Off, Exception, Error, Warn, Info, and Spam, with Spam being the most spammy/verbose level.
	 * We debug-ify/strip these calls, so typically they only work in debug and editor environments.
	 * 
	 * Use as a static function, i.e.:
	 *   SLog.MyChannel.Spam("SpammyMethodABC", -1.23f);
	 *   SLog.MyChannel.Error(true, "shutdown!");
	 * Also supports adding a context object
	 *   SLog.MyChannel.Info("Created TWIST!", gameObject);
	 */
	public class _Log<Channel> where Channel : _Log<Channel> {
		private static void Log(LogHelper.LogLevel level, string msg, UnityEngine.Object context = null) {
			switch (level) {
				case LogHelper.LogLevel.Spam:
					// The message is passed as a lambda so formatting only happens if WriteLog
					// actually writes it.
					LogHelper.WriteLog(level, () => {
						// A leading "#" marks spam-level lines so they can be told apart from
						// other levels in the output.
						return string.Format("#[{0}]{1}", typeof(Channel).Name, msg);
					}, context);
					break;
				default:
					LogHelper.WriteLog(level, () => {
						return string.Format("[{0}]{1}", typeof(Channel).Name, msg);
					}, context);
					break;
			}
		}

		/// <summary>
		/// Log basic spam.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Spam(string msg, UnityEngine.Object context = null)
		{
			Log(LogHelper.LogLevel.Spam, msg, context);
		}


		/// <summary>
		/// Log "spam" conditonally
		/// </summary>
		/// <param name="condition">Condition.</param>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Spam(bool condition, string msg, UnityEngine.Object context = null)
		{
			if (condition)
			{
				Spam(msg, context);
			}
		}

		/// <summary>
		/// Log basic info.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Info(string msg, UnityEngine.Object context = null)
		{
			Log(LogHelper.LogLevel.Info, msg, context);
		}

		/// <summary>
		/// Log "info" conditonally
		/// </summary>
		/// <param name="condition">Condition.</param>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Info(bool condition, string msg, UnityEngine.Object context = null)
		{
			if (condition)
			{
				Info(msg, context);
			}
		}

		/// <summary>
		/// Log warnings.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		public static void Warn(string msg, UnityEngine.Object context = null)
		{
			Log(LogHelper.LogLevel.Warn, msg, context);
		}

		/// <summary>
		/// Logs a warning conditionally
		/// </summary>
		/// <param name="condition">Condition.</param>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Warn(bool condition, string msg, UnityEngine.Object context = null)
		{
			if (condition)
			{
				Warn(msg, context);
			}
		}

		/// <summary>
		/// Log error.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		public static void Error(string msg, UnityEngine.Object context = null)
		{
			Log(LogHelper.LogLevel.Error, msg, context);
		}

		/// <summary>
		/// Log an error conditionally.
		/// </summary>
		/// <param name="condition">Condition.</param>
		/// <param name="msg">Message.</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Error(bool condition, string msg, UnityEngine.Object context = null)
		{
			if (condition)
			{
				Error(msg, context);
			}
		}

		/// <summary>
		/// Log with specialized error reporting on the server.
		/// </summary>
		/// <param name="code">Code.</param>
		/// <param name="intData">Int data.</param>
		/// <param name="stringData">String data.</param>
		public static void Error(int code, int intData, string stringData)
		{
			ErrorReporting.ReportError(code, intData, stringData);
		}

		/// <summary>
		/// Log an exception.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="ex">Exception</param>
		/// <param name="context">Context.</param>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		[System.Diagnostics.Conditional("DEBUG_BUILD")]
		public static void Exception(string msg, Exception ex, UnityEngine.Object context = null)
		{
			// Calling this with a null exception throws while building the message.
			Log(LogHelper.LogLevel.Exception, string.Format("{0}. \nException {1}: {2}", msg, ex.GetType().Name, ex.ToString()), context);
		}
	}

	/// <summary>
	/// Utility functions for SLog. 
	/// </summary>
	public partial class LogHelper

	{
		public enum LogLevel
		{
			/// <summary>
			/// The order matters: lower values are more severe, so "level &lt;= limit" keeps
			/// everything at or above the limit's severity. Off is 0.
			/// </summary>
			Off, Exception, Error, Warn, Info, Spam
		}

		/// <summary>
		/// Sets the log level for all channels in the master SLog class.
		/// </summary>
		/// <param name="level">Level.</param>
		public static void SetAllChannelLogLevel(LogLevel level) {
			// Only types nested directly in SLog are visited, which is why channels are meant to
			// be declared inside it.
			foreach(var nestedType in typeof(SLog).GetNestedTypes()) { ChannelLogLevel(nestedType, level); }
		}

		/// <summary>
		/// Performs the actual writting of the log. Called statically by _Log<>.Log to defer evaluation
		/// if the message isn't written.
		/// </summary>
		/// <param name="level">Level.</param>
		/// <param name="message">Message.</param>
		/// <param name="context">Context.</param>
		public static void WriteLog(LogLevel level, Func<string> message, UnityEngine.Object context) {
			// On the web player every level goes to the Unity console and nothing is written to
			// file.
			bool isWebPlayer = Application.isWebPlayer;
			if(isWebPlayer)
            {
                switch (level)
                {
                    case LogHelper.LogLevel.Spam:
                        Debug.Log(message(), context);
                        break;
                    case LogHelper.LogLevel.Info:
                        Debug.Log(message(), context);
                        break;
                    case LogHelper.LogLevel.Warn:
                        Debug.LogWarning(message(), context);
                        break;
                    case LogHelper.LogLevel.Error:
                        Debug.LogError(message(), context);
                        break;
                    case LogHelper.LogLevel.Exception:
                        Debug.LogError(message(), context);
                        break;
                }
            }
            else
            {
                switch (level)
                {
                    case LogHelper.LogLevel.Spam:
                        // Spam, info and warnings go to standard output; only errors and
                        // exceptions reach the Unity console.
                        Console.WriteLine(message());
                        break;
                    case LogHelper.LogLevel.Info:
                        Console.WriteLine(message());
                        break;
                    case LogHelper.LogLevel.Warn:
                        Console.WriteLine(message());
                        break;
                    case LogHelper.LogLevel.Error:
                        Debug.LogError(message(), context);
                        break;
                    case LogHelper.LogLevel.Exception:
                        Debug.LogError(message(), context);
                        break;
                }

                // File output happens only when a path is set, and only for levels at least as
                // severe as LogFileLevel.
                if (SLog._logFilePath != null && level <= SLog.LogFileLevel)
                {
                    WriteLogToFile(message());
                }
            }
		}

		public static void WriteLogToFile(string message)
		{
			// Each call opens and appends to the file, adding a newline per message.
			File.AppendAllText(SLog._logFilePath, message + "\n");
		}

		public static void UnityLogHandler(string message, string stackTrace, LogType logType)
		{
			// Unknown log types stay Off, which is 0 and so passes any file level check.
			LogHelper.LogLevel level = LogHelper.LogLevel.Off;
			string totalMessage = message;

			switch (logType)
			{
				case (LogType.Log):
					level = LogHelper.LogLevel.Info;
					break;
				case (LogType.Warning):
					level = LogHelper.LogLevel.Warn;
					break;
				case (LogType.Error):
					level = LogHelper.LogLevel.Error;
					// Stack traces are appended only for errors, exceptions and asserts.
					totalMessage += stackTrace;
					break;
				case (LogType.Exception):
					level = LogHelper.LogLevel.Exception;
					totalMessage += stackTrace;
					break;
				case (LogType.Assert):
					level = LogHelper.LogLevel.Exception;
					totalMessage += stackTrace;
					break;
				default:
					break;
			}

			if (SLog._logFilePath != null && level <= SLog.LogFileLevel) {
				WriteLogToFile(totalMessage);
			}
		}
	}
} // namespace DorvaDex
