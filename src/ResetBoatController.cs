/*
 * Keeps the boat's art matched to building upgrade 10's level and supplies the coroutines of the
 * sail-away sequence. Refresh runs on enable and on each BUILDING_DATA_UPDATED broadcast, swaps
 * the art prefab asynchronously, and resumes a pending island reset. PrepareForBoatTravel must run
 * before LoadBoat, which spawns workers at the first point it caches. SetSail then scrolls the map
 * and fades the boat, and LandBoat plays the arrival.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using CalveLor;

public class ResetBoatController : MonoBehaviour
{
	public static SynDebug.LocalPref_bool allowFreeReset    = new SynDebug.LocalPref_bool("allowFreeReset");
	[SerializeField]
	private float sailingTime = 3f;
	[SerializeField]
	List<GameObject> pathPoints = new List<GameObject>();
	[SerializeField]
	Transform sailingTarget;

	/// <summary>
	/// Rebuilt from pathPoints' world positions by PrepareForBoatTravel; paths is the array copy
	/// that LoadBoat reads.
	/// </summary>
	List<Vector3> path = new List<Vector3>();
	private Vector3[] paths;

	[SerializeField]
	private TownController towncontroller;

	[SerializeField]
	AssetPrefab imageAsset;
	private GameObject buildingArt;
	private Animator boatAnimator;
	[SerializeField]
	GameObject button;
	[SerializeField]
	private GameObject landingIndicator;

	List<GameObject> workersOnBoat = new List<GameObject>();

	private ServiceBuildingUpgradeData data;

	/// <summary>
	/// Asset name of a load still in flight, cleared by its callback; Refresh compares against it
	/// so repeated refreshes do not start the same load twice.
	/// </summary>
	private string prefabNamePendingLoad;

	void Awake()
	{
		if(landingIndicator != null)
		{
			landingIndicator.SetActive(true);
		}
	}

	void OnEnable()
	{
		Messenger.AddListener("BUILDING_DATA_UPDATED", Refresh);
		Refresh();
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("BUILDING_DATA_UPDATED", Refresh);
	}

	void Refresh()
	{
		if(this == null) // This object could be deactivated right after the building data updated, so just make sure we're still valid before doing any work
		{
			return;
		}

		data = Managers.BuildingUpgrade.GetBuildingUpgrade(10);
		// Takes the last rank asset, in list order, whose Rank is at most the current level; with
		// ranks 0, 1, 3 and level 2 the rank-1 asset is chosen.
		ServiceAssetPrefabData imageAssetDef = data.RankAssets.FindLast(asset => asset.Rank <= data.Level).ImageAsset;

		if (prefabNamePendingLoad != imageAssetDef.assetName)
		{
			// StartsWith rather than equality because Unity names instantiated copies with a
			// "(Clone)" suffix.
			if (buildingArt == null || !buildingArt.name.StartsWith(imageAssetDef.assetName))
			{
				prefabNamePendingLoad = imageAssetDef.assetName;
				if (buildingArt != null)
				{
					Destroy(buildingArt);
					buildingArt = null;
				}

				DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>(imageAssetDef.assetName, imageAssetDef.assetBundleID, (obj) =>
				{
					prefabNamePendingLoad = null;
					buildingArt = Instantiate(obj) as GameObject;
					if (buildingArt != null)
					{
						buildingArt.transform.SetParent(imageAsset.transform);
						buildingArt.transform.Identity();
					}

					boatAnimator = buildingArt.GetComponent<Animator>();
					imageAsset.gameObject.SetActive(buildingArt != null);
				});
				// Returning here means the pending-landing check below only happens on a Refresh
				// that starts no load.
				return;
			}
		}

		if (Managers.World.IsBoatLandingPending)
		{
			Managers.World.ContinueIslandReset();
		}
	}


	
	public void PrepareForBoatTravel(bool reverse)
	{
		gameObject.transform.position = new Vector3(gameObject.transform.position.x,gameObject.transform.position.y,200);

		if(boatAnimator != null)
		{
			boatAnimator.SetTrigger("out");
		}
		path.Clear();
		for (int i = 0; i < pathPoints.Count; i++)
		{
			path.Add(pathPoints[i].transform.position);
		}
		paths = path.ToArray();
	}

	public IEnumerator LoadBoat(List<ServiceHeroData> workers)
	{
		WorldMapController.Instance.OnTranslateToTransform(transform);
		button.SetActive(false);
		Managers.Audio.PlaySound("SFX/sand_footsteps");

		// Can't create an array of iTween motions at run time so we just need to iterate this bad boy
		foreach (ServiceHeroData worker in workers)
		{
			// Each load is asynchronous; its callback parents the model to the boat, places it at
			// the first path point and tweens it over 2 s to the boat's local origin. The 0.2 s
			// wait only spaces the requests, so 5 workers end the coroutine after 1 s.
			DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitModel(worker.Sprite+"_anim", worker.ID, (x) =>
			{
				x.transform.SetParent(gameObject.transform);
				x.transform.FindChild("ProgressBar").gameObject.SetActive(false);
			
				x.transform.position = paths[0];
				x.transform.localScale = new Vector3(-1, 1, 1);
				x.GetComponentInChildren<Animator>().SetBool("run", true);
				x.GetComponentInChildren<Animator>().CrossFade("Run", Random.Range(0.0f, 1.0f));
				x.AddComponent<HeroGenericMovements>();
				iTween.Init(x);
				iTween.MoveTo(x, iTween.Hash("position", Vector3.zero, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "WanderStop", "oncompletetarget", x));
			});
			yield return new WaitForSeconds(0.2f);
		}
	}

	public IEnumerator SetSail()
	{
		yield return new WaitForSeconds(4f);

		if(boatAnimator)
		{
			boatAnimator.SetTrigger("in");
		}

		bool sailingComplete = false;
		Vector3 scrollRectStartPos = WorldMapController.Instance.ScrollRect.transform.position;
		// The oncomplete callback both ends the wait loop below and puts the ScrollRect back at
		// its start position once the scroll has played.
		iTween.MoveTo (WorldMapController.Instance.ScrollRect.gameObject ,iTween.Hash("position", new Vector3(-1.0f * sailingTarget.position.x, scrollRectStartPos.y, scrollRectStartPos.z), "time", sailingTime ,"easetype", iTween.EaseType.linear, "oncomplete", (System.Action)(() => { 
			sailingComplete = true;
			WorldMapController.Instance.ScrollRect.transform.position = scrollRectStartPos;
			})
		));
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(-50f, transform.localPosition.y, sailingTarget.position.z), "time", sailingTime, "easetype", iTween.EaseType.linear));

		// Added before the color tween because FadeBoat looks this component up on each update.
		gameObject.AddComponent<LayerColorTinter>();
		// The fade outlasts the sail by one second: with sailingTime 3 the scroll ends 3 s and the
		// fade 4 s after this point, and the coroutine returns after the scroll.
		iTween.ValueTo(gameObject, iTween.Hash("from", Color.white, "to", Color.black, "time", sailingTime + 1, "easetype", iTween.EaseType.linear, "onupdate", "FadeBoat", "onupdatetarget", gameObject));
		
		towncontroller.FadeSky();

		while (!sailingComplete)
		{
			yield return null;
		}
	}
	public void FadeBoat(Color c)
	{
		GetComponent<LayerColorTinter>().color = c;
	}
	public IEnumerator LandBoat(List<ServiceHeroData> workers)
	{
		// claimedResetCoins is set by BoatPopup's reset confirmation; the coin chest appears only
		// when it is above zero.
		if (Managers.Progression.claimedResetCoins > 0)
		{
			towncontroller.CastawayCoinChest();
		}

		landingIndicator.SetActive(true);
		Managers.Audio.PlayMusic("castaway_game_play");
		WorldMapController.Instance.ScrollRect.ScrollToTransform(this.transform.parent, 0.0f, iTween.EaseType.linear, 0.5f, 0.5f);
		yield return new WaitForSeconds(0.5f);
		Managers.ScreenMgr.HideFadeToBlack();
		WorldMapController.Instance.OnTranslateToTransform(towncontroller.coinChest.transform.parent);

		// Wait for the lerp to happen
		yield return new WaitForSeconds(1.1f);
		landingIndicator.SetActive(false);
	}

	public void EndEvent()
	{
		Debug.Break();
		foreach (GameObject w in workersOnBoat)
		{
			Destroy(w);
		}
		if(boatAnimator)
		{
			boatAnimator.SetTrigger("in");
		}
	}
}
