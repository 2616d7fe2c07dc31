using System;
using UnityEngine;
using DorvaDex.Data;

/*
	TimeManager keeps the client's game notion of time linked to the server, meaning
	that most time calculations should be done in 'TimeInGame' atop the server time.
	This would not matter for single-player games, but realtime multi-player games need to 
	have consistency in updating their world states.
*/
public class TimeManager : AbstractManager {

    private long _refServerTime = 0; // in seconds
    private DateTime _refDateTime;
    private DateTime _clientStartTime;


    /// <summary>
    /// Server seconds at the last sync plus local clock time elapsed since then. Before any sync,
    /// this counts from 0 at Awake.
    /// </summary>
    public long seconds 
    {
        get 
        {
            return (long)(DateTime.Now.Subtract(_refDateTime)).TotalSeconds + _refServerTime;
        }
    }
	public float clientRealtimeSinceStartup
	{
		get
		{
			// Truncated to whole milliseconds before dividing, e.g. 1234.7 ms gives 1.234.
			return (long)(DateTime.UtcNow.Subtract(_clientStartTime)).TotalMilliseconds / 1000.0f;
		}
	}

	void Awake() {
		_clientStartTime = DateTime.UtcNow;
		_refDateTime = DateTime.Now;
	}
		
    public override void PreInit() {
    }

    /// <summary>
    /// Must run after Awake, or the reference times are still default values.
    /// </summary>
    public override void Startup() {
        OnInitialDataUpdated();
        _status = TManagerStatus.Started;
    }

    public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        JSONObject jsonTime;
        if (json.TryGetField("time", out jsonTime))
        {
            updateTime((long)jsonTime.n);   
        }
    }

    private void OnInitialDataUpdated() {
    }

    private void updateTime(long serverTime)
    {
        // An older server stamp never moves the reference back, so out-of-order responses cannot
        // rewind game time.
        if (serverTime < _refServerTime)
        {
            return;
        }
        _refServerTime = serverTime;
        _refDateTime = DateTime.Now;
    }

}
