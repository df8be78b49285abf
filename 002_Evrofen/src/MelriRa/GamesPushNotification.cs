/*
 * Initializes the external push wrapper in two steps, each skipped when push is off in Statuses,
 * the user's country is COPPA or UNDEFINED, or data collection is globally disabled. PreInitialize
 * reads the push key from GameLocalSetting and initializes the wrapper without firing any output.
 * PostInitialize also requires the wrapper to report initialized, and it fires Complete on every
 * path.
 */
using Evrofen;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;

namespace MelriRa
{
    [ElementDefinition(Name = "Games Push Notification", Path = "_MelriRa/Common/Push", Tooltip = "games push notification")]
    public class GamesPushNotification : Element
    {
        /// <summary>
        /// Only Message is set by the constructor; Title is left null.
        /// </summary>
        public class InternalPush : GlobalEvent.BaseEvent<InternalPush>
        {
            public InternalPush(string message)
            {
                Message = message;
            }

            public string Title { get; private set; }

            public string Message { get; private set; }
        }

        public INPUT_POINT PreInitialize = new INPUT_POINT();

        public INPUT_POINT PostInitialize = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            PostInitialize.Handler = PostInitializeHandler;

            PreInitialize.Handler = PreInitializeHandler;
        }

        void PreInitializeHandler()
        {
            // The same permission checks are repeated in PostInitializeHandler, so whatever skips
            // the pre-step also skips the post-step.
            if(Singleton<GameApp>.Instance.Statuses.UsePush == false || Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.COPPA ||
                                                                        Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.UNDEFINED ||
                                                                        Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection)
            {
                return;
            }

            Debug.Log("[Games Push Notification]: Start Pre Initialize");

            string oneSignalKey = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("OneSignalKey");

            Singleton<GameApp>.Instance.ExternalPushWrapper.Initialize(oneSignalKey);

            // Logs IsInitialized, which PostInitializeHandler checks before calling
            // PostInitialize.
            Debug.Log(StringExt.Fmt("[Games Push Notification]: End Pre Initializae, Status = [{0}]", Singleton<GameApp>.Instance.ExternalPushWrapper.IsInitialized));
        }

        void PostInitializeHandler()
        {
            // Complete still fires when skipped, so the flow connected to it continues either way.
            if (Singleton<GameApp>.Instance.Statuses.UsePush == false || Singleton<GameApp>.Instance.ExternalPushWrapper.IsInitialized == false  ||
                                                                        Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.COPPA ||
                                                                        Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.UNDEFINED || 
                                                                        Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection)
            {
                Complete.Execute();
                return;
            }

            Debug.Log("[Games Push Notification]: Start Post Initialize");

            Singleton<GameApp>.Instance.ExternalPushWrapper.PostInitialize();

            Debug.Log("[Games Push Notification]: End Post Initialize");

            Complete.Execute();
        }
    }
}
