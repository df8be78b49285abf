/*
 * Sends the GDPR consent status to analytics when a GDPRStatus event arrives. Like the in-game
 * handler, it subscribes only when GDPRRequestActive is true and analytics are initialized;
 * otherwise it never receives the event.
 */
using System;

using Evrofen;

using VSCorePackage = DorvoRix;



namespace MelriRa
{
	[ElementDefinition(Name = "Preload Analytics Event Handler", Path = "_MelriRa/Build with Leo", Tooltip = "preload analytics event handler")]
	public class PreloadAnalyticsEventHandler : VSCore.Element, IDisposable
	{
        public override void Constructor()
        {
            // Both conditions must hold at construction time; they are not checked again later.
            if (!Singleton<GameApp>.Instance.UserPermission.GDPRRequestActive || !Singleton<GameApp>.Instance.AnalyticsWrapper.IsInitialized)
                return;

            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Subscribe(this);
        }

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnGDRPStatus(GameApp.MessageInterface.Analytics.GDPRStatus ev)
		{
            // Sends the flag in bool.ToString form ("True" or "False"); subscription requires it
            // to be true, so "False" appears only if it changes after construction.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("GDPRConsentStatus", "GDPRConsentStatusValue", Singleton<GameApp>.Instance.UserPermission.GDPRRequestActive.ToString(), false);
		}

        #region Base realization

        public void Dispose()
        {
            // Stops delivery of GDPRStatus events to this element.
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Unsubscribe(this);
        }

        #endregion
	}
}
