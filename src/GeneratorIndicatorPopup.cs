using UnityEngine;
using DorvaDex;

/// <summary>
/// Popup for a single generator; the static GenPopup always refers to the most recently awakened
/// instance.
/// </summary>
public class GeneratorIndicatorPopup : GenericPopup {

    /// <summary>
    /// The Generator Description
    /// </summary>
    [SerializeField]
    private GeneratorListItem generatorItem;

    [SerializeField]
    private UpgradeListItem generatorUpgradeItem;

	[SerializeField]
	private WorkerSlotsBox workerSlotsBox;

    [SerializeField]
    private GameObject secondaryCloseButton;

    /// <summary>
    /// ID of the Generator by which this Popup will be populated with
    /// </summary>
    private int                  generatorID;

    /// <summary>
    /// The Actual Popup.
    /// </summary>
    public static GeneratorIndicatorPopup GenPopup;

    [SerializeField]
    private FloatingTextGenericIcon tapRewardPrefab;

    /// <summary>
    /// Gets the resource path for the GeneratorIndicatorPopup prefab.
    /// </summary>
    /// <value>The resource path.</value>
    public static string ResourcePath
    {
        get
        {
            return "Popups/GeneratorIndicatorPopup";
        }
    }

    /// <summary>
    /// Gets the generator ID.
    /// </summary>
    /// <returns>The generator ID.</returns>
    public int GetGeneratorID()
    {
        return generatorID;
    }

    protected override void Awake()
    {
        base.Awake();
        // Set on Awake, so the static reference is only valid once the prefab has been loaded at
        // least once.
        GenPopup = this;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        MainHUDController.Instance.ToggleMenu();

        // Event scenes get an explicit set of HUD parts; elsewhere the village layout is shown.
        if (WorldMapController.Instance.isEventScene)
        {
            MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.TopBar | MainHUDController.EElement.AdButton | MainHUDController.EElement.MainNav | MainHUDController.EElement.SurvivorLevel | MainHUDController.EElement.HardCurrency | MainHUDController.EElement.QuestButton);
        }
        else
        {
            MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.Village);
        }

        // Any open boat popup is closed immediately so the two popups never show at the same time.
        BoatPopup boatPopup = FindObjectOfType<BoatPopup>();
        if(boatPopup != null)
        {
            Managers.Canvas.ImmediatelyClosePopup(boatPopup);
        }
    }

    /// <summary>
    /// This method Populates the Generator Indicator Popup with the given Generator ID.
    /// </summary>
    /// <param name="generatorID">Generator ID</param>
    public void Populate(int generatorID)
    {
        generatorItem.BounceIcon();

        this.generatorID = generatorID;

        Managers.Analytics.KAPI_SendNavAction("GeneratorPopup", generatorID.ToString());

        // ID 0 means no specific generator: the item and worker slots are hidden and a second
        // close button is shown instead.
        if (generatorID == 0)
        {
            generatorItem.gameObject.SetActive(false);
            secondaryCloseButton.SetActive(true);
            workerSlotsBox.gameObject.SetActive(false);
        }
        else
        {
            Managers.Generator.SetSelectedGeneratorID(generatorID);
            generatorItem.Populate(this, Managers.Generator.GetGenerator(generatorID));
            generatorItem.gameObject.SetActive(true);
            workerSlotsBox.gameObject.SetActive(true);
            secondaryCloseButton.SetActive(false);
        }

        // Looked up again regardless of the branch above, so ID 0 still reaches the null check
        // here.
        ServiceGeneratorData generator = Managers.Generator.GetGenerator(generatorID);
        if (generator == null)
        {
            workerSlotsBox.Show(false, false);
        }
        else
        {
            // The upgrade item is hidden for event generators but is still populated.
            generatorUpgradeItem.gameObject.SetActive(!generator.IsEventGenerator);
            generatorUpgradeItem.Populate(generatorID);

            // Worker slots appear only for event generators with a nonzero ID; the second flag
            // reports whether the generator has been built.
            workerSlotsBox.Show( generatorID != 0 && generator.IsEventGenerator, generator.Level > 0);
            if (generator.IsEventGenerator)
            {
                workerSlotsBox.Populate(generatorID);
            }
        }
    }

	/// <summary>
	/// Update the worker display items
	/// </summary>
	public void RefreshWorkerDisplay()
	{
		ServiceGeneratorData generator = Managers.Generator.GetGenerator (generatorID);

        if (generator == null)
        {
            workerSlotsBox.Show(false, false);
        }
        else
        {
            workerSlotsBox.Show(generator.IsEventGenerator, generator.Level>0);
            if (generator.IsEventGenerator)
            {
                workerSlotsBox.Populate(generatorID);
            }
        }
	}
    
    public static void OnTapGenerator(ServiceGeneratorData generator)
    {
		// While this feature is locked, tapping neither gives a reward nor opens the popup.
		if (Managers.Quests.IsFeatureLocked("tap_for_sanddollars"))
			return;

        ServiceEventData evt = Managers.Events.GetEventByID(generator.EventID);
        // Tapping for bonus generator rewards each tap
        if (generator.ID != 0)
        {
            //if the generator isn't from an event, it can always accept tap rewards
            if (evt == null || evt.IsEventTracking)
            {
                if (Managers.Generator.TapMultiplier != 0)
                {
                    float multiplier = (float) Managers.Generator.TapMultiplier;
                    // The +1 guarantees at least one item per tap even when the time-based reward
                    // is zero.
                    Managers.Item.AddUserItem(generator.ItemID, Managers.Generator.GetThisRewardGainedWithTimeElapsed(multiplier,generator.ID) + 1);

                    VillageGenerator.FloatText(generator);
                }
            }
        }

		// The tap reward above is still paid even when this feature keeps the popup closed.
		if (Managers.Quests.IsFeatureLocked ("generator_ui"))
			return;
			
		// Loads the popup without opening it, so the open check and Populate below run on the same
		// instance.
		GeneratorIndicatorPopup popup = ResourcePopup.StaticLoadAndDontOpenPopup<GeneratorIndicatorPopup>();

        if (Managers.Canvas.IsPopupOpen(popup))
        {
            // If our Generator Indicator Popup is already open, and we are clicking on a new generator, then update.
            if (popup.GetGeneratorID() == generator.ID && generator.ID != 0)
            {
                //If our Generator Indicator Popup is open, but we are clicking on the same generator, then don't update.
                //This will prevent always hiding the tool tips, as they would update every time you click on the generator.
            }
            else
            {
                popup.Populate(generator.ID);

            }
        }
        else 
        {
            //open the Generator Indicator Popup, and populate with the generator ID.
            popup.Populate(generator.ID);
            // Populate runs before opening so the first frame shows the correct generator.
            Managers.Canvas.OpenPopup(popup, new PopupTransitionDefinition(popup, new PopupEffectBase[] { popup.AutomaticPopupEffect }, null));

        }

    }

    public void OnDownArrow()
    {
        // Clears the selection before closing so no generator stays highlighted.
        Managers.Generator.SetSelectedGeneratorID(0);
        OnClickExit();
    }
}
