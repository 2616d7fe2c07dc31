// Stand-in for the analytics part of Kongregate.KongregateAPI (the Kongregate mobile SDK): events are
// kept in Events, not sent anywhere.
using System;
using System.Collections.Generic;

namespace Kongregate
{
    public class KongregateAnalytics
    {
        Func<Dictionary<string, object>> _commonProps;

        /// <summary>
        /// Stand-in member (not SDK API): every event added, by name, with the common properties
        /// and then its own over them.
        /// </summary>
        public readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public void AddEvent(string collection, Dictionary<string, object> fields)
        {
            Dictionary<string, object> all = _commonProps == null ? new Dictionary<string, object>() : _commonProps();
            if (fields != null)
            {
                foreach (KeyValuePair<string, object> field in fields)
                {
                    all[field.Key] = field.Value;
                }
            }
            Events.Add(new KeyValuePair<string, Dictionary<string, object>>(collection, all));
        }

        /// <summary>The SDK's own properties (device, session); the stand-in has none.</summary>
        public string GetAutoPropertiesJSON()
        {
            return "{}";
        }

        public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
        {
            _commonProps = callback;
        }
    }
}
