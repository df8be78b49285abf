/*
 * Turns global bus events into analytics calls on GameApp's AnalyticsWrapper. Most handlers send
 * an event name with one parameter name and value, sometimes a numeric value as well, plus a
 * trailing bool flag. The only state is _purchaseCustomInitiate: ProductPurchase sets it and every
 * ProductPurchaseResult clears it, so transaction data goes out only for purchases that were
 * preceded by a ProductPurchase event. Language events turn numeric ids into short codes through
 * GetLanguage. Constructor subscribes without conditions, and Dispose unsubscribes.
 */
using System;

using UnityEngine;

using Evrofen;

using Evrofen.Localization;

using GamesLocalization = Evrofen.Localization.GameLocalization;

using GamesAds = MelriRa.GamesAds;

using CommonController = MelriRa.CommonController;

using VSCorePackage = DorvoRix;



namespace MelriRa

{
	[ElementDefinition(Name = "Base Analytics Event Handler", Path = "_MelriRa/Build with Leo", Tooltip = "base analytics event handler")]
	public class BaseAnalyticsEventHandler : VSCore.Element, IDisposable
	{
		/// <summary>
		/// Is true between a ProductPurchase event and the next ProductPurchaseResult; it decides
		/// whether a successful purchase sends transaction analytics.
		/// </summary>
		private bool _purchaseCustomInitiate;

