/*
 * Holds the conditions a tutorial or line can demand, such as level, hero range, reset earnings,
 * triggers, completed tutorials, items, buildings, upgrades, generators and store items.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class TutorialRequirement : XmlObject
{
    /// <summary>
    /// The numeric fields default to -1 and HeroMax to int.MaxValue. The list properties remain
    /// null until assigned.
    /// </summary>
    public TutorialRequirement() {
		MainLevel = -1;
		HeroMin = -1;
		HeroMax = int.MaxValue;
		ResetEarnings = -1;
	}

    public string Manual { get; set; }
	
	public int MainLevel { get; set; }
	
	public int HeroMin { get; set; }
	
	public int HeroMax { get; set; }

    public int ResetEarnings { get; set; }
	
	public bool WaitForPointToActivation { get; set; }
	
	public List<KeyValuePair<string, bool>> TriggerObjects { get; set; }
	
	public List<KeyValuePair<string, bool>> CompletedTutorials { get; set; }

    public List<KeyValuePair<int, int>> Items { get; set; }

    public List<KeyValuePair<int, int>> Buildings { get; set; }

    public List<KeyValuePair<int, int>> BuildingUpgrades { get; set; }


    public List<KeyValuePair<int, int>> Generators { get; set; }

    public List<KeyValuePair<int, bool>> StoreItems { get; set; }
}
