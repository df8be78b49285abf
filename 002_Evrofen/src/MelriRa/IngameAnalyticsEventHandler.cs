/*
 * Reports in-level analytics such as intro, building, interactive play, stars and the first
 * vehicle tap, using GameInternal.CurrentLevelName as the level id. Constructor subscribes only
 * when GDPRRequestActive is true and the analytics wrapper is initialized; otherwise none of the
 * handlers run. PersonageTouch has its own delegate subscription, which removes itself after the
 * first touch that is not marked started. Two handlers send a GetLevelState request and report
 * from the level data passed to its callback.
 */
using System;

using UnityEngine;

using Evrofen;

using GamesLocalization = Evrofen.Localization.GameLocalization;
using GamesAds = MelriRa.GamesAds;
using VSCorePackage = DorvoRix;



namespace MelriRa
{
	[ElementDefinition(Name = "Ingame Analytics Event Handler", Path = "_MelriRa/Build with Leo", Tooltip = "ingame analytics event handler")]
	public class IngameAnalyticsEventHandler : VSCore.Element, IDisposable
	{
        public override void Constructor()
        {
            // Leaving early here means no bus subscription at all, so every handler in this class
            // stays silent.
            if (!Singleton<GameApp>.Instance.UserPermission.GDPRRequestActive || !Singleton<GameApp>.Instance.AnalyticsWrapper.IsInitialized)
                return;

            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Subscribe(this);
            // Registered separately as a delegate so it can later remove itself; Dispose only
            // unsubscribes the element, so this delegate stays registered until it removes itself.
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Subscribe<GameApp.MessageInterface.GamePlay.Interactive.PersonageTouch>(OnPersonageTouch);
        }

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnIntroStart(GameApp.MessageInterface.GamePlay.Intro.Start ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("IntroStarted", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnIntroSkipped(GameApp.MessageInterface.GamePlay.Intro.Skipped ev)
		{
		    // Asks for the level state through the bus; the analytics are sent only when the
		    // callback receives levelData.
		    var profile = new GameApp.MessageInterface.GamePlay.GetLevelState(levelData => {
                    // An intro that had already been shown is reported as skipped at the
                    // "Beginning", otherwise at the "Board".
                    var skipType = levelData.IntroWasShowed ? "Beginning" : "Board";
                    // The same skip type goes out twice: once flagged true and once as the common
                    // event flagged false.
                    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("IntroFinished", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, skipType, true);
                    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("IntroFinishedCommon", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, skipType, false);
		        }
            );
		    VSCorePackage.GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.GetLevelState>.Call(profile);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnBuildStart(GameApp.MessageInterface.GamePlay.Build.Start ev)
		{
		    // When building starts, an intro-finished result of "No" is sent in both forms before
		    // BuildingStarted.
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("IntroFinished", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, "No", true);
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("IntroFinishedCommon", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, "No", false);
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("BuildingStarted", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnBuildComplete(GameApp.MessageInterface.Analytics.BuildCompleted ev)
		{
            // The build time from the event is sent as the numeric value.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("BuildingFinished", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, ev.Time, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnBuildCanceled(GameApp.MessageInterface.Analytics.BuildCanceled ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("BuildingClosed", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, ev.Time, false);
            // The problem event is sent only when there were attempts; it names the part and sends
            // the attempt count as the value.
            if (ev.Attempts > 0)
                Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("BuildingClosedProblem", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, ev.PartName, ev.Attempts, true);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnInteractiveStart(GameApp.MessageInterface.GamePlay.Interactive.Start ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("InteractiveStarted", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, false);
		}

		private void OnPersonageTouch(GameApp.MessageInterface.GamePlay.Interactive.PersonageTouch ev)
		{
			// Touches marked started are ignored; the first other touch sends VehicleTapped once
			// and then removes this handler.
			if (!ev.IsStarted)
			{
                Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("VehicleTapped");
				MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Unsubscribe<GameApp.MessageInterface.GamePlay.Interactive.PersonageTouch>(OnPersonageTouch);
			}
		}
		
        [VSCore.GlobalEvent.HandlerEvent]
		private void OnInteractiveRun(GameApp.MessageInterface.GamePlay.Interactive.Run ev)
		{
            // Uses the same LevelID parameter as the other interactive events.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("InteractiveObjectStartInteraction", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
        private void OnUpdateProgressView(GameApp.MessageInterface.GamePlay.UpdateProgressView ev)
	    {
	        // Needs Progress exactly 1; a Star value from 0 to 1 sends StarCollected, Star 2 sends
	        // AllStarsCollected, and any other value sends nothing.
	        if (ev.Star >= 0 && ev.Star <= 1 && ev.Progress == 1)
            {  
                Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("StarCollected", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, false);
            }
            else if (ev.Star == 2 && ev.Progress == 1)
            {
                Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("AllStarsCollected", "LevelID", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, false);
            }
	    }

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnInteractiveFinished(GameApp.MessageInterface.Analytics.InteractiveFinished ev)
		{
            // Sends the current quality setting as the parameter value and the event time as the
            // numeric value.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("InteractiveFinished", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, Singleton<GameApp>.Instance.GameSetting.Quality.ToString(), ev.Time, true);

            var profile = new GameApp.MessageInterface.GamePlay.GetLevelState(levelData => {
                    // Stars is divided by one third and truncated toward zero, which turns the
                    // stored fraction into a whole count; for example, 0.5 becomes 1.5 and then 1.
                    var ratio = 1/3f;
                    var starCount = (int) (levelData.Stars/ratio);
                    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("InteractiveFinishedStars", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, starCount.ToString(), starCount, true);
		        }
            );
            VSCorePackage.GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.GetLevelState>.Call(profile);

            // Sends the interactive object count both as a string and as a numeric value.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("InteractiveFinishedIntObjects", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName, ev.Objects.ToString(), ev.Objects, true);
        }

        #region Base realization

		public void Dispose()
		{
            // Removes the attribute-marked handlers; any PersonageTouch delegate still registered
            // is not removed here.
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Unsubscribe(this);
		}

        #endregion
	}
}
