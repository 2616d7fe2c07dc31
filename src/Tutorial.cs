/*
 * Holds one tutorial read as an XmlObject: its ordered lines, requirements to begin or skip it,
 * and a repeat flag. Its ID comes from NodeID, and Lines starts empty.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class Tutorial : XmlObject {

    public int TutorialStepID;
	
	public Tutorial() {
        Lines = new List<TutorialLine>();
	}

    public bool Repeat { get; set; }

    public TutorialRequirement SkipRequirement { get; set; }

    public TutorialRequirement BeginRequirement { get; set; }
		
	public List<TutorialLine> Lines { get; private set; }

	public string TutorialID { get { return NodeID; } }
}
