// Stand-in for UnityEngine.Light (the Unity engine is not available here): a marker component; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
    }
}
