/*
 * Holds one reward entry: its type, id, amount, levels and EP before and after, rarity and amount
 * bounds. The JSON constructor, also reached through Create, reads five fields with zero defaults,
 * so Type stays Item and the level fields stay zero.
 */
using System;
using UnityEngine;
using DorvaDex.Data;
using DorvaDex;

public class ServiceRewardItemData : ServiceData {
	public enum ERewardType
	{
		Item,
		Fragment,
		FragmentPreview,
	}
	public ERewardType Type;
	public int ID;
	public double Number;
	public int PrevLevel;
	public int CurLevel;
	public float PrevEP;
	public float CurEP;
	public int Rarity;
	public int MinNumber;
	public int MaxNumber;

	public ServiceRewardItemData()
	{

	}

	public ServiceRewardItemData(JSONObject json) {
		json.FieldValue("id", out this.ID, 0);
		json.FieldValue("number", out this.Number, 0.0f);
		json.FieldValue("min_num", out this.MinNumber, 0);
		json.FieldValue("max_num", out this.MaxNumber, 0);
		// The minimum rarity from the JSON is stored in Rarity.
		json.FieldValue("min_rarity", out this.Rarity, 0);
	}

	public ServiceRewardItemData(int ID, double Number)
	{
		this.ID = ID;
		this.Number = Number;
	}

	public override IServiceData Create(JSONObject json) {
		return new ServiceRewardItemData(json);
	}
}
