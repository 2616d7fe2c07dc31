/*
 * Quest task that completes once every quest listed in quest_type's comma-separated "id" field has
 * been claimed, with progress as the claimed fraction.
 */
using System.Collections.Generic;

public class QuestTaskQuestCompleted : ServiceQuestTaskData
{
	private List<int> Quests;

	public QuestTaskQuestCompleted(DorvaDex.Data.JSONObject json) : base(json)
	{
		DorvaDex.Data.JSONObject questJson = json.Path("quest_type");
		
		Quests = new List<int>();
		string ids = string.Empty;
		questJson.FieldValue("id", out ids, string.Empty);
		if (!string.IsNullOrEmpty(ids))
		{
			string[] toks = ids.Split(new char[] { ',' });
			foreach (string tok in toks)
			{
				// int.Parse throws on an empty token, so "3,,7" fails construction; a missing or
				// empty field leaves the list empty, which passes the completion check.
				Quests.Add(int.Parse(tok));
			}
		}
	}
	
	public override bool MeetsCompletionRequirements()
	{
		foreach(int Quest in Quests)
		{
			if(!Managers.Quests.IsQuestClaimed(Quest))
			{
				return false;
			}
		}

		return true;
	}
	
	public override float GetProgress()
	{
		float total = Quests.Count;
		float totalComplete = 0.0f;

		foreach(int Quest in Quests)
		{
			if(Managers.Quests.IsQuestClaimed(Quest))
			{
				totalComplete++;
			}
		}

		// For ids 3,7,9 with two claimed this gives 2/3, about 0.67.
		return totalComplete / total;
	}
}
