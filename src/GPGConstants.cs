/// <summary>
/// Holds the identifiers of nineteen achievements as compile-time string constants, one per
/// achievement, so callers refer to an achievement by a readable name instead of repeating its
/// identifier string. Because they are const, each value is copied into the calling code when it is
/// compiled, so changing one means rebuilding every assembly that uses it. Every name is lower case
/// with an achievement_ prefix, and the class holds no state and has no methods.
/// </summary>
public static class GPGConstants{
	public const string achievement_sand_dollar_safe = "<ACHIEVEMENT_ID_SAND_DOLLAR_SAFE>";
	public const string achievement_not_so_deserted = "<ACHIEVEMENT_ID_NOT_SO_DESERTED>";
	public const string achievement_sand_dollar_vault = "<ACHIEVEMENT_ID_SAND_DOLLAR_VAULT>";
	public const string achievement_genergr8 = "<ACHIEVEMENT_ID_GENERGR8>";
	public const string achievement_sea_the_world = "<ACHIEVEMENT_ID_SEA_THE_WORLD>";
	public const string achievement_coconut_radio_tuner = "<ACHIEVEMENT_ID_COCONUT_RADIO_TUNER>";
	public const string achievement_survivor_celebration = "<ACHIEVEMENT_ID_SURVIVOR_CELEBRATION>";
	public const string achievement_village_elder = "<ACHIEVEMENT_ID_VILLAGE_ELDER>";
	public const string achievement_hammer_and_nails = "<ACHIEVEMENT_ID_HAMMER_AND_NAILS>";
	public const string achievement_well_played = "<ACHIEVEMENT_ID_WELL_PLAYED>";
	public const string achievement_sand_dollar_piggybank = "<ACHIEVEMENT_ID_SAND_DOLLAR_PIGGYBANK>";
	public const string achievement_survivor_party = "<ACHIEVEMENT_ID_SURVIVOR_PARTY>";
	public const string achievement_village_leader = "<ACHIEVEMENT_ID_VILLAGE_LEADER>";
	public const string achievement_garden_party = "<ACHIEVEMENT_ID_GARDEN_PARTY>";
	public const string achievement_pier_review = "<ACHIEVEMENT_ID_PIER_REVIEW>";
	public const string achievement_village_spokesperson = "<ACHIEVEMENT_ID_VILLAGE_SPOKESPERSON>";
	public const string achievement_survivor_shindig = "<ACHIEVEMENT_ID_SURVIVOR_SHINDIG>";
	public const string achievement_villager = "<ACHIEVEMENT_ID_VILLAGER>";
	public const string achievement_survivor_festival = "<ACHIEVEMENT_ID_SURVIVOR_FESTIVAL>";

}
