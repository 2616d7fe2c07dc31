/*
 * Fills one leaderboard row with rank, name and level. The row is yellow when its rank matches the
 * first entry of the event manager's current player rank list, and white otherwise.
 */
using UnityEngine;
using TMPro;

public class RankListItem : MonoBehaviour
{

    [SerializeField]
    private TextMeshProUGUI playerName;
    [SerializeField]
    private TextMeshProUGUI playerLevel;

    ServiceEventRankingData data;

    public void Populate(ServiceEventRankingData data)
    {
        this.data = data;
        playerName.text = data.rank + ". " + data.name;
        playerLevel.text = "Lv " + data.level;

        if (data.rank == Managers.Events.currentPlayerRank[0].rank)
        {
            playerName.color = Color.yellow;
            playerLevel.color = Color.yellow;
        }
        else
        {
            playerName.color = Color.white;
            playerLevel.color = Color.white;
        }
    }

}
