/*
 * Sets up the ads wrapper during app launch and shows ads on request. Prepare picks the
 * child-protection and consent flags from the user's country and permissions and initializes the
 * wrapper. On a first launch it then waits in a task until ads load, the internet drops or
 * WaitLoadingTimeout passes, and only then fires Complete. ShowAds events reach OnShowAds through
 * the subscription made in Constructor, and Dispose stops a pending wait and unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using UnityEngine;
using System.Text;
using static MelriRa.TaskManager;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Games Ads", Path = "_MelriRa/Common/Ads", Tooltip = "games advertising")]
	public class GamesAds: Element, System.IDisposable
	{
		/// <summary>
		/// Request to show an ad. An empty Placement makes OnShowAds call the wrapper without a
		/// placement.
		/// </summary>
		public sealed class ShowAds: GlobalEvent.BaseEvent<ShowAds>
		{
			public ShowAds(AdsTypeEnum adsType)
			{
				AdsType = adsType;
				Placement = string.Empty;
			}
			
			public ShowAds(AdsTypeEnum adsType, string placement)
			{
				AdsType = adsType;
				Placement = placement;
			}

			public AdsTypeEnum AdsType { get; private set; }
			public string Placement { get; private set; }
		}

		/// <summary>
		/// Outcome of an ad. The amount-and-name constructor marks it as a REWARDED Result that
		/// carries the reward.
		/// </summary>
		public class AdsResult: GlobalEvent.BaseEvent<AdsResult>
		{
			public AdsResult(AdsResultEnum result, AdsTypeEnum adsType)
			{
				AdsType = adsType;
				Result = result;
			}

			public AdsResult(double amount, string name)
			{
				AdsType = AdsTypeEnum.REWARDED;
				Result = AdsResultEnum.Result;

				Amount = amount;
				Name = name;
			}

			public AdsResultEnum Result { get; private set; }
			public AdsTypeEnum AdsType { get; private set; }
			public double Amount { get; private set; }
			public string Name { get; private set; }
		}

		public enum AdsResultEnum
		{
			Finished,
			Clicked,
			Failed,
			Closed,
			Shown,
			Expired,
			Result,
		}

		/// <summary>
		/// OnShowAds passes these values to the wrapper as ints 0, 1 and 2, so reordering the
		/// members changes the numbers the wrapper receives.
		/// </summary>
		public enum AdsTypeEnum
		{
			INTERSTITIAL,
			BANNER,
			REWARDED
		}

		public INPUT_POINT Prepare = new INPUT_POINT();
		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		[ViewInDiagram]
		public bool CheckLocationPermission;

		/// <summary>
		/// Number of seconds WaitForAdsLoad waits, measured with Time.time.
		/// </summary>
		[ViewInDiagram]
		public float WaitLoadingTimeout = 30.0f;

		[ViewInDiagram]
		public AdsTypeDefinition AdsType;

		/// <summary>
		/// Non-null only while the load wait runs. It is cleared when the wait finishes, so Dispose
		/// stops only a live task.
		/// </summary>
		private ITask _waitForAdsLoadTask;

		public GamesAds()
		{
		}

		public override void Constructor()
		{
			Prepare.Handler = PrepareHandler;
			MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
		}

		private void PrepareHandler()
		{
			string AdsAndroidAppKey = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("AdsAndroidAppKey");
			// When ads are off or levels are unlocked, the wrapper is still initialized with just
			// the key, and Complete fires at once without loading any ad.
			if (!Singleton<GameApp>.Instance.Statuses.UseAds || Singleton<GameApp>.Instance.GameSave.UnlockLevels)
			{
				Singleton<GameApp>.Instance.AdsWrapper.Initialize(AdsAndroidAppKey);
				GlobalEvent.BaseEvent<GameApp.MessageInterface.LaunchProgress>.Call(new GameApp.MessageInterface.LaunchProgress(GameApp.MessageInterface.LaunchProgress.StageTypeEnum.Other));
				Complete.Execute();
				return;
			}
			List<AdsTypeEnum> adsTypes = AdsType.GetAdsTypes();

			Debug.Log("[Games Ads]: Start Prepare");

			// Child limits apply for a COPPA or undefined country. Consent is asked for
			// EXCEPT_THE_COPPA, an undefined country, or globally disabled collection. For
			// example, EXCEPT_THE_COPPA with GDPRAccept gives no child limit, consent needed and
			// consent granted.
			bool adsLimitationForChildren = Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.COPPA || Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.UNDEFINED;
			bool useConsent = Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.EXCEPT_THE_COPPA || Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.UNDEFINED || Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection;
			bool hasConsent = Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.EXCEPT_THE_COPPA && Singleton<GameApp>.Instance.UserPermission.GDPRAccept;

			// Granted consent is forced off under global data-collection disabling, even when GDPR
			// was accepted.
			if (Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection
				|| Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.UNDEFINED)
			{
				hasConsent = false;
			}

			Singleton<GameApp>.Instance.AdsWrapper.Initialize(AdsAndroidAppKey, AdsType.GetAdsTypes(), CheckLocationPermission, adsLimitationForChildren, useConsent, hasConsent);

			// Once the app has launched, Complete fires without waiting for ads to load.
			if (Singleton<GameApp>.Instance.GameInternal.AppLaunched)
			{
				Complete.Execute();
				return;
			}
			GlobalEvent.BaseEvent<GameApp.MessageInterface.LaunchProgress>.Call(new GameApp.MessageInterface.LaunchProgress(GameApp.MessageInterface.LaunchProgress.StageTypeEnum.Ads));
			// When the wait ends, for any reason, the load status of each configured type is
			// logged, the launch stage goes back to Other and Complete fires.
			_waitForAdsLoadTask = Task.Create(WaitForAdsLoad()).Subscribe(() =>
			{
				StringBuilder sb = new StringBuilder();
				foreach (AdsTypeEnum adsEntry in adsTypes)
				{
					sb.Append("<{0}:{1}>".Fmt(adsEntry, Singleton<GameApp>.Instance.AdsWrapper.AdsIsLoaded(adsEntry) ? "loaded" : "not loaded"));
				}
				_waitForAdsLoadTask = null;
				Debug.Log("[Games Ads]: End Prepare, Status = [{0}], ForChildren = [{1}] WithConsent = [{2}], Consent = [{3}], [{4}]".Fmt(Singleton<GameApp>.Instance.AdsWrapper.IsInitialized, adsLimitationForChildren, useConsent, hasConsent, sb.ToString()));
				GlobalEvent.BaseEvent<GameApp.MessageInterface.LaunchProgress>.Call(new GameApp.MessageInterface.LaunchProgress(GameApp.MessageInterface.LaunchProgress.StageTypeEnum.Other));
				Complete.Execute();
			});
			_waitForAdsLoadTask.Start();
		}

		[GlobalEvent.HandlerEvent]
		private void OnShowAds(ShowAds ev)
		{
			// Without internet or an initialized wrapper, a Closed result is sent at once, so
			// listeners waiting on AdsResult still get an answer.
			if (!Singleton<GameApp>.Instance.Statuses.InternetAvailable || !Singleton<GameApp>.Instance.AdsWrapper.IsInitialized)
			{
				GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Closed, ev.AdsType));
				return;
			}

			int wrapperAdsType = (int)ev.AdsType;
			if (string.IsNullOrEmpty(ev.Placement))
			{
				Singleton<GameApp>.Instance.AdsWrapper.Show(wrapperAdsType);
			}
			else
			{
				Singleton<GameApp>.Instance.AdsWrapper.Show(wrapperAdsType, ev.Placement);
			}
		}

		private IEnumerator WaitForAdsLoad()
		{
			float startTime = Time.time;
			// Checks once per frame. With the default of 30 seconds, the loop ends at the first
			// frame 30 seconds after the start, even if nothing has loaded.
			while (!Singleton<GameApp>.Instance.AdsWrapper.IsLoaded && Singleton<GameApp>.Instance.Statuses.InternetAvailable && Time.time - startTime < WaitLoadingTimeout)
			{
				yield return null;
			}
			_waitForAdsLoadTask = null;
		}

		public void Dispose()
		{
			if (_waitForAdsLoadTask != null)
			{
				_waitForAdsLoadTask.Stop();
			}
			MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
		}
	}
}
