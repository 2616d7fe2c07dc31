/*
 * The in-mission HUD. OnEnable resets mana to the manager's starting value and shows the mana and
 * health groups, and MissionEnded hides them again. SetSkills binds the mission's heroes to the
 * skill buttons, and Update then redraws each button's ready state every frame. A tap on the field
 * floats a "1" at the tap point and deals 1 damage to the current node.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DorvaDex;

public class MissionHUDController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI timerText;
    [SerializeField] TextMeshProUGUI debugText;
    [SerializeField] GameObject exitButton;

    [SerializeField] GameObject healthBar;
    [SerializeField] TextMeshProUGUI nodeHealthText;
    [SerializeField] Image fill;
    [SerializeField] Image redfill;
    [SerializeField] MissionProgressBar progressBar;

    [SerializeField] GameObject manaGroup;
    [SerializeField] MissionSuperButton[] skillButtons;
    [SerializeField] FloatingTextGeneric combatText;

    [SerializeField] Sprite buttonOn;
    [SerializeField] Sprite buttonOff;

    [SerializeField] Animator fadeCloth;
    
    /// <summary>
    /// Null until SetSkills runs; Update reads its Length, so SetSkills must be called before the
    /// first frame in which this component is enabled.
    /// </summary>
    MissionHero[] heroes;

    float currentMana = 0f;

    public TextMeshProUGUI TimerText { get { return timerText; } }
    public TextMeshProUGUI DebugText { get { return debugText; } }
	public GameObject HealthBar { get { return healthBar; } }
	public TextMeshProUGUI NodeHealthText { get { return nodeHealthText; } }
	public Image Fill { get { return fill; } }
	public Image RedFill { get { return redfill; } }
    public MissionProgressBar ProgressBar { get { return progressBar; } }
    
    void OnEnable()
    {
        currentMana = Managers.Missions.ManaStartingValue;
        exitButton.SetActive(false);
        if (manaGroup) manaGroup.SetActive(true);
        if (healthBar) healthBar.SetActive(true);
    } 

    void Update()
    {
        // Loops over the heroes and indexes skillButtons by the same i, so there must be at least
        // as many buttons as heroes.
        for (var i = 0; i < heroes.Length; i++)
        {
            // A button is ready only when no skill time remains and the super charge has reached
            // 1; at a charge of 0.95 it stays off.
            if (heroes[i].SkillTimeRemainingFraction == 0f && heroes[i].SuperReadyFraction >= 1f)
            {
                skillButtons[i].button.interactable = true;
                skillButtons[i].button.image.sprite = buttonOn;
                skillButtons[i].ReadyVFX.SetActive(true);
            }
            else
            {
                skillButtons[i].button.interactable = false;
                skillButtons[i].button.image.sprite = buttonOff;
                skillButtons[i].ReadyVFX.SetActive(false);
            }

            // The fill bar is updated every frame whether or not the button is ready.
            skillButtons[i].fill.fillAmount = heroes[i].SuperReadyFraction;
        }
    }

    public void SetSkills(MissionHero[] heroes)
    {
        this.heroes = heroes;

        for (var i = 0; i < skillButtons.Length; i++)
        {
            var item = skillButtons[i];
            // Buttons past the hero count are hidden and are not initialized.
            item.gameObject.SetActive(i < heroes.Length);

            if (i < heroes.Length)
            {
                item.Initialize(heroes[i]);
            }
        }
    }

    public void OnTapEarnMana()
    {
        var tapPos = Input.mousePosition;
        // Turns the tap's screen position into a world point for the floating text.
        FloatSoftCurrency(Camera.main.ScreenToWorldPoint(tapPos), 1);
        SynapseBehaviourSingleton<MissionMapController>.Instance.DoDamageToNode(1);
		Managers.Audio.PlaySound("SFX/tap_swipe");
    }

    public void OnTapUseSuper(int slot)
    {
        // The coroutine runs on this HUD and gets the slot and the HUD itself.
        StartCoroutine(heroes[slot].UseSuper(slot, this));
    }

    #region DEBUG

    public void CheatCompleteMission()
    {
        SynapseBehaviourSingleton<MissionMapController>.Instance.ExitMission();
    }
    #endregion

    public void FloatSoftCurrency(Vector3 t, float amount)
	{
        var fText = Instantiate(combatText);
        fText.gameObject.SetActive(true);
        fText.transform.position = t;
        // The amount is rounded to a whole number before display, so 1.6 shows as "2".
        fText.Initialize(fText.transform, Mathf.RoundToInt(amount).ToString(), 0f, 1f, 1f, 0);
	}

    public void fadeClothIn(bool isFadeClothIn)
    {
        if (isFadeClothIn)
        {
            fadeCloth.SetTrigger("IN");
        }
        else
        {
            fadeCloth.SetTrigger("OUT");
        }
        
    }

    public void MissionEnded()
    {
        if(manaGroup) manaGroup.SetActive(false);
        if (healthBar) healthBar.SetActive(false);
    } 
}
