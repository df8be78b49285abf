using DorvoRix;
using UnityEngine.Advertisements;

namespace Evrofen.Elements
{
    /// <summary>
    /// Ad element with a Show input and Finished, Skipped and Failed outputs. Show plays the ad of
    /// PlacementId and fires the output that matches how it ended.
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
            Advertisement.Show(PlacementId, new ShowOptions { resultCallback = ShowResultHandler });
        }

        private void ShowResultHandler(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Finished.Execute();
                    break;
                case ShowResult.Skipped:
                    Skipped.Execute();
                    break;
                case ShowResult.Failed:
                    Failed.Execute();
                    break;
            }
        }
    }
}
