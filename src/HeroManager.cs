/*
 * Holds the player's heroes as sent by the server. Each response with user_units replaces the
 * list, sorts it by level, rebuilds an ID map used by the lookups and then notifies other
 * managers. Save data returns only worker assignments and elapsed work time. Shard requirements
 * come from a config table that is loaded lazily.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

public class HeroManager : GameManager
{
	private List<ServiceHeroData> heroList;
	private Dictionary<int, ServiceHeroData> heroMap;
	private List<ServiceHeroLevelData> heroLevelData;

	public HeroManager()
	{
		heroList = new List<ServiceHeroData>();
		heroMap = new Dictionary<int, ServiceHeroData>();
	}

	public override void Startup()
	{
		_status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject response)
	{
		// This check must run before heroMap is rebuilt, since the map still holds the previous
		// response's heroes. A hero counts as found when its old Level was 0 or less and its new
		// one is positive. Heroes absent from the old map, as on the first response, are not
		// counted.
		if (response.FieldValue("user_units", ref heroList))
		{
			for (int i = 0; i < heroList.Count; i++)
			{
				// count heroes that have just been acquired
				if (heroMap.ContainsKey(heroList[i].ID) && heroList[i].Level > 0 &&
					heroMap[heroList[i].ID].Level <= 0)
				{
					Managers.Stats.IncrementSessionStatistic("heroes_found", 1);
				}
			}

			// Sorted by Level, highest first; GetNextHeroUnlockAscensionLevel walks the list in
			// this order.
			heroList.Sort((a, b) => b.Level.CompareTo(a.Level));

			heroMap.Clear();

			foreach (ServiceHeroData currentHero in heroList)
			{
				heroMap[currentHero.ID] = currentHero;
			}

			Managers.Missions.RelinkSelected();
			Managers.GameServices.recordSurvivorTotal(GetNumHeroes());

			Messenger.Broadcast("HERO_DATA_UPDATED");
		}
	}

	public override void AppendSaveData(JSONObject saveData)
	{
		JSONObject heroData = new JSONObject(JSONObject.Type.OBJECT);

		// A hero whose action is still 5 but was not changed writes only a rounded time. A hero
		// with no action and no change writes nothing and is left out.
		foreach (ServiceHeroData hero in heroList)
		{
			JSONObject heroTimeData = new JSONObject(JSONObject.Type.OBJECT);

			if (hero.WorkerActionChanged)
			{
				heroTimeData.AddField("action_id", hero.WorkerActionID);
				heroTimeData.AddField("action_slot", hero.WorkerActionSlot);
			}

			if (hero.WorkerActionChanged || hero.WorkerActionID > 0)
			{
				heroTimeData.AddField("time", UnityEngine.Mathf.RoundToInt(hero.TimeElapsed));
			}

			if (heroTimeData.numChildren > 0)
			{
				heroData.AddField(hero.ID.ToString(), heroTimeData);
			}
		}

		if (heroData.numChildren > 0)
		{
			saveData.AddField("unit_data", heroData);
		}
	}

	public int GetHeroLevel(int hero_id)
	{
		if (heroMap.ContainsKey(hero_id))
			return heroMap[hero_id].Level;
		return 0;
	}

	public void AddHeroLevel(int hero_id, int numLevels)
	{
		if (heroMap.ContainsKey(hero_id))
		{
			// Added levels go into LevelsGained, so Level rises while the parsed level field used
			// by the counting methods below stays as sent. The broadcast fires even for an unknown
			// ID.
			heroMap[hero_id].LevelsGained += numLevels;
		}
		Messenger.Broadcast("HERO_DATA_UPDATED");
	}

	public ServiceHeroData GetHero(int hero_id)
	{
		if (heroMap != null && heroMap.ContainsKey(hero_id))
			return heroMap[hero_id];
		return null;
	}

	public List<ServiceHeroData> GetAllHeroes()
	{
		return heroList;
	}

	public List<ServiceHeroData> GetUnlockedHeroes()
	{
		List <ServiceHeroData> returnList = new List<ServiceHeroData>();
		for (int i = 0; i < heroList.Count; i++)
		{
			if (heroList[i].Level != 0)
				returnList.Add(heroList[i]);
		}
		return returnList;
	}

	public bool HasIdleHero()
	{
		foreach (ServiceHeroData currentHero in heroList)
		{
			if (currentHero.level > 0 && currentHero.WorkerActionID <= 0)
			{
				return true;
			}
		}

		return false;
	}

	public int GetMaxRefillTime()
	{
		int numSpentEnergy = 0;
		// Returns the longest time any owned hero needs to refill, computed as spent energy times
		// seconds per energy. MaxEnergy 10, Energy 7 and a timer of 60 give 180; the result is 0
		// when every hero is full.
		int numTimePerEnergy = Managers.App.GetConfigInt("energy_timer", 60);
		foreach (ServiceHeroData currentHero in heroList)
		{
			if (currentHero.level > 0 && currentHero.Energy < currentHero.MaxEnergy)
			{
				int numCurrentSpentEnergy = currentHero.MaxEnergy - currentHero.Energy;
				int numCurrentSpentTime = numCurrentSpentEnergy * numTimePerEnergy;
				if (numCurrentSpentTime > numSpentEnergy)
				{
					numSpentEnergy = numCurrentSpentTime;
				}
			}
		}

		return numSpentEnergy;
	}

	public int GetHeroCount()
	{
		int count = 0;

		foreach (ServiceHeroData hero in heroList)
		{
			if (hero.level > 0)
			{
				count++;
			}
		}

		return count;
	}

	public int GetMaxHeroLevel()
	{
		int level = 0;

		foreach (ServiceHeroData hero in heroList)
		{
			if (hero.level > level)
			{
				level = hero.level;
			}
		}

		return level;
	}

	public int GetNumHeroes()
	{
		int count = 0;

		foreach (ServiceHeroData hero in heroList)
		{
			if (hero.level > 0)
			{
				count++;
			}
		}

		return count;
	}

	public int GetCumulativeHeroLevel()
	{
		int count = 0;

		foreach (ServiceHeroData hero in heroList)
		{
			count += hero.level;
		}

		return count;
	}

	public double GetGeneratorBonusFromHeroes(int generatorID)
	{
		// Starts at 1 and adds each owned hero's matching generator_boost. int.MinValue is the ID
		// a skill gets when its boost names none, and it matches every generator. Skills of 0.25
		// and 0.1 give 1.35.
		double mult = 1;

		foreach (ServiceHeroData hero in heroList)
		{
			for (int i = 0; i < hero.Skills.Count; i++)
			{
				if (hero.level == 0)
					continue;

				if (hero.Skills[i].Type == ServiceHeroSkillData.EType.generator_boost)
				{
					if (hero.Skills[i].ID == generatorID ||
						hero.Skills[i].ID == int.MinValue)
					{
						mult += hero.Skills[i].ProdMultiplier;
					}
				}
			}
		}

		return mult;
	}

	public int GetNextHeroUnlockAscensionLevel() 
	{
		int currentLevel = 1;
		foreach (var hero in heroList)
		{
			// Returns the first requirement above 1 in the list's level-sorted order, or 0 if
			// there is none.
			if (hero.AscensionRequirement > currentLevel)
			{
				return hero.AscensionRequirement;
			}
		}
		return 0;
	}

	public int GetHeroShardRequirements(int level)
	{
		// The table is loaded once and cached. When config is unavailable the call returns 1
		// without caching, so the next call tries again. A level missing from the table gives 0.
		if(heroLevelData == null)
		{
			JSONObject logicJSON = Managers.App.GetConfigData();
			if(logicJSON == null)
				return 1;
			logicJSON.FieldValue("hero_evolution_config", ref heroLevelData);
		}

		ServiceHeroLevelData part = heroLevelData.Find((x) => x.Level == level);
		return part != null ? part.Req : 0;
	}

	public float[] GetHeroShardRequirements(int startLevel, int endLevel)
	{
		if(heroLevelData == null)
		{
			JSONObject logicJSON = Managers.App.GetConfigData();
			if(logicJSON == null)
				return null;
			logicJSON.FieldValue("hero_evolution_config", ref heroLevelData);
		}

		// The range is inclusive and kept in table order: levels 1 to 5 with start 2 and end 4
		// give three values.
		List<ServiceHeroLevelData> ret = heroLevelData.FindAll((data) => data.Level >= startLevel && data.Level <= endLevel);
		return ret.ConvertAll<float>((data) => data.Req).ToArray();
	}
}
