/*
 * Fills one profile card with a user's name and a level label such as "Level 12".
 */
using UnityEngine;
using TMPro;
using DorvaDex;

public class ProfileSyncBox : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI levelLabel;

    public void SetUserData(ServiceUserData userData)
    {
        nameLabel.text = userData.Name;
        levelLabel.text = "Level " + userData.Level;
    }
}
