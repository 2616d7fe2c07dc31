/*
 * Lists every generator upgrade as a row cloned from a template; Start creates the rows once, in
 * the manager's sorted order. Refresh puts the rows back in that order, shows a row only while at
 * least one generator it boosts has reached level 1, and refreshes the rows it shows. Refresh runs
 * on enable, at the end of Start and on each GENERATOR_DATA_UPDATED message while enabled;
 * enabling also hides the HUD's popup elements.
 */
using UnityEngine;
using System.Collections.Generic;
using DorvaDex;
using CalveLor;

public class GeneratorUpgradesPopup : GenericPopup
{
    [SerializeField]
    private UpgradeListItem listItemTemplate;

    [SerializeField]
    private Transform content;

    private List<UpgradeListItem> itemList = new List<UpgradeListItem>();

    public static string ResourcePath { get { return "Popups/GeneratorUpgradesPopup"; } }

    #region PopupManager interface
    protected override void OnEnable ()
    {
        base.OnEnable ();

	    Messenger.AddListener("GENERATOR_DATA_UPDATED",Refresh);
		
    	SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup,false);

        // On the first enable this runs before Start has built any rows, so it has no effect; the
        // Refresh at the end of Start covers that case.
        Refresh();
	}

    protected override void OnDisable()
    {
        base.OnDisable();

        Messenger.RemoveListener("GENERATOR_DATA_UPDATED", Refresh);
    }

    #endregion


    protected override void Start ()
    {
        base.Start();
        List<ServiceGeneratorUpgradeData> upgradeList = Managers.GeneratorUpgrade.GetAllUpgrades();

        foreach (ServiceGeneratorUpgradeData upgradeData in upgradeList)
        {
            UpgradeListItem item = Instantiate(listItemTemplate);
            item.transform.SetParent(content);
            item.transform.Identity();
            item.Populate(upgradeData.ID);
            itemList.Add(item);
        }

        listItemTemplate.gameObject.SetActive(false);

        Refresh ();
	}


    public void Refresh () 
	{
        HashSet<int> visibleGenerators = new HashSet<int>();
        for (int i = 0; i < itemList.Count; ++i)
        {
            // Restores the list order on every refresh, so the rows under content stay in the
            // upgrade sort order.
            itemList[i].transform.SetSiblingIndex(i);
            ServiceGeneratorUpgradeData upgradeData = Managers.GeneratorUpgrade.GetGeneratorUpgrade(itemList[i].UpgradeID);

            // Rows whose upgrade boosts no generator keep their current visibility and are not
            // refreshed here.
            if (upgradeData.Boosts.Count > 0)
            {
                bool atLeastOneEnabled = false;
                for (int j = 0; j < upgradeData.Boosts.Count; j++)
                {
                    ServiceGeneratorData generatorData = Managers.Generator.GetGenerator(upgradeData.Boosts[j].ID);
                    if (generatorData.Level > 0)
                    {
                        atLeastOneEnabled = true;
                    }
                }

                if (atLeastOneEnabled)
                {
                    visibleGenerators.Add(upgradeData.Boosts[0].ID);
                    itemList[i].gameObject.SetActive(true);
                    itemList[i].Refresh();
                }
                else
                {
                    itemList[i].gameObject.SetActive(false);
                    continue;
                }
            }
        }
		
	}


}
