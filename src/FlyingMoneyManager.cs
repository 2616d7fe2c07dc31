/*
 * Counts down a 60-second timer, which pauses while the tutorial shows, then flies a money bag
 * along a randomly picked iTween path and re-enables its button and child images. Tapping the bag
 * plays animations and a sound, shows and grants a General item reward equal to the generators'
 * total for 60 seconds, and disables the button until the next send.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class FlyingMoneyManager : MonoBehaviour
{
    [SerializeField]
    private GameObject moneyBag;

    [SerializeField]
    private Animator animator;


    [SerializeField]
    private iTweenPath[] paths;


    [SerializeField]
    private float timer;

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private Animator reward;





    // Use this for initialization
    void Awake()
    {
        timer = 60;
    }

    void Update()
    {
		if (!Managers.Tutorial.isTutShowing){
			timer -= Time.deltaTime;
			// sendMoney resets the timer to 60, so the bag is sent once per countdown.
			if (timer <= 0){
				sendMoney();
			}
		}
    }

    [ContextMenu("sendMoney")]
    public void sendMoney()
    {

        // The int overload of Random.Range excludes its maximum, so the index stays inside paths.
        int pathIndexToPick = Random.Range(0, paths.Length);

        iTweenPath path = paths[pathIndexToPick];


        // The bag is placed on the first node before the tween starts, so it moves from the start
        // of the path.
        moneyBag.transform.position = path.nodes[0];

        iTween.MoveTo(moneyBag, iTween.Hash("path", iTweenPath.GetPath(path.name), "time", 10f,"easetype", iTween.EaseType.linear));

        animator.SetTrigger("idle");
		moneyBag.GetComponent<Button>().enabled = true;

        // This re-enables every child Image that onTap disabled.
        Image[] abImage = this.GetComponentsInChildren<Image>(); 
        for(int i = 0; i < abImage.Length; i++)
        {
            abImage[i].enabled = true;
        }


        timer = 60;

    }


    public void onTap()
    {
        animator.SetTrigger("tap");

        Image[] abImage = this.GetComponentsInChildren<Image>(); 
        for(int i = 0; i < abImage.Length; i++)
        {
            abImage[i].enabled = false;
        }

        text.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(Managers.Generator.GetTotalRewardPerTime(60), false, 1));

        reward.SetTrigger("Awake");

        Managers.Audio.PlaySound("SFX/Spellstone/empower");

		Managers.Item.AddUserItem((int)EItem.General, Managers.Generator.GetTotalRewardPerTime(60));

		// The button is disabled so that one flight pays out only once.
		moneyBag.GetComponent<Button>().enabled = false;



	}





}
