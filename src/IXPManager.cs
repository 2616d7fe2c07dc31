/*
 * Experience and level contract; XP values are doubles, and LevelUp hands its rewards to a
 * LevelUpCallback.
 */
using System.Collections.Generic;

public delegate void LevelUpCallback( List<ServiceRewardItemData> rewards );

public interface IXPManager
{
    int Level { get; }
    double XP { get; }
    double NextLevelXP { get; }
    void IncrementXP( double amount );
    void ResetXP();
    void LevelUp( LevelUpCallback callback );
}
