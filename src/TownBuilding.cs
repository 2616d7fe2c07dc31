/*
 * Drives one town building from the generator that shares its buildingID. Each frame it shows
 * whether the upgrade is affordable, the price, level, rank progress and reward feedback, and it
 * swaps art objects as the generator's rank grows. The upgrade tap spends General items on the
 * levels the generator manager quotes, with rank-up effects. The building tap applies a configured
 * time bonus and spawns a cheer text. Update shows the amounts the generator reports in
 * rewardGiven as floating texts, then sets that counter back to zero.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

public class TownBuilding : MonoBehaviour {
    [SerializeField]
    private int buildingID;

    [SerializeField]
    private GameObject[] buildingLevels;

    [SerializeField]
    private GameObject blackout;

    [SerializeField]
    private Sprite upgradeOn;
    [SerializeField]
    private Sprite upgradeOff;

    [SerializeField]
    private Animator rankUpVFX;

    [SerializeField]
    private GameObject shadow;

    [SerializeField]
    private GameObject infoUI;
    [SerializeField]
    private TextMeshProUGUI level;
    [SerializeField]
    private TextMeshProUGUI price;
    [SerializeField]
    private Image progressBar;

    [SerializeField]
    private TextMeshProUGUI rank;

    [SerializeField]
    private TownBuildingFloatingText rewardFloatingTextTemplate;

    [SerializeField]
    private Image rewardProgressBar;

    [SerializeField]
    private Animator rewardIndicator;

    [SerializeField]
    private GameObject bonusTextTemplate;

    /// <summary>
    /// This is the floating text that still takes reward increments. A new one is cloned once it
    /// starts floating or has been destroyed.
    /// </summary>
    TownBuildingFloatingText currentFloatingText;

    public int BuildingID {
        get{
            return buildingID;
        }
    }

    public GameObject InfoUI{
        get{
            return infoUI;
        }
    }

    Animator buildingArtAnimator;

    void Awake() {
        // Hides the info UI at startup; with show false, this also turns the blackout off.
        ShowInfoUI( false );
        // IDs of zero or below skip the generator lookup and keep whatever art is active in the
        // scene.
        if ( buildingID > 0 ) {
            ServiceGeneratorData gen = Managers.Generator.GetGenerator( buildingID );
            if ( gen != null ) {
                SetBuildingArt( Managers.Generator.GetRankForLevel( gen.Level ) );
            }
        }
    }

    public void ShowInfoUI( bool show ) {
        if ( infoUI != null ) {
            infoUI.SetActive( show );
        }
        ServiceGeneratorData gen = Managers.Generator.GetGenerator( buildingID );

        // The blackout shows only while the info UI is shown and the generator is still at RANK_0.
        blackout.SetActive(gen != null && Managers.Generator.GetRankForLevel(gen.Level) == ServiceGeneratorModule.RANK_0 && show);
    }

    // called from the upgrade button on the building itself
    public void OnTapUpgrade() {
        ServiceGeneratorData gen = Managers.Generator.GetGenerator( buildingID );
        if (gen == null)  return;
        double count, cost;
        // The manager returns both the number of levels to buy and their total cost. The count is
        // a double that is cast to int when the levels are added.
        Managers.Generator.GetMultiBuyCountAndCost( gen, out count, out cost);

        // The purchase does nothing when the General item balance is below the cost.
        if ( Managers.Item.GetNumUserItem( EItem.General ) >= cost ) {
            Managers.Item.RemoveUserItem( EItem.General, cost );
            // Rank is read before and after adding levels, so the rank-up effect plays only when
            // the purchase crosses a rank, for example from 2 to 3.
            int prevRank = Managers.Generator.GetRankForLevel( gen.Level );
            Managers.Generator.AddGeneratorLevel( gen.ID, ( int )count );
            int nextRank = Managers.Generator.GetRankForLevel( gen.Level );
            if (nextRank > prevRank) {
                rankUpVFX.SetTrigger( "upgrade" );
                Managers.Audio.PlaySound("SFX/Spellstone/siphon");
            } else {
                Managers.Audio.PlaySoundDefault();
            }
            SetBuildingArt( nextRank );
        }
    }


    // called from the button over the title
    public void OnTapBuilding() {
        if ( buildingArtAnimator != null ) {
            buildingArtAnimator.SetTrigger( "bounce" );
        }
        Managers.Audio.PlaySound("SFX/Spellstone/ui_general_2");
        ServiceGeneratorData gen = Managers.Generator.GetGenerator( buildingID );

        // get the modified value from the configs
        float bonus = Managers.App.GetConfigFloat( "base_tap_speedup", 2.0f );
        // A config value of zero or less turns off both the bonus and the cheer text. The value
        // defaults to 2.0 when the config has none.
        if ( gen != null && bonus > 0 ) {
            gen.ApplyTimeBonus(bonus);
            var cheer = GameObject.Instantiate<GameObject>(bonusTextTemplate);
            FloatingText fText = cheer.GetComponent<FloatingText>();
            // The cheer is parented next to the reward floating text template and placed at its
            // parent's origin.
            fText.transform.SetParent(rewardFloatingTextTemplate.transform.parent);
            fText.transform.localPosition = Vector3.zero;
            fText.Initialize(false, null, 0, false);
            // The shown bonus is rounded to one decimal, so 1.96 shows as 2.0.
            fText.TallyCombatEffect((float)Math.Round(bonus, 1));
        }
        
    }

    private void SetBuildingArt( int rank ) {
        // Any art refresh clears the blackout; ShowInfoUI is the only place that sets it again.
        blackout.SetActive( false );

        Animator anim = null;

        // The shadow shows only for ranks above 0.
        shadow.SetActive( rank > 0 );
        int buildingArt = 0;
        // Ranks map to art indices as follows: 0 to 0, 1 and 2 to 1, 3 and 4 to 2, and every other
        // value to 3. For example, rank 4 shows buildingLevels[2].
        switch ( rank ) {
            case 0:
                buildingArt = 0;
                break;
            case 1:
            case 2:
                buildingArt = 1;
                break;
            case 3:
            case 4:
                buildingArt = 2;
                break;
            default:
                buildingArt = 3;
                break;
        }

        // All four indices need entries in buildingLevels. If one is missing, that rank turns
        // every art object off and leaves buildingArtAnimator unchanged.
        for ( int i = 0; i < buildingLevels.Length; i++ ) {
            if (i == buildingArt) {
                buildingArtAnimator = buildingLevels[i].GetComponent<Animator>();
                // The bounce is queued only when the chosen art was inactive, which means the art
                // actually changed. The trigger is set after the loop has activated it.
                if (!buildingLevels[i].activeSelf) {
                    anim = buildingArtAnimator;
                }
            }
            buildingLevels[i].SetActive( i == buildingArt );
        }

        if (anim != null) {
            anim.SetTrigger("bounce");
        }
    }

    public GameObject GetBuildingArt() {
        return buildingArtAnimator == null ? null : buildingArtAnimator.gameObject;
    }

    void Update() {
        ServiceGeneratorData gen = Managers.Generator.GetGenerator( buildingID );
        if ( gen == null ) return;

        double count, cost;
        Managers.Generator.GetMultiBuyCountAndCost( gen, out count, out cost );
        if ( Managers.Item.GetNumUserItem( EItem.General ) >= cost ) {
            // The sprite shows whether the current balance covers the multi-buy cost. infoUI must
            // carry an Image component.
            infoUI.GetComponent<Image>().sprite = upgradeOn;
        } else {
            infoUI.GetComponent<Image>().sprite = upgradeOff;
        }
       price.SetCharArray( AppUtil.FormatLargeNumberNoAlloc( cost, false, 1 ) );

        int nextRank;
        float percent;
        // The percent toward the next rank becomes the progress bar fill.
        Managers.Generator.GetProgressTowardsNextRank( gen.Level, out nextRank, out percent );
        rank.text = Managers.Generator.GetRankForLevel( gen.Level ).ToString();
        level.text = "lv " + gen.Level;
        progressBar.fillAmount = percent;

        // rewardProgress is a double, so it is cast to float for the fill. The bar's parent stays
        // hidden until the generator reaches level 1.
        rewardProgressBar.fillAmount = ( float )gen.rewardProgress;
        rewardProgressBar.transform.parent.gameObject.SetActive(gen.Level > 0);

        // rewardGiven holds reward the generator added since it was last cleared. When GetTime is
        // under 0.25, the indicator runs continuously instead of triggering one hit per reward.
        if ( gen.rewardGiven > 0 ) {
            // indicate something happened
            if ( gen.GetTime() < .25f ) {
                // go continuous
                rewardIndicator.SetTrigger( "continuous" );
            } else {
                rewardIndicator.SetTrigger( "hit" );
            }

            // Rewards are added to the current text while it is still holding. Once it floats or
            // has been destroyed, a fresh clone starts with this reward.
            if ( currentFloatingText == null || currentFloatingText.IsFloating ) {
                // clone and start a new one
                currentFloatingText = Instantiate<TownBuildingFloatingText>( rewardFloatingTextTemplate );
                currentFloatingText.transform.SetParent( rewardFloatingTextTemplate.transform.parent );
                currentFloatingText.transform.Identity();
                currentFloatingText.Begin( ( float )gen.rewardGiven );
            } else {
                // keep the last one and hit the accumulator
                currentFloatingText.IncreaseReward( ( float )gen.rewardGiven );
            }

            // reset the reward counter
            gen.rewardGiven = 0;
        }
    }
}
