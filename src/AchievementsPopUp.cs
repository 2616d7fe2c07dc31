/*
 * Shows every achievement as a row cloned from a template. On enable the popup rebuilds its rows,
 * switches the HUD to popup mode and listens for "ACHIEVEMENT_DATA_UPDATED". That message makes
 * each existing row refetch its data. On disable it stops listening and saves the achievement
 * data.
 */
using System.Collections.Generic;
using System;
using DorvaDex;

using UnityEngine;
using CalveLor;

[NavigationID(ID = "AchievementPopup")]
public class AchievementsPopup : GenericPopup
{
	[SerializeField] private AchievementListItem itemTemplate;

	private List<AchievementListItem> listItems			= new List<AchievementListItem>();
	private int						  category;



    public static string ResourcePath { get { return "Popups/AchievementsPopup"; } }

    protected override void OnEnable()
	{
		base.OnEnable();

	    // Rebuilds the list before subscribing, so Refresh only ever walks rows from this build.
	    Populate();

        SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup);

        Messenger.AddListener("ACHIEVEMENT_DATA_UPDATED", Refresh);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		Messenger.RemoveListener("ACHIEVEMENT_DATA_UPDATED", Refresh);

        Managers.Achievement.SaveAchievementData();
    }

	private void Refresh()
	{
		foreach (AchievementListItem item in listItems)
		{
			item.Refresh();
		}
	}

	public void Populate()
	{
		// Activated before cloning so the clones start active, then hidden again at the end.
		itemTemplate.gameObject.SetActive(true);
		Transform parent = itemTemplate.transform.parent;
		// Destroys the previous build's rows while keeping the template itself.
		parent.DestroyChildren(new Transform[]{ itemTemplate.transform });
		listItems.Clear();

		List<ServiceAchievementData> shownAchievements = Managers.Achievement.GetAllAchievements();
        // Sorts ascending by sort order, so lower values appear first.
        shownAchievements.Sort((a, b) => a.GetSortOrder().CompareTo(b.GetSortOrder()));
        foreach (ServiceAchievementData data in shownAchievements)
		{
			AchievementListItem newItem = Instantiate(itemTemplate);
			newItem.transform.SetParent(parent);

            newItem.transform.Identity();
            newItem.Populate(data);
			listItems.Add(newItem);
		}
		itemTemplate.gameObject.SetActive(false);
	}

	public void ToggleCategory(int id)
	{
		// Stores the id and then rebuilds the whole list.
		category	= id;
		Populate();
	}
}
