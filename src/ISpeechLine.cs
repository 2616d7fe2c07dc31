/*
 * Read-only data for one spoken line: speaker, text, sound, and a pointer target with its offset.
 */
using UnityEngine;

public interface ISpeechLine
{
    string Character { get; }
    string Message { get; }
    string Sound { get; }
    string PointTo { get; }
    Vector2 PointToOffset { get; }
}
