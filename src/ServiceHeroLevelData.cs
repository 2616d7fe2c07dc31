/*
 * One row of the hero evolution table: a level and its shard requirement, each 0 when absent from
 * the JSON.
 */
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class ServiceHeroLevelData : ServiceData
{
	public int Level;
	public int Req;

	public ServiceHeroLevelData()
	{
	}

	public ServiceHeroLevelData(JSONObject json)
	{
		json.FieldValue("level", out Level, 0);
		json.FieldValue("req", out Req, 0);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHeroLevelData(json);
	}
}
