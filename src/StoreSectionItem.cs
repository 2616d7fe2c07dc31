using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

public class StoreSectionItem : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI nameLabel;

    [SerializeField]
    private StoreListItem listItemTemplate;

    [SerializeField]
    private Image background;
    [SerializeField]
    private Sprite normalBG;
    [SerializeField]
    private Sprite eventBG;

    [SerializeField]
    private Transform content;

    [SerializeField]
    List<StoreListItem> itemList = new List<StoreListItem>();

    private int itemType;

    public int ItemType{
        get{
            return itemType;
        }
    }

    // populate this section with detail
    public void SetItemType( string name, int itemType ) {
        nameLabel.text = name;
        this.itemType = itemType;
        if ( background ) {
            // Types above 10 get the event background, which matches the event section bits 11 to
            // 13.
            background.sprite = itemType > 10 ? eventBG : normalBG;
        }
        RefreshList();
    }

    public void RefreshList() {
        // load data for this section and create UI elements
        List<ServiceStoreItemData> dataList = Managers.Store.GetItemsToDisplayOfType( itemType );

        // hide when there are no valid items to show
        gameObject.SetActive( dataList != null && dataList.Count > 0 );

        // display items belonging to this section
        for ( int i = 0; dataList != null && i < dataList.Count; i++ ) {
            StoreListItem li = null;

            // List items are reused by index and new ones are made only when needed. When the list
            // shrinks, the extra items are hidden.
            if ( i >= itemList.Count ) {
                // The template is turned on only while it is being cloned, so the clones start
                // active, and the template is turned back off after the loop.
                listItemTemplate.gameObject.SetActive( true );
                li = Instantiate( listItemTemplate.gameObject ).GetComponent<StoreListItem>();
                li.transform.SetParent( content );
                li.transform.Identity();
                itemList.Add( li );
            } else {
                li = itemList[ i ];
                li.gameObject.SetActive( true );
            }

            li.LoadData( dataList[i].ID );
        }
        for ( int i = dataList != null ? dataList.Count : 0; i < itemList.Count; i++ ) {
            itemList[ i ].gameObject.SetActive( false );
        }
        listItemTemplate.gameObject.SetActive( false );
    }
}
