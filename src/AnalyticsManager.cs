using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Kongregate;
using DorvaDex.Data;

/// <summary>
/// Sends the game's analytics events through the Kongregate SDK's analytics: sessions, navigation
/// actions, tutorial steps, sales and performance reports. Events are dropped while the SDK is not
/// there.
/// </summary>
public class AnalyticsManager : GameManager
{
    /// <summary>
    /// The server's session_id of the current game session.
    /// </summary>
    public string SessionID;

    /// <summary>
    /// Fields the server wants on every event (common_fields); the Kongregate common properties
    /// read them.
    /// </summary>
    public JSONObject CommonFields { get; set; }

    private string navOrigin;
    private string pendingNavAction;
    private float navActionStartTime;

    private string saleProductID;
    private int saleQuantity;

    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    private void AddEvent(string name, Dictionary<string, object> props)
    {
        KongregateAPI api = KongregateAPI.GetAPI();
        if (api != null)
        {
            api.Analytics.AddEvent(name, props);
        }
    }

    public void SendBasicEvent(string name, Dictionary<string, object> props)
    {
        AddEvent(name, props);
    }

    public void logCortexEvent(string name, Hashtable data)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        foreach (DictionaryEntry entry in data)
        {
            props[entry.Key.ToString()] = entry.Value;
        }
        AddEvent(name, props);
    }

    public void logCortexEvent(string name, string tutorialID, string stepID)
    {
        AddEvent(name, new Dictionary<string, object> { { "tutorial_id", tutorialID }, { "step_id", stepID } });
    }

    #region Navigation

    /// <summary>
    /// The screen element the next navigation action starts from, e.g. the gold label.
    /// </summary>
    public void KAPI_SetNavOrigin(string origin)
    {
        navOrigin = origin;
    }

    public void KAPI_BeginNavAction(string name)
    {
        pendingNavAction = name;
        navActionStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Reports a navigation action; its duration is counted from KAPI_BeginNavAction of the same
    /// name, or 0 without one. The origin applies to this action only.
    /// </summary>
    public void KAPI_SendNavAction(string name, string detail)
    {
        float duration = pendingNavAction == name ? Time.realtimeSinceStartup - navActionStartTime : 0f;
        AddEvent("nav_action", new Dictionary<string, object> { { "name", name }, { "detail", detail }, { "origin", navOrigin ?? string.Empty }, { "duration", duration } });
        pendingNavAction = null;
        navOrigin = null;
    }

    /// <summary>
    /// Reports the begun action that was never completed, if any.
    /// </summary>
    public void KAPI_SendNavActionAborted()
    {
        if (pendingNavAction != null)
        {
            AddEvent("nav_action_aborted", new Dictionary<string, object> { { "name", pendingNavAction }, { "origin", navOrigin ?? string.Empty } });
        }
        pendingNavAction = null;
        navOrigin = null;
    }

    #endregion

    public void KAPI_SendTutorialEnds(string tutorialName, string tutorialID, int stepID)
    {
        AddEvent("tutorial_step_ends", new Dictionary<string, object> { { "tutorial_name", tutorialName }, { "tutorial_id", tutorialID }, { "step_id", stepID } });
    }

    public void SendSessionEndData(int sessionLength)
    {
        AddEvent("session_end", new Dictionary<string, object> { { "session_id", SessionID ?? string.Empty }, { "session_length", sessionLength } });
    }

    #region Sales

    public void SendPaymentEvent(string grossAmount, string currencyCode)
    {
        AddEvent("payment", new Dictionary<string, object> { { "gross_amount", grossAmount }, { "currency_code", currencyCode } });
    }

    /// <summary>
    /// Remembers the product until the sale finishes.
    /// </summary>
    public void StartSale(string productID, int quantity)
    {
        saleProductID = productID;
        saleQuantity = quantity;
        AddEvent("sale_start", new Dictionary<string, object> { { "product_id", productID }, { "quantity", quantity } });
    }

    public void FinishSaleSuccess(string transactionID, string purchaseType, int hard, int soft, int soft2)
    {
        AddEvent("sale_end", new Dictionary<string, object> { { "product_id", saleProductID ?? string.Empty }, { "quantity", saleQuantity }, { "result", "success" }, { "transaction_id", transactionID ?? string.Empty }, { "purchase_type", purchaseType }, { "hc", hard }, { "sc", soft }, { "sc2", soft2 } });
        saleProductID = null;
    }

    public void FinishSaleFailed(string reason)
    {
        AddEvent("sale_end", new Dictionary<string, object> { { "product_id", saleProductID ?? string.Empty }, { "quantity", saleQuantity }, { "result", "failed" }, { "reason", reason ?? string.Empty } });
        saleProductID = null;
    }

    #endregion

    public void SendPerformanceData(PerformanceDataParams stat)
    {
        AddEvent("performance", new Dictionary<string, object> {
            { "id", stat.id }, { "min_fps", stat.min_fps }, { "avg_fps", stat.avg_fps }, { "max_fps", stat.max_fps },
            { "fps_spike_25", stat.fps_spike_25 }, { "fps_spike_50", stat.fps_spike_50 }, { "load_time", stat.load_time },
            { "min_memory", stat.min_memory }, { "avg_memory", stat.avg_memory }, { "max_memory", stat.max_memory },
            { "start_memory", stat.start_memory }, { "end_memory", stat.end_memory }, { "duration", stat.duration }
        });
    }
}
