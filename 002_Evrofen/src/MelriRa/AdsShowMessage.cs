/*
 * Diagram element whose Send input raises a global ShowAds event carrying the chosen AdsType,
 * rather than calling the ads wrapper itself, so whichever listener handles ShowAds decides how to
 * show it.
 */
using Evrofen;
using static MelriRa.GamesAds;
using DorvoRix;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Ads Show Message", Path = "_MelriRa/Common/Ads", Tooltip = "show ads")]
    public class AdsShowMessage : Element
    {
        [ViewInDiagram]
        public AdsTypeEnum AdsType;

        public INPUT_POINT Send = new INPUT_POINT();

        public override void Constructor()
        {
            Send.Handler = () =>
            {
                GlobalEvent.BaseEvent<ShowAds>.Call(new ShowAds(AdsType));
            };
        }
    }
}
