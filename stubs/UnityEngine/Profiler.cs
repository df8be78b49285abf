// Stand-in for UnityEngine.Profiling (the Unity engine is not available here): the game only imports the namespace
// (GameplayGUILogic.cs); this class marks it and nothing calls it.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
