using UnityEngine;

/// <summary>
/// One location of the world map (WorldMapController.GetLocation): the root of its part of the map,
/// shown while the location is, and the picture that stands for it in hero lists.
/// </summary>
public class WorldMapLocation : MonoBehaviour
{
	[SerializeField] private int locationID;
	[SerializeField] private Sprite locationSprite;

	public int LocationID { get { return locationID; } }

	public Sprite GetLocationSprite()
	{
		return locationSprite;
	}
}
