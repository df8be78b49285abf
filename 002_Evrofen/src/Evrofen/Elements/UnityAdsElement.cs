using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Ad element with a Show input and Finished, Skipped and Failed outputs. The Show handler has
    /// an empty body and fires no output.
    /// </summary>
    [ElementDefinition(Name = "UnityAds", Path = "Mobile", Tooltip = "Unity advertisement show", Color = "#00FF86FF")]
    public class UnityAdsElement : Element
    {
        [ViewInDiagram] public string PlacementId;

        public INPUT_POINT Show = new INPUT_POINT();
        public OUTPUT_POINT Finished = new OUTPUT_POINT();
        public OUTPUT_POINT Skipped = new OUTPUT_POINT();
        public OUTPUT_POINT Failed = new OUTPUT_POINT();

        public UnityAdsElement()
        {

        }

        public override void Constructor()
        {
            Show.Handler = ShowAdsHandler;
        }

        private void ShowAdsHandler()
        {

        }
    }
}
