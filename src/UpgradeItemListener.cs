/*
 * Fires the "shake" animator trigger whenever the referenced upgrade row raises OnShake, and
 * subscribes only while this component is enabled.
 */
using UnityEngine;

public class UpgradeItemListener : MonoBehaviour 
{
    [SerializeField]
    UpgradeListItem upgradelistitem;
    [SerializeField]
    private Animator animator;

	private void OnEnable () 
	{
        if(upgradelistitem != null)
        {           
                upgradelistitem.OnShake += Shake;
        }
	}
	
	private void OnDisable () 
	{
        if (upgradelistitem != null)
        {
            upgradelistitem.OnShake -= Shake;
        }
    }

    public void Shake()
    {
        animator.SetTrigger("shake");
    }
}
