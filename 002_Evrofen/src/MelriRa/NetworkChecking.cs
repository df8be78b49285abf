/*
 * Checks internet connectivity through the Network singleton against two URLs from
 * GameLocalSetting, using a timeout from the same group. The Check input routes the result by
 * NetworkType to IsNone, IsMobile or IsWiFi. The Do event runs the same check and only calls its
 * Complete callback, leaving the caller to read NetworkType itself. Constructor subscribes to
 * GlobalEvent, and Dispose clears the Network singleton and unsubscribes.
 */
using Evrofen;
using DorvoRix;

namespace MelriRa
{
    [ElementDefinition(Name = "Checking Network", Path = "_MelriRa/Common", Tooltip = "checking internet connection")]
    public class NetworkChecking : Element, System.IDisposable
    {
        /// <summary>
        /// Global event for running the connection check from outside the diagram; Complete runs
        /// once the check finishes.
        /// </summary>
        public sealed class Do : GlobalEvent.BaseEvent<Do>
        {
            public Do(System.Action complete)
            {
                Complete = complete;
            }
            public System.Action Complete { get; private set; }
        }

        public INPUT_POINT Check = new INPUT_POINT();

        public OUTPUT_POINT IsNone = new OUTPUT_POINT(), IsWiFi = new OUTPUT_POINT(), IsMobile = new OUTPUT_POINT();

        /// <summary>
        /// Used only when the CheckingConnectionUrl setting is empty; the second URL has no such
        /// fallback.
        /// </summary>
        [ViewInDiagram]
        public string DefaultUrl = string.Empty;
        public bool NotChecking = true;

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);

            Check.Handler = CheckHandler;
        }

        void CheckHandler()
        {
            string checkingUrl = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("CheckingConnectionUrl");
            string checkingUrl2 = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("CheckingConnectionUrl2");
            int checkTimeOut = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<int>("CheckInternetTimeout");

            if(string.IsNullOrEmpty(checkingUrl))
            {
                checkingUrl = DefaultUrl;
            }

            // Both URLs are passed even if one is empty; NetworkType is read inside the callback,
            // after the check has updated it.
            Singleton<Network>.Instance.CheckConnection(new string[] { checkingUrl, checkingUrl2 }, () =>
            {
                switch (Singleton<Network>.Instance.NetworkType)
                {
                    // Only these three types are mapped; any other value fires no output.
                    case Network.NetworkTypeEnum.None:
                        IsNone.Execute();
                        break;
                    case Network.NetworkTypeEnum.Mobile:
                        IsMobile.Execute();
                        break;
                    case Network.NetworkTypeEnum.WiFi:
                        IsWiFi.Execute();
                        break;
                }

            }, checkTimeOut);
        }

        [GlobalEvent.HandlerEvent]
        void OnDoExternalChecking(Do ev)
        {
            string checkingUrl = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("CheckingConnectionUrl");
            string checkingUrl2 = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("CheckingConnectionUrl2");
            int checkTimeOut = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<int>("CheckInternetTimeout");

            if (string.IsNullOrEmpty(checkingUrl))
            {
                checkingUrl = DefaultUrl;
            }

            // The callback ignores the network type, so the caller must read
            // Singleton<Network>.Instance.NetworkType itself.
            Singleton<Network>.Instance.CheckConnection(new string[] { checkingUrl, checkingUrl2 }, () => { ev.Complete(); }, checkTimeOut);
        }

        public void Dispose()
        {
            // Clears the shared Network singleton, which affects any other user of it.
            Singleton<Network>.Instance.Clear();

            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
