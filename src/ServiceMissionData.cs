/*
 * Mission definition parsed from a service JSON object. Each field is read from a fixed key, and
 * the "node" array fills Nodes with the route steps.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceMissionData : DorvaDex.Data.ServiceData
{
    public readonly int ID;
    public readonly string Name;
    public readonly int Location;
    public readonly int EnergyCost;
    public readonly int Requirement;
    public readonly bool Completed;

    public readonly List<ServiceMissionNodeData> Nodes;

    /// <summary>
    /// The parameterless constructor leaves every field at its default.
    /// </summary>
    public ServiceMissionData() { }

    public ServiceMissionData(DorvaDex.Data.JSONObject json)
    {
        json.FieldValue("id", out ID);
        json.FieldValue("name", out Name);
        json.FieldValue("location", out Location);
        json.FieldValue("energy", out EnergyCost);
        json.FieldValue("mission_req", out Requirement);
        json.FieldValue("completed", out Completed);

        json.FieldValue("node", ref Nodes);
    }

    /// <summary>
    /// Factory override that builds a new instance from JSON, so the base data type can create
    /// missions.
    /// </summary>
    public override DorvaDex.Data.IServiceData Create(DorvaDex.Data.JSONObject json)
    {
        return new ServiceMissionData(json);
    }
}
