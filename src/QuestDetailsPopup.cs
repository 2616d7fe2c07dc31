/*
 * Fills a popup with a quest's name and its first incomplete task, showing the view button only
 * when that task has a navigation link, which OnTapView then follows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DEF = GameDefinitions;

public class QuestDetailsPopup : GenericPopup
{
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI nextTask;
    [SerializeField] private TextMeshProUGUI description;
    [SerializeField] private Button viewButton;

    private ServiceQuestTaskData _task;

    public static string ResourcePath { get { return "Popups/Quest Details Popup"; } }

    public void Populate(ServiceQuestData quest)
    {
        title.text = quest.name;

        _task = null;
        // Tasks are checked in order, and the first one the quest manager does not report as
        // completed becomes _task, which OnTapView also uses, so Populate must run first.
        for (int i = 0; i < quest.tasks.Count; i++)
        {
            if (!Managers.Quests.IsTaskCompleted(quest.id, i))
            {
                _task = quest.tasks[i];
                break;
            }
        }

        nextTask.text = "Next Step:\n" + _task.description;
        description.text = Managers.Quests.GetTaskDescription(_task.type);

        viewButton.gameObject.SetActive(_task.hasNavigateLink);
    }

    public void OnTapView()
    {
        if (_task.hasNavigateLink)
        {
            _task.NavigateTo();
        }
    }
}
