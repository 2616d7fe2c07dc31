/*
 * Controls the town scene. Start attaches a menu to each scene building whose name matches an
 * upgrade entry and asynchronously loads the hermit beside the quest sign. The doubloon text is
 * refreshed from item 3's count whenever ITEM_DATA_UPDATED fires; that listener is registered in
 * OnEnable and removed in OnDisable. Building taps are routed by ID to popups. Two flows are
 * chained through Invoke and a coroutine: the coin chest countdown, and the ad chest sequence
 * StartAd, HandleAdCompleted, OpenChest, CancelAd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex;
using TMPro;
using CalveLor;

public class TownController : SynapseBehaviourSingleton<TownController> 
{
    #region Inspector
    [SerializeField] BuildingMenu buildingMenuPrefab;
    [SerializeField] FloatingTextGenericIcon tapRewardPrefab;
    [SerializeField] Transform tapRewardRoot;
    [SerializeField] Transform fireArtSlot;
    [SerializeField] Animator sky;
    public Animator coinChest;
    [SerializeField] ParticleSystem coins;
    [SerializeField] TextMeshProUGUI chestText;
    [SerializeField] TextMeshProUGUI doubloonsPostText;

    [SerializeField] Transform ascendPlacement;

    [SerializeField] Animator masterBG;

    [SerializeField] GameObject questSign;

    [SerializeField] string adContext;

    [SerializeField] ResourcePopup ConfirmationPopup;

    [SerializeField] Animator adhocChest;

    #endregion

    /// <summary>
    /// Added to the quest sign's local position to place the hermit.
    /// </summary>
    public Vector2 hermitOffset;

    RoamingSurvivor hermit;
    /// <summary>
    /// Stays null until the Hermit asset callback assigns it.
    /// </summary>
    Animator hermitAnimator;

    #region PrivateVariables
    BuildingController selectedBuilding;

    GameObject fireArt;

    /// <summary>
    /// The first CheckAscendUnlock call uses this to load the statue; later calls run the unlock
    /// check instead.
    /// </summary>
    bool checkedAscend = false;
    #endregion
    #region Properties

    public BuildingController SelectedBuilding {
        get { return selectedBuilding; }
    }
    #endregion

    #region MainBehavior
    //Fetch pointers to external components
    void Start()
    {
        ReadOnlyCollection<ServiceBuildingUpgradeData> upgradeData = Managers.BuildingUpgrade.BuildingUpgrades;
        // Every building is compared against every upgrade entry. A name that matches several
        // entries gets one menu per entry.
        BuildingController[] childBuildings = FindObjectsOfType<BuildingController>();
        foreach (BuildingController child in childBuildings)
        {
            foreach (ServiceBuildingUpgradeData building in upgradeData)
            {
                
                if (building.BuildingNode == child.name)
                {
                    // Parented to the building, and zeroing its local position centres the menu on
                    // it. The building is populated before being handed to the menu.
                    BuildingMenu newMenu = Instantiate(buildingMenuPrefab, child.transform) as BuildingMenu;
                    newMenu.transform.localPosition = Vector3.zero;
                    child.Populate(building);
                    newMenu.Populate(child);
                }
            }
        }

        RefreshDoubloonCount();

        SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>("Hermit", 1000, (g)=>
        {
            if (g != null)
            {
                GameObject h = Instantiate<GameObject>(g);
                // The local position and scale are overwritten below, which discards the
                // world-space placement that SetParent keeps. For example, a sign at (100, 50)
                // with an offset of (20, -10) puts the hermit at (120, 40).
                h.transform.SetParent(transform);

                Vector3 posi = questSign.transform.localPosition;
                posi += new Vector3(hermitOffset.x, hermitOffset.y, 0f);

                h.transform.localPosition = posi;
                h.transform.localScale = new Vector3(1f, 1f, 1f);

                hermitAnimator = h.GetComponentInChildren<Animator>();
            }
        });
    }

    public void OnTapHugo()
    {
        // A zero-length crossfade switches to the cheer state immediately.
        hermitAnimator.CrossFade("cheer", 0f);
    }

    void OnEnable()
    {
        Messenger.AddListener("ITEM_DATA_UPDATED", RefreshDoubloonCount);
        RefreshDoubloonCount();

        // The cast binds before %, so 6 total resets gives TimeChange 2.
        masterBG.SetInteger("TimeChange", (int)Managers.Stats.GetStatistic("total_resets") % 4);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("ITEM_DATA_UPDATED", RefreshDoubloonCount);
        // Reverts what CastawayCoinChest and ShootCoins change, in case the chest sequence was
        // still running when the component was disabled.
        coins.gameObject.SetActive(false);
        coinChest.gameObject.SetActive(false);
        questSign.GetComponentInChildren<Button>().enabled = true;
    }



    void RefreshDoubloonCount()
    {
        // SetCharArray takes the no-allocation formatter's characters directly instead of building
        // a string.
        doubloonsPostText.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(Managers.Item.GetNumUserItem(3)));
    }

    public void OnTapBuilding(BuildingController tappedBuilding)
    {
        // While a fullscreen popup is open, the tap does nothing, and VIEWING_BUILDING is not
        // broadcast either.
        if (Managers.Canvas.HasFullscreenPopup())
            return;


        // IDs without a case only reach the broadcast below; ID 2 calls OnViewHut, which is empty.
        switch (tappedBuilding.GetBuildingID())
        {
            case 2:
                SynapseBehaviourSingleton<TownController>.Instance.OnViewHut();
                break;
            case 3:
                SynapseBehaviourSingleton<TownController>.Instance.OnViewInventory();
                break;
            case 4:
                SynapseBehaviourSingleton<TownController>.Instance.OnViewForge();
                break;
            case 5:
                SynapseBehaviourSingleton<TownController>.Instance.OnViewStore();
                break;
            case 10:
                SynapseBehaviourSingleton<TownController>.Instance.OnTapBoat();
                break;
        }
        Messenger<int>.Broadcast("VIEWING_BUILDING", tappedBuilding.GetBuildingID());
    }

    public void OnViewHut()
    {
    }

    public void OnViewInventory()
    {
        ResourcePopup.StaticLoadAndOpenPopup<InventoryPopup>();
    }

    public void OnViewForge()
    {
        ResourcePopup.StaticLoadAndOpenPopup<GeneratorUpgradesPopup>();
    }

    public void OnViewStore()
    {
        ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
    }

    public void OnTapQuestBoard()
    {
        ResourcePopup.StaticLoadAndOpenPopup<QuestPopup>();
    }


    public void CastawayCoinChest()
    {
        coinChest.gameObject.SetActive(true);
        coinChest.GetComponentInChildren<Button>().enabled = true;

        chestText.SetCharArray(AppUtil.FormatLargeNumberNoAlloc((float)Managers.Progression.claimedResetCoins));

        // Kept disabled until ShootCoins finishes or OnDisable runs.
        questSign.GetComponentInChildren<Button>().enabled = false;
    }

    public void OnCoinChestTap()
    {
        Managers.Audio.PlaySound("SFX/open_doubloon");
        coinChest.SetTrigger("open");
        // Started by name, so the string must match the coroutine method.
        StartCoroutine("ShootCoins");
    }

    IEnumerator ShootCoins()
    {
        // Disabling the chest button first prevents a second tap from restarting the countdown.
        coinChest.GetComponentInChildren<Button>().enabled = false;
        // Counts the displayed coins down to 0 linearly over 2 seconds; 1000 coins shows about 500
        // after 1 second.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", (float)Managers.Progression.claimedResetCoins,
            "to", 0,
            "time", 2f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "CountDownCoins",
            "onupdatetarget", gameObject
            ));

        coins.gameObject.SetActive(true);
        // The 3-second wait outlasts the 2-second countdown, so the text reaches 0 before the
        // chest hides.
        yield return new WaitForSeconds(3.0f);
        coins.gameObject.SetActive(false);
        coinChest.gameObject.SetActive(false);
        questSign.GetComponentInChildren<Button>().enabled = true;
    }

    public void CountDownCoins(float f)
    {
        chestText.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(f));
    }

    public void FadeSky()
    {
        sky.SetTrigger("fade");
    }
    #endregion



    /// <summary>
    /// The first call only loads the statue and makes it tappable. A later call loads the unlock
    /// visual and asks the world map to move to ascendPlacement, but only when item 3's count is at
    /// least 1000 and no tutorial is showing.
    /// </summary>
    public void CheckAscendUnlock()
    {
        if (!checkedAscend)
        {
            checkedAscend = true;

            SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>("Almoc", 500, (g) =>
            {
                if (g != null)
                {
                    GameObject a = Instantiate<GameObject>(g);
                    a.transform.SetParent(ascendPlacement);
                    a.transform.Identity();
                    // The loaded asset gets its button at runtime, so a tap reaches OnTapStatue.
                    Button b = a.AddComponent<Button>();
                    b.onClick.AddListener(OnTapStatue);
                }

            });
        }
        else if (Managers.Item.GetNumUserItem(3) >= 1000 && !Managers.Tutorial.isTutShowing)
        {

            SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>("AlmocUnlock", 500, (g) =>
            {
                if (g != null)
                {
                    GameObject a = Instantiate<GameObject>(g);
                    a.transform.SetParent(ascendPlacement);
                    a.transform.Identity();

                    SynapseBehaviourSingleton<WorldMapController>.Instance.OnTranslateToTransform(ascendPlacement);
                }

            });
        }
    }

    public void OnTapStatue()
    {
        Debug.Log("POPUP");
    }

    public void OnTapBoat()
    {
        // Acts as a toggle: tapping the boat while its popup is open closes it, otherwise the
        // popup is initialised and then opened.
        BoatPopup b = ResourcePopup.StaticLoadAndDontOpenPopup<BoatPopup>();

        if (Managers.Canvas.IsPopupOpen(b))
            b.OnClickExit();
        else
        {
            b.Initialize();
            Managers.Canvas.OpenPopup(b, new PopupTransitionDefinition(b, new PopupEffectBase[] { b.AutomaticPopupEffect }, null));
        }
    }

    public void OnTapAd()
    {
        Managers.Canvas.OnHomePressed();

        // Once the chest's open bool is set, no further ad is offered.
        if (adhocChest.GetBool("open"))
            return;

        AdConfirmPopup a = ConfirmationPopup.LoadAndOpenPopup<AdConfirmPopup>();
        
        // Confirming starts the ad; cancelling runs CancelAd, which hides the chest entirely.
        a.Initialize("Ad Chest", "Watch an ad to unlock this chest full of items and Sand Dollars?", StartAd, CancelAd, "Okay!", "Cancel");
        a.SetBonusDisplay(null);

    }

    void StartAd()
    {
        Managers.Ads.StartRewardVideo(adContext, HandleAdCompleted);
    }

    void HandleAdCompleted()
    {
        // Invoke targets OpenChest by name, one second after the ad completes.
        Invoke("OpenChest", 1f);
    }

    void OpenChest()
    {
        adhocChest.SetBool("open", true);
        Managers.Boost.CollectAdHoc();

        // Reuses CancelAd to hide the opened chest four seconds later.
        Invoke("CancelAd", 4f);
    }

    void CancelAd()
    {
        adhocChest.gameObject.SetActive(false);
    }

}
