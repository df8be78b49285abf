/*
 * Sets up OneSignal push notifications once, with user privacy consent required before anything is
 * sent, and turns each opened notification's additional data into a PushOpened analytics event.
 * Initialize must run first and takes the app id as its first parameter. PostInitialize, called
 * later, grants consent from the GDPR state in GameApp's UserPermission.
 */
using Evrofen;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    public sealed class OneSignalWrapper: IPushWrapper
    {
        public bool IsInitialized { get; private set; }

        public void Initialize(params object[] parameters)
        {
            // Repeated calls return here, so only the first call's app id is used.
            if (IsInitialized)
            {
                return;
            }

            // A first parameter that is not a string gives a null app id rather than an exception.
            string appId = parameters[0] as string;

            OneSignal.SetRequiresUserPrivacyConsent(true);
            OneSignal.StartInit(appId).
            HandleNotificationOpened(HandleNotificationOpened).
            EndInit();

            // Notifications that arrive while the app is in focus are still shown as system
            // notifications.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            IsInitialized = true;
        }

        static OneSignal.NotificationOpened mp;

        private static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            BaseEvent<GameApp.MessageInterface.Analytics.PushOpened>.Call(new GameApp.MessageInterface.Analytics.PushOpened(result.notification.payload.additionalData));
        }

        public void PostInitialize()
        {
            // A GDPR user consents by agreeing to the GDPR request, as for the ads; elsewhere no
            // consent is asked.
            OneSignal.UserDidProvideConsent(Singleton<GameApp>.Instance.UserPermission.Country != GameApp.ContryTypeEnum.GDPR || Singleton<GameApp>.Instance.UserPermission.GDPRAccept);
        }
    }
}
