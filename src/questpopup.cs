/*
 * Lists the player's active quests in a popup with pooled row objects and handles claim taps.
 * Opening refreshes the rows and hides HUD elements; closing destroys claim effects and restores
 * the HUD unless the store popup is open. Claiming goes through QuestManager, which recomputes
 * active quests, so the list is refreshed right after.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;


[NavigationID(ID = "QuestPopup")]
public class QuestPopup : GenericPopup
{
	public static string ResourcePath {
		get {
			return "Popups/QuestPopup";
		}
	}


	[SerializeField]
	private QuestListItem questItemTemplate;

	[SerializeField]
	private GameObject claimEffects;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		Refresh();
		SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
	}

	protected override void OnDisable()
	{
		foreach (var effect in effects) Destroy(effect);

		base.OnDisable();
		if (!Managers.Canvas.IsPopupOpen(StorePopup.instance))
		{
			SynapseBehaviourSingleton<MainHUDController>.Instance.RestoreSavedHUD();
		}
	}

	private List<GameObject> effects = new List<GameObject>();
	void Refresh()
	{
		// The template is active while rows are cloned, so new rows start active; it is hidden
		// again at the end.
		questItemTemplate.gameObject.SetActive(true);

		var questData = Managers.Quests.ActiveQuests;

		// Sorts the manager's own ActiveQuests list in place, with completed quests first through
		// GetSortOrder.
		questData.Sort((ServiceQuestData a, ServiceQuestData b) => a.GetSortOrder().CompareTo(b.GetSortOrder()));

		// List item setup
		for (int i = 0; i < questData.Count; ++i)
		{
			var quest = questData[i];
			QuestListItem questItem = null;

			// Create new list item as necessary
			if (i >= questListItems.Count)
			{
				// Rows are pooled, and new ones are cloned under the template's parent only when
				// there are more quests than rows.
				questItem = Instantiate(questItemTemplate, questItemTemplate.transform.parent) as QuestListItem;
				questItem.transform.Identity();
				questListItems.Add(questItem);
			}
			else
			{
				questItem = questListItems[i];
				questItem.gameObject.SetActive(true);
			}

			questItem.Populate(quest);
		}

		// Deactivate unused list items
		for (int i = questData.Count; i < questListItems.Count; ++i)
		{
			questListItems[i].gameObject.SetActive(false);
		}

		questItemTemplate.gameObject.SetActive(false);
		StartCoroutine(ReBuild());
	}

	IEnumerator ReBuild()
	{
		// Waits one frame so the row changes are in place before the layout is forced to rebuild.
		yield return null;
		LayoutRebuilder.ForceRebuildLayoutImmediate(questItemTemplate.transform.parent as RectTransform);
	}

	private List<QuestListItem> questListItems = new List<QuestListItem>();

	// Called directly from execute button response when its in the completable state
	public void OnTapClaim(QuestListItem tappedQuestEntry) 
	{
		// Ignored while the manager is paused, which includes waiting for a claim's rewards.
		if (Managers.Quests.IsPaused) return;

		if (Managers.Quests.IsQuestCompleted(tappedQuestEntry.QuestID))
		{
			Managers.Quests.ClaimCompletedQuest(tappedQuestEntry.QuestID);

			var effect = Instantiate(claimEffects);
			// The effect goes under the tapped row for Identity(), then under the popup; SetParent
			// keeps world position by default, so it stays at the row while the popup owns it and
			// destroys it in OnDisable.
			effect.transform.SetParent(tappedQuestEntry.transform);
			effect.transform.Identity();
			effect.transform.SetParent(transform);
			effect.SetActive(true);
			effects.Add(effect);

			Refresh();

			Managers.Analytics.KAPI_SendNavAction("QuestClaimed", tappedQuestEntry.QuestID.ToString());
		}
		else
		{
			// An incomplete quest opens the details popup instead of being claimed.
			Managers.Analytics.KAPI_BeginNavAction("QuestDetailsPopup");
			var popup = ResourcePopup.StaticLoadAndOpenPopup<QuestDetailsPopup>();
			popup.Populate(Managers.Quests.GetQuestByID(tappedQuestEntry.QuestID));
			Managers.Analytics.KAPI_SendNavAction("QuestDetailsPopup", tappedQuestEntry.QuestID.ToString());
		}
	}
}
