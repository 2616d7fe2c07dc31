/// <summary>
/// Quest task that completes once building upgrade 10 has level 1 or more, with all-or-nothing
/// progress; quest_type is read but no fields are used, and NavigateTo opens the village and the
/// boat.
/// </summary>
public class QuestTaskRepairShip : ServiceQuestTaskData
{
	public QuestTaskRepairShip(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");

		hasNavigateLink = true;
	}

	public override bool MeetsCompletionRequirements()
	{
		return Managers.BuildingUpgrade.GetBuildingLevel(10) >= 1;
	}
	
	public override float GetProgress ()
	{
		return MeetsCompletionRequirements()?1.0f:0.0f;
	}

	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
		DorvaDex.SynapseBehaviourSingleton<TownController>.Instance.OnTapBoat();
	}
}
