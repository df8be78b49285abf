/*
 * Provides platform services for the game: composing a support e-mail, opening store pages,
 * driving the PaperPlaneTools RateBox prompt, toggling the handheld activity indicator and sharing
 * text. The rate prompt keeps state: InitRateWindow must run once before ShowRateWindow does
 * anything, and _rateIsInitialized blocks any second setup. Opening a store page by game id goes
 * through a Java plugin object that is created together with the wrapper.
 */
using PaperPlaneTools;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace MelriRa
{
    public class NativeWrapper : INativeWrapper
    {
        #region Filed & property

        private bool _rateIsInitialized;
        /// <summary>
        /// Created when the wrapper is constructed, not on first use; OpenStoreUrlByGameId is its
        /// only caller here.
        /// </summary>
        private AndroidJavaObject nativeAppstoreJavaObject = new AndroidJavaObject("com.purplelilgirl.nativeappstore.NativeAppstore");

        public bool RateInitialized => _rateIsInitialized;

        #endregion Filed & property

        #region INativeWrapper interface

        public void ShowMailClient(string subject, string body)
        {
            // The recipient comes from the ConnectEmail parameter of the GameLocalSetting entry in
            // SettingDB.
            string to = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("ConnectEmail");
            StringBuilder bodyBuilder = new StringBuilder();
            bodyBuilder.Append(body);
            // Separates the caller's body from the device block with blank lines.
            bodyBuilder.Append("\n\n\n\n");
            bodyBuilder.Append("****Please Do Not Modify This****\n");
            bodyBuilder.AppendFormat("Model: {0}\n", SystemInfo.deviceModel);
            bodyBuilder.AppendFormat("OS: {0}\n", SystemInfo.operatingSystem);
            bodyBuilder.AppendFormat("Version: {0}\n", Application.version);
            bodyBuilder.Append("********************************");

            // EscapeURL encodes spaces as '+', which a mail client would show literally; the
            // Replace on the final path turns them into %20. A real '+' in the text is already
            // escaped to %2B here, so the replacement does not touch it.
            string email = UnityWebRequest.EscapeURL(bodyBuilder.ToString());
            string emailSubject = UnityWebRequest.EscapeURL(subject);
            string path = "mailto:" + to + "?subject=" + emailSubject + "&body=" + email;
            Debug.LogFormat("[NativeWrapper]: open mail client [{0}]", path);
            Application.OpenURL(path.Replace("+", "%20"));
        }

        public void OpenStoreUrl(string url)
        {
            Application.OpenURL(url);
        }

        public void OpenStoreUrlByGameId(string gameId)
        {
            nativeAppstoreJavaObject.Call("OpenInAppStore", new object[] { "market://details?id=" + gameId });
        }

        public void InitRateWindow(string appStoreId,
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
                                   string rejectButtonTittle)
        {
            // Only the first call configures RateBox; later calls are ignored even if their
            // arguments differ.
            if (_rateIsInitialized)
            {
                return;
            }

            RateBox.Instance.DebugMode = useDebugMode;

            RateBox box = RateBox.Instance;
            string url = RateBox.GetStoreUrl(appStoreId, googlePlayId);
            // Hours are converted to whole seconds, rounded up. For example, 0.5 h gives 1800 s,
            // and 0.0001 h (0.36 s) gives 1 s.
            RateBoxConditions conditions = new RateBoxConditions()
            {
                MinSessionCount = minSessionCount,
                MinCustomEventsCount = minCustomEventsCount,
                DelayAfterInstallInSeconds = Mathf.CeilToInt(delayAfterInstallInHours * 3600),
                DelayAfterLaunchInSeconds = Mathf.CeilToInt(delayAfterLaunchInHours * 3600),
                PostponeCooldownInSeconds = Mathf.CeilToInt(postponeCooldownInHours * 3600),
                RequireInternetConnection = requireInternetConnection
            };

            RateBoxTextSettings textSettings = new RateBoxTextSettings()
            {
                Title = title,
                Message = message,
                RateButtonTitle = rateButtonTitle,
                PostponeButtonTitle = postponeButtonTitle,
                RejectButtonTitle = rejectButtonTittle
            };

            RateBoxSettings settings = new RateBoxSettings()
            {
                UseIOSReview = useIOSReview
            };

            box.Init(url, conditions, textSettings, settings);

            // Set only after Init returns, so an exception in Init leaves the wrapper
            // uninitialised and a later call tries again.
            _rateIsInitialized = true;
        }

        public void SetRateCustomWindow(IAlertPlatformAdapter alertAdapter)
        {
            // Applies directly to the RateBox singleton and needs no earlier InitRateWindow.
            RateBox.Instance.AlertAdapter = alertAdapter;
        }

        public void ShowRateWindow(bool force)
        {
            // Before InitRateWindow this silently does nothing.
            if (!_rateIsInitialized)
            {
                return;
            }

            if (force)
            {
                RateBox.Instance.ForceShow();
            }
            else
            {
                RateBox.Instance.Show();
            }
        }

        public void ShowActivity(bool state)
        {
            if (state)
            {
                // The style is set on every start, so the indicator always uses the small Android
                // style.
                Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
                Handheld.StartActivityIndicator();
            }
            else
            {
                Handheld.StopActivityIndicator();
            }
        }

        public void Share(string title, string text)
        {
            // Each call builds a new NativeShare that carries only a title and text.
            new NativeShare().SetTitle(title).SetText(text).Share();
        }

        #endregion INativeWrapper interface
    }
}