		public override void Constructor()
		{
			MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Subscribe(this);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnGameAppLaunch(GameApp.MessageInterface.Launch ev)
		{
            // Nothing is sent once GameInternal.AppLaunched is true; this handler reads that flag
            // but never sets it.
            if (Singleton<GameApp>.Instance.GameInternal.AppLaunched)
                return;

            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("AppStarted", "Language", Application.systemLanguage.ToString(), false);

            var networkType = Singleton<Network>.Instance.NetworkType.ToString();
            // A mobile connection without mobile-data permission is reported as "MobileRestricted"
            // instead of the enum name; every other network type is sent as its enum name.
            if (Singleton<Network>.Instance.NetworkType == Network.NetworkTypeEnum.Mobile
                && !Singleton<GameApp>.Instance.UserPermission.CanUseMobile)
            {
                networkType = "MobileRestricted";
            }
            // networkType is already a string, so the ToString call returns it unchanged.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("StartedInternetStatus", "InternetStatusValue", networkType.ToString(), false);

            // The country comes from UserPermission.Country and is sent in its ToString form.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("CountryDetector", "Country", Singleton<GameApp>.Instance.UserPermission.Country.ToString(), false);
        }

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnAnotherGameOpened(GameApp.MessageInterface.Analytics.AnotherGameOpened ev)
		{
            // ev.Source is sent in its ToString form, the same way the shop, rate and level-screen
            // handlers send theirs.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ScreenShownOtherApps", "From", ev.Source.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnOtherAppSelected(GameApp.MessageInterface.Analytics.OtherAppSelected ev)
		{
	        // The bundle id from the event is sent as-is, with no conversion.
	        Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("OtherAppSelected", "BundleId", ev.Id, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnShopOpened(GameApp.MessageInterface.Analytics.ShopOpened ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ScreenShownShop", "ShopType", ev.Source.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnShowSetting(GameApp.MessageInterface.GUI.ShowSetting ev)
		{
            // Sends the event name only, with no parameter.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ScreenShownSettings");
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnRateOpened(GameApp.MessageInterface.Analytics.RateOpened ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ScreenShownRating", "RatingType", ev.Source.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnRateCanceled(GameApp.MessageInterface.Analytics.RateCanceled ev)
		{
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("RatingClosed");
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnRateStars(GameApp.MessageInterface.Analytics.RateStars ev)
		{
			// The star count is sent twice, as a string parameter value and as a numeric value.
			Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("RatingStars", "Stars", ev.Stars.ToString(), ev.Stars, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnRateSendMessage(GameApp.MessageInterface.Analytics.RateSendMessage ev)
		{
			// The message state is sent in its ToString form.
			Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("RatingMessageSent", "Message", ev.State.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnShareClicked(GameApp.MessageInterface.Analytics.ShareClicked ev)
		{
			Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ShareButtonClicked");
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnRewardAvailable(GameApp.MessageInterface.Analytics.RewardAvailable ev)
		{
			// The reward state is sent in its ToString form.
			Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("RewardAvailable", "RewardStatus", ev.State.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnMusicStateChanged(GameApp.MessageInterface.Setting.MusicStateChanged ev)
		{
            // The on/off value comes from the current setting, not from the event, so it reflects
            // the state after the change.
            var value = Singleton<GameApp>.Instance.GameSetting.Music ? "On" : "Off";
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("SettingsMusic ", "Music", value, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnSoundStateChanged(GameApp.MessageInterface.Setting.SoundStateChanged ev)
		{
            var value = Singleton<GameApp>.Instance.GameSetting.Sound ? "On" : "Off";
            // Uses the same On/Off mapping as the music handler, applied to the sound setting.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("SettingsSounds", "Sound", value, false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnSetLanguage(GamesLocalization.SetLanguage ev)
		{
            // SetLanguage and DeleteLanguage take the id carried by the event, while
            // LanguageChanged reads it from GameSetting.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("LanguageSet", "Language", GetLanguage(ev.LanguageId), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnLanguageChanged(GameLocalization.LanguageChanged ev)
		{
            // The language id is read from GameSetting.LanguageId when the event arrives.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("LanguageChanged", "Language", GetLanguage(Singleton<GameApp>.Instance.GameSetting.LanguageId), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnDeleteLanguage(GamesLocalization.DeleteLanguage ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("LanguageDeleted", "Language", GetLanguage(ev.LanguageId), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnLanguageErrorDonwload(GamesLocalization.ErrorDownloadLanguage ev)
		{
            // A failed download is reported with the same short language codes as the other
            // language events.
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("LanguageFailedToLoad", "Language", GetLanguage(ev.LanguageId), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnQualitySet(GameApp.MessageInterface.Analytics.QualitySet ev)
		{
	        // The quality value from the event is sent in its ToString form.
	        Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("GraphicsQualitySet", "GraphicsQuality", ev.Quality.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnLevelsScreenOpened(GameApp.MessageInterface.Analytics.LevelsScreenOpened ev)
		{
            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ScreenShownLevelSelect", "Source", ev.Source.ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnStartLevel(CommonController.MessageInterface.StartLevel ev)
		{
		    // "Unlocked" is used when the save has UnlockLevels set; otherwise the level's IsFree
		    // flag picks "Free" or "Reward". For example, UnlockLevels false with IsFree true
		    // sends "Free".
		    var method = "Unlocked";
	        if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels)
	        {
	            if (ev.IsFree)
	                method = "Free";
	            else
	                method = "Reward";
	        }

		    // The level name is used as the parameter name and the method as its value; this call
		    // passes true as the trailing flag.
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("LevelStarted", ev.LevelName, method, true);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnAdsResult(GamesAds.AdsResult ev)
		{
			// The result and ad type are combined into one value; for example, a shown banner
			// gives "Shown(BANNER)".
			Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("Ads", "AdsEvent", "{0}({1})".Fmt(ev.Result, ev.AdsType), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnProductPurchase(PurchaseManager.ProductPurchase ev)
		{
			// Only sets the flag; the analytics are sent when the matching result arrives.
			_purchaseCustomInitiate = true;
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnRegisterProduct(GameApp.MessageInterface.Analytics.RegisterIAPProduct ev)
		{
		    // Sends the event name only, with no parameter.
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("RegisterIAPProduct");
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnProductPurchaseResult(PurchaseManager.ProductPurchaseResult ev)
		{
			// Purchased with the flag set sends transaction data; Purchased without the flag sends
			// nothing; any other result sends PurhaseFailed with the event's message, whether or
			// not the flag is set.
			if (ev.PurchaseResult == PurchaseManager.PurchaseResultEnum.Purchased)
			{
				if (_purchaseCustomInitiate)
				{
					// PurchaseRawData is read by position: index 0 as string, 1 as decimal, and 2
					// to 4 as strings. A shorter collection or a different element type makes this
					// line throw.
					Singleton<GameApp>.Instance.AnalyticsWrapper.SendTransactionData(ev.ProductName, "Shop", (string)ev.PurchaseRawData[0], (decimal)ev.PurchaseRawData[1], (string)ev.PurchaseRawData[2], (string)ev.PurchaseRawData[3], (string)ev.PurchaseRawData[4]);
                    // Also reports the launch count as a string and the play time as a numeric
                    // value.
                    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("UnlockPurhased", "Sessions", Singleton<GameApp>.Instance.PromoParameters.LaunchCount.ToString(), Singleton<GameApp>.Instance.PromoParameters.PlayTime, false);

                }
			}
			else
				Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("PurhaseFailed", "Reason", ev.Message, false);
			// Cleared after every result, so the next purchase needs a new ProductPurchase event.
			_purchaseCustomInitiate = false;
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnPushOpened(GameApp.MessageInterface.Analytics.PushOpened ev)
		{
            var pushCompainId = "PushCampainID";
            // The event is skipped when the push data has no campaign key; otherwise the stored
            // value is sent in its ToString form.
            if (ev.Data.ContainsKey(pushCompainId))
	            Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("PushOpened", pushCompainId, ev.Data[pushCompainId].ToString(), false);
		}

        [VSCore.GlobalEvent.HandlerEvent]
		private void OnABTest(GameApp.MessageInterface.Analytics.ABTest ev)
		{
			// Builds a per-test key; for example, Test 3 gives "ABTest3", which is then reused to
			// set the ads rule "ABTest3Variant" to the variant number.
			var abTestId = "ABTest{0}".Fmt(ev.Test);
		    Singleton<GameApp>.Instance.AnalyticsWrapper.SendEvent("ABTest", abTestId, ev.Variant.ToString(), true);
		    Singleton<GameApp>.Instance.AdsWrapper.SetCustomRule<int>("{0}Variant".Fmt(abTestId), ev.Variant);
		}


	    /// <summary>
	    /// Maps LanguageId constants to short codes; any id not listed gives an empty string, which
	    /// is still sent.
	    /// </summary>
	    private string GetLanguage(int languageId)
	    {
	        switch (languageId)
	        {
                case LanguageId.English: return "ENG";
                case LanguageId.Russian: return "RUS";
                case LanguageId.Spanish: return "ESP";
                case LanguageId.German: return "GER";
                case LanguageId.Italian: return "ITA";
                case LanguageId.French: return "FR";
                case LanguageId.Portuguese: return "POR";
                case LanguageId.Turkish: return "TUR";
	            default: return string.Empty;
	        }
	    }


		public void Dispose()
		{
			// Stops delivery of every bus event that Constructor registered.
			MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Unsubscribe(this);
		}
	}
}
