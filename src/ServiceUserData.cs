using DorvaDex.Data;

/// <summary>
/// The player's profile: {user_id, name, level, xp, flags}. Level and XP gained since the server
/// sent them are kept apart, as ServiceEventData does for event levels.
/// </summary>
public class ServiceUserData : ServiceData
{
    public readonly string UserID;
    public readonly string Name;
    public readonly ServiceUserFlagData Flags;
    private readonly int _Level;
    public int LevelGained;
    private readonly double _XP;
    public double XPGained;
    /// <summary>
    /// Not sent by the server; set through PlayerManager.SetCombatType, which injects it.
    /// </summary>
    internal readonly int CombatType;

    public ServiceUserData() { }

    public ServiceUserData(JSONObject json)
    {
        json.FieldValue("user_id", out UserID, string.Empty);
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("level", out _Level, 0);
        json.FieldValue("xp", out _XP, 0d);
        json.FieldValue("flags", out Flags);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserData(json);
    }

    public int Level
    {
        get { return _Level + LevelGained; }
    }

    public double XP
    {
        get { return _XP + XPGained; }
    }

    /// <summary>
    /// Cancels the server XP as well, so XP reads zero after a level up.
    /// </summary>
    public void ClearXP()
    {
        XPGained = -_XP;
    }
}
