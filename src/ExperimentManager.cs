/*
 * Holds experiment variables taken from an API response as string key-value pairs and serves them
 * to callers as strings or integers. OnAPIResponse replaces the whole set each time a response
 * carries a variables field. The getters read that set and fall back to a default the caller
 * supplies.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Data;
using kMessage = Message;

public class ExperimentManager : GameManager
{
    private Dictionary<string, string> variables;

	public ExperimentManager()
	{
        variables = new Dictionary<string, string>();
	}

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
        if (response.HasField("variables"))
        {
            // Clearing first means each response replaces the earlier variables rather than
            // merging with them. If a key repeats within one response, Dictionary.Add throws.
            variables.Clear();
            JSONObject vars = response.GetField("variables");
            foreach (JSONObject obj in vars.list)
            {
                variables.Add(obj.Key, string.Empty + obj.ToString());
                Debug.Log("Experiment variable: " + obj.Key + "=" + obj.ToString());
            }
        }
    }

    public string getVariableString(string key, string def = null)
    {
        if (variables.ContainsKey(key))
        {
            return variables[key];
        }
        return def;
    }

    public int getVariableInt(string key, int def = 0)
    {
        string val = getVariableString(key);
        int result = def;
        if (!string.IsNullOrEmpty(val))
        {
            int.TryParse(val, out result);
        }
        return result;
    }    

}
