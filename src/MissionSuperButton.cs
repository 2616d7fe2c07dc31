/*
 * Button for one hero's super skill. Initialize loads the hero portrait and an icon whose asset
 * name is the skill type's enum name plus "_icon", for example "burst_icon". The cooldown overlay
 * is shown by scaling it up to full size and hidden by scaling it back to 0.75, and
 * cooldownvisable records which state was last requested.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionSuperButton : MonoBehaviour
{

    [SerializeField] private Image icon;
    [SerializeField] private Image superIcon;
    public GameObject cooldown;
    public Image fill;
    public Button button;

    public bool cooldownvisable = false;

    public GameObject ReadyVFX;

    

    public void Initialize(MissionHero hero)
    {
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitPortrait(hero.data.Sprite + "_portrait", (s) =>
        {
            icon.sprite = s;
        }, 1000);

        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(hero.data.SuperSkill.Type + "_icon", 3000, (s) =>
        {
            superIcon.sprite = s;
        });
    }

    public void ShowCooldown()
    {
        Debug.Log("SHOW COOLDOWN");
        cooldownvisable = true;
    
    iTween.ScaleTo(cooldown, iTween.Hash("scale", new Vector3(1f, 1f, 1f),"time",0.2f,"easetype", iTween.EaseType.easeInOutBounce));
    }

    public void HideCooldown()
    {
        Debug.Log("HIDE COOLDOWN");
        cooldownvisable = false;
    iTween.ScaleTo(cooldown, iTween.Hash("scale", new Vector3(0.75f, 0.75f, 1f), "time", 0.2f, "easetype", iTween.EaseType.easeInOutBounce));
    }
    
}
