// Stand-in for UnityEngine.GUIStyle (the Unity engine is not available here): immediate-mode GUI is not drawn; the
// project only holds a style.
namespace UnityEngine
{
    public class GUIStyle
    {
    }
}
