// Stand-in for UnityEngine.UI.RawImage (the Unity engine is not available here): keeps the texture it shows.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
