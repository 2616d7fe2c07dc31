/*
 * Defines callback delegates, a credentials interface, and a SynapseServer subclass whose methods
 * each name one server action and pack its arguments into a Hashtable of form fields for SendAPI.
 * Each method returns SendAPI's IEnumerator for the caller to run, and argument values such as
 * save strings are taken when the method is called. Calls that take a callback pass a flag plus an
 * Action built by Reply, which wraps the raw JSON reply in an APIResponse.
 */
using System;
using System.Collections;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public delegate void Callback();
/// <summary>
/// Receives the server reply wrapped as an APIResponse, as built by Reply.
/// </summary>
public delegate void APICallback( APIResponse response );

/// <summary>
/// Exposes only credential setting; GameService declares no SetCredentials, so SynapseServer
/// supplies it.
/// </summary>
public interface IGameService
{
	void SetCredentials( string userID, string password );
}

/// <summary>
/// The game's server calls. Each sends one message through SendAPI with its arguments as form
/// fields; the reply goes to every manager (OnAPIResponse) and then to the callback, if any.
/// </summary>
public class GameService : SynapseServer, IGameService
{
	/// <summary>
	/// The url is handed unchanged to SynapseServer.
	/// </summary>
	public GameService(string url) : base(url) {
	}

	/// <summary>
	/// Adapts an APICallback to the Action&lt;JSONObject&gt; that SendAPI takes, wrapping each
	/// reply in a new APIResponse; a null callback yields null, so no handler is passed.
	/// </summary>
	private static System.Action<JSONObject> Reply(APICallback callback) {
		if (callback == null) {
			return null;
		}
		return json => callback(new APIResponse(json));
	}

	#region Account and game data

	/// <summary>
	/// The third SendAPI argument here is false only when _userID is null or empty; every other
	/// call with a callback passes true.
	/// </summary>
	public IEnumerator GetUserAccount(APICallback callback) {
		// A fresh install has no credentials yet; the server then issues new ones in its reply.
		return SendAPI("get_user_account", null, !String.IsNullOrEmpty(_userID), Reply(callback));
	}

	public IEnumerator InitGame(APICallback callback) {
		return SendAPI("init", null, true, Reply(callback));
	}

	/// <summary>
	/// With no arguments, null is passed for the form fields, and no callback is given.
	/// </summary>
	public IEnumerator UpdateGame() {
		return SendAPI("update_game", null);
	}

	/// <summary>
	/// The save is built when the call is made, like the saves sent with purchases and level-ups.
	/// </summary>
	public IEnumerator SaveState(APICallback callback) {
		return SendAPI("save_state", new Hashtable { { "save", Managers.Save.GetSaveDataString() } }, true, Reply(callback));
	}

	public IEnumerator UpdateItems() {
		return SendAPI("update_items", null);
	}

	public IEnumerator UpdateBoosts() {
		return SendAPI("update_boosts", null);
	}

	public IEnumerator TriggerAdBoost() {
		return SendAPI("trigger_ad_boost", null);
	}

	#endregion

	#region Progress

	/// <summary>
	/// The caller builds the save string here, unlike SaveState, which reads it from Managers.Save.
	/// </summary>
	public IEnumerator LevelUp(string save) {
		return SendAPI("level_up", new Hashtable { { "save", save } });
	}

	public IEnumerator TriggerReset(string save) {
		return SendAPI("trigger_reset", new Hashtable { { "save", save } });
	}

	public IEnumerator ClaimAchievement(int questID, APICallback callback) {
		return SendAPI("claim_achievement", new Hashtable { { "quest_id", questID } }, true, Reply(callback));
	}

	public IEnumerator BuyStoreItem(int itemID, string save, APICallback callback) {
		return SendAPI("buy_store_item", new Hashtable { { "item_id", itemID }, { "save", save } }, true, Reply(callback));
	}

	#endregion

	#region Missions

	/// <summary>
	/// heroIDs is sent as its JSON text through ToString, so it must not be null; EndMission and
	/// RefillHeroes send their JSONObject the same way.
	/// </summary>
	public IEnumerator StartMission(int missionID, JSONObject heroIDs) {
		return SendAPI("start_mission", new Hashtable { { "mission_id", missionID }, { "hero_ids", heroIDs.ToString() } });
	}

	public IEnumerator EndMission(int missionID, JSONObject results) {
		return SendAPI("end_mission", new Hashtable { { "mission_id", missionID }, { "results", results.ToString() } });
	}

	public IEnumerator RefillHeroes(JSONObject heroIDs) {
		return SendAPI("refill_heroes", new Hashtable { { "hero_ids", heroIDs.ToString() } });
	}

	#endregion

	#region Events

	/// <summary>
	/// Sends the save together with the event and its new level in a single request.
	/// </summary>
	public IEnumerator EventLevelUp(string save, int eventID, int level, APICallback callback) {
		return SendAPI("event_level_up", new Hashtable { { "save", save }, { "event_id", eventID }, { "level", level } }, true, Reply(callback));
	}

	public IEnumerator GetEventRankings(int eventID, APICallback callback) {
		return SendAPI("get_event_rankings", new Hashtable { { "event_id", eventID } }, true, Reply(callback));
	}

	/// <summary>
	/// purchases is Base64 of the UTF-8 JSON list of {upgrade_id, level, hc}.
	/// </summary>
	public IEnumerator BoughtHCUpgrades(string purchases, APICallback callback) {
		return SendAPI("bought_hc_upgrades", new Hashtable { { "purchases", purchases } }, true, Reply(callback));
	}

	public IEnumerator OpenEventItem(int eventID, int number, APICallback callback) {
		return SendAPI("open_event_item", new Hashtable { { "event_id", eventID }, { "number", number } }, true, Reply(callback));
	}

	public IEnumerator ClaimEventRewards(int eventID, APICallback callback) {
		return SendAPI("claim_event_rewards", new Hashtable { { "event_id", eventID } }, true, Reply(callback));
	}

	#endregion

	#region Purchases

	/// <summary>
	/// The receipt goes to the server under the platform and receipt fields.
	/// </summary>
	public IEnumerator VerifyPurchase(string platform, string receipt, APICallback callback) {
		return SendAPI("verify_purchase", new Hashtable { { "platform", platform }, { "receipt", receipt } }, true, Reply(callback));
	}

	/// <summary>
	/// Same verify_purchase action as the two-field overload, with signature added as a third form
	/// field.
	/// </summary>
	public IEnumerator VerifyPurchase(string platform, string receipt, string signature, APICallback callback) {
		return SendAPI("verify_purchase", new Hashtable { { "platform", platform }, { "receipt", receipt }, { "signature", signature } }, true, Reply(callback));
	}

	#endregion
}
