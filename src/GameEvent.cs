/// <summary>
/// Names the game-level events as string constants, each value spelled exactly like its constant,
/// so every use shares one identifier and a mistyped name fails to compile instead of silently
/// never matching. They cover data refreshes (the many *_DATA_UPDATED entries), screen and
/// navigation steps, popups, combat outcomes, purchases and ads, and loading progress. Being const,
/// the values are inlined where used, so a changed value only reaches callers that are rebuilt.
/// Adding an event means adding a constant here; the class has no state or methods.
/// </summary>
public static class GameEvent
{
	public const string CREDENTIALS_UPDATED = "CREDENTIALS_UPDATED";
	public const string MULTIPLE_ACCOUNTS_DETECTED = "MULTIPLE_ACCOUNTS_DETECTED";
	public const string PLAYER_SETTING_UPDATED = "PLAYER_SETTING_UPDATED";
	public const string PLAYER_DATA_UPDATED = "PLAYER_DATA_UPDATED";
	public const string CONFIG_DATA_UPDATED = "CONFIG_DATA_UPDATED";
	public const string NAVIGATE_TO = "NAVIGATE_TO";
	public const string VIEWING_BUILDING = "VIEWING_BUILDING";
	public const string LOCATION_CHANGED = "LOCATION_CHANGED";
	public const string ITEM_DATA_UPDATED = "ITEM_DATA_UPDATED";
	public const string DISPLAY_CURRENCY_TUTORIAL = "DISPLAY_CURRENCY_TUTORIAL";
	public const string HERO_DATA_UPDATED = "HERO_DATA_UPDATED";
	public const string MISSION_DATA_UPDATED = "MISSION_DATA_UPDATED";
	public const string UPGRADE_DATA_UPDATED = "UPGRADE_DATA_UPDATED";
	public const string AVAILABLE_PARTIES_UPDATED = "AVAILABLE_PARTIES_UPDATED";
	public const string PARTY_DATA_UPDATED = "PARTY_DATA_UPDATED";
	public const string CLOSE_PARTY_POPUP = "CLOSE_PARTY_POPUP";
	public const string GENERATOR_DATA_UPDATED = "GENERATOR_DATA_UPDATED";
	public const string GENERATOR_MODE_UPDATED = "GENERATOR_MODE_UPDATED";
	public const string SCROLL_TO_GENERATOR = "SCROLL_TO_GENERATOR";
	public const string BUILDING_DATA_UPDATED = "BUILDING_DATA_UPDATED";
	public const string ACHIEVEMENT_DATA_UPDATED = "ACHIEVEMENT_DATA_UPDATED";
	public const string QUEST_COMPLETED = "QUEST_COMPLETED";
	public const string DAMAGE_DEALT = "DAMAGE_DEALT";
	public const string ENEMY_KILLED = "ENEMY_KILLED";
	public const string ENEMY_FLED = "ENEMY_FLED";
	public const string ENEMY_RESPAWNED = "ENEMY_RESPAWNED";
	public const string MISSION_UPDATED = "MISSION_UPDATED";
	public const string ASCENSION_UPDATED = "ASCENSION_UPDATED";
	public const string SCREEN_NAVIGATING_AWAY = "SCREEN_NAVIGATING_AWAY";
	public const string SCREEN_LOADED = "SCREEN_LOADED";
	public const string SCREEN_ANCHORED = "SCREEN_ANCHORED";
	public const string BACK_BUTTON_TAPPED = "BACK_BUTTON_TAPPED";
	public const string HOME_BUTTON_TAPPED = "HOME_BUTTON_TAPPED";
	public const string NOTIFICATION_UPDATED = "NOTIFICATION_UPDATED";
	public const string LOCATION_TRANSITION = "LOCATION_TRANSITION";
	public const string TRANSLATE_TO_TRANSFORM = "TRANSLATE_TO_TRANSFORM";
	public const string POPUPS_UPDATED = "POPUPS_UPDATED";
	public const string ALL_POPUPS_CLOSED = "ALL_POPUPS_CLOSED";
	public const string FULL_SCREEN_POPUP = "FULL_SCREEN_POPUP";
	public const string INITIAL_DATA_UPDATED = "INITIAL_DATA_UPDATED";
	public const string NEW_API_VERSION_DETECTED = "NEW_API_VERSION_DETECTED";
	public const string VERSION_UPDATED = "VERSION_UPDATED";
	public const string STORE_DATA_UPDATED = "STORE_DATA_UPDATED";
	public const string BOOSTS_UPDATED = "BOOSTS_UPDATED";
	public const string SHOW_AD_POPUP = "SHOW_AD_POPUP";
	public const string IAP_ITEMS_UPDATED = "IAP_ITEMS_UPDATED";
	public const string IAP_PURCHASE_SUCCESS = "IAP_PURCHASE_SUCCESS";
	public const string IAP_PURCHASE_FAILED = "IAP_PURCHASE_FAILED";
	public const string IAP_INITIALIZED = "IAP_INITIALIZED";
	public const string REWARD_DATA_DISPLAYED = "REWARD_DATA_DISPLAYED";
	public const string EVENT_DATA_UPDATED = "EVENT_DATA_UPDATED";
	public const string KONGREGATE_ACCOUNT_CHANGE = "KONGREGATE_ACCOUNT_CHANGE";
	public const string ASSET_LOADING_PROGRESS = "ASSET_LOADING_PROGRESS";
}
