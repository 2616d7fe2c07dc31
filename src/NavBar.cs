/*
 * Keeps one nav bar button highlighted for the screen type being shown, mapping screen types to
 * child buttons by their order in the hierarchy. Init copies the serialized sprites into
 * NavButton's static fields, fills the type-to-button map and selects the town button. Start calls
 * Init, and the hasInited flag makes any later call do nothing. While the bar is enabled, each
 * "NAVIGATE_TO" message carries a type that goes through SelectNavButton, which moves the
 * highlight. SetNavButtonLocked forwards a lock state to a mapped button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NavBar : MonoBehaviour
{
	[SerializeField]
	private Sprite	navButtonOn;
	[SerializeField]
	private Sprite	navButtonOff;
	[SerializeField]
	private Sprite	navButtonOnHome;
	[SerializeField]
	private Sprite	navButtonOffHome;

	public static Type kStoreButtonType = typeof(StorePopup);
	public static Type kSurvivorButtonType = typeof(HeroWallPopup);
	public static Type kTownButtonType = typeof(TownController);
	public static Type kWorldButtonType = typeof(WorldMapController);
	public static Type kExploreButtonType = typeof(ExploreMissionsPopup);
	public static Type kUpgradesButtonType = typeof(EventUpgradesPopup);
	public static Type kMenuButtonType = typeof(MenuPopup);

	public Action OnTransition;

	private bool Startup = true;
	private NavButton[] buttons;
	private NavButton activeButton;
	private bool hasInited = false;

	private Dictionary<Type, NavButton> navButtons = new Dictionary<Type, NavButton>();

	void Start()
	{
		Init();
	}

	public void Init()
	{
		if (this.hasInited) return;

		this.hasInited = true;

		// The sprites are set as statics before any button is selected, because
		// NavButton.SetSelected reads them.
		NavButton.navButtonOff = navButtonOff;
		NavButton.navButtonOn = navButtonOn;
		NavButton.navButtonOffHome = navButtonOffHome;
		NavButton.navButtonOnHome = navButtonOnHome;

		// Child order matters here: indices 0 to 5 are store, survivor, town, world or explore, a
		// slot that gets hidden, and menu, so at least six NavButton children are needed.
		this.buttons = GetComponentsInChildren<NavButton>();

		navButtons.Add(kStoreButtonType, buttons[0]);
		navButtons.Add(kSurvivorButtonType, buttons[1]);
		navButtons.Add(kTownButtonType, buttons[2]);

		if (Managers.App.IsExploreMissionVersion)
		{
			navButtons.Add(kExploreButtonType, buttons[3]);
		}
		else
		{
			navButtons.Add(kWorldButtonType, buttons[3]);
		}

		// The fifth child is hidden and gets no map entry, so no type can select or lock it.
		this.buttons[4].gameObject.SetActive(false);

		navButtons.Add(kMenuButtonType, buttons[5]);

		SelectNavButton(kTownButtonType);
	}

	void OnEnable()
	{
		Messenger<Type>.AddListener("NAVIGATE_TO", ForceSelectNavButton);
	}

	void OnDisable()
	{
		Messenger<Type>.RemoveListener("NAVIGATE_TO", ForceSelectNavButton);
	}

	private void ForceSelectNavButton(Type navType)
	{
		SelectNavButton(navType);
	}

	public bool SelectNavButton(Type navType)
	{
		bool btnSet = false;

		// A null or unmapped type clears the highlight instead of leaving the old button lit, and
		// the method returns false.
		if (navType != null && navButtons.ContainsKey(navType))
		{
			// Selecting the button that is already active changes nothing, so the result is true
			// only when the highlighted button actually changes.
			if (activeButton != navButtons[navType])
			{
				btnSet = true;

				if (activeButton != null)
				{
					activeButton.SetSelected(false);
				}

				activeButton = navButtons[navType];
				activeButton.SetSelected(true);
			}
		}
		else
		{
			if (activeButton != null)
			{
				activeButton.SetSelected(false);
			}

			activeButton = null;
		}

		return btnSet;
	}

	public void SetNavButtonLocked(Type navType, bool isLocked)
	{
		// Unmapped types are ignored, e.g. the world type when the explore variant filled slot 3.
		if (navButtons.ContainsKey(navType))
		{
			navButtons[navType].SetLocked(isLocked);
		}
	}
}
