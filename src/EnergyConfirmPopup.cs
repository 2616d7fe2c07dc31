/*
 * Confirms an energy refill. It counts the selected heroes whose energy is below the cost and
 * covers them first with owned refill items. Any shortfall is priced in gems, and on OK the store
 * opens instead of confirming when the user's gems fall short.
 */
using System;
using TMPro;
using UnityEngine;

public class EnergyConfirmPopup : ConfirmationPopup {
    [SerializeField] GameObject itemCost;
    [SerializeField] GameObject gemCost;

    [SerializeField] TextMeshProUGUI haveLabel;
    [SerializeField] TextMeshProUGUI needLabel;
    [SerializeField] TextMeshProUGUI gemLabel;

    int _costToBuy = 0;

    public void SetCostDisplays(int energyCost) {
        int energyCanools = Convert.ToInt32(Managers.Item.GetNumUserItem(ServiceItemData.ITEM_ENERGY_REFILL));
        haveLabel.text = "x" + energyCanools;

        //More complex - how many selected minions

        int needed = 0;
        // Each selected hero short of energyCost needs one refill.
        var selectedHeroes = Managers.Missions.GetSelectedHeroes();
        for (int i = 0; i < selectedHeroes.Count; i++) {
            if (selectedHeroes[i].Energy < energyCost) {
                needed++;
            }
        }

        if (energyCanools == 0) {
            itemCost.SetActive(false);
        } else {
            itemCost.SetActive(true);
        }

        // Example: 4 heroes are short and 1 refill is owned, so oweGold is 3 and the gem price is
        // 3 × EnergyRefillCost; with 5 owned, oweGold is negative and no gems are charged.
        int oweGold = needed - energyCanools;
        if (oweGold > 0) {
            gemCost.SetActive(true);
            _costToBuy = (oweGold) * Managers.Missions.EnergyRefillCost;
            gemLabel.text = _costToBuy.ToString();
            needLabel.text = energyCanools.ToString();
        } else {
            gemCost.SetActive(false);
            _costToBuy = 0;
            needLabel.text = needed.ToString();
        }
    }

    public override void OnOK() {
        // _costToBuy comes from the last SetCostDisplays call, so that call must run before OK is
        // pressed.
        if(_costToBuy > Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS)) {
            StorePopup.StaticOpenToSection(3);
            return;
        }
        
        base.OnOK();
    }
}
