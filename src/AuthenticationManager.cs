/*
 * Keeps the account id and password in PlayerPrefs under keys suffixed with AppInfo.DevMode, so
 * each mode has its own credentials. Startup registers a hook that adds a no_sync field to the
 * server API forms, then requests the user account. The response decides whether to keep the
 * stored credentials, adopt the server's new ones, or let the player choose in a sync popup.
 * FinishAuthentication broadcasts CREDENTIALS_UPDATED and marks the manager Started.
 */
using UnityEngine;
using DorvaDex.Data;
using DorvaDex;
using System.Collections.Generic;
/// <summary>
/// Authentication Manager loads and checks account info and will create an account if not found
/// </summary>
public class AuthenticationManager : GameManager
{
	
	private const string kUserID        = "user_id";
	private const string kPassword      = "password";
	private const string kNoSync        = "no_sync";

	public string UserID
	{
		get { return _UserID; }
		set { _UserID = value; }
	}
    public static string _UserID
    {
        get
        {
            // A missing key reads as an empty string, which HasCredentials treats as no account.
            string key = kUserID + AppInfo.DevMode;
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            return string.Empty;
        }
        set
        {
            PlayerPrefs.SetString(kUserID + AppInfo.DevMode, value);
        }
    }
	
	public string Password
	{
		get { return _Password; }
		set { _Password = value; }
	}

    public static string _Password
    {
        get
        {
            string key = kPassword + AppInfo.DevMode;
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            return string.Empty;
        }
        set
        {
            PlayerPrefs.SetString(kPassword + AppInfo.DevMode, value);
        }
    }
	
	public bool HasCredentials
	{
		get {
			return ! string.IsNullOrEmpty(UserID);
		}
	}
		
	/// <summary>
	/// Only the key's presence counts; StopSync writes it under the same "no_sync" name and
	/// ResetSync deletes it.
	/// </summary>
	public bool NoSync
	{
		get {
			return PlayerPrefs.HasKey(kNoSync);
		}
	}
	
	public override void Startup()
	{
		if (HasCredentials) {
			Debug.Log("authentication has credentials: " + UserID);
			Messenger.Broadcast("CREDENTIALS_UPDATED");
		}
		
		SynapseServer.RegisterCommonAPIFields(APIFields);
		
		GetUserAccount();
	}
	
	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}
	
	void APIFields(WWWForm form)
	{
		if(NoSync)
		{
			form.AddField("no_sync", "no_sync");	
		}
	}
	
	public void ResetCredentials()
	{
		UserID = string.Empty;
		Password = string.Empty;
		// DeleteAll wipes every PlayerPrefs key, including the no_sync flag and the saved mute
		// settings, so the empty strings written just before are removed too.
		PlayerPrefs.DeleteAll();
		Messenger.Broadcast("CREDENTIALS_UPDATED");
	}
	
	public void GetUserAccount()
	{
		Managers.Analytics.KAPI_BeginNavAction("GetUserAccount");
		StartCoroutine(Service.GetUserAccount(OnUserAccount));
	}
	
	private void OnUserAccount(APIResponse response)
	{
		Debug.Log("user account received result: " + response.Response.Result);

        DorvaDex.Data.JSONObject data = response.jsonData;
		Managers.Analytics.logCortexEvent ("tutorial_step_ends", "0", "1");

        ServiceUserData serverUser = null;
		ServiceUserData newUser = null;
		
        data.FieldValue<ServiceUserData>("new_user_data", out newUser);
        data.FieldValue<ServiceUserData>("user_data", out serverUser);

        string newUserID = data.ToJSONString("new_user", string.Empty);
		string newPassword = data.ToJSONString("new_password", string.Empty);

        // The choice applies only when the server sent new user data, credentials are already
        // stored, and both the new id and the new password differ from the stored ones.
        if (newUser != null && HasCredentials && newUserID.CompareTo(UserID) != 0 && newPassword.CompareTo(Password) != 0)
        {
			if(NoSync)
			{
				FinishAuthentication();
				return;
			}
            
            // If no server profile was returned, the stored credentials are kept and authentication
            // finishes without a popup.
            if (serverUser != null) {
                // The first callback keeps the stored account and stops future sync prompts; the
                // second switches to the new credentials.
                ResourcePopup.StaticLoadAndOpenPopup<ProfileSyncPopup>().ShowAccountSync(
                    serverUser,
                    () =>
                    {
                        StopSync();
                        FinishAuthentication();
                    },
                    newUser,
                    () =>
                    {
                        UserID = newUserID;
                        Password = newPassword;
                        FinishAuthentication();
                    });
            } else {
                FinishAuthentication();
            }
        } else {
            // Only this branch reports the install and the nav action; a device with no stored
            // credentials takes the new ones.
            if (! HasCredentials) {
                UserID = newUserID;
                Password = newPassword;
            }
            FinishAuthentication();
			
			if(data.ToJSONInt("new_install", 0) > 0)
			{
				Managers.Analytics.SendBasicEvent("installs",new Dictionary<string, object> { {"stub_field",0} });	
			}

			Managers.Analytics.KAPI_SendNavAction("GetUserAccount", string.Empty);
		}
	}
	
	public void StopSync()
	{	
		PlayerPrefs.SetInt("no_sync", 1);
	}
	
	public void ResetSync()
	{
		PlayerPrefs.DeleteKey(kNoSync);
	}
		
	public void FinishAuthentication()
	{
		Messenger.Broadcast("CREDENTIALS_UPDATED");
		_status = TManagerStatus.Started;

		Managers.Analytics.logCortexEvent ("tutorial_step_ends", "0", "5");
	}
}
