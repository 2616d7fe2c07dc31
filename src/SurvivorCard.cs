/*
 * Fills one survivor card from a hero's data, loading the portrait and icons asynchronously. When
 * the app runs the explore-mission version, the card shows damage, the super skill and energy.
 * Otherwise it shows the production bonus and one icon per skill slot.
 */
using System;
using UnityEngine;
using DorvaDex;
using TMPro;
using UnityEngine.UI;

public class SurvivorCard : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI nameLabel;
	[SerializeField] private Image portrait;
	[SerializeField] private Image frame;
	[SerializeField] private TextMeshProUGUI level;
	[SerializeField] private Image levelBar;
	[SerializeField] private TextMeshProUGUI production;
	[SerializeField] private Image productionBar;

	[SerializeField] private GameObject energyDisplay;
	[SerializeField] Image energyFill;
	[SerializeField] Image energyBG;
	[SerializeField] TextMeshProUGUI energyLabel;
	[SerializeField] private Color[] rarityColors;

	[SerializeField] private Image superIcon;

	[SerializeField] private Image[] skillIcons;
	[SerializeField] private GameObject skillRoot;

	private int _id;
	public int ID { get { return _id; } }

	public void Load(ServiceHeroData data, bool visiblePortrait = true, int spendEnergy = 0)
	{
		_id = data.ID;

		nameLabel.text = data.Name;

		// Rarity 1 maps to index 0, so rarityColors needs one entry per rarity value.
		frame.color = rarityColors[data.Rarity-1];

		DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitPortrait(data.Sprite + "_portrait", sprite =>
		{
			// A failed load leaves the previous sprite in place; a hidden portrait is drawn black
			// as a silhouette.
			if(sprite != null)
			{
				portrait.sprite = sprite;
				portrait.color = visiblePortrait ? Color.white : Color.black;
			}
		}, 1000);

		level.text = (data.Level).ToString();
		// The bar fills by EP over EPReq, so 30 of 60 shows half.
		levelBar.fillAmount = data.EP / data.EPReq;

		if (Managers.App.IsExploreMissionVersion)
		{
			// fill damage and energy info
			(productionBar.transform as RectTransform).sizeDelta = new Vector2(155, 40);
			production.text = data.BaseDamage.ToString();

			superIcon.gameObject.SetActive(true);

			DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(data.SuperSkill.AssetPrefab.assetName, data.SuperSkill.AssetPrefab.assetBundleID, (Sprite s) =>
			{
				if(s != null)
				{
					superIcon.sprite = s; 
				}
				else
				{
					superIcon.sprite = null;
				}
			});

			energyDisplay.SetActive(true);
			// The front bar shows energy left after spendEnergy, and the back bar shows current
			// energy. Energy 8, MaxEnergy 10 and spendEnergy 3 give 0.5 and 0.8.
			energyFill.fillAmount = (float)(data.Energy - spendEnergy) / (float)data.MaxEnergy;
			energyBG.fillAmount = (float)data.Energy / (float)data.MaxEnergy;
			energyLabel.text = data.Energy.ToString() + " / " + data.MaxEnergy;

			skillRoot.SetActive(false);
		}
		else
		{
			// fill skills and production
			(productionBar.transform as RectTransform).sizeDelta = new Vector2(245, 40);
			production.text = data.ProdMultiplier.ToString();

			superIcon.gameObject.SetActive(false);
			energyDisplay.SetActive(false);
			skillRoot.SetActive(true);

			for(int i=0;i<skillIcons.Length;++i)
			{
				if(i < data.Skills.Count)
				{
					ServiceHeroSkillData skillEntry = data.Skills[i];
					if(skillEntry.AssetPrefab != null)
					{
						// The icon is copied into a local so each callback sets its own image; a
						// lambda capturing i would see the loop's final value.
						Image skillIcon = skillIcons[i];
						DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(skillEntry.AssetPrefab.assetName, skillEntry.AssetPrefab.assetBundleID, (Sprite s) =>
						{
							skillIcon.sprite = s;
						});
					}
					skillIcons[i].gameObject.SetActive(true);
				}
				else
				{
					// Slots beyond the hero's skill count are hidden.
					skillIcons[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
