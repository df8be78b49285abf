/*
 * When StartChecking fires during an active GDPR request, records whether the internet is
 * available and reads the polling period from the settings. If offline, it loops: wait the period
 * in real time, ask the network-check event to probe, then look at the updated availability
 * status. The first time the internet is found back, it shows a localized alert whose callback
 * fires Restart, and polling stops. If the connection was already up at start, nothing is
 * scheduled.
 */
namespace MelriRa
{
    using System.Collections.Generic;
    using Evrofen;
    using Evrofen.Elements;
    using Evrofen.Localization;
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "Internet Checking", Path = "_MelriRa/Common", Tooltip = "internet checking")]
    public class InternetChecking : Element
    {
        public LocalizationTagDefinition InternetRespawnTag;
        public LocalizationTagDefinition InternetShutdownTag;

        public INPUT_POINT StartChecking = new INPUT_POINT();
        public OUTPUT_POINT Restart = new OUTPUT_POINT();

        /// <summary>
        /// Last known connection state; while false, each probe schedules another.
        /// </summary>
        private bool _internetInitialState;

        private TaskManager _taskManager = new TaskManager();
        
        /// <summary>
        /// Default only; each StartChecking overwrites it with the InternetCheckingPeriod setting.
        /// </summary>
        private float _internetCheckingTime = 10f;
        
        public InternetChecking()
        {
        }

        public override void Constructor()
        {
            this.StartChecking.Handler = () =>
            {
                // Checking only runs while a GDPR request is active; otherwise the input is
                // ignored.
                if (!Singleton<GameApp>.Instance.UserPermission.GDPRRequestActive)
                {
                    return;
                }
             
                _internetInitialState = Singleton<GameApp>.Instance.Statuses.InternetAvailable;
                _internetCheckingTime = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<float>("InternetCheckingPeriod");

                // Already online at start means no polling and no alert.
                if (!_internetInitialState)
                {
                    this.DoCheckingSequence();
                }
            };
        }

        private void DoCheckingSequence()
        {
            // The check is queued after a real-time wait, so a 10-second period means the probe
            // follows ten unscaled seconds, unaffected by time scale.
            this._taskManager.AddTask(new WaitForSecondsRealtime(this._internetCheckingTime));
            this._taskManager.AddTask(() => { this.CheckInternet(); });
        }

        private void CheckInternet()
        {
            // NetworkChecking util script do check internet connection
            GlobalEvent.BaseEvent<NetworkChecking.Do>.Call(new NetworkChecking.Do(
                () =>
                {
                    // Fires only on an offline-to-online change; setting the flag to true stops
                    // further rescheduling, so the alert appears once.
                    if (Singleton<GameApp>.Instance.Statuses.InternetAvailable && !_internetInitialState)
                    {
                        _internetInitialState = Singleton<GameApp>.Instance.Statuses.InternetAvailable;
                        GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                            new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(this.InternetRespawnTag.Tag)).Key, null,
                            () =>
                            {
                                // Restart runs only when the user dismisses the alert, not when
                                // the connection returns.
                                this.Restart.Execute();                               
                            }));
                    }

                    // Still offline after the probe, so the wait-and-check cycle is queued again.
                    if (!_internetInitialState)
                    {
                        this.DoCheckingSequence();
                    }
                }));
        }
    }
}
