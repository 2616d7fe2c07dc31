/*
 * Renders one quest entry: its name, a background chosen by completion, an item or hero reward
 * widget, and one row per task. Task rows are cloned from a template and pooled in a list that is
 * reused across Populate calls, with extra rows hidden. As an ILayoutElement it reports only a
 * minimum height taken from the task rows' parent, and it asks for a layout rebuild on enable,
 * disable, parent changes and animated property changes so layout groups re-read that height.
 * ExecuteInEditMode lets these layout hooks run in the editor too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DEF = GameDefinitions;
using CalveLor;

[ExecuteInEditMode]
public class QuestListItem : UIBehaviour, ILayoutElement
{
    [SerializeField] private QuestTaskListItem questTaskTemplate;
    [SerializeField] private GameObject claimQuestButton;
    [SerializeField] private TextMeshProUGUI questName;
    [SerializeField] private ItemWidget itemTemplate;
    [SerializeField] private FragmentWidget heroTemplate;
    [SerializeField] private Sprite NotReadyBG;
    [SerializeField] private Sprite ReadyBG;
    [SerializeField] private Image bg;

    private int questID;
    private List<QuestTaskListItem> questTaskListItems = new List<QuestTaskListItem>();

    public int QuestID {  get { return questID; } }

    public void Populate(ServiceQuestData quest)
    {
        questID = quest.id;

        questName.text = quest.name;

        var isCompleted = Managers.Quests.IsQuestCompleted(questID);
        // Completed quests get ReadyBG, others NotReadyBG.
        bg.sprite = isCompleted ? ReadyBG : NotReadyBG;

        //coin and hero size are different, but padding and anchoring lets us use one template.
        CanvasGroup canvasGroup = null;
        switch (quest.reward.type)
        {
            case ServiceQuestRewardData.EType.Item:
                heroTemplate.gameObject.SetActive(false);
                itemTemplate.gameObject.SetActive(true);
                itemTemplate.Populate(quest.reward.itemID, quest.reward.amount);
                UtilitiesUI.MakeTooltip(itemTemplate, Managers.Item.GetItemData(quest.reward.itemID));
                canvasGroup = itemTemplate.GetComponent<CanvasGroup>();
                break;
            case ServiceQuestRewardData.EType.Hero:
                itemTemplate.gameObject.SetActive(false);
                heroTemplate.gameObject.SetActive(true);
                heroTemplate.Populate(quest.reward.itemID, quest.reward.amount);
                UtilitiesUI.MakeTooltip(heroTemplate, Managers.Hero.GetHero(quest.reward.itemID));
                canvasGroup = heroTemplate.GetComponent<CanvasGroup>();
                break;
        }

        // Once the quest is completed, the reward widget stops being interactable and blocking
        // raycasts. Reward types other than Item and Hero leave canvasGroup null, and both widgets
        // keep their previous active state.
        if (canvasGroup != null)
        {
            canvasGroup.interactable = !isCompleted;
            canvasGroup.blocksRaycasts = !isCompleted;
        }

        //tasks
        questTaskTemplate.gameObject.SetActive(true);
        // i is declared outside the loop so the second loop resumes at the first unused pooled
        // row; with five pooled rows and three tasks, rows 0 to 2 are filled and rows 3 and 4
        // hidden.
        var i = 0;
        for (; i < quest.tasks.Count; i++)
        {
            var taskData = quest.tasks[i];
            QuestTaskListItem item = null;

            //Get a QuestTaskListItem
            if (i >= questTaskListItems.Count)
            {
                // New rows share the template's parent and get their transform reset.
                item = Instantiate(questTaskTemplate, questTaskTemplate.transform.parent) as QuestTaskListItem;
                item.transform.Identity();

                questTaskListItems.Add(item);
            }
            else
            {
                item = questTaskListItems[i];
                item.gameObject.SetActive(true);
            }

            item.Populate(taskData, Managers.Quests.IsTaskCompleted(questID, i));
        }

        //Deactivate any extra QuestTaskListItems
        for (; i < this.questTaskListItems.Count; i++)
        {
            this.questTaskListItems[i].gameObject.SetActive(false);
        }

        // The template was switched on above so clones start active; it is hidden again so it
        // never shows as a row.
        questTaskTemplate.gameObject.SetActive(false);
    }

    #region ILayoutElement

    public int layoutPriority { get { return 0; } }
    public float flexibleHeight { get { return 0; } }
    public float flexibleWidth { get { return 0; } }
    /// <summary>
    /// Falls back to 300 when no template is assigned; every other layout value reported here is 0.
    /// </summary>
    public float minHeight { get { return (questTaskTemplate == null)? 300 : (questTaskTemplate.transform.parent as RectTransform).sizeDelta.y; } }
    public float minWidth { get { return 0; } }
    public float preferredHeight { get { return 0; } }
    public float preferredWidth { get { return 0; } }

    public void CalculateLayoutInputHorizontal() { }
    public void CalculateLayoutInputVertical() { }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        SetDirty();
    }

    protected override void OnDisable()
    {
        SetDirty();
        base.OnDisable();
    }

    protected override void OnTransformParentChanged()
    {
        SetDirty();
    }

    protected override void OnDidApplyAnimationProperties()
    {
        SetDirty();
    }

    protected override void OnBeforeTransformParentChanged()
    {
        SetDirty();
    }

    /// <summary>
    /// Does nothing while the component is inactive; otherwise asks LayoutRebuilder to rebuild this
    /// rect's layout.
    /// </summary>
    protected void SetDirty()
    {
        if (!IsActive())
        {
            return; 
        }

        LayoutRebuilder.MarkLayoutForRebuild(this.transform as RectTransform); 
    }
}
