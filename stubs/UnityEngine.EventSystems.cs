// Stand-in for UnityEngine.EventSystems: UIBehaviour, the base of the UI components, and the pointer event data (which carries nothing here).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class PointerEventData
    {
    }
}
