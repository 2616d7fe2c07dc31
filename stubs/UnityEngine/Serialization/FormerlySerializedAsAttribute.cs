// Stand-in for UnityEngine.Serialization.FormerlySerializedAsAttribute (Unity engine): an old
// field name, kept for the editor's data; no effect here.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}
