using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// The world map's locations (location_data, plus the event locations that events bring) and the
/// island reset: the boat sails away with the survivors, the village is loaded again as the new
/// island, and the boat lands there with the reset currency chest.
/// </summary>
public class WorldMapManager : GameManager
{
    private List<ServiceWorldLocationData> locations = new List<ServiceWorldLocationData>();
    private List<ServiceHeroData> sailingWorkers;

    public List<ServiceWorldLocationData> Locations { get { return locations; } }

    /// <summary>
    /// From sailing away until the boat has landed on the new island.
    /// </summary>
    public bool IsResetting { get; private set; }

    /// <summary>
    /// The new island is loading; the boat there calls ContinueIslandReset once its art is in place.
    /// </summary>
    public bool IsBoatLandingPending { get; private set; }

    /// <summary>
    /// Starts the island reset, once the reset has been sent to the server (PlayerManager.TriggerReset).
    /// </summary>
    public Action StartReset { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        StartReset = BeginIslandReset;
    }

    public override void Startup()
    {
        _status = TManagerStatus.Started;
        Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
        Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);
    }

    /// <summary>
    /// The event locations stay when the map's locations arrive again; their events add them anew.
    /// </summary>
    public override void OnAPIResponse(JSONObject json)
    {
        List<ServiceWorldLocationData> mapLocations = null;
        if (json.FieldValue("location_data", ref mapLocations))
        {
            mapLocations.AddRange(locations.FindAll(location => location.IsEventLocation));
            locations = mapLocations;
        }
    }

    /// <summary>
    /// Replaces the location of the same ID, so an event parsed again does not add it twice.
    /// </summary>
    public void AddEventLocation(ServiceWorldLocationData location)
    {
        locations.RemoveAll(known => known.ID == location.ID);
        locations.Add(location);
    }

    public ServiceWorldLocationData GetLocationByID(int locationID)
    {
        return locations.Find(location => location.ID == locationID);
    }

    public bool IsLocationUnlocked(int locationID)
    {
        ServiceWorldLocationData location = GetLocationByID(locationID);
        return location != null && Managers.Player.Level >= location.requiredPlayerLevel;
    }

    #region Island reset

    private void BeginIslandReset()
    {
        if (IsResetting)
        {
            return;
        }
        IsResetting = true;
        StartCoroutine(SailAway());
    }

    /// <summary>
    /// The survivors board the boat in the village and it sails off; behind the black fade the
    /// village is loaded again, without its generators, as the new island.
    /// </summary>
    private IEnumerator SailAway()
    {
        sailingWorkers = Managers.Hero.GetUnlockedHeroes();
        ResetBoatController boat = FindObjectOfType<ResetBoatController>();
        if (boat != null)
        {
            boat.PrepareForBoatTravel(false);
            yield return StartCoroutine(boat.LoadBoat(sailingWorkers));
            yield return StartCoroutine(boat.SetSail());
        }

        Managers.ScreenMgr.ShowFadeToBlack();
        while (Managers.ScreenMgr.IsFading)
        {
            yield return null;
        }

        IsBoatLandingPending = true;
        // The fade stays on until the boat has landed (ResetBoatController.LandBoat).
        ScreenManager.ScreenLoadOptions newIsland = new ScreenManager.ScreenLoadOptions();
        newIsland.LoadSelf = true;
        newIsland.HideFade = false;
        while (!Managers.ScreenMgr.NavigateTo(TScreen.Home, newIsland))
        {
            yield return null;
        }
    }

    /// <summary>
    /// The new island's boat loaded its art when it was enabled; a refresh of the buildings lets it
    /// see the pending landing (ResetBoatController.Refresh). Without a boat the landing goes on here.
    /// </summary>
    private void OnScreenLoaded()
    {
        if (!IsBoatLandingPending)
        {
            return;
        }
        if (FindObjectOfType<ResetBoatController>() != null)
        {
            Messenger.Broadcast("BUILDING_DATA_UPDATED");
        }
        else
        {
            ContinueIslandReset();
        }
    }

    public void ContinueIslandReset()
    {
        if (!IsBoatLandingPending)
        {
            return;
        }
        IsBoatLandingPending = false;
        StartCoroutine(LandOnNewIsland());
    }

    private IEnumerator LandOnNewIsland()
    {
        ResetBoatController boat = FindObjectOfType<ResetBoatController>();
        if (boat != null)
        {
            yield return StartCoroutine(boat.LandBoat(sailingWorkers));
        }
        else
        {
            Managers.ScreenMgr.HideFadeToBlack();
        }
        sailingWorkers = null;
        IsResetting = false;

        // The doubloons of the landing may unlock the ascension statue.
        if (TownController.HasInstance)
        {
            TownController.Instance.CheckAscendUnlock();
        }
    }

    #endregion
}
