using DorvaDex;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

[NavigationID( ID = "StorePopup" )]
public class StorePopup : GenericPopup {
    public static StorePopup instance;

    public bool isInitialized = false;

    [SerializeField]
    private StoreSectionItem sectionItemTemplate;
    [SerializeField]
    private StoreSectionItem specialSectionItemTemplate;

    [SerializeField]
    private Transform content;

    [SerializeField]
    private ScrollRect scrollRect;

    [SerializeField]
    private Image eventbanner;

    // list of all valid section items
    private List<StoreSectionItem> sectionList = new List<StoreSectionItem>();
    // section item ITEMTYPEIDs to show
    public static long standardSectionMask = (1L << 2) + (1L << 3) + (1L << 4) + (1L << 5) + (1L << 1);
    public static long eventSectionMask = (1L << 2) + (1L << 3) + (1L << 11) + (1L << 12) + (1L << 13);
    /// <summary>
    /// Chosen again in every OnEnable, so switching between event and normal scenes takes effect
    /// the next time the popup opens.
    /// </summary>
    static long sectionMask = standardSectionMask;

    protected override void Awake() {
        // The static instance is the last popup that woke, and StaticOpenToSection starts its
        // coroutine on it.
        instance = this;
    }

    public static string ResourcePath { get { return "Popups/StorePopup"; } }

    #region Navigation stuff
    // navigate directly to this list item and focus on it
    public static void StaticOpenToSection(int section) {
        // The popup is loaded without opening, so it can either be opened or, if already open,
        // only logged as a navigation action.
        var popup = ResourcePopup.StaticLoadAndDontOpenPopup<StorePopup>();
        if (popup) {
            if (!Managers.Canvas.IsPopupOpen(popup)) {
                Managers.Canvas.OpenPopup(popup, new PopupTransitionDefinition(popup, new PopupEffectBase[] { popup.AutomaticPopupEffect }));
            } else {
                Managers.Analytics.KAPI_SendNavAction("StorePopup", string.Empty);
            }
            // Started by name, so the coroutine is found by string and renaming
            // ScrollToSectionOnOpen breaks this call without a compile error.
            instance.StartCoroutine("ScrollToSectionOnOpen", section);
        }
    }

    /// <summary>
    /// always schedule to be called after a frame is done and the panel node is active
    /// can't use popupOpenCompleteEvent; doesn't garentee element existence because of the
    /// delayed initialization in this launcher popup
    /// </summary>
    /// <param name="section"></param>
    /// <returns></returns>
    IEnumerator ScrollToSectionOnOpen(int section) {
        // isInitialized is set by ShowHideSections at the end of CreateList, so this loop ends
        // once the sections exist.
        while (!instance.isInitialized) {
            yield return null;
        }   // wait until the section objects are ready

        yield return null;  // wait for a frame for the scroll rect's viewport rect data to be completely updated

        instance.ScrollToSection(section);
    }
    #endregion

    protected override void OnEnable() {
        // add event listener
        Messenger.AddListener( "STORE_DATA_UPDATED", RefreshDisplay );
        Messenger.AddListener( "IAP_ITEMS_UPDATED", RefreshDisplay );
        // The mask has to be set before CreateList or RefreshDisplay below, because both call
        // ShowHideSections, which reads it.
        sectionMask = SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ? eventSectionMask : standardSectionMask;
        SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements( MainHUDController.EElement.Popup );
        SynapseBehaviourSingleton<MainHUDController>.Instance.PushCurrencyItem( EItem.General );

        // The HUD changes here are matched only by PopCurrencyItem in OnDisable, so every push
        // must stay paired with that pop.
        SynapseBehaviourSingleton<MainHUDController>.Instance.ToggleMenu();

        if ( SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ) {
            ServiceEventData eData = Managers.Events.GetEventByID( Managers.Events.CurrentEventID );
            if ( eData != null ) {
                // The sprite may arrive after the popup has closed, so the callback checks the
                // banner again and hides it if no sprite was loaded.
                SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite( eData.bannerImageAssets.assetName, eData.bannerImageAssets.assetBundleID, ( Sprite s ) => {
                    if ( eventbanner != null ) {
                        if ( s != null ) {
                            eventbanner.sprite = s;
                            eventbanner.enabled = true;
                            eventbanner.preserveAspect = true;
                        } else {
                            eventbanner.enabled = false;
                        }
                    }
                } );
            }

            if ( eventbanner != null ) {
                eventbanner.gameObject.SetActive( true );
            }
        } else if ( eventbanner != null ) {
            eventbanner.gameObject.SetActive( false );
        }

        // Sections are built only once, on the first enable. Later enables only refresh the data
        // of the sections that already exist.
        if (sectionList.Count == 0) {

            CreateList();
            
        } else {
            RefreshDisplay();
        }
        // Called after the sections exist, so the base popup logic runs with the content already
        // filled.
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
        // remove event listener
        Messenger.RemoveListener( "STORE_DATA_UPDATED", RefreshDisplay );
        Messenger.RemoveListener( "IAP_ITEMS_UPDATED", RefreshDisplay );
        SynapseBehaviourSingleton<MainHUDController>.Instance.PopCurrencyItem();
    }

