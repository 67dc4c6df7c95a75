// Stand-in for UnityEngine.Serialization: FormerlySerializedAs, the attribute naming a field's old serialized name.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        readonly string m_OldName;

        public FormerlySerializedAsAttribute(string oldName) { m_OldName = oldName; }

        public string oldName { get { return m_OldName; } }
    }
}
