/*
 * Fills a hero card from a hero looked up by ID. Both Populate overloads store the hero, a count
 * and a new-flag, then share Refresh to write the name, flavor, portrait, count, level and rarity
 * before setting the optional level bar. The plain overload shows the hero's current EP against
 * its requirement. The reward overload animates the bar from the previous EP through each level
 * gained to the current EP. Any UI reference left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;

public class FragmentWidget : UIElement
{
	[SerializeField] private Image portrait;
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI desc;
	[SerializeField] private TextMeshProUGUI count;
	[SerializeField] private TextMeshProUGUI unlocked;
	[SerializeField] private TextMeshProUGUI levelLabel;
	[SerializeField] private TextMeshProUGUI rarityLabel;
	[SerializeField] private WidgetFloatProgress levelBar;
	[SerializeField] private GameObject[] rarityEffects;

	private ServiceHeroData heroData;
	private double number;
	private bool isNew;

	public void Populate(int id, double count, bool isNew = false)
	{
		heroData = Managers.Hero.GetHero(id);
		this.number = count;
		this.isNew = isNew;
		
		Refresh();
		
		if(levelBar)
		{
			levelBar.SetValue(heroData.EP, heroData.EPReq);
		}
	}
	
	public void Populate(ServiceRewardItemData rewardData)
	{
		heroData = Managers.Hero.GetHero(rewardData.ID);
		this.number = rewardData.Number;
		// A reward whose previous level is 0 marks the hero as newly unlocked.
		this.isNew = rewardData.PrevLevel == 0;
		
		Refresh();
		
		if(levelBar)
		{
			// The requirements are fetched from PrevLevel+1 to CurLevel+1 so the bar can fill
			// across every level crossed. For example, a hero going from level 2 to 3 passes 3 and
			// 4.
			float[] reqEPs = Managers.Hero.GetHeroShardRequirements(rewardData.PrevLevel + 1, rewardData.CurLevel + 1);
			levelBar.SetValue(rewardData.PrevEP, reqEPs, rewardData.CurEP, 0.5f);
		}
	}

	void Refresh()
	{
		if (title != null)
		{
			title.text = heroData.Name;
		}

		if (desc != null)
		{
			desc.text = heroData.Flavor;
		}

		// The portrait loads asynchronously, so the sprite is assigned in the callback, which
		// checks again that both the sprite and the Image exist.
		SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitPortrait(heroData.Sprite + "_portrait",
		(sprite) =>
		{
			if (sprite != null && portrait != null)
			{
				portrait.sprite = sprite;
			}
		});

		if (count != null)
		{
			count.text = "x" + number;
		}
		
		if(unlocked != null)
		{
			unlocked.gameObject.SetActive(isNew);
		}
		
		if(levelLabel != null)
		{
			levelLabel.text = "Level " + heroData.Level.ToString();
		}
		
		if(rarityLabel != null)
		{
			rarityLabel.text = heroData.GetRarityString().ToString();
			rarityLabel.color = heroData.GetRarityColor();
		}
		
		if (rarityEffects != null)
		{
			for (int i = 0; i < rarityEffects.Length; i++)
			{
				// Rarity is 1-based, so only the effect at index Rarity-1 is shown. For example,
				// rarity 3 activates element 2 and hides the rest, and a rarity outside 1..Length
				// shows none.
				rarityEffects[i].SetActive((i + 1) == heroData.Rarity);
			}
		}
	}
}
