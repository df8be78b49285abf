// Stand-in for the PTools namespace of PaperPlaneTools' plug-ins, which cannot be had here: the game only imports it
// (MelriRa/Utils.cs), so it holds no member the game calls.
namespace PTools
{
    /// <summary>Marks the namespace; nothing calls it.</summary>
    public static class PToolsNamespace
    {
    }
}
