/*
 * Diagram element whose Send input hides the ad of the chosen AdsType by calling the game app's
 * AdsWrapper directly each time the input fires.
 */
using Evrofen;
using DorvoRix;
using static MelriRa.GamesAds;

namespace MelriRa
{
    [ElementDefinition(Name = "Ads Hide Message", Path = "_MelriRa/Common/Ads", Tooltip = "hide ads")]
    public class AdsHideMessage : Element
    {
        [ViewInDiagram]
        public AdsTypeEnum AdsType;

        public INPUT_POINT Send = new INPUT_POINT();

        public override void Constructor()
        {
            Send.Handler = () =>
            {
                Singleton<GameApp>.Instance.AdsWrapper.Hide(AdsType);
            };
        }
    }
}
