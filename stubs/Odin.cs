// Stand-in for Odin Inspector (Sirenix.OdinInspector): the serialized base classes; inspector drawing has no counterpart.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Adds no serialization beyond Unity's own, unlike Odin.
    /// </summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
