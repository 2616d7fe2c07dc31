/*
 * One possible item drop of an action, read from JSON, with a random success roll.
 */
using System;
using DorvaDex.Data;
using UnityEngine;

public class ServiceActionReward : ServiceData {

	public readonly int itemID;
	public readonly int itemDropCount;
	public readonly float itemDropChance;
	
	public ServiceActionReward(JSONObject json) {
		json.FieldValue("id", out itemID, 0);
		// Missing count defaults to 1 and missing chance to 0.
		json.FieldValue("number", out itemDropCount, 1);
		json.FieldValue("chance", out itemDropChance, 0f);
	}
	public ServiceActionReward() {}

	public override IServiceData Create(JSONObject json) {
		return new ServiceActionReward(json);
	}

	public bool IsDropSuccess {
		// Chance 1 is checked explicitly so it always succeeds, since Random.value can itself
		// return 1.
		get { return itemDropChance == 1f || UnityEngine.Random.value < itemDropChance; }
	}
}
