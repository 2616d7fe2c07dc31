// Stand-in for UnityEngine.UI.Dropdown (Unity UI): it holds its options and the chosen index, and
// invokes onValueChanged when the index changes; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
        }

        int _value;
        List<OptionData> _options = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
        }

        /// <summary>The chosen option's index, kept within the options; a change invokes onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                int index = _options.Count == 0 ? _value : Mathf.Clamp(value, 0, _options.Count - 1);
                if (index != _value)
                {
                    _value = index;
                    onValueChanged.Invoke(index);
                }
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                _options.Add(new OptionData { text = option });
            }
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }
    }
}
