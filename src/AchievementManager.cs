using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Tiered achievements: the definitions come from the server ("tiered_achievement_data", each with
/// the level the save holds), the claimed level of each is saved under the same key as {id: level},
/// and claiming a tier pays its gems.
/// </summary>
public class AchievementManager : GameManager
{
    private List<ServiceAchievementData> allData = new List<ServiceAchievementData>();

    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        if (json.FieldValue("tiered_achievement_data", ref allData))
        {
            Messenger.Broadcast("ACHIEVEMENT_DATA_UPDATED");
        }
    }

    public override void AppendSaveData(JSONObject saveData)
    {
        JSONObject achievementLevels = new JSONObject(JSONObject.Type.OBJECT);
        foreach (ServiceAchievementData achievement in allData)
        {
            achievementLevels.AddField(achievement.AchievementID.ToString(), achievement.Level);
        }
        if (achievementLevels.numChildren > 0)
        {
            saveData.AddField("tiered_achievement_data", achievementLevels);
        }
    }

    public List<ServiceAchievementData> GetAllAchievements()
    {
        return allData;
    }

    public ServiceAchievementData GetAchievement(int achievementID)
    {
        return allData.Find(achievement => achievement.AchievementID == achievementID);
    }

    /// <summary>
    /// Claims the tier at level, which must be the achievement's current level and reached: its
    /// gems are added and the achievement moves to the next level.
    /// </summary>
    public void ClaimAchievement(int achievementID, int level)
    {
        ServiceAchievementData achievement = GetAchievement(achievementID);
        if (achievement == null || achievement.Level != level || achievement.GetAvailableLevel() <= level)
        {
            return;
        }

        Managers.Item.AddUserItem(ServiceItemData.ITEM_GEMS, achievement.GetHCReward(level));
        achievement.Level = level + 1;

        SaveAchievementData();
        Messenger.Broadcast("ACHIEVEMENT_DATA_UPDATED");
    }

    public void SaveAchievementData()
    {
        Managers.Save.MarkDirty();
    }
}
