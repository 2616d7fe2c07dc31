/*
 * Checks the data layer on its own: JSONObject parsing and printing, malformed text reading as a
 * NULL object that answers defaults, a missing DataManager path, service data filling absent
 * fields, the Messenger registry's signature checks and the tutorial XML mapper. Sharing the
 * "Game" collection keeps these tests from running in parallel with the other game tests.
 */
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
		// Printing the reparsed text must give the same string, so the printed form is stable
		// after one round.
		Assert.Equal(printed, new JSONObject(printed).ToString());
		// 1E+15 prints as the plain integer 1000000000000000, while 0.5 keeps its fraction.
		Assert.Contains("\"big\":1000000000000000,\"half\":0.5,\"on\":true,\"none\":null,\"list\":[1,{\"x\":[]},\"s\"],\"empty\":{}", printed);
		Assert.Equal("a \"q\" \\ \n \u00e9", json.GetField("name").str);
		Assert.Equal(1e15, json.GetField("big").n);
		Assert.True(json.GetField("on").b);
		Assert.Equal(JSONObject.Type.NULL, json.GetField("none").type);
		// Path("1") indexes the list by position, so it reaches the {"x":[]} element.
		Assert.Equal(JSONObject.Type.OBJECT, json.Path("list").Path("1").type);
		Assert.Equal("list", json.GetField("list").Key);
	}

	[Fact]
	public void MalformedJSONReadsAsNothing()
	{
		// An unterminated object, empty text and plain words must all give the same empty result.
		foreach (string text in new[] { "{\"a\":1", "", "not json" })
		{
			JSONObject json = new JSONObject(text);
			int value;

			// The object converts to false when nothing was read.
			Assert.False(json);
			Assert.Equal(JSONObject.Type.NULL, json.type);
			Assert.False(json.HasField("a"));
			// FieldValue answers false and hands back the given default, here 7.
			Assert.False(json.FieldValue("a", out value, 7));
			Assert.Equal(7, value);
		}
	}

	[Fact]
	public void AMissingDataPathReadsAsNothing()
	{
		DataManager data = new UnityEngine.GameObject("Data").AddComponent<DataManager>();

		// A path through a field the replies never held reads as an empty value.
		JSONObject missing = data.GetJSONData("user\\level");
		Assert.False(missing);
		// An empty value's IntValue reads as 0.
		Assert.Equal(0, missing.IntValue);
	}

	[Fact]
	public void ServiceDataTakesDefaultsOfMissingFields()
	{
		JSONObject json = new JSONObject("{\"id\":\"12\",\"energy\":3,\"node\":[{\"prefab\":\"rock\",\"health\":5},{\"item_id\":2}]}");
		ServiceMissionData mission = (ServiceMissionData)new ServiceMissionData().Create(json);

		// "id" arrives as the string "12" yet reads as the number 12, while absent "name",
		// "completed" and "health" take null, false and 0.
		Assert.Equal(12, mission.ID);
		Assert.Equal(3, mission.EnergyCost);
		Assert.Null(mission.Name);
		Assert.False(mission.Completed);
		Assert.Equal(2, mission.Nodes.Count);
		Assert.Equal("rock", mission.Nodes[0].NodeName);
		Assert.Equal(5, mission.Nodes[0].Health);
		Assert.Equal(2, mission.Nodes[1].ItemID);
		Assert.Equal(0, mission.Nodes[1].Health);

		// A single "node" object, not an array, still becomes a one-element node list.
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
		// The event is already bound to int listeners, so a string listener or broadcast on the
		// same name throws.
		Assert.Throws<MessengerInternal.ListenerException>(
			() => Messenger<string>.AddListener("DATA_TEST_EVENT", value => { }));
		Assert.Throws<MessengerInternal.BroadcastException>(() => Messenger<string>.Broadcast("DATA_TEST_EVENT", "x"));
		Messenger<int>.RemoveListener("DATA_TEST_EVENT", listener);
		Messenger<int>.Broadcast("DATA_TEST_EVENT", 5);

		// Only 4 was heard; 5 came after the listener was removed.
		Assert.Equal(new List<int> { 4 }, heard);
		// With no listener left, REQUIRE_LISTENER turns the broadcast into an exception.
		Assert.Throws<MessengerInternal.BroadcastException>(
			() => Messenger<int>.Broadcast("DATA_TEST_EVENT", 6, MessengerMode.REQUIRE_LISTENER));
	}

	[Fact]
	public void TutorialMapperReadsTutorials()
	{
		var doc = new System.Xml.XmlDocument();
		doc.LoadXml("<tutorials><tutorial name=\"welcome\" id=\"3\" repeat=\"true\">"
			+ "<line><character>Hermit</character><message>Hi</message><point_to>Town/Button</point_to><x_offset>1.5</x_offset></line>"
			+ "<begin_req><main_level>2</main_level><item id=\"1\" amount=\"50\"/><completed_tutorial id=\"intro\"/></begin_req>"
			+ "</tutorial></tutorials>");

		Tutorial tutorial = (Tutorial)Assert.Single(new TutorialMapper().Map(doc));

		Assert.Equal("welcome", tutorial.TutorialID);
		Assert.Equal(3, tutorial.TutorialStepID);
		Assert.True(tutorial.Repeat);
		TutorialLine line = Assert.Single(tutorial.Lines);
		Assert.Equal("Hi", line.Message);
		Assert.Equal(1.5f, line.XOffset);
		// A line with point_to waits for that target's activation.
		Assert.True(line.EndRequirement.WaitForPointToActivation);
		Assert.Null(line.ConditionalRequirement);
		Assert.Equal(2, tutorial.BeginRequirement.MainLevel);
		// Requirements not given, such as the hero minimum, read as -1.
		Assert.Equal(-1, tutorial.BeginRequirement.HeroMin);
		Assert.Equal(new KeyValuePair<int, int>(1, 50), Assert.Single(tutorial.BeginRequirement.Items));
		Assert.Equal(new KeyValuePair<string, bool>("intro", true), Assert.Single(tutorial.BeginRequirement.CompletedTutorials));
		Assert.Null(tutorial.SkipRequirement);
	}
}
