/*
 * Rebuilds the inventory grid each time the popup is enabled. It gathers owned items whose
 * definitions exist and are not hidden, sorts them, pads the list with empty cells and clones the
 * template for each entry.
 */
using System;
using System.Collections.Generic;
using CalveLor;

public class InventoryPopup : GenericPopup {
    public static string ResourcePath { get { return "Popups/InventoryPopup"; } }

    [UnityEngine.SerializeField] InventoryItem inventoryItemTemplate;

    #region Unity Callbacks

    void OnEnable() {
        Populate();

        MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
    }

    #endregion


    public void Populate() {
        // The template is activated so its clones start active, then hidden again at the end so
        // only the clones show.
        inventoryItemTemplate.gameObject.SetActive(true);

        var itemList = inventoryItemTemplate.transform.parent;
        itemList.DestroyChildren(inventoryItemTemplate.transform);

        List<ServiceItemData> itemData = new List<ServiceItemData>();
        var itemEnumerator = Managers.Item.GetUserItemEnumerator();

        while (itemEnumerator.MoveNext()) {
            ServiceUserItemData itemObj = itemEnumerator.Current;
            ServiceItemData data = Managers.Item.GetItemData(itemObj.ID);
            if (data != null && data.IsHidden == false) {
                itemData.Add(data);
            }
        }

        // Ordered by Type, then by ID within a type.
        itemData.Sort((ServiceItemData a, ServiceItemData b) => {
            if (a.Type != b.Type) {
                return a.Type.CompareTo(b.Type);
            }

            return a.ID.CompareTo(b.ID);
        });
        

        //Add filler cells to list
        int numFill;
        // Below 12 items the grid is padded to 12; otherwise filler is added by 3 minus the
        // remainder, so 14 items get 1 filler for 15, while 15 items get 3 for 18.
        if (itemData.Count < 12)
            numFill = 12 - itemData.Count;
        else
            numFill = 3 - itemData.Count % 3;
        for (int i = 0; i < numFill; i++)
            itemData.Add(null);

        for (int i = 0; i < itemData.Count; i++) {
            InventoryItem newItem = UnityEngine.Object.Instantiate(inventoryItemTemplate);
            newItem.transform.SetParent(itemList);
            newItem.transform.Identity();

            newItem.Populate(itemData[i]);

            newItem.MakeForwardDragEvents(false);

            // Filler cells get no tooltip.
            if(itemData[i] != null) {
                newItem.MakeTooltip(Managers.Item.GetItemData(itemData[i].ID));
            }
        }

        inventoryItemTemplate.gameObject.SetActive(false);
    }
}
