/*
 * Shows one quest task as a list row: its description, plus a checkbox when it is completed and a
 * progress bar when it is not.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestTaskListItem : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI taskDescription;

	[SerializeField]
	private GameObject checkbox;

	[SerializeField]
	private TMP_FontAsset CompletedFont;

	[SerializeField]
	private TMP_FontAsset UncompleteFont;

	[SerializeField]
	private GameObject progressBarContainer;

	[SerializeField]
	private Image progressBar;

	[SerializeField]
	private Color color;

	/// <summary>
	/// Completed rows use the completed font and material, the configured color and normal style,
	/// with the bar hidden; others are white and bold and show GetProgress as the bar fill.
	/// </summary>
	public void Populate(ServiceQuestTaskData task, bool isCompleted)
	{
		taskDescription.text = task.description;
		checkbox.SetActive(isCompleted);

		if (isCompleted)
		{
			taskDescription.font = CompletedFont;
			taskDescription.color = color;
			taskDescription.fontStyle = FontStyles.Normal;
			taskDescription.fontMaterial = CompletedFont.material;
			progressBarContainer.SetActive(false);
		}
		else
		{
			taskDescription.font = UncompleteFont;
			taskDescription.color = Color.white;
			taskDescription.fontStyle = FontStyles.Bold;
			taskDescription.fontMaterial = UncompleteFont.material;
			progressBarContainer.SetActive(true);
			progressBar.fillAmount = task.GetProgress();
		}
	}
}
