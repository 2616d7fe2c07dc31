using System.Collections.Generic;
using DorvaDex.Data;
using Xunit;

[Collection("Game")]
public class DataTests
{
	[Fact]
	public void JSONObjectReadsWhatItPrints()
	{
		string text = "{\"name\":\"a \\\"q\\\" \\\\ \\n \\u00e9\",\"big\":1E+15,\"half\":0.5,\"on\":true,\"none\":null,"
			+ "\"list\":[1,{\"x\":[]},\"s\"],\"empty\":{}}";
		JSONObject json = new JSONObject(text);

		string printed = json.ToString();
		Assert.Equal(printed, new JSONObject(printed).ToString());
		Assert.Contains("\"big\":1000000000000000,\"half\":0.5,\"on\":true,\"none\":null,\"list\":[1,{\"x\":[]},\"s\"],\"empty\":{}", printed);
		Assert.Equal("a \"q\" \\ \n \u00e9", json.GetField("name").str);
		Assert.Equal(1e15, json.GetField("big").n);
		Assert.True(json.GetField("on").b);
		Assert.Equal(JSONObject.Type.NULL, json.GetField("none").type);
		Assert.Equal(JSONObject.Type.OBJECT, json.Path("list").Path("1").type);
		Assert.Equal("list", json.GetField("list").Key);
	}

	[Fact]
	public void MalformedJSONReadsAsNothing()
	{
		foreach (string text in new[] { "{\"a\":1", "", "not json" })
		{
			JSONObject json = new JSONObject(text);
			int value;

			Assert.False(json);
			Assert.Equal(JSONObject.Type.NULL, json.type);
			Assert.False(json.HasField("a"));
			Assert.False(json.FieldValue("a", out value, 7));
			Assert.Equal(7, value);
		}
	}

	[Fact]
	public void ServiceDataTakesDefaultsOfMissingFields()
	{
		JSONObject json = new JSONObject("{\"id\":\"12\",\"energy\":3,\"node\":[{\"prefab\":\"rock\",\"health\":5},{\"item_id\":2}]}");
		ServiceMissionData mission = (ServiceMissionData)new ServiceMissionData().Create(json);

		Assert.Equal(12, mission.ID);
		Assert.Equal(3, mission.EnergyCost);
		Assert.Null(mission.Name);
		Assert.False(mission.Completed);
		Assert.Equal(2, mission.Nodes.Count);
		Assert.Equal("rock", mission.Nodes[0].NodeName);
		Assert.Equal(5, mission.Nodes[0].Health);
		Assert.Equal(2, mission.Nodes[1].ItemID);
		Assert.Equal(0, mission.Nodes[1].Health);

		ServiceMissionData single = new ServiceMissionData(new JSONObject("{\"node\":{\"amount\":4}}"));
		Assert.Equal(4, Assert.Single(single.Nodes).ItemAmount);
	}

	[Fact]
	public void MessengerCallsRemovesAndRefusesWrongSignature()
	{
		List<int> heard = new List<int>();
		_MessengerCallbacks.Callback<int> listener = value => heard.Add(value);

		Messenger<int>.AddListener("DATA_TEST_EVENT", listener);
		Messenger<int>.Broadcast("DATA_TEST_EVENT", 4);
		Assert.Throws<MessengerInternal.ListenerException>(
			() => Messenger<string>.AddListener("DATA_TEST_EVENT", value => { }));
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<string>.Broadcast("DATA_TEST_EVENT", "x"));
		Messenger<int>.RemoveListener("DATA_TEST_EVENT", listener);
		Messenger<int>.Broadcast("DATA_TEST_EVENT", 5);

		Assert.Equal(new List<int> { 4 }, heard);
		Assert.Throws<MessengerInternal.BroadcastException>(
			() => Messenger<int>.Broadcast("DATA_TEST_EVENT", 6, MessengerMode.REQUIRE_LISTENER));
	}
}
