/*
 * Runs lists of serialized function calls when one data value changes. On enable, the component
 * registers itself with the shared data manager and responds at once if every trigger comparison
 * holds. A response reads one value from the manager's JSON data and compares it with the copy
 * last stored in PlayerPrefs. It then stores the new value and runs the list that matches the
 * result: changed, increased, decreased or unchanged. The stored copy is shared by key, so every
 * component reading the same path sees a change only until one of them has recorded it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorvaDex.Data;
using Object = System.Object;

public class APIResponseListener : MonoBehaviour
{
    /// <summary>
    /// Parent path of the watched value. It is passed to DataCondition as the prefix, and the data
    /// manager reads it through Field.
    /// </summary>
    [SerializeField] private string field;
    /// <summary>
    /// Gate for IsListening: every comparison in this list must pass.
    /// </summary>
    [SerializeField] private List<DataComparison> triggerConditions;
    [SerializeField] private DataCondition condition;
    /// <summary>
    /// One list per DataCondition.Result. Respond runs exactly one of them per call.
    /// </summary>
    [SerializeField] private List<SerializedFunctionCall> onChange;
    [SerializeField] private List<SerializedFunctionCall> onIncrease;
    [SerializeField] private List<SerializedFunctionCall> onDecrease;
    [SerializeField] private List<SerializedFunctionCall> onNoChange;

    public string Field { get { return @field; } }

    /// <summary>
    /// Registering first and then responding means a value that changed while the component was
    /// disabled is acted on as soon as it is enabled again.
    /// </summary>
    void OnEnable()
    {
        DorvaDex.AbstractManagers.Data.AddListener(this);

        if (IsListening)
            Respond();
    }

    void OnDisable()
    {
        DorvaDex.AbstractManagers.Data.RemoveListener(this);
    }

    /// <summary>
    /// Stops at the first failing comparison. An empty list yields true, so a listener with no
    /// trigger conditions always responds.
    /// </summary>
    public bool IsListening
    {
        get
        {
            for (int i = 0; i < triggerConditions.Count; ++i)
            {
                if (triggerConditions[i].Evaluate() == false)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The result decides which list runs. A second call with the same data returns Unchanged,
    /// because the first call already wrote the new value.
    /// </summary>
    public void Respond()
    {
        Debug.Log("APIResponseListener");
        List<SerializedFunctionCall> actions = null;
        switch (condition.Evaluate(field))
        {
            case DataCondition.Result.Changed: actions = onChange; break;
            case DataCondition.Result.Increased: actions = onIncrease; break;
            case DataCondition.Result.Decreased: actions = onDecrease; break;
            case DataCondition.Result.Unchanged: actions = onNoChange; break;
        }

        // Each call receives this component's GameObject as its target.
        for (int i = 0; i < actions.Count; ++i)
            actions[i].Call(gameObject, false);
    }

    void Execute(List<MonoBehaviour> actions)
    {
        for (int i = 0; i < actions.Count; ++i)
            (actions[i] as IAction).Execute();
    }

    [Serializable]
    class DataComparison
    {
        enum Operator
        {
            Equal,
            Greater,
            GreaterOrEqual,
            LessOrEqual,
            Less
        }

        [SerializeField] private string field;
        [SerializeField] private Operator op;
        [SerializeField] private string value;

        /// <summary>
        /// Equal compares the raw strings. The other operators parse value with int.Parse on every
        /// call, so value must be integer text or a FormatException is thrown. Example: the data
        /// holds 12, op is Greater and value is "10", so 12 &gt; 10 gives true.
        /// </summary>
        public bool Evaluate()
        {
            switch (op)
            {
                case Operator.Equal: return DorvaDex.AbstractManagers.Data.GetJSONData(field).StringValue == value;
                case Operator.Greater: return DorvaDex.AbstractManagers.Data.GetJSONData(field).IntValue > int.Parse(value);
                case Operator.GreaterOrEqual: return DorvaDex.AbstractManagers.Data.GetJSONData(field).IntValue >= int.Parse(value);
                case Operator.LessOrEqual: return DorvaDex.AbstractManagers.Data.GetJSONData(field).IntValue <= int.Parse(value);
                case Operator.Less: return DorvaDex.AbstractManagers.Data.GetJSONData(field).IntValue < int.Parse(value);
                default: return false;
            }
        }
    }

    [Serializable]
    class DataCondition
    {
        public enum Result { Changed, Increased, Decreased, Unchanged }
        public enum Type { String, Int, Float, Bool }

        [SerializeField] Type type;
        [SerializeField] string field;
        public string Field { get { return @field; } }

        /// <summary>
        /// Example: parent "p" and field "hp" read data path "p\hp" and store it under PlayerPrefs
        /// key "p.hp". Stored 40 and data 35 give Decreased, and 35 is saved. The next call then
        /// gives Unchanged. An empty field skips all reads and writes.
        /// </summary>
        public Result Evaluate(string parent)
        {
            if (string.IsNullOrEmpty(field))
                return Result.Unchanged;

            //---USING PLAYER PREFS---------------------------------------------
            string lookup = parent + "." + field;
            switch (type)
            {
                case Type.String:
                    string s = DorvaDex.AbstractManagers.Data.GetJSONData(parent + "\\" + field).StringValue;
                    // The default is an empty string, so a never-stored key reports Changed for
                    // any non-empty value and Unchanged for an empty one.
                    string ls = PlayerPrefs.GetString(lookup, String.Empty);
                    if (ls != s)
                    {
                        PlayerPrefs.SetString(lookup, s);
                        return Result.Changed;
                    }
                break;

                case Type.Int:
                    int i = DorvaDex.AbstractManagers.Data.GetJSONData(parent + "\\" + field).IntValue;
                    // The default is 0, so the first read of 5 gives Increased, the first read of
                    // -3 gives Decreased, and the first read of 0 gives Unchanged and writes
                    // nothing.
                    int li = PlayerPrefs.GetInt(lookup, 0);
                    if (li != i)
                    {
                        PlayerPrefs.SetInt(lookup, i);
                        return li < i ? Result.Increased : Result.Decreased;
                    }
                break;
                    
                // Float and Bool values are never read, so these types always yield Unchanged.
                case Type.Float: break;
                case Type.Bool: break;
            }

            return Result.Unchanged;
        }
    }
}
