using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

/*
SynapseServer is the client-side router for calling API endpoints in PHP (api.php)
To make a request, create an instance of this class with the server's URL. The class automatically 
adds login credentials and some identifiers to each request, and signs each request with client
time and signature (see CryptUtils)
The callback handles the the returned JSONObject
*/
public class SynapseServer {

	/// <summary>
	/// {0} must end with '/'. The message must be the first parameter, because WWWManager reads the
	/// call name between the first '=' and '&amp;'. Values are not escaped.
	/// </summary>
	public const string SERVER_URL = "{0}api.php?message={1}&user_id={2}";
	public const string SERVER_URL_NO_CREDENTIALS = "{0}api.php?message={1}";

	protected string _url;
	protected string _userID;
	protected string _password;

	//Subscribers can add things to the API calls (eg user location)
	private static System.Action<WWWForm> AddCommonFormFields;

	public SynapseServer(string url) {
		// Each construction replaces the static instance, so the last one created wins.
		instance = this;
		_url = url;
	}
	public SynapseServer(string url, string userID, string password) : this(url) {
		instance = this;
		SetCredentials (userID, password);
	}

	private static SynapseServer instance = null;

    private string UnityVersion
    {
        get
        {
            // "5.1.0f3" --> "Unity5_1_0"
            var s = Application.unityVersion.Replace('.', '_');
            // Cuts at the last 'b' or 'f', e.g. "5_1_0f3" gives "5_1_0". Other suffix letters
            // stay.
            var cutoffIndex = s.LastIndexOfAny(new char[] {'b', 'f'}); 
            if (cutoffIndex >= 0) {
                s = s.Remove(cutoffIndex);
            }
            return "Unity" + s;
        }
    }

	public void SetCredentials(string userID, string password) {
		_userID = userID;
		_password = password;
	}

	public string FormatMessage(string message, bool includeCredentials = true) {
		string url = includeCredentials ? 
			string.Format(SERVER_URL, _url, message, _userID) : 
			string.Format(SERVER_URL_NO_CREDENTIALS, _url, message);
		Debug.Log("server api: " + url);
		return url;
	}

	/// <summary>
	/// Removing first stops a repeated registration from running the handler twice per form.
	/// </summary>
	public static void RegisterCommonAPIFields(System.Action<WWWForm> callback) {
		AddCommonFormFields -= callback;
		AddCommonFormFields += callback;
	}

    public WWWForm CreateForm(Hashtable args, bool includeCredentials)
	{
        var form = new WWWForm();

        // common server params
        if (includeCredentials && !String.IsNullOrEmpty(_password)) 
        {
            form.AddField ("password", _password);
        }

        // An id of "0" counts as no signed-in user.
        if (Social.localUser != null && !String.IsNullOrEmpty(Social.localUser.id) && Social.localUser.id != "0") 
        {
            form.AddField ("gc_id", Social.localUser.id);
            form.AddField ("gc_name", Social.localUser.userName);
        }

        var now = DorvaDex.AbstractManagers.GameTime.seconds;
        form.AddField("client_time", now.ToString());
        // The server must rebuild this exact string: time, then password, then salt. A null
        // password adds nothing to the concatenation.
        form.AddField("client_signature", CryptUtils.GetMd5Hash(now + _password + "CLIENT_SIGNATURE_SALT"));
        form.AddField("unity", UnityVersion);
        form.AddField("client_version", AppInfo.CLIENT_VERSION);

        // stats of preceding WWW call
        if (DorvaDex.AbstractManagers.WWW.IsRecentCallValid) 
        {
            form.AddField("api_stat_name", DorvaDex.AbstractManagers.WWW.MostRecentCallName);
            form.AddField("api_stat_time", DorvaDex.AbstractManagers.WWW.MostRecentCallMilliseconds.ToString());
            DorvaDex.AbstractManagers.WWW.ClearRecentCallStats();
        }

		if (ErrorReporting.HasErrors) 
		{
			var val = ErrorReporting.JSONString();
			// Sent before WWWManager pops these errors when the request starts. They return only
			// if the request fails.
			form.AddField("client_errors", val);	
		}
	    
		if (AddCommonFormFields != null) 
		{
			AddCommonFormFields(form);
		}

        // copy parameters over
        if (args == null)
        {
            form.AddField("dummy", "data");
        } else {
            foreach (DictionaryEntry entry in args)
            {
                form.AddField(entry.Key.ToString(), entry.Value.ToString());
            }
        }

        if (AppInfo.DevMode) {
            var requestParams = System.Text.Encoding.ASCII.GetString (form.data);
            if (!String.IsNullOrEmpty(_password)) {
                // Masks both the URL-escaped and the raw password before the form body is logged.
                requestParams = requestParams.Replace(WWW.EscapeURL(_password), "***").Replace(_password, "***");
            }
            Debug.Log ("request params: " + requestParams);
        }

        return form;
	}

    /// <summary>
    /// Make the most common api call. Returns instantly, yield on the result for completion
    /// </summary>
    /// <returns>The API.</returns>
    /// <param name="message">Message.</param>
    /// <param name="args">Arguments.</param>
    public WWW CallAPI(string message, Hashtable args, bool includeCredentials = true) 
    {
        // When no credentials are set, they are taken from the managers on the first call.
        if (String.IsNullOrEmpty(_userID)) 
        {
            SetCredentials(DorvaDex.AbstractManagers.UserID, DorvaDex.AbstractManagers.Password);
        }
        return DorvaDex.AbstractManagers.WWW.Begin(FormatMessage(message, includeCredentials), CreateForm(args, includeCredentials));
    }

    /// <summary>
    /// Utility that knows how to call the API and yield for completion.
    /// </summary>
    /// <returns>The API.</returns>
    /// <param name="message">Message.</param>
    /// <param name="args">Arguments.</param>
    /// <param name="callback">Callback.</param>
    public IEnumerator SendAPI(string message, Hashtable args, bool includeCredentials = true, System.Action<DorvaDex.Data.JSONObject> callback = null)
	{
        var www = CallAPI(message, args, includeCredentials);
		yield return www;
        // On an error or an empty body, neither the managers nor the callback run; failure is
        // reported only by broadcast.
        if (!IsResponseValid(www))
		{
			yield break;
		}
		var json = ReadResponse(www.text);
		// Managers see every valid response before the caller's callback does.
		DorvaDex.AbstractManagers.DispatchAPIResponse (json);
        if (callback != null)
        {
			callback(json);
        }
	}

	public DorvaDex.Data.JSONObject ReadResponse(string text) 
	{
		var obj = new DorvaDex.Data.JSONObject(text);
		return obj;
	}

    /// <summary>
    /// Basic error checking for a response. More advanced game logic should go in the JSON response callback (if any).
    /// </summary>
    /// <returns><c>true</c>, if response was valid, <c>false</c> otherwise.</returns>
    /// <param name="www">Www.</param>
    private static bool IsResponseValid(WWW www)
    {
        if (www.error != null)
        {
            Messenger<string>.Broadcast("CONNECTION_WWW_ERROR", www.error);
            return false;
        }
        if (String.IsNullOrEmpty(www.text)) 
        {
            Messenger<string>.Broadcast("CONNECTION_BAD_RESPONSE", www.text);
            return false;
        }
        return true;
    }
}
