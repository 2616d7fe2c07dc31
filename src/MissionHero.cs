/*
 * Represents one hero during a mission. It holds the hero's service data, the model and animator
 * spawned for it, its mana, and the mission-time deadlines of its active super skill.
 * LoadUnitModel must finish before UseSuper runs, because UseSuper reads the animator straight
 * away. DoDamage is called repeatedly: each call earns mana while no skill timer is running and
 * returns the hit value. UseSuper spends the full cost and starts one of four skill types through
 * the shared MissionMapController, which also supplies the MissionTime that every timer here is
 * measured against.
 */
using UnityEngine;
using System.Collections;

public class MissionHero
{
    public readonly ServiceHeroData data;

    private GameObject obj;
    private Animator animator;
    /// <summary>
    /// Mana grows only in DoDamage and is capped at the super skill's cost, so it stays between 0
    /// and the cost.
    /// </summary>
    private float currentMana;

    /// <summary>
    /// These three hold absolute MissionTime values at which each skill ends, not durations. A
    /// skill counts as active while MissionTime is below its timestamp.
    /// </summary>
    private float survivalTimestamp;
    private float teamworkTimestamp;
    private float burstTimestamp;

    public MissionHero(ServiceHeroData hero)
    {
        data = hero;
    }

    public GameObject Obj { get { return obj; } }
    public Animator Animator { get { return animator; } }

    /// <summary>
    /// Ratio of stored mana to the skill cost, for example 30 mana against a cost of 60 gives 0.5.
    /// It reaches 1 when DoDamage has filled mana to the cap.
    /// </summary>
    public float SuperReadyFraction { get { return currentMana/data.SuperSkill.Cost;} }

    public float survivalBonus
    {
        get { return DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime <= survivalTimestamp ? 1f : 0f; }
    }

    public float TeamworkBonus
    {
        // While the teamwork window is open, this returns the skill's Base value as the bonus
        // amount rather than a flag.
        get { return DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime <= teamworkTimestamp ? data.SuperSkill.Base : 0f; }
    }

    private float SkillTimeRemaining
    {
        // Checks the survival, teamwork and burst timers in that order and returns the seconds
        // left on the first one still running. Returns 0 when none is running, which is what lets
        // DoDamage resume earning mana.
        get
        {
            if(survivalTimestamp > DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime)
            { return survivalTimestamp - DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime; }
            if(teamworkTimestamp > DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime)
            { return teamworkTimestamp - DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime; }
            if(burstTimestamp > DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime)
            { return burstTimestamp - DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime; }
        return 0f;
        }
    }

    public float SkillTimeRemainingFraction
    {
        // A Duration of 0 returns 0 so the division never runs. Otherwise, for example, 4 seconds
        // left of a 10 second duration gives 0.4.
        get { return data.SuperSkill.Duration == 0 ? 0f : SkillTimeRemaining / data.SuperSkill.Duration; }
    }

    public void LoadUnitModel(ActionNode action, int slotIndex)
    {
        // The model loads asynchronously. obj and animator stay null until the callback runs, and
        // DoDamage checks animator for null for that reason.
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitModel(data.Sprite + "_anim", data.ID, (go) =>
        {
            InteractWorkerSlot slot = action.workerSlots[slotIndex];
            obj = go.gameObject;
            go.transform.SetParent(slot.transform);

            WorkerController wc = go.GetComponentInChildren<WorkerController>();

            wc.enabled = true;
            wc.bar.SetActive(false);
            wc.SetAnimationType("Idle");
            wc.SetWorkerID(data.ID);

            if (action.HandProp != null)
            {
                wc.itemSlot.sprite = action.HandProp;
            }

            // The model is placed at the action's spawn point first. MoveToZero then takes it to
            // its slot, so it is seen walking in rather than appearing in place.
            go.transform.position = action.SpawnPoint.position;
            wc.MoveToZero(slot.transform, slot.WorkerShouldFaceRight);

            animator = wc.GetComponent<Animator>();
            // Staggers each slot's animation. Slot 2, for example, gets an offset of 0.1 and a
            // speed of 0.6 + 2 × 0.1 = 0.8, so heroes in different slots do not animate in
            // lockstep.
            animator.SetFloat("offset", 0.05f * slotIndex);
            animator.SetFloat("speed", 0.6f + (2 * animator.GetFloat("offset")));
        }, 1000, true);
    }

    public float DoDamage()
    {
        if (animator != null)
        {
            // Gives the worker a new random speed between 0.75 and 1.1 on every hit.
            animator.GetComponent<WorkerController>().DesiredSpeed = Random.Range(0.75f, 1.1f);
        }

        // No mana is earned while any skill timer is still running.
        if (SkillTimeRemaining <= 0f)
        {
            currentMana = Mathf.Min(data.SuperSkill.Cost, currentMana + Managers.Missions.VariableManaPerSecond);
        }

        // The multiplier is the map-wide teamwork bonus, for example base damage 10 with a bonus
        // of 0.5 returns 15.
        return data.BaseDamage * (1 + DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.TeamworkBonus);
    }

    public IEnumerator UseSuper(int slot, MissionHUDController hud)
    {
        // The cost is deducted before anything waits, so SuperReadyFraction drops at once even
        // though the effect starts later.
        currentMana -= data.SuperSkill.Cost;


        // Waits one frame at a time until the run animation flag clears, so the super only starts
        // once the hero has stopped moving.
        while (animator.GetBool("run")) { yield return null; }
        hud.fadeClothIn(true);
        DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.HighlightHero(slot);

        switch (data.SuperSkill.Type)
        {

            case ServiceHeroSkillData.EType.burst:
                // The burst timer runs for Base seconds, and the mission timer is frozen for the
                // same length.
                burstTimestamp = DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime + data.SuperSkill.Base;
                DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.FreezeMissionTimer(data.SuperSkill.Base);
                DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.StartBurstSkill(slot);
                Managers.Audio.PlaySound("SFX/freeze_time");
                break;

            case ServiceHeroSkillData.EType.prospector:
                // Prospector sets no timer. It passes an immediate amount of base damage × Base ×
                // (1 + teamwork bonus).
                DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.StartProspectorSkill(slot, data.BaseDamage * data.SuperSkill.Base * (1 + DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.TeamworkBonus));
                break;

            case ServiceHeroSkillData.EType.survivalist:
                // Survivalist and teamwork both run for Duration seconds. The map controller is
                // given the absolute end time rather than the length.
                survivalTimestamp = DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime + data.SuperSkill.Duration;
                DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.StartSurvivalist(survivalTimestamp, slot);
                Managers.Audio.PlaySound("SFX/swift_moves");
                break;

            case ServiceHeroSkillData.EType.teamwork:
                teamworkTimestamp = DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.MissionTime + data.SuperSkill.Duration;
                DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.StartTeamworkSkill(teamworkTimestamp, slot);
                Managers.Audio.PlaySound("SFX/team_work");
                break;
        }

        
        // Keeps the cloth overlay visible for 0.8 seconds after the skill starts, then fades it
        // out.
        yield return new WaitForSeconds(0.8f);

        hud.fadeClothIn(false);
    }
}
