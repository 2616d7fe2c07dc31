/*
 * Holds the mission list sent by the service and answers lock, reward and energy queries over it,
 * with a mission counting as unlocked once its required mission is completed. OnAPIResponse
 * replaces the list, rebuilds the ID map that the lookups read, and broadcasts
 * MISSION_DATA_UPDATED. The manager also keeps the heroes chosen for a run, capped at maxHeroes.
 * StartMission reads the mana and tap-damage settings that the combat properties return, so those
 * read zero until the first call. It then hands the start, end and refill requests to Service
 * coroutines.
 */
using System.Collections.Generic;
using UnityEngine;

using DorvaDex;
using DorvaDex.Data;

public class MissionManager : GameManager
{
	private List<ServiceMissionData> missionList;
	private Dictionary<int, ServiceMissionData> missionMap;

	private List<ServiceHeroData> selectedHeroes;
	
	/// <summary>
	/// Overwritten by the "explore_mission_timer" config value, or 60 when that key is absent, on
	/// each mission data response, so 30 holds only until the first response.
	/// </summary>
	private int exploreMissionDuration = 30;
	private float manaPerSecondMin;
	private float manaPerSecondMax;
	private float damagePerTap;
	private float manaMax;
	private float manaStartingValue;
	
	public MissionManager()
	{
		missionList = new List<ServiceMissionData>();
		missionMap = new Dictionary<int,ServiceMissionData>();
		
		selectedHeroes = new List<ServiceHeroData>();
	}

	//
	//  PROPERTIES
	//
	
	public static readonly int maxHeroes = 4;
	
	public int ExploreMissionDuration 	{ get { return exploreMissionDuration; } private set { exploreMissionDuration = value; } }

	public int EnergyRefillCost					{ get { return Managers.App.GetConfigInt("gems_per_energy_refill", 1); } }
	
	/// <summary>
	/// Unity's float Random.Range includes both ends, so each read gives a new value between the
	/// two config values set in StartMission.
	/// </summary>
	public float VariableManaPerSecond { get { return Random.Range( manaPerSecondMin, manaPerSecondMax ); } }
	
	public float DamagePerTap { get { return damagePerTap; } }

	public float ManaMax { get { return manaMax; } }
	
	public float ManaStartingValue	{ get { return manaStartingValue; } }
	