    // scroll to anchor node for the section
    public void ScrollToSection( int sectionType ) {
        // If no section has this type, nothing happens and the scroll position stays where it was.
        StoreSectionItem section = sectionList.Find( s => s.ItemType == sectionType );
        if ( section != null) {
            scrollRect.ScrollToTransformByProxy( Managers.Canvas, section.transform );
        }
    }

    // create a new section item from variation of the 2 list items
    protected void CreateSection( string name, int itemType, GameObject template ) {
        GameObject sectionInstance = Instantiate( template );
        sectionInstance.name = name;
        sectionInstance.transform.SetParent( content );
        sectionInstance.transform.Identity();
        StoreSectionItem section = sectionInstance.GetComponent<StoreSectionItem>();
        section.SetItemType( name, itemType );
        sectionList.Add( section );
    }

    // check the item type of each section to determine if this section should be displayed
    protected void ShowHideSections() {
        for ( int i = 0; i < sectionList.Count; i++ ) {
            // A hidden section is never shown again here. Only StoreSectionItem.RefreshList turns
            // it back on, and it does so when the section has items.
            bool show = ( sectionMask & ( 1L << sectionList[i].ItemType ) ) != 0;

            if ( !show ) {
                sectionList[i].gameObject.SetActive( false );
            }
        }
        isInitialized = true;
    }


    // all sections will create a list item for each unit
    protected void CreateList() {
        // The templates are turned on for cloning so the copies start active, then turned off
        // after cloning so the templates themselves never show in the list.
        specialSectionItemTemplate.gameObject.SetActive( true );
        sectionItemTemplate.gameObject.SetActive( true );

        // event specific categories; will be hidden automatically
        // if not event mode
        CreateSection( "Event Specials", ( int )ServiceStoreModule.ESection.EventSpecial, specialSectionItemTemplate.gameObject );
        CreateSection( "Event Time Skips", ( int )ServiceStoreModule.ESection.EventCurrency, sectionItemTemplate.gameObject );
        CreateSection( "Event Boosts", ( int )ServiceStoreModule.ESection.EventBoost, sectionItemTemplate.gameObject );


        CreateSection( "Specials", ( int )ServiceStoreModule.ESection.Special, specialSectionItemTemplate.gameObject );
        CreateSection( "Survivors", ( int )ServiceStoreModule.ESection.Survivors, sectionItemTemplate.gameObject );
        CreateSection( "Time Skips", ( int )ServiceStoreModule.ESection.timeSkips, sectionItemTemplate.gameObject );
        CreateSection( "Boosts", ( int )ServiceStoreModule.ESection.Boosts, sectionItemTemplate.gameObject );
        CreateSection( "Gems", ( int )ServiceStoreModule.ESection.Gems, sectionItemTemplate.gameObject );

        specialSectionItemTemplate.gameObject.SetActive( false );
        sectionItemTemplate.gameObject.SetActive( false );

        // remove sections that should not be visible
        ShowHideSections();
    }

    protected void RefreshDisplay() {
        // Each section first turns itself on or off by item count, and only then does the mask
        // hide the types that aren't allowed.
        foreach ( StoreSectionItem item in sectionList ) {
            item.RefreshList();
        }
        ShowHideSections();
    }
}
