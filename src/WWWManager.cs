using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class WWWManager : AbstractManager
{
	private long bytesDownloaded;
    public long BytesDownloaded
    {
		get { return bytesDownloaded; }
    }
    public int KilobytesDownloaded
    {
        // Decimal kilobytes, rounded, e.g. 1600 bytes gives 2.
        get { return Mathf.RoundToInt(bytesDownloaded / 1000.0f); }
    }
    public void ResetBytesDownloaded() {
		bytesDownloaded = 0;
    }

    // Wrap constructors in "begin"

    public WWW Begin(string url)
	{		
		var www = new WWW(url);
		// Every request goes through Observe, so timing, call name and network errors are
		// recorded.
		StartCoroutine(Observe(www));
		return www;
	}

	public WWW Begin(string url, WWWForm form) 
	{
		var www = new WWW(url, form);
		StartCoroutine(Observe(www));
		return www;
	}

	public WWW Begin(string url, byte[] postData) 
	{
		var www = new WWW(url, postData);
		StartCoroutine(Observe(www));
		return www;
	}

	public WWW Begin(string url, byte[] postData, Dictionary<string,string> headers)
	{
		WWW www = new WWW(url, postData, headers);
		StartCoroutine(Observe(www));
		return www;
	}

	public WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
	{
		var www = WWW.LoadFromCacheOrDownload(url, version, crc);
		StartCoroutine(Observe(www, Caching.IsVersionCached(url, version)));
		return www;
	}

    // Transparent API call service

    public string MostRecentCallName { get { return mostRecentCall;  } }
    public long MostRecentCallMilliseconds { get { return mostRecentCallMilliseconds; } }
    public bool IsRecentCallValid { get { return !string.IsNullOrEmpty(mostRecentCall);  } }
    public void ClearRecentCallStats()
	{
        mostRecentCall = null;
        mostRecentCallMilliseconds = 0;
    }

	string mostRecentCall;
	long mostRecentCallMilliseconds;

	IEnumerator Observe(WWW www, bool isCached = false) {
        // CreateForm has already copied pending errors into the request. Popping them here means a
        // successful send clears them.
        IList errors = null;
        if (ErrorReporting.HasErrors)
        {
            errors = ErrorReporting.PopErrors();
        }

		// API call performance timing
        var apiCallTimer = System.Diagnostics.Stopwatch.StartNew();
        yield return www;
        apiCallTimer.Stop();
		mostRecentCallMilliseconds = apiCallTimer.ElapsedMilliseconds;
		// Takes the text between the first '=' and the first '&', e.g.
		// "api.php?message=login&user_id=7" gives "login". Without an '&' after the '=', the
		// previous name is kept.
		int start = www.url.IndexOf ('=') + 1;
		int end = www.url.IndexOf ('&');
        if (start >= 0 && end >= 0 && start < end) 
        {
            mostRecentCall = www.url.Substring (start, end - start);
        }

		// return errors back to the stack (saved over ErrorReporting.Reset())
        if (!String.IsNullOrEmpty(www.error))
        {
			if (errors != null) {
				ErrorReporting.PushErrors(errors);
			}
            ErrorReporting.ReportError(ErrorReporting.Code.NETWORK_ERROR, 0, www.error);
        }

        if (www.assetBundle == null)
        {
            yield break;
        }

        // observe asset bundle bytes downloaded
        var cacheDelta = Caching.spaceOccupied - prevCacheSize;
        if (cacheDelta >= 0)
        {
            // Note: when fetching an asset bundle that is cached to disk, cache space occupied will change. But we don't
            // count it against our bundles.
            // NOTE: this is quitely simplistic: if two bundles were trying to get cached simultaneously, we might miss the bytes or over-report
            bytesDownloaded += cacheDelta;
        }
        // save updated cache size for next measure
        prevCacheSize = Caching.spaceOccupied;
    }

    /// <summary>
    /// Registered in Startup, so every later API form carries the running kilobyte total.
    /// </summary>
    void APIFields(WWWForm form)
    {
        // send the data usage so that we can safely optimize bundle disk caching
        form.AddField("data_usage", KilobytesDownloaded);
    }

    public override void OnAPIResponse(JSONObject json) 
	{
    }

    long prevCacheSize;

    public override void PreInit() { 
        // Baseline taken before any bundle is observed, so existing cache contents are not
        // counted.
        prevCacheSize = Caching.spaceOccupied;
    }

    public override void Startup() {
        // customize common API params
        SynapseServer.RegisterCommonAPIFields(new System.Action<WWWForm>(APIFields));
		_status = TManagerStatus.Started;
    }

    public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
    }
}