	//  STARTUP / SHUTDOWN
	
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
		// The ID map is rebuilt only when the response carries mission_data. With a duplicate ID,
		// the later mission in the list replaces the earlier one in the map.
		if(response.FieldValue<ServiceMissionData>("mission_data", ref missionList))
		{
			missionMap.Clear();
			foreach( ServiceMissionData eachMission in missionList )
			{
				missionMap[eachMission.ID] = eachMission;
			}

			ExploreMissionDuration = Managers.App.GetConfigInt("explore_mission_timer", 60);

			Messenger.Broadcast("MISSION_DATA_UPDATED");
		}
	}

	public List<ServiceMissionData> GetAllMissions()
	{
		return missionList;
	}

	/// <summary>
	/// Returns null for an unknown ID rather than throwing.
	/// </summary>
	public ServiceMissionData GetMission(int ID)
	{
		if( missionMap.ContainsKey( ID ) )
		{
			return missionMap[ID];
		}
		
		return null;
	}

	
	/// <summary>
	/// A Requirement of 0 means the mission has no prerequisite. A prerequisite ID that is missing
	/// from the map keeps the mission locked.
	/// </summary>
	private bool MeetsRequirement(ServiceMissionData mission)
	{
		if( mission.Requirement == 0 )
		{
			return true;
		}

		ServiceMissionData requiredMission = null;
		if( missionMap.TryGetValue( mission.Requirement, out requiredMission ) )
		{
			return requiredMission.Completed;
		}

		return false;
	}

	/// <summary>
	/// A filterReward of 0 returns every unlocked mission. Any other value keeps only the unlocked
	/// missions that have at least one node whose ItemID equals it.
	/// </summary>
	public List<ServiceMissionData> GetUnlockedMissions(int filterReward = 0)
	{
		List<ServiceMissionData> unlockedMissions = new List<ServiceMissionData>();
		
		for (int i = 0; i < missionList.Count; ++i)
		{
			ServiceMissionData mission = missionList[i];

			if( !MeetsRequirement(mission) )
			{
				continue;
			}
			
			if(filterReward == 0)
			{
				unlockedMissions.Add(mission);
			}
			else
			{
				bool includeMission = false;
				
				for(int j=0; j<mission.Nodes.Count; j++)
				{
					if(mission.Nodes[j].ItemID == filterReward)
					{
						includeMission = true;
					}
				}
				
				if(includeMission)
				{
					unlockedMissions.Add(mission);
				}
			}			
		}

		return unlockedMissions;
	}
	
	/// <summary>
	/// Collects the distinct item IDs from the nodes of all unlocked missions, in the order they
	/// are first seen.
	/// </summary>
	public List<int> GetAvailableItems()
	{
		List<int> availableItems = new List<int>();
		
		foreach( ServiceMissionData eachMission in missionList )
		{
			if( MeetsRequirement( eachMission ) )
			{
				foreach( ServiceMissionNodeData eachNode in eachMission.Nodes )
				{
					int ItemID = eachNode.ItemID;
					if( !availableItems.Contains(ItemID) )
					{
						availableItems.Add(ItemID);
					}
				}
			}
		}
		
		return availableItems;
	}

	public bool IsMissionComplete( int missionID )
	{
		ServiceMissionData mission = GetMission( missionID );
		if( mission == null )
		{
			return false;
		}
		
		return mission.Completed;
	}
	
	public bool IsMissionActive()
	{
		return SynapseBehaviourSingleton<MissionMapController>.Instance.IsActive();
	}

	public List<ServiceHeroData> GetSelectedHeroes()
	{
		return selectedHeroes;
	}

	public void ClearSelectedHeroes()
	{
		selectedHeroes.Clear();
	}

	/// <summary>
	/// Adding a fifth hero drops the oldest, the one at index 0. For example, with A, B, C and D
	/// selected, adding E leaves B, C, D and E. Re-adding a hero that is already selected changes
	/// nothing.
	/// </summary>
	public void AddSelectedHero( ServiceHeroData hero )
	{
		if( !selectedHeroes.Contains( hero ) )
		{
			selectedHeroes.Add( hero );			
		}
		
		if( selectedHeroes.Count > MissionManager.maxHeroes )
		{
			selectedHeroes.RemoveRange( 0, 1 );
		}
	}
	
	public void RemoveSelectedHero( ServiceHeroData hero )
	{
		selectedHeroes.Remove( hero );
	}

	/// <summary>
	/// Swaps each selected entry for the object Managers.Hero currently returns for the same ID, so
	/// the selection follows refreshed hero data.
	/// </summary>
	public void RelinkSelected()
	{
		for( int nInc=0; nInc<selectedHeroes.Count; nInc++ )
		{
			selectedHeroes[nInc] = Managers.Hero.GetHero(selectedHeroes[nInc].ID);
		}
	}
	
	public void StartMission( int missionID, List<ServiceHeroData> heroes )
	{
		JSONObject heroIDArray = new JSONObject();
		
		foreach( ServiceHeroData hero in heroes )
		{
			heroIDArray.AddField(hero.ID);
		}
		
		manaPerSecondMin = Managers.App.GetConfigFloat("mana_per_hit_min", 0);
		manaPerSecondMax = Managers.App.GetConfigFloat("mana_per_hit_max", 1);
		
		manaMax = Managers.App.GetConfigFloat("max_mana", 0);
		damagePerTap = Managers.App.GetConfigFloat("base_tap_damage", 0);
		// The starting mana is a fraction of the maximum. With max_mana 100 and starting_mana 0.5,
		// it is 50.
		manaStartingValue = manaMax * Managers.App.GetConfigFloat("starting_mana", 0.5f);
		
		StartCoroutine(Service.StartMission( missionID, heroIDArray ));
	}

	public void EndMission( int missionID, JSONObject results )
	{
		StartCoroutine(Service.EndMission( missionID, results ));
	}
	
	/// <summary>
	/// Only heroes whose Energy is below energyRequired are put in the refill request.
	/// </summary>
	public void RefillHeroes(List<ServiceHeroData> heroes, int energyRequired)
	{
		JSONObject heroIDArray = new JSONObject();

		foreach( ServiceHeroData hero in heroes )
		{
			if( hero.Energy < energyRequired )
			{
				heroIDArray.AddField(hero.ID);
			}
		}

		StartCoroutine(Service.RefillHeroes( heroIDArray ));
	}

	/// <summary>
	/// Finds the cheapest energy cost among the unlocked missions, then checks whether any unlocked
	/// hero has at least that much. With costs 5, 3 and 8 the threshold is 3. With no unlocked
	/// missions the method returns false.
	/// </summary>
	public bool HaveEnergyForAny()
	{
		bool haveEnergy = false;
		
		List<ServiceMissionData> missions = Managers.Missions.GetUnlockedMissions();
		if( missions.Count == 0 )
		{
			return false;
		}

		int requiredEnergy = missions[0].EnergyCost;
		for( int nInc=0; nInc<missions.Count; nInc++ )
		{
			if( missions[nInc].EnergyCost < requiredEnergy )
			{
				requiredEnergy = missions[nInc].EnergyCost;
			}
		}

		List<ServiceHeroData> heroes = Managers.Hero.GetUnlockedHeroes();
		for( int nInc=0; nInc<heroes.Count; nInc++ )
		{
			if( heroes[nInc].Energy >= requiredEnergy )
			{
				haveEnergy = true;
			}
		}
		
		return haveEnergy;
	}

	public void AutoSelectHeroes(ServiceMissionData mission)
	{
		selectedHeroes.Clear();
		
		List<ServiceHeroData> heroes = Managers.Hero.GetUnlockedHeroes();
		for( int i = 0; i < heroes.Count; i++ )
		{
			if( heroes[i].Energy >= mission.EnergyCost )
			{
				selectedHeroes.Add( heroes[i] );
			}
		}
		
		// When no hero has enough energy, all unlocked heroes are used, so the selection is never
		// left empty while heroes exist.
		if( selectedHeroes.Count == 0 )
		{
			selectedHeroes = heroes;
		}

		// Sorts by BaseDamage from highest to lowest, so the trim below keeps the strongest
		// heroes. With six heroes, RemoveRange(4, 2) drops the two weakest.
		selectedHeroes.Sort( 
			delegate(ServiceHeroData A, ServiceHeroData B) 
			{ 
				return B.BaseDamage.CompareTo(A.BaseDamage); 
			}
		);

		if( selectedHeroes.Count > MissionManager.maxHeroes )
		{
			selectedHeroes.RemoveRange( MissionManager.maxHeroes, selectedHeroes.Count - MissionManager.maxHeroes );
		}
	}
}

public static class ListExtensions
{
	/// <summary>
	/// Performs a Fisher–Yates shuffle. Unity's integer Random.Range excludes its upper bound, so j
	/// falls between 0 and i inclusive.
	/// </summary>
	public static void ShuffleInPlace<T>(this List<T> list)
	{
		for(int i = list.Count - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

}
