/*
 * Declares native platform services: a mail draft, store pages by link or by game id, sharing, an
 * activity indicator, and a rate prompt that InitRateWindow configures and SetRateCustomWindow can
 * show through another alert adapter.
 */
using PaperPlaneTools;

namespace MelriRa
{
    /// <summary>
    /// Native platform services (mail, share, store pages, rate window) held by
    /// GameApp.NativeWrapper.
    /// </summary>
    public interface INativeWrapper
    {
        bool RateInitialized { get; }

        void ShowMailClient(string subject, string body);

        void OpenStoreUrl(string url);

        void OpenStoreUrlByGameId(string gameId);

        /// <summary>
        /// Takes the two store ids, the conditions counted in sessions, custom events and hours
        /// after install, launch and postponing, and the texts of the prompt and its three buttons.
        /// </summary>
        void InitRateWindow(string appStoreId,
                            string googlePlayId,
                            bool useIOSReview,
                            bool requireInternetConnection,
                            bool useDebugMode,
                            int minSessionCount,
                            int minCustomEventsCount,
                            float delayAfterInstallInHours,
                            float delayAfterLaunchInHours,
                            float postponeCooldownInHours,
                            string title,
                            string message,
                            string rateButtonTitle,
                            string postponeButtonTitle,
                            string rejectButtonTittle);

        void SetRateCustomWindow(IAlertPlatformAdapter alertAdapter);

        void ShowRateWindow(bool force);

        void ShowActivity(bool state);

        void Share(string title, string text);
    }
}
