/*
 * Holds one tutorial line: the speaker, message and sound, what to activate or point at with
 * offsets, and requirements for showing and ending it.
 */
using UnityEngine;
using DorvaDex.Data;

public class TutorialLine : XmlObject, ISpeechLine
{
    public TutorialLine() {}

	public string Character { get; set; }
	
	public string Message { get; set; }

	public string Sound { get; set; }

	public string Activate { get; set; }

	public string PointTo { get; set; }
    public Vector2 PointToOffset { get; set; }

	public float XOffset { get; set; }
	
	public float YOffset { get; set; }
	
	public TutorialRequirement ConditionalRequirement { get; set; }

	public TutorialRequirement EndRequirement { get; set; }
}
