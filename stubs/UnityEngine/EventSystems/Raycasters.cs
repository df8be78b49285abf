// Stand-in for UnityEngine.EventSystems.BaseRaycaster and its kinds (the Unity engine is not available here): the
// components through which the EventSystem finds what a pointer is over; the project only turns them on and off.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    public class PhysicsRaycaster : BaseRaycaster
    {
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : EventSystems.BaseRaycaster
    {
    }
}
