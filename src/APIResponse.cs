/*
 * Wraps one service response JSON: the constructor passes it to the base class, keeps it in
 * jsonData, builds purchase verification data from it, and, when "common_fields" is present, hands
 * that object to the analytics manager.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using Debug = UnityEngine.Debug;

public class APIResponse : GameServiceResponse {

    public JSONObject jsonData { get; private set; }
	public int serverTime { get; set; }
	public ServicePurchaseVerificationData purchaseVerificationData { get; set; }
    public JSONObject commonFields { get; private set; }

	public APIResponse() {
	}

	public APIResponse(JSONObject json) : base(json) {
        jsonData = json;
		purchaseVerificationData = new ServicePurchaseVerificationData(json);

        // Without "common_fields", commonFields stays null and the analytics value is left
        // untouched.
        if (json.HasField("common_fields")) {
            commonFields = json.GetField("common_fields");
            Managers.Analytics.CommonFields = commonFields;
        }
    }

	public bool ReportErrors(string inClientWarning) {
		bool errors = false;

		// A null or empty ResultMessage counts as no error, so this returns false.
		if (!string.IsNullOrEmpty(this.Response.ResultMessage)) {
			errors = true;
		}

		return errors;
	}
}
