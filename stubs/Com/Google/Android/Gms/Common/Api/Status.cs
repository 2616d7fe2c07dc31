// Stand-in for Com.Google.Android.Gms.Common.Api.Status (Google Play services, as the Google Play
// Games plug-in binds it): named by PlayServices.cs under src/, never used.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
