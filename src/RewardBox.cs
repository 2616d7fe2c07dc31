/*
 * Displays one reward, either a hero fragment or an item, and drives its reveal animations.
 * SetData stores the reward, fills the view through Refresh and clears the "reveal" flag, and
 * Reveal and ForceRevealFinish later drive the animators. For fragments, Refresh tweens the level
 * bar from the previous EP. Without a level-up the tween runs straight to the current EP. With a
 * level-up it fills to the old requirement, then ProgressBarCycle restarts from zero against the
 * new level's requirement. ProgressBarCallback redraws the bar on every tween step using the level
 * that _afterCycle selects.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using DorvaDex;

public class RewardBox : UIElement
{
    public TextMeshProUGUI rewardName;
    [SerializeField] private ItemWidget rewardItemWidget;
    [SerializeField] private Image heroPortrait;
    [SerializeField] private UnitSprite heroSprite;
    public Animator portraitAnimator; 
    [SerializeField] private WidgetFloatProgress heroLevelProgress;
    [SerializeField] private TextMeshProUGUI heroLevel;
    [SerializeField] private TextMeshProUGUI heroRarity;
    [SerializeField] private TextMeshProUGUI heroCount;
    
    [SerializeField] private Animator levelUpEffect;
    [SerializeField] private GameObject starburst;
    [FormerlySerializedAs("rewardsController")]
    [SerializeField] public Animator rewardsAnimator;
    
    public bool IsRevealed
    {
        get
        {
            // The box counts as revealed when layer 0 of the rewards animator is in the "Hold"
            // state. Without an animator, a default-constructed state info is checked instead.
            AnimatorStateInfo pingInfo = rewardsAnimator == null ? new AnimatorStateInfo() : rewardsAnimator.GetCurrentAnimatorStateInfo(0);
            return pingInfo.IsName("Hold");
        }
    }

    private ServiceRewardItemData _data;
    /// <summary>
    /// This is set once the first fill tween completes after a level-up, so later progress
    /// callbacks measure against the current level's requirement.
    /// </summary>
    private bool _afterCycle;
    private GameObject portraitObject;
    public GameObject newHeroText;
    /// <summary>
    /// This is true only when the reward raised the hero from level 0 to a higher level.
    /// </summary>
    private bool IsNewHero;

    public void SetData(ServiceRewardItemData data)
	{
		_data = data;
		Refresh();
        if (rewardsAnimator != null)
        {
            rewardsAnimator.SetBool("reveal", false);
        }
	}

    private void ClearPortrait()
    {
        if (portraitObject != null)
        {
            Destroy(portraitObject);
            portraitObject = null;
        }
    }
    
    public void Reveal()
    {
        gameObject.SetActive(true);
        
        if (rewardsAnimator != null)
        {
            rewardsAnimator.SetBool("reveal", true);
        }
        
        if (portraitAnimator != null)
        {
            portraitAnimator.SetTrigger("reveal");
            // The new-hero label is updated only when a portrait animator exists.
            if (newHeroText != null)
            {
                newHeroText.SetActive(IsNewHero);
            }
        }
    }

    public void ForceRevealFinish()
    {
        gameObject.SetActive(true);

        if (rewardsAnimator != null)
        {
            rewardsAnimator.SetTrigger("finish");
        }
    }
    
    public void ResetAnimator()
    {
        if (rewardsAnimator != null)
        {
            rewardsAnimator.SetBool("reveal", false);
        }
    }

    public void Refresh()
    {
        // An ID of 0 means there is no reward, so nothing is redrawn and the previous contents
        // stay.
        if( _data.ID == 0 )
        {
            return;
        }

        switch(_data.Type)
        {
            case ServiceRewardItemData.ERewardType.Fragment:
                var heroData = Managers.Hero.GetHero(_data.ID);

                if (rewardName != null)
                {
                    rewardName.text = heroData.Name;
                }

                SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitPortrait(heroData.Sprite + "_portrait", (sprite) =>
                {
                    if (sprite != null && heroPortrait != null)
                    {
                        heroPortrait.sprite = sprite;
                    }
                });

                if (heroLevel != null)
                {
                    heroLevel.text = "Level " + _data.CurLevel;
                }

                if (heroRarity != null)
                {
                    heroRarity.text = heroData.GetRarityString();
                }
                
                if (heroRarity != null)
                {
                    heroRarity.color = heroData.GetRarityColor();
                }

                if (heroCount != null)
                {
                    heroCount.text = "x" + _data.Number;
                }

                // This is reset on each refresh so progress callbacks start against the previous
                // level.
                _afterCycle = false;
                
                bool leveledUp = _data.PrevLevel != _data.CurLevel;
                if (leveledUp)
                {
                    if (levelUpEffect != null)
                    {
                        // The upgrade effect is triggered one second later through OnUpgrade.
                        Invoke("OnUpgrade", 1.0f);
                    }

                    if (_data.PrevLevel == 0)
                    {
                        IsNewHero = true;
                    }
                    else
                    {
                        IsNewHero = false;
                    }
                }
                else
                {
                    IsNewHero = false;
                }
                
                // This is the requirement for the level after PrevLevel. For example, PrevLevel 2
                // asks for level 3's requirement.
                float prevRequirement = Managers.Hero.GetHeroShardRequirements(_data.PrevLevel + 1);

                if (heroLevelProgress != null)
                {
                    // The bar starts at PrevEP. Example with PrevEP 30 and a requirement of 50:
                    // without a level-up and CurEP 45, it tweens from 30 to 45 over 1 s. With a
                    // level-up it tweens from 30 to 50 in 0.75 s, then ProgressBarCycle runs from
                    // 0 to CurEP in 0.25 s.
                    heroLevelProgress.SetValue(_data.PrevEP, prevRequirement, false);
                    var hashes = new Hashtable();
                    hashes.Add("from", _data.PrevEP);
                    hashes.Add("to", leveledUp ? prevRequirement : _data.CurEP);
                    hashes.Add("time", leveledUp ? 0.75f : 1f);
                    if(leveledUp)
                    {
                        hashes.Add("oncomplete", "ProgressBarCycle");
                    }
                    hashes.Add("onupdate", "ProgressBarCallback");
                    // iTween calls ProgressBarCallback by name with each interpolated value, and
                    // ProgressBarCycle by name on completion. Those method names must match these
                    // strings.
                    iTween.ValueTo(gameObject, hashes);
                }

                break;
            
            case ServiceRewardItemData.ERewardType.Item:
                var itemData = Managers.Item.GetItemData(_data.ID);

                if (rewardName != null)
                {
                    rewardName.text = itemData.Name;
                }

                if (rewardItemWidget != null)
                {
                    // Items hand their icon and count to the item widget.
                    rewardItemWidget.Populate(_data.ID, _data.Number);
                }
                break;
        }
    }

    private void OnUpgrade()
    {
        levelUpEffect.SetTrigger("upgrade");
    }

    private void ProgressBarCycle()
    {
        _afterCycle = true;
        float curRequirement = Managers.Hero.GetHeroShardRequirements(_data.CurLevel + 1);

        if (heroLevelProgress != null)
        {
            // The bar restarts empty against the next level's requirement before tweening up to
            // CurEP.
            heroLevelProgress.SetValue(0, curRequirement, false);
            var hashes = new Hashtable();
            hashes.Add("from", 0);
            hashes.Add("to", _data.CurEP);
            hashes.Add("time", 0.25f);
            hashes.Add("onupdate", "ProgressBarCallback");
            iTween.ValueTo(gameObject, hashes);
        }
    }

    private void ProgressBarCallback(float value)
    {
        // This picks the level whose requirement scales the bar: the previous level during the
        // first tween and the current level after the cycle.
        int level = _data.PrevLevel;
        if (_afterCycle)
        {
            level = _data.CurLevel;
        }

        float prevRequirement = Managers.Hero.GetHeroShardRequirements(level + 1);
        if( heroLevelProgress != null )
        {
            heroLevelProgress.SetValue(value, prevRequirement, false);
        }
    }
}
