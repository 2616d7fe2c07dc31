/*
 * Holds VFX prefabs in a Resources asset named UIAssets, reached through a lazily made
 * instantiated copy, and can set up pools of ten for each prefab.
 */
using UnityEngine;

public class UIAssets : ScriptableObject
{
	[SerializeField]
	public Transform VFXHeroLoading;
	[SerializeField]
	public Transform VFXBaddieSummon;


	private static UIAssets instance = null;

	public static UIAssets Instance
	{
		get { return instance ?? (instance = Instantiate(Resources.Load<UIAssets>("UIAssets"))); }
	}

	private void OnValidate()
	{
		instance = Instantiate(Resources.Load<UIAssets>("UIAssets"));
	}

	public void InitializePools() {
		if (DorvaDex.SynapseBehaviourSingleton<ObjectPool>.HasInstance) {
			ObjectPool.InitializePool(VFXHeroLoading, 10);
			ObjectPool.InitializePool(VFXBaddieSummon, 10);
		}
	}
}
