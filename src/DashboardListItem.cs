/*
 * Shows one generator row on the dashboard. Populate hands the generator to the generator view and
 * its ID to the upgrade view, stores that ID and picks the background sprite. While the row is
 * enabled, each GENERATOR_DATA_UPDATED message picks the sprite again from the stored ID's current
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardListItem : MonoBehaviour 
{
	[SerializeField]
	private GeneratorListItem generatorUI;

	[SerializeField]
	private UpgradeListItem upgradeUI;

    [SerializeField]
    private Image background;
    [SerializeField]
    private Sprite bgOn;
    [SerializeField]
    private Sprite bgOff;

	/// <summary>
	/// Set only by Populate; until then it stays 0, which is the ID RefreshBackground would look
	/// up.
	/// </summary>
	private int _id;

	public int GeneratorID{get{return _id;}}

    private void OnEnable()
    {
        Messenger.AddListener("GENERATOR_DATA_UPDATED", RefreshBackground);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("GENERATOR_DATA_UPDATED", RefreshBackground);
    }

    public void Populate(ServiceGeneratorData generator)
	{
		generatorUI.Populate(null, generator);

		upgradeUI.Populate(generator.ID);

		_id = generator.ID;

        RefreshBackground();
	}

    void RefreshBackground()
    {
        int level = Managers.Generator.GetGeneratorLevel(_id);
        if (level == 0)
        {
            background.sprite = bgOff;
        }
        else
        {
            background.sprite = bgOn;
        }
    }
}
