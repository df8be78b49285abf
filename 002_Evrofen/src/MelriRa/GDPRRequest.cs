/*
 * When Request fires, the handler either opens a consent window and records the player's answer,
 * or skips the window and fires Complete at once. Begin fires just before the window opens.
 * Accepted fires only after the answer has been written into the user permissions and saved.
 */
using Evrofen;
using DorvoRix;

namespace MelriRa
{
    [ElementDefinition(Name = "GDPR Request", Path = "_MelriRa/Common", Tooltip = "GDPR request")]
    public class GDPRRequest : Element
    {
        public INPUT_POINT Request = new INPUT_POINT();
        public OUTPUT_POINT Begin = new OUTPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        public OUTPUT_POINT Accepted = new OUTPUT_POINT();

        public override void Constructor()
        {
            Request.Handler = () =>
            {
                // && binds tighter than ||: a repeat request shows the window for any country,
                // otherwise only an active request in the GDPR region does.
                if (Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.GDPR &&
                    Singleton<GameApp>.Instance.UserPermission.GDPRRequestActive ||
                    Singleton<GameApp>.Instance.GameInternal.RepeatGDPRRequest)
                {
                    Begin.Execute();

                    GDPRRequestWindow.Show.Call(new GDPRRequestWindow.Show(result =>
                    {
                        // Only a repeat request also sets the global data-collection switch, to
                        // the inverse of the answer. A first request leaves that switch as it was.
                        if (Singleton<GameApp>.Instance.GameInternal.RepeatGDPRRequest)
                            Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection = !result;
                        // Clearing the active flag stops the country-based branch from opening the
                        // window again. A repeat request can still open it, because it is not
                        // gated by this flag.
                        Singleton<GameApp>.Instance.UserPermission.GDPRRequestActive = false;
                        Singleton<GameApp>.Instance.UserPermission.GDPRAccept = result;
                        // Saving before Accepted runs means listeners of Accepted see the stored
                        // answer.
                        Singleton<GameApp>.Instance.UserPermission.Save();
                        Accepted.Execute();
                    }));
                }
                else
                {
                    Complete.Execute();
                }
            };
        }
    }
}
