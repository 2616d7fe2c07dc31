/*
 * Holds the four leveling sprites of one visual theme as a ScriptableObject asset. Two shared
 * instances, Standard and Events, are loaded from Resources on first access and cached in static
 * fields. PlayerLevelIndicator picks between them by XP track.
 */
using UnityEngine;

public class LevelingAssets : ScriptableObject
{
    [SerializeField]
    Sprite levelUpStarSmall;
    public Sprite LevelUpStarSmall { get { return levelUpStarSmall; } }
    [SerializeField]
    Sprite levelUpStarLarge;
    public Sprite LevelUpStarLarge { get { return levelUpStarLarge; } }
    [SerializeField]
    Sprite levelProgressBar;
    public Sprite LevelProgressBar { get { return levelProgressBar; } }
    [SerializeField]
    Sprite levelUpText;
    public Sprite LevelUpText { get { return levelUpText; } }

    static LevelingAssets standard;
    public static LevelingAssets Standard
    {
        get
        {
            // If the asset is missing or is not a LevelingAssets, the cast yields null, nothing is
            // cached, and the load is retried on the next access.
            standard = standard ?? Resources.Load("UI/Leveling/LevelingAssetsStandard") as LevelingAssets;
            return standard;
        }
    }

    static LevelingAssets events;
    public static LevelingAssets Events
    {
        get
        {
            events = events ?? Resources.Load("UI/Leveling/LevelingAssetsEvents") as LevelingAssets;
            return events;
        }
    }
}
