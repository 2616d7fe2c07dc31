/// <summary>
/// String keys for tracked player statistics. Most come in pairs of a lifetime key and a *_session
/// key, while total_resets and max_player_level have no session variant.
/// </summary>
public static class StatisticKeys
{
	public const string SC_EARNED = "sc_earned";
	public const string SC_EARNED_SESSION = "sc_earned_session";
	public const string SC_SPENT = "sc_spent";
	public const string SC_SPENT_SESSION = "sc_spent_session";
	public const string NUM_TAPS = "num_taps";
	public const string NUM_TAPS_SESSION = "num_taps_session";
	public const string BUILDINGS_UPGRADED = "buildings_upgraded";
	public const string BUILDINGS_UPGRADED_SESSION = "buildings_upgraded_session";
	public const string HEROES_FOUND = "heroes_found";
	public const string HEROES_FOUND_SESSION = "heroes_found_session";
	public const string TOTAL_RESETS = "total_resets";
	public const string MAX_PLAYER_LEVEL = "max_player_level";
}
