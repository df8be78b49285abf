// Stand-in for UnityEngine.Experimental.Audio (the Unity engine is not available here): the game only imports the
// namespace (AudioController.cs); this class marks it and nothing calls it.
namespace UnityEngine.Experimental.Audio
{
    public static class ExperimentalAudioNamespace
    {
    }
}
