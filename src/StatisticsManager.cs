using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Named counters of the player's lifetime (sc_earned, num_taps, total_resets...), kept in the save
/// as "statistics" and sent back by the server as "user_statistics", and the same counters for the
/// current session only, which are not saved.
/// </summary>
public class StatisticsManager : GameManager
{
    private Dictionary<string, double> statistics = new Dictionary<string, double>();
    private Dictionary<string, double> sessionStatistics = new Dictionary<string, double>();

    public override void Startup()
    {
        _status = TManagerStatus.Started;

        // The first user data came with the init reply, before this manager started.
        Messenger.AddListener("PLAYER_DATA_UPDATED", OnPlayerDataUpdated);
        OnPlayerDataUpdated();
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
        Messenger.RemoveListener("PLAYER_DATA_UPDATED", OnPlayerDataUpdated);
    }

    public override void OnAPIResponse(JSONObject json)
    {
        JSONObject userStatistics = json.GetField("user_statistics");
        if (userStatistics)
        {
            statistics.Clear();
            for (int i = 0; i < userStatistics.keys.Count; i++)
            {
                statistics[userStatistics.keys[i]] = userStatistics.list[i].n;
            }
        }
    }

    public override void AppendSaveData(JSONObject saveData)
    {
        JSONObject statisticsSave = new JSONObject(JSONObject.Type.OBJECT);
        foreach (KeyValuePair<string, double> statistic in statistics)
        {
            statisticsSave.AddField(statistic.Key, statistic.Value);
        }
        saveData.AddField("statistics", statisticsSave);
    }

    /// <summary>
    /// 0 for a counter never incremented.
    /// </summary>
    public double GetStatistic(string name)
    {
        double value;
        statistics.TryGetValue(name, out value);
        return value;
    }

    public void IncrementStatistic(string name, double amount)
    {
        statistics[name] = GetStatistic(name) + amount;
    }

    /// <summary>
    /// Counts toward both the session and the lifetime counter.
    /// </summary>
    public void IncrementSessionStatistic(string name, double amount = 1)
    {
        double value;
        sessionStatistics.TryGetValue(name, out value);
        sessionStatistics[name] = value + amount;
        IncrementStatistic(name, amount);
    }

    /// <summary>
    /// The highest player level reached, which the player_level achievements follow.
    /// </summary>
    private void OnPlayerDataUpdated()
    {
        if (Managers.Player.Level > GetStatistic("max_player_level"))
        {
            statistics["max_player_level"] = Managers.Player.Level;
        }
    }
}
