/*
 * Compact reward cell. Populate or SetData stores a reward, and Refresh plays a sound and shows
 * either an item widget or a fragment widget. Each widget is created from its template the first
 * time it is needed and reused afterwards, and only the widget for the current type stays active.
 * Activate passes that widget's GameObject to an effect supplied by the caller.
 */
using System;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class RewardBoxMini : UIElement, IDataElement
{
	[SerializeField] private ItemWidget itemDisplayTemplate;
	[SerializeField] private FragmentWidget heroDisplayTemplate;

	private ItemWidget _itemDisplay;
	private FragmentWidget _heroDisplay;
	private ServiceRewardItemData _data;

	public void Populate(DataObject data)
	{
		SetData(data as ServiceRewardItemData);
	}

	public new void SetData(ServiceRewardItemData data)
	{
		_data = data;
		Refresh();
	}

	public void Activate(Action<GameObject> effect)
	{
		// Reward types other than Item and Fragment invoke no effect.
		switch(_data.Type)
		{
			case ServiceRewardItemData.ERewardType.Item:
				effect(_itemDisplay.gameObject);
				break;
			
			case ServiceRewardItemData.ERewardType.Fragment:
				effect(_heroDisplay.gameObject);
				break;

			default:
				break;
		}
	}

	protected new void Refresh()
	{
		switch(_data.Type)
		{
			case ServiceRewardItemData.ERewardType.Item:
				Managers.Audio.PlaySound("SFX/other_reward");
				if( _itemDisplay == null )
				{
					// The new child is stretched to fill this cell by anchoring it to the corners
					// with a zero size delta.
					_itemDisplay = itemDisplayTemplate.Instantiate(transform as RectTransform);

					(_itemDisplay.transform as RectTransform).anchorMin = Vector2.zero;
					(_itemDisplay.transform as RectTransform).anchorMax = Vector2.one;
					(_itemDisplay.transform as RectTransform).sizeDelta = Vector2.zero;
				}
				
				_itemDisplay.gameObject.SetActive(true);
				_itemDisplay.Populate(_data.ID, _data.Number);

				// The hero widget, if it was created earlier, is hidden so only one display is
				// visible.
				if(_heroDisplay)
				{
					_heroDisplay.gameObject.SetActive(false);
				}

				break;

			case ServiceRewardItemData.ERewardType.Fragment:
				Managers.Audio.PlaySound("SFX/hero_reward");
				if(_itemDisplay)
				{
					_itemDisplay.gameObject.SetActive(false);
				}

				if( _heroDisplay == null )
				{
					_heroDisplay = heroDisplayTemplate.Instantiate(transform as RectTransform);

					(_heroDisplay.transform as RectTransform).anchorMin = Vector2.zero;
					(_heroDisplay.transform as RectTransform).anchorMax = Vector2.one;
					(_heroDisplay.transform as RectTransform).sizeDelta = Vector2.zero;
				}

				_heroDisplay.gameObject.SetActive(true);
				// The fragment widget receives the whole reward so its bar can animate from PrevEP
				// to CurEP.
				_heroDisplay.Populate(_data);

				break;

			default:
				break;
		}
	}

	/// <summary>
	/// This explicit interface member exposes this component's GameObject to IDataElement callers.
	/// </summary>
	GameObject IDataElement.gameObject => gameObject;
}
