/*
 * Fills a UI entry from a hero skill record: the label gets the skill's description text, and when
 * the skill has an asset prefab its sprite is loaded asynchronously and put on the icon in a
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using TMPro;

public class HeroAbilityModifier : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI label;

    [SerializeField] bool UseShortDescription;
    public void SetDescriptionLength(bool isShort) { UseShortDescription = isShort; }

    public void Populate(ServiceHeroSkillData heroSkill)
    {
        // Label and icon are both optional, and each is skipped when its reference is unassigned.
        if (label) { label.text = heroSkill.Description; }
        if (icon && heroSkill.AssetPrefab != null) //load image
        {
            AssetManager.Instance.LoadSprite(
                    heroSkill.AssetPrefab.assetName,
                    heroSkill.AssetPrefab.assetBundleID,
                    (s) => { icon.sprite = s; });
        }
    }
}
