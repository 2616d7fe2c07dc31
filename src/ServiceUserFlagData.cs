using DorvaDex.Data;

/// <summary>
/// The player's account flags, the "flags" object of the user data.
/// </summary>
public class ServiceUserFlagData : ServiceData
{
    public ServiceUserFlagData() { }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserFlagData();
    }
}
