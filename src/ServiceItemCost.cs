/*
 * Amount of one item needed, from JSON or code, with level scaling.
 */
using DorvaDex.Data;
using UnityEngine;

public class ServiceItemCost : ServiceData {

	public readonly int itemID;
	public readonly float itemCount;
	public readonly float exponent;

	public ServiceItemCost(JSONObject json) {
		json.FieldValue("id", out itemID, 0);
		// "base" is read only when "amount" is absent.
		if(!json.FieldValue("amount", out itemCount, 0f)) {
			json.FieldValue("base", out itemCount, 0f);
		}
	}
	
	public ServiceItemCost(int id, int count) {
		itemID = id;
		itemCount = count;
	}
	
	public ServiceItemCost(int id, float count) {
		itemID = id;
		itemCount = count;
	}

	public ServiceItemCost() {}

	public override IServiceData Create(JSONObject json) {
		return new ServiceItemCost(json);
	}

	public float GetCostAtLevel(int level, float multiplier) {
		// Scales by multiplier to the power of level and rounds, e.g. 10 at 1.15 and level 2 gives
		// 13.225, rounded to 13.
		return Mathf.Round(itemCount * Mathf.Pow(multiplier, level));
	}
}
