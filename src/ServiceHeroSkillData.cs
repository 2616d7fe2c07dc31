/*
 * Describes one hero skill parsed from JSON: its type, the ID it targets and its boost numbers,
 * with Value scaled by the level of the hero being parsed. ProdMultiplier exposes Value for
 * production math, while AssetPrefab and Description pick an icon and a text per type.
 */
using System;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class ServiceHeroSkillData : ServiceData
{
	public enum EType
	{
		survivalist,
		prospector,
		teamwork,
		burst,
		ally_boost,
		generator_boost,
		item_boost,
		item_location_boost
	}

	public readonly int ID;
	public readonly string Name;
	public readonly EType Type;

	public readonly float Base;
	public readonly float Increment;
	public readonly float Value;
	public readonly float Cost;
	public readonly float Duration;
	public readonly ServiceAssetPrefabData assetPrefab;

	/// <summary>
	/// Set by ServiceHeroData just before its skills are parsed. Being static, it is shared by all
	/// parsing.
	/// </summary>
	public static int CurrentParsingHeroLevel;

	public ServiceHeroSkillData()
	{
	}

	public ServiceHeroSkillData(JSONObject json)
	{
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValueEnum("type", out Type, EType.survivalist);

		JSONObject BoostJson = null;
		if (json.TryGetField("boost", out BoostJson))
		{
			// A boost without an id gets int.MinValue, which callers treat as matching every
			// target. With no boost object at all, ID and the numbers stay 0.
			BoostJson.FieldValue("id", out ID, int.MinValue);
			BoostJson.FieldValue("base", out Base, 0f);
			BoostJson.FieldValue("increment", out Increment, 0f);
			BoostJson.FieldValue("value", out Value, 0f);
			BoostJson.FieldValue("cost", out Cost, 0f);
			BoostJson.FieldValue("duration", out Duration, 0f);

			if (Value == 0)
			{
				// Without an explicit value, the skill grows per level above 1. Base 0.1 and
				// increment 0.05 at level 3 give 0.2, and level 0 is treated as 1.
				Value = Base + Increment * (Mathf.Max(1, CurrentParsingHeroLevel) - 1);
			}
		}

		json.FieldValue("icon", out assetPrefab);
	}

	public float ProdMultiplier
	{
		get { return Value; }
	}

	public ServiceAssetPrefabData AssetPrefab
	{
		get
		{
			ServiceAssetPrefabData _assetPrefab = null;

			switch(Type)
			{
				case EType.ally_boost:
					_assetPrefab = new ServiceAssetPrefabData("buddy_boost_icon", 3000);
					break;

				case EType.item_boost:
					ServiceItemData item = Managers.Item.GetItemData(ID);

					if(item && item.ImageAsset)
					{
						_assetPrefab = item.ImageAsset;
					}

					break;

				case EType.generator_boost:

					if(ID == int.MinValue)
					{
						_assetPrefab = new ServiceAssetPrefabData("sanddollar_boost_icon", 3000);
					}
					else
					{
						ServiceGeneratorData generator = Managers.Generator.GetGenerator(ID);

						if(generator && generator.ImageAsset)
						{
							_assetPrefab = generator.ImageAsset;
						}
					}


				break;

				case EType.item_location_boost:
					ServiceWorldLocationData loc = Managers.World.GetLocationByID(ID);

					if(loc)
					{
						// Returns the location's image directly, skipping the fallback below.
						return loc.ImageAsset;
					}
					break;

				case EType.burst:
				case EType.prospector:
				case EType.survivalist:
				case EType.teamwork:
				{
					_assetPrefab = new ServiceAssetPrefabData(Type.ToString() + "_icon", 3000);
				}
				break;
			}

			if(_assetPrefab == null)
			{
				// Used whenever no type-specific icon was found.
				_assetPrefab = new ServiceAssetPrefabData("building_hammer_icon", 3001);
			}

			return _assetPrefab;
		}
	}

	public string Description
	{
		get
		{
			switch(Type)
			{
				case EType.ally_boost:
					// Value becomes a percent by plain string concatenation, so 0.25 shows as 25%.
					return $"Boosts nearby survivor production +{Value * 100 + "%"}";

				case EType.item_boost:
					ServiceItemData item = Managers.Item.GetItemData(ID);

					return $"{(item == null ? "<unknown item>" : item.Name)} production +{Value * 100 + "%"}";

				case EType.generator_boost:
					ServiceGeneratorData generator = Managers.Generator.GetGenerator(ID);
					var passive = "Passive: ";
					return $"{passive}{(ID == int.MinValue ? "Sand Dollar" : (generator == null ? "<unknown generator>" : generator.Name))} production +{Value * 100 + "%"}";

				case EType.item_location_boost:
					ServiceWorldLocationData loc = Managers.World.GetLocationByID(ID);

					return $"Any {(loc == null ? "<unknown location>" : loc.name)} production +{Value * 100 + "%"}";

				case EType.burst:
					return $"Freezes the timer for {Base} seconds.";

				case EType.prospector:
					// The 0% format multiplies by 100, so a Base of 0.5 shows as 50%.
					return $"Instant {Base:0%} bonus damage.";

				case EType.survivalist:
					return $"2x speed boost for {Duration} seconds.";

				case EType.teamwork:
					return $"{Base:0%} increased damage of all friendly survivors for {Duration} seconds.";

			}


				// Reached only for values outside the handled types.
				return "<unknown skill>";
		}
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHeroSkillData(json);
	}
}
