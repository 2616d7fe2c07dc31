/*
 * String constants naming engine lifecycle and connection events; each value is spelled exactly
 * like its constant's name.
 */
using UnityEngine;
using DorvaDex;

public static class EngineEvents
{
	public const string MANAGERS_BECAME_READY = "MANAGERS_BECAME_READY";
	public const string MANAGERS_SHUTDOWN = "MANAGERS_SHUTDOWN";
	public const string INIT_PROGRESS = "INIT_PROGRESS";
	public const string CONNECTION_WWW_ERROR = "CONNECTION_WWW_ERROR";
	public const string CONNECTION_BAD_RESPONSE = "CONNECTION_BAD_RESPONSE";
}
