/*
 * Holds the player's boost records and pending ad hoc rewards, filled from API responses.
 * OnAPIResponse reads "boost_data" into the boost list and broadcasts BOOSTS_UPDATED when
 * FieldValue reports success. It then reads "ad_hoc_reward" and grants boost 1 with value 1 and
 * end time -1 if the player owns at least one of item 102. Other code reads boosts through
 * GetBoost or GetBoostValue. CollectAdHoc grants the pending rewards a single time. UpdateBoosts
 * and TriggerAdBoost only start service coroutines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class BoostManager : GameManager
{
    private List<ServiceBoostData> boostList;
    private List<ServiceRewardItemData> rewardList;
    public Action<List<ServiceRewardItemData>> ShowAdHocRewards;

    /// <summary>
    /// When this is set, GetBoostValue returns it for every boost id, ahead of both the list and
    /// the default.
    /// </summary>
    public Nullable<int> BoostOverride = null;

    public bool HasAdHoc { get { return rewardList != null && rewardList.Count > 0; } }
    
    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject response)
    {
        if (response.FieldValue<ServiceBoostData>("boost_data", ref boostList))
        {
            Messenger.Broadcast("BOOSTS_UPDATED");
        }

        response.FieldValue("ad_hoc_reward", ref rewardList);
        // This runs after each response, so the permanent boost is written back even when
        // boost_data has just replaced the list.
        CheckForPermanentBoostItem();
    }

    public void CollectAdHoc()
    {
        if (rewardList == null)
        {
            return;
        }

        foreach (ServiceRewardItemData rewardItem in rewardList)
        {
            Managers.Item.AddUserItem(rewardItem.ID, rewardItem.Number);
        }

        if (ShowAdHocRewards != null)
        {
            ShowAdHocRewards(rewardList);
        }

        // Clearing after granting makes a second call do nothing until a response brings new
        // rewards.
        rewardList = null;
    }

    public void UpdateBoosts()
    {
        StartCoroutine(Service.UpdateBoosts());
    }

    public void TriggerAdBoost()
    {
        StartCoroutine(Service.TriggerAdBoost());
    }

    public void CheckForPermanentBoostItem()
    {
        if(Managers.Item.GetNumUserItem(102) >= 1)
        {
            SetBoost(1, 1, -1);
        }
    }

    /// <summary>
    /// An existing record is changed in place, so any reference cached from GetBoost sees the new
    /// value and end time. A missing record is appended, and the list is created first if needed.
    /// </summary>
    public void SetBoost(int boost_id, int value, long endTime)
    {
        ServiceBoostData b = GetBoost(boost_id);
        if (b == null)
        {
            b = new ServiceBoostData();
            b.BoostID = boost_id;
            if (boostList == null)
            {
                boostList = new List<ServiceBoostData>();
            }
            boostList.Add(b);
        }
        b.Value = value;
        b.EndTime = endTime;
        Messenger.Broadcast("BOOSTS_UPDATED");
        
    }

    public ServiceBoostData GetBoost(int boost_id)
    {
        if (boostList == null)
        {
            return null;
        }

        // A linear search that returns the first match, so with duplicate ids only the earliest
        // entry is ever seen.
        for(int i = 0; i < boostList.Count; i++)
        {
            if(boostList[i].BoostID == boost_id)
            {
                return boostList[i];
            }
        }

        return null;
    }

    public int GetBoostValue(int boost_id, int def = 0)
    {
        if (BoostOverride != null)
        {
            return (int)BoostOverride;
        }

        ServiceBoostData boostData = GetBoost(boost_id);
        if (boostData != null)
        {
            return boostData.Value;
        }

        return def;
    }
}
