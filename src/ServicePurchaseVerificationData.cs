/*
 * Purchase verification payload parsed from server JSON, with defaults for missing fields;
 * OnReceiptVerified reads it for broadcasts and analytics.
 */
using DorvaDex.Data;

public class ServicePurchaseVerificationData : ServiceData
{
    public ServicePurchaseVerificationData()
    {
    }
    
    public ServicePurchaseVerificationData(JSONObject json)
    {
        // Missing fields fall back to defaults, such as an amount of "0" and a currency of "USD".
        gross_amount = JSONUtils.ToJSONString(json, "expected_gross", "0");
        currency_code = JSONUtils.ToJSONString(json, "currency_type", "USD");
        product_id = JSONUtils.ToJSONString(json, "product_id", "com.kongregate.mobile.tyrant.t1");
        quantity_purchased = JSONUtils.ToJSONString(json, "quantity", "0");
        purchaseType = JSONUtils.ToJSONString(json, "purchase_type", "???");
        // hard reads the same "quantity" field as quantity_purchased, but as an int.
        hard = JSONUtils.ToJSONInt(json, "quantity", 0);
        soft = JSONUtils.ToJSONInt(json, "sc", 0);        
        soft2 = JSONUtils.ToJSONInt(json, "sc2", 0);    
        if (json.HasField("receipt_json"))
        {
            JSONObject receiptJson = json.GetField("receipt_json");
            // transaction_id is the raw string of receipt_json and stays null when that field is
            // absent.
            transaction_id = receiptJson.baseString;
        }
    }

    public string gross_amount { get; set; }
    public string currency_code { get; set; }
    public string product_id { get; set; }
    public string quantity_purchased { get; set; }
    public string transaction_id { get; set; }
    public string purchaseType { get; set; }
    public int hard { get; set; }
    public int soft { get; set; }
    public int soft2 { get; set; }
    
    /// <summary>
    /// Factory that builds an instance from JSON through IServiceData.
    /// </summary>
    public override IServiceData Create(JSONObject json)
    {
        return new ServicePurchaseVerificationData(json);
    }
}
