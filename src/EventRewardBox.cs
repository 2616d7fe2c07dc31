/*
 * Shows one event reward's name, description and image. The image is first loaded as a prefab and
 * instantiated under the icon; if that load returns nothing, it is loaded as a sprite instead.
 * Rewards with an itemID of 0 are left unfilled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using CalveLor;

public class EventRewardBox : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI nameLabel;
	[SerializeField] private TextMeshProUGUI descLabel;
	[SerializeField] private Image icon;
	protected GameObject portraitInst  = null;
	private ServiceEventRewardData data;
	
	public void Populate(ServiceEventRewardData data)
	{
		this.data = data;
		
		if (data.itemID != 0)
		{
			ServiceItemData item = Managers.Item.GetItemData(data.itemID);
			nameLabel.text = item.Name;
			descLabel.text = item.Desc;
			DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>(item.ImageAsset.assetName, item.ImageAsset.assetBundleID, g => {
				if (g != null)
				{
					GameObject bj = icon.gameObject; 
					bj = Instantiate<GameObject>(g);
					bj.transform.SetParent (icon.transform);
					bj.transform.Identity ();
					// The icon's own image is turned off so only the instantiated prefab shows,
					// while its object stays active to hold the child.
					icon.enabled = false;
					icon.gameObject.SetActive(true);
				}
				else
				{
					DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(item.ImageAsset.assetName, item.ImageAsset.assetBundleID, s => {
						if (s != null)
						{
							icon.sprite = s;
							icon.enabled = true;
							icon.preserveAspect = true;
						}
						else
						{
							// Neither a prefab nor a sprite was found, so the icon image is
							// hidden.
							icon.enabled = false;
						}
					});
				}
			});
		}
	}
}
