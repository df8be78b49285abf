/*
 * Checks the game's service elements (ads, analytics, push, country detection, Android
 * permissions, play time and A/B tests, the CUDLR console, display settings, native sharing and
 * remote settings), each run inside a DiagramHost. A test usually calls ServiceFixture.FreshApp to
 * reset the game and SettingDB to load settings. It then creates elements with host.Add and wires
 * their outputs to numbered probes with Link, and their inputs to numbered Fire calls with
 * Trigger; host.Run and EngineLoop advance frames, and host.Count reads how many messages reached
 * a probe. The SDK classes keep static state that the asserts read and that test hooks such as
 * SetLoadedForTest drive, and GameApp sits in a singleton, so the steps inside one test depend on
 * their order. Restart drops that singleton so values are read back from what the game stored.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using DorvoRix;
using GameAnalyticsSDK;
using MelriRa;
using UnityEngine;
using Xunit;
using static MelriRa.GamesAds;

namespace Evrofen.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Formats every AppMetrica report after the first skip entries as Name or
        /// Name(key=value,...), joined by "|". A report with null Parameters gives just its name,
        /// so one report named PushOpened with PushCampainID=spring reads
        /// "PushOpened(PushCampainID=spring)". Every caller in this class passes no skip, so the
        /// whole report list is compared.
        /// </summary>
        private static string Reported(int skip = 0)
        {
            return string.Join("|", YandexAppMetricaAndroid.Reports.Skip(skip).Select(r => r.Name + (r.Parameters == null ? "" : "(" + string.Join(",", r.Parameters.Select(p => p.Key + "=" + p.Value)) + ")")));
        }

        /// <summary>A connection check against a live server: the game is online (WiFi).</summary>
        private static void Online(TestServer server)
        {
            // The route answers the check with "up"; the assert fails if the callback has not run
            // within the frames FramesUntil allows, so later steps can rely on the game having
            // seen a working connection.
            server.Text("ok", "up");
            var done = false;
            Network.Instance.CheckConnection(new[] { server.Url + "ok" }, () => done = true);
            Assert.True(ServiceFixture.FramesUntil(() => done));
        }

        /// <summary>
        /// Nulls the private static _instance field of Singleton&lt;GameApp&gt; through reflection.
        /// The tests call it before reading GameApp.Instance, so values such as PlayTime, Country
        /// and UserGroupId are checked after the cached instance is dropped.
        /// </summary>
        private static void Restart()
        {
            typeof(Singleton<GameApp>).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Prepare starts the ads element and its Complete goes to probe 1, which marks when the
        /// launch may go on. Inputs 100 to 103 show a rewarded, an interstitial and a banner ad and
        /// then hide the banner.
        /// </summary>
        [Fact]
        public void Ads_TheLaunchWaitsForLoadedAdsWhichShowCloseAndReward()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                // Country OTHER is what the later assert of ChildDirectedTreatment being false
                // rests on; the next test leaves the country unset and gets true.
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.OTHER;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                // A _mask of -1 sets every bit, so all three ad types are initialized, as the
                // InitializedTypes assert confirms. The 5 second limit is never reached here,
                // since the whole wait lasts about 1.5 seconds.
                var ads = host.Add("MelriRa.GamesAds", new { WaitLoadingTimeout = 5f, AdsType = new { _mask = -1 } });
                host.Link(host.Add("StartElement"), "DoStart", ads, "Prepare");
                host.Link(ads, "Complete", host.Probe(1), "EmptyMessage");
                ServiceFixture.Trigger(host, 100, host.Add("MelriRa.AdsShowMessage", new { AdsType = (int)AdsTypeEnum.REWARDED }), "Send");
                ServiceFixture.Trigger(host, 101, host.Add("MelriRa.AdsShowMessage", new { AdsType = (int)AdsTypeEnum.INTERSTITIAL }), "Send");
                ServiceFixture.Trigger(host, 102, host.Add("MelriRa.AdsShowMessage", new { AdsType = (int)AdsTypeEnum.BANNER }), "Send");
                ServiceFixture.Trigger(host, 103, host.Add("MelriRa.AdsHideMessage", new { AdsType = (int)AdsTypeEnum.BANNER }), "Send");
                Online(server);
                host.Run(1f);
                // After one second nothing has loaded, so Complete has not gone out even though
                // the SDK is initialized.
                Assert.Equal(0, host.Count(1));
                Assert.Equal(Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO, Appodeal.InitializedTypes);
                Assert.False(Appodeal.ChildDirectedTreatment);

                var results = new List<string>();
                // Each AdsResult is recorded as Result(AdsType) followed by Name when there is
                // one; a Result event for a rewarded ad named coins gives "Result(REWARDED)coins".
                GlobalEvent.Instance.Subscribe<AdsResult>(r => results.Add(r.Result + "(" + r.AdsType + ")" + (r.Name ?? "")));
                Appodeal.SetLoadedForTest(Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, true);
                EngineLoop.Run(0.5f);
                // Two of the three types are loaded and half a second more has passed, yet there
                // is still no Complete: the element waits for every requested type, not for the
                // first one.
                Assert.Equal(0, host.Count(1));
                Appodeal.SetLoadedForTest(Appodeal.BANNER, true);
                EngineLoop.Frame();
                // Once the banner also loads, a single frame is enough for Complete.
                Assert.Equal(1, host.Count(1));

                ServiceFixture.Fire(100);
                // This simulated rewarded show gives three events in order: Shown, Result carrying
                // the name coins, and Finished.
                Appodeal.SimulateShowResult(Appodeal.REWARDED_VIDEO, true, false, 5, "coins");
                ServiceFixture.Fire(101);
                // The simulated interstitial show gives Shown, Clicked and Closed.
                Appodeal.SimulateShowResult(Appodeal.INTERSTITIAL, false, true);
                // Shown once: the next interstitial is not loaded and closes at once.
                ServiceFixture.Fire(101);
                // Showing the banner makes it visible and reports Shown(BANNER); hiding it at 103
                // clears VisibleBannerTypes but adds no AdsResult, since the expected list ends
                // with Shown(BANNER).
                ServiceFixture.Fire(102);
                Assert.Equal(Appodeal.BANNER, Appodeal.VisibleBannerTypes);
                ServiceFixture.Fire(103);
                Assert.Equal(0, Appodeal.VisibleBannerTypes);
                Assert.Equal(new[] { "Shown(REWARDED)", "Result(REWARDED)coins", "Finished(REWARDED)", "Shown(INTERSTITIAL)", "Clicked(INTERSTITIAL)",
                    "Closed(INTERSTITIAL)", "Closed(INTERSTITIAL)", "Shown(BANNER)" }, results);
            }
        }

        /// <summary>
        /// The mask holds only the bit numbered by the INTERSTITIAL value, and nothing is ever
        /// marked loaded, so Complete can only come from the 2 second limit running out.
        /// </summary>
        [Fact]
        public void Ads_TheLaunchWaitEndsAtItsLimitAndUnlockedLevelsGetNoAds()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                var ads = host.Add("MelriRa.GamesAds", new { WaitLoadingTimeout = 2f, AdsType = new { _mask = 1 << (int)AdsTypeEnum.INTERSTITIAL } });
                ServiceFixture.Trigger(host, 100, ads, "Prepare");
                host.Link(ads, "Complete", host.Probe(1), "EmptyMessage");
                Online(server);
                // Stages are collected only after Run, so the list holds just the LaunchProgress
                // messages that Fire(100) causes.
                host.Run();
                var stages = new List<GameApp.MessageInterface.LaunchProgress.StageTypeEnum>();
                GlobalEvent.Instance.Subscribe<GameApp.MessageInterface.LaunchProgress>(p => stages.Add(p.StageType));
                ServiceFixture.Fire(100);
                // At 1.9 seconds the 2 second limit has not run out; 0.2 more makes 2.1 seconds,
                // and Complete goes out once.
                EngineLoop.Run(1.9f);
                Assert.Equal(0, host.Count(1));
                EngineLoop.Run(0.2f);
                Assert.Equal(1, host.Count(1));
                // One wait reports two stages in this order: Ads first, then Other once the limit
                // has ended it.
                Assert.Equal(new[] { GameApp.MessageInterface.LaunchProgress.StageTypeEnum.Ads, GameApp.MessageInterface.LaunchProgress.StageTypeEnum.Other }, stages);
                // The country is not known yet: ads for children, no consent.
                Assert.Equal(Appodeal.INTERSTITIAL, Appodeal.InitializedTypes);
                Assert.True(Appodeal.ChildDirectedTreatment);
                Assert.False(Appodeal.HasConsent);

                // With the cached app dropped, the SDK state reset and levels unlocked, Prepare
                // sends Complete at once. The count rises to 2 with no frames run, one more
                // LaunchProgress stage is reported and a single crossPromoMode segment filter is
                // set.
                Restart();
                Appodeal.ResetForTest();
                GameApp.Instance.GameSave.UnlockLevels = true;
                ServiceFixture.Fire(100);
                Assert.Equal(2, host.Count(1));
                Assert.Equal(3, stages.Count);
                Assert.Equal("crossPromoMode", Appodeal.SegmentFilters.Keys.Single());
                // Even with an interstitial loaded in the SDK, AdsWrapper reports not loaded, so
                // unlocked levels get no ads.
                Appodeal.SetLoadedForTest(Appodeal.INTERSTITIAL, true);
                Assert.False(GameApp.Instance.AdsWrapper.IsLoaded);
            }
        }

        /// <summary>
        /// Three hosts in turn: setup with analytics allowed, the event handlers of a later scene,
        /// and the GDPR and disabled-collection cases.
        /// </summary>
        [Fact]
        public void Analytics_GameMessagesBecomeEventsAndConsentIsRespected()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.OTHER;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "YandexApiKey", "metrica-key"));
                var analytics = host.Add("MelriRa.GamesAnalytics");
                host.Link(host.Add("StartElement"), "DoStart", analytics, "Prepare");
                host.Link(analytics, "Complete", host.Probe(1), "EmptyMessage");
                // Complete comes once; with country OTHER and a YandexApiKey, AppMetrica starts
                // with location tracking and GameAnalytics is initialized.
                host.Run();
                Assert.Equal(1, host.Count(1));
                Assert.True(YandexAppMetricaAndroid.ActiveConfig.LocationTracking);
                Assert.True(GameAnalytics.Initialized);
                // The #ApplicationPauseHelper object takes Unity's pause and focus messages:
                // pausing ends the AppMetrica session and regaining focus starts it again.
                var helper = GameObject.Find("#ApplicationPauseHelper").GetComponent<GamesAnalytics.ApplicationPauseHelper>();
                helper.gameObject.SendMessage("OnApplicationPause", true);
                Assert.False(YandexAppMetricaAndroid.SessionActive);
                helper.gameObject.SendMessage("OnApplicationFocus", true);
                Assert.True(YandexAppMetricaAndroid.SessionActive);
            }

            // The handlers of a later scene, with analytics on.
            using (var host = new DiagramHost(DiagramHost.Start.NextScene))
            {
                // This host starts as the next scene and does not call FreshApp, so country OTHER
                // and the analytics setup from the first block still apply.
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                host.Add("MelriRa.BaseAnalyticsEventHandler");
                host.Add("MelriRa.IngameAnalyticsEventHandler");
                host.Add("MelriRa.PreloadAnalyticsEventHandler");
                host.Run();
                // The level name becomes the parameter key of the two intro reports, giving
                // Crane=No.
                GameApp.Instance.GameInternal.CurrentLevelName = "Crane";
                // The four messages give eight reports in the expected order. Launch gives the
                // first three, with InternetStatusValue Undefined since no connection check ran in
                // this test; the banner result gives one Ads report; Build.Start gives the two
                // intro reports and BuildingStarted; GDPRStatus gives the consent report.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.Launch>.Call(new GameApp.MessageInterface.Launch());
                GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Shown, AdsTypeEnum.BANNER));
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Build.Start>.Call(new GameApp.MessageInterface.GamePlay.Build.Start());
                GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.GDPRStatus>.Call(new GameApp.MessageInterface.Analytics.GDPRStatus());
                Assert.Equal("AppStarted(Language=English)|StartedInternetStatus(InternetStatusValue=Undefined)|CountryDetector(Country=OTHER)|Ads(AdsEvent=Shown(BANNER))|"
                    + "IntroFinished(Crane=No)|IntroFinishedCommon(Crane=No)|BuildingStarted(LevelID=Crane)|GDPRConsentStatus(GDPRConsentStatusValue=True)", Reported());
                // The same ad result also reaches GameAnalytics, as the event Ads:Shown(BANNER).
                Assert.Contains(GameAnalytics.Events, e => e.EventId == "Ads:Shown(BANNER)");
            }

            // An EU user who did not agree: no GameAnalytics, no location; one who disabled data collection: nothing.
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.GDPR;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "YandexApiKey", "metrica-key"));
                var analytics = host.Add("MelriRa.GamesAnalytics");
                ServiceFixture.Trigger(host, 100, analytics, "Prepare");
                host.Link(analytics, "Complete", host.Probe(1), "EmptyMessage");
                host.Add("MelriRa.BaseAnalyticsEventHandler");
                // Prepare runs on Fire(100) after Run, so the GDPR country is already set when
                // analytics start.
                host.Run();
                ServiceFixture.Fire(100);
                Assert.False(GameAnalytics.Initialized);
                Assert.False(YandexAppMetricaAndroid.ActiveConfig.LocationTracking);
                // With GameAnalytics not started for this user, the ShareClicked message leaves
                // its event list empty.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.ShareClicked>.Call(new GameApp.MessageInterface.Analytics.ShareClicked());
                Assert.Empty(GameAnalytics.Events);

                // FreshApp resets the app but keeps this host and its trigger, so Fire(100) runs
                // Prepare a second time, now with data collection disabled.
                ServiceFixture.FreshApp();
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.OTHER;
                GameApp.Instance.UserPermission.GlobalDisablingDataCollection = true;
                ServiceFixture.Fire(100);
                // Complete still goes out, making two in this host, while AppMetrica gets no
                // config and the ShareClicked message adds no report.
                Assert.Equal(2, host.Count(1));
                Assert.Null(YandexAppMetricaAndroid.ActiveConfig);
                GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.ShareClicked>.Call(new GameApp.MessageInterface.Analytics.ShareClicked());
                Assert.Empty(YandexAppMetricaAndroid.Reports);
            }
        }

        /// <summary>
        /// Push setup runs in two steps, PreInitialize and PostInitialize, with Complete going to
        /// probe 1. The three blocks cover an allowed country, a COPPA country and a GDPR user who
        /// agrees later.
        /// </summary>
        [Fact]
        public void Push_OpenedPushDataReachesAnalyticsAndTheGameButNotForCoppaCountries()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.OTHER;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "YandexApiKey", "metrica-key", "OneSignalKey", "push-key"));
                var start = host.Add("StartElement");
                var analytics = host.Add("MelriRa.GamesAnalytics");
                var push = host.Add("MelriRa.GamesPushNotification");
                // The three links from the one DoStart output carry the numbers 0, 1 and 2,
                // putting analytics Prepare ahead of PreInitialize and PostInitialize.
                host.Link(start, "DoStart", analytics, "Prepare", 0);
                host.Link(start, "DoStart", push, "PreInitialize", 1);
                host.Link(start, "DoStart", push, "PostInitialize", 2);
                host.Link(push, "Complete", host.Probe(1), "EmptyMessage");
                host.Add("MelriRa.BaseAnalyticsEventHandler");
                host.Run();
                Assert.Equal(1, host.Count(1));
                // The app ID comes from the OneSignalKey setting passed to SettingDB above.
                Assert.Equal("push-key", OneSignal.Initialized.appID);
                var opened = new List<object>();
                GlobalEvent.Instance.Subscribe<GameApp.MessageInterface.Analytics.PushOpened>(p => opened.Add(p.Data["PushCampainID"]));
                // The hook returns true for a delivered notification. Its data reaches the game as
                // a PushOpened message and reaches AppMetrica as the only report, with the data's
                // key and value as its parameter.
                Assert.True(OneSignal.DeliverOpenedNotificationForTest(new Dictionary<string, object> { { "PushCampainID", "spring" } }));
                Assert.Equal(new object[] { "spring" }, opened);
                Assert.Equal("PushOpened(PushCampainID=spring)", Reported());
            }

            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                // For a COPPA country the push SDK is never initialized, yet Complete still goes
                // out once, and the delivery hook returns false.
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.COPPA;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                var start = host.Add("StartElement");
                var push = host.Add("MelriRa.GamesPushNotification");
                host.Link(start, "DoStart", push, "PreInitialize", 0);
                host.Link(start, "DoStart", push, "PostInitialize", 1);
                host.Link(push, "Complete", host.Probe(1), "EmptyMessage");
                host.Run();
                Assert.Equal(1, host.Count(1));
                Assert.Null(OneSignal.Initialized);
                Assert.False(OneSignal.DeliverOpenedNotificationForTest(new Dictionary<string, object> { { "PushCampainID", "spring" } }));
            }

            // An EU user consents only by agreeing to the GDPR request.
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                GameApp.Instance.UserPermission.Country = GameApp.ContryTypeEnum.GDPR;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                var push = host.Add("MelriRa.GamesPushNotification");
                host.Link(host.Add("StartElement"), "DoStart", push, "PreInitialize");
                // PostInitialize is bound to Fire(100) so that it can run twice: the run before
                // GDPRAccept gives no consent and the run after it does, so each run reads the
                // current GDPRAccept.
                ServiceFixture.Trigger(host, 100, push, "PostInitialize");
                host.Run();
                ServiceFixture.Fire(100);
                Assert.False(OneSignal.UserProvidedConsent);
                GameApp.Instance.UserPermission.GDPRAccept = true;
                ServiceFixture.Fire(100);
                Assert.True(OneSignal.UserProvidedConsent);
            }
        }

        /// <summary>
        /// The country service is the test server's "country" route, whose answer the loop changes.
        /// Each Detect ends with Complete on probe 1, even when the answer cannot be read.
        /// </summary>
        [Fact]
        public void CountryDetector_SetsGdprCoppaOrOtherFromTheCountryServiceAndUndefinedWhenItFails()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                var country = "";
                // A null answer makes the route return null instead of bytes; this is the last
                // failure case in the loop.
                server.Routes["country"] = (request, body) => country == null ? null : System.Text.Encoding.UTF8.GetBytes(country);
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "CountryDetectUrl", server.Url + "country"));
                var detector = host.Add("MelriRa.CountryDetector");
                ServiceFixture.Trigger(host, 100, detector, "Detect");
                host.Link(detector, "Complete", host.Probe(1), "EmptyMessage");
                host.Run();
                var found = new List<GameApp.ContryTypeEnum>();
                // Five answers in turn: the EU country gives GDPR, US gives COPPA, the other
                // non-EU country gives OTHER, and both the HTML page and the null answer give
                // UNDEFINED.
                foreach (var answer in new[] { "{\"country\":{\"code\":\"DE\",\"eu\":true}}", "{\"country\":{\"code\":\"US\",\"eu\":false}}", "{\"country\":{\"code\":\"BR\",\"eu\":false}}", "<html>Bad gateway</html>", null })
                {
                    country = answer;
                    GameApp.Instance.UserPermission.ContryDetectActive = true;
                    ServiceFixture.Fire(100);
                    // found.Count rounds are done before this one, so the wait ends at Complete
                    // number found.Count + 1; the third answer, for example, waits for a count of
                    // 3. The country is then read after Restart.
                    Assert.True(ServiceFixture.FramesUntil(() => host.Count(1) == found.Count + 1));
                    Restart();
                    found.Add(GameApp.Instance.UserPermission.Country);
                }
                Assert.Equal(new[] { GameApp.ContryTypeEnum.GDPR, GameApp.ContryTypeEnum.COPPA, GameApp.ContryTypeEnum.OTHER, GameApp.ContryTypeEnum.UNDEFINED, GameApp.ContryTypeEnum.UNDEFINED }, found);
                // After the failed last round, detection is still switched on.
                Assert.True(GameApp.Instance.UserPermission.ContryDetectActive);
                host.Errors.Clear();

                // Once detected, the country is kept and not asked again.
                country = "{\"country\":{\"code\":\"DE\",\"eu\":true}}";
                // The sixth Detect, asking for DE again, waits for Complete number 6, and the
                // request count is taken after it.
                ServiceFixture.Fire(100);
                Assert.True(ServiceFixture.FramesUntil(() => host.Count(1) == 6));
                var requests = server.Requests.Count;
                // The seventh Detect completes within the call, with no frames run, and no new
                // request reaches the server within half a second.
                ServiceFixture.Fire(100);
                Assert.Equal(7, host.Count(1));
                ServiceFixture.FramesUntil(() => server.Requests.Count > requests, 0.5f);
                Assert.Equal(requests, server.Requests.Count);
            }
        }

        /// <summary>
        /// Runs twice: once refusing nothing and once refusing RECORD_AUDIO. The element asks for
        /// RECORD_AUDIO and then ACCESS_FINE_LOCATION, and sends either RequiredPermit (probe 1) or
        /// RequiredNotPermit (probe 2).
        /// </summary>
        [Fact]
        public void PermissionRequest_AsksForEachPermissionInTurnAndStopsAtTheFirstRefusal()
        {
            var permissions = new[] { (int)PermissionRequest.AndroidPermission.RECORD_AUDIO, (int)PermissionRequest.AndroidPermission.ACCESS_FINE_LOCATION };
            foreach (var refused in new[] { "", "android.permission.RECORD_AUDIO" })
            {
                using (var host = new DiagramHost())
                {
                    ServiceFixture.FreshApp();
                    AndroidPermissionsManager.SetGrantedForTest(refused, false);
                    var request = host.Add("MelriRa.PermissionRequest", new { RequiredPermission = permissions });
                    host.Link(request, "RequiredPermit", host.Probe(1), "EmptyMessage");
                    host.Link(request, "RequiredNotPermit", host.Probe(2), "EmptyMessage");
                    host.Run();
                    if (refused == "")
                    {
                        Assert.Equal(new[] { 1, 0 }, new[] { host.Count(1), host.Count(2) });
                        Assert.Equal(new[] { "android.permission.RECORD_AUDIO", "android.permission.ACCESS_FINE_LOCATION" }, AndroidPermissionsManager.Requested);
                        Assert.True(GameApp.Instance.GameInternal.RequiredPermit);
                    }
                    else
                    {
                        Assert.Equal(new[] { 0, 1 }, new[] { host.Count(1), host.Count(2) });
                        // Only RECORD_AUDIO was requested: the refusal ended the requests before
                        // ACCESS_FINE_LOCATION.
                        Assert.Equal(new[] { refused }, AndroidPermissionsManager.Requested);
                        Assert.False(GameApp.Instance.GameInternal.RequiredPermit);
                        var answers = new List<bool>();
                        // The Check message answers through its callback: false for the refused
                        // RECORD_AUDIO, and true for ACCESS_WIFI_STATE, which is neither refused
                        // nor in the list.
                        GlobalEvent.BaseEvent<PermissionRequest.Check>.Call(new PermissionRequest.Check(PermissionRequest.AndroidPermission.RECORD_AUDIO, answers.Add));
                        GlobalEvent.BaseEvent<PermissionRequest.Check>.Call(new PermissionRequest.Check(PermissionRequest.AndroidPermission.ACCESS_WIFI_STATE, answers.Add));
                        Assert.Equal(new[] { false, true }, answers);
                    }
                }
            }
        }

        /// <summary>
        /// PlayTimeController saves play time every Period seconds. ABTestSupport uses the user's
        /// group to pick a variant, reports the test and variant, and sets MonetizationConfig from
        /// that variant.
        /// </summary>
        [Fact]
        public void PlayTimeAndABTest_PlayTimeIsSavedEachPeriodAndTheUsersGroupPicksTheMonetization()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                // Variants are numbered from 1 in the order given. Variant 1 uses ads with 2 free,
                // 1 reward and 1 paid level; variant 2 has no ads, with 1 free, 0 reward and 2
                // paid levels.
                var variants = "{\"Variants\":[{\"UseAds\":true,\"FreeLevels\":2,\"RewardLevels\":1,\"PaidLevels\":1},{\"UseAds\":false,\"FreeLevels\":1,\"RewardLevels\":0,\"PaidLevels\":2}]}";
                // Test 4 maps user group 3 to variant 2 and group 5 to variant 1.
                var config = "{\"Id\":4,\"TestingGroups\":[{\"Id\":3,\"Variant\":2},{\"Id\":5,\"Variant\":1}]}";
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"), ServiceFixture.Setting("ABTestSetting", "ABTestVariants", variants, "ABTestConfig", config));
                host.Add("MelriRa.PlayTimeController", new { Period = 5f });
                var abTest = host.Add("MelriRa.ABTestSupport");
                ServiceFixture.Trigger(host, 100, abTest, "Prepare");
                host.Link(abTest, "Complete", host.Probe(1), "EmptyMessage");
                // With a 5 second period, 11 seconds of play are saved at 5 and at 10 seconds and
                // the last second is not saved. After Restart the stored PlayTime is therefore
                // about 10, within the 0.1 allowed for frame timing.
                host.Run(11f);
                Restart();
                Assert.InRange(GameApp.Instance.PromoParameters.PlayTime, 9.9f, 10.1f);

                var tests = new List<string>();
                GlobalEvent.Instance.Subscribe<GameApp.MessageInterface.Analytics.ABTest>(t => tests.Add(t.Test + ":" + t.Variant));
                GameApp.Instance.ABTestParameter.UserGroupId = 3;
                ServiceFixture.Fire(100);
                Restart();
                // The level lists number levels from 0, in the order free, reward, paid. Variant
                // 2's counts of 1, 0 and 2 give free [0], no reward levels and paid [1, 2], which
                // the join turns into "0||1,2".
                var monetization = GameApp.Instance.MonetizationConfig;
                Assert.Equal(1, host.Count(1));
                Assert.Equal(new[] { "4:2" }, tests);
                Assert.False(monetization.UseAds);
                Assert.Equal("0||1,2", string.Join("|", new[] { monetization.FreeLevels, monetization.RewardLevels, monetization.PaidLevels }.Select(l => string.Join(",", l))));

                // A new user gets a group from 1 to 10, kept from then on.
                ServiceFixture.FreshApp();
                // Group 5 picks variant 1, whose 2 free levels become [0, 1], and a second ABTest
                // message, 4:1, is sent.
                GameApp.Instance.ABTestParameter.UserGroupId = 5;
                ServiceFixture.Fire(100);
                Assert.Equal(new[] { "4:2", "4:1" }, tests);
                Assert.Equal(new[] { 0, 1 }, GameApp.Instance.MonetizationConfig.FreeLevels);
            }
        }

        /// <summary>
        /// The wrapper starts a CUDLR server on the #CUDLR object. Its console commands switch the
        /// flags in GameApp.Instance.Statuses, open the ads test screen and set the A/B test group.
        /// </summary>
        [Fact]
        public void CUDLR_ConsoleCommandsSwitchTheServicesAndSetTheABTestGroup()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                host.Add("MelriRa.CUDLRWrapper");
                host.Run();
                Assert.NotNull(GameObject.Find("#CUDLR").GetComponent<CUDLR.Server>());
                var statuses = GameApp.Instance.Statuses;
                // Ads 0 and Push 0 switch those services off and IAP 1 switches IAP on; the test
                // expects UseAnalytics to be false after the argument x.
                Assert.True(CUDLR.Console.Run("Ads 0"));
                CUDLR.Console.Run("Push 0");
                CUDLR.Console.Run("Analytics x");
                CUDLR.Console.Run("IAP 1");
                Assert.Equal(new[] { false, false, false, true }, new[] { statuses.UseAds, statuses.UsePush, statuses.UseAnalytics, statuses.UseIAP });
                CUDLR.Console.Run("AdsTest");
                Assert.Equal(1, Appodeal.TestScreenShownCount);
                // 11 is rejected with "wrong value command" and the group stays at -1. 7 is
                // accepted and is still there after Restart.
                CUDLR.Console.Run("ABTestID 11");
                Assert.Equal("wrong value command", CUDLR.Console.Output.Last());
                Assert.Equal(-1, GameApp.Instance.ABTestParameter.UserGroupId);
                CUDLR.Console.Run("ABTestID 7");
                Restart();
                Assert.Equal(7, GameApp.Instance.ABTestParameter.UserGroupId);
                host.Errors.Clear();
            }
        }

        /// <summary>
        /// The elements set up frame rate, quality, GUI scale and an FPS label, and save the main
        /// camera's render texture to a file.
        /// </summary>
        [Fact]
        public void Display_FrameRateQualityGuiScaleAndTheRenderTextureFile()
        {
            // Screen.width and Input.multiTouchEnabled are static, so the finally block puts them
            // back even when an assert fails.
            var width = Screen.width;
            Screen.width = 2400;
            try
            {
                using (var host = new DiagramHost())
                {
                    ServiceFixture.FreshApp();
                    // Medium quality is expected to give quality level 1 and to turn off shadows
                    // on the renderer that is a child of the listed receiver.
                    GameApp.Instance.GameSetting.Quality = GameApp.QualityLevelEnum.Medium;
                    ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "AspectForApplyCoefficient", "1.8", "GUIScaleCoefficient", "1.25"));
                    var receiver = new GameObject("Ground");
                    var renderer = new GameObject("Mesh", typeof(Renderer));
                    renderer.transform.SetParent(receiver.transform);
                    var scaler = new GameObject("Canvas", typeof(UnityEngine.UI.CanvasScaler)).GetComponent<UnityEngine.UI.CanvasScaler>();
                    scaler.referenceResolution = new Vector2(1280f, 720f);
                    var camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
                    // SaveRT writes this 4 by 2 render texture, so the PNG read back must be 4
                    // pixels wide.
                    camera.targetTexture = new RenderTexture(4, 2, 0);
                    host.Add("MelriRa.GraphicsSetup", new { TargetFrameRate = 30 });
                    host.Add("MelriRa.ApplyQualityLevel", new { ShadowReceivers = new[] { host.Object(receiver) } });
                    host.Add("MelriRa.GUIScaleAdapter", new { CurrentCanvasScaler = host.Object(scaler) });
                    host.Add("MelriRa.FPSCounter");
                    // {0} in Path is filled from the FileName variable, so the file is
                    // shot_one.png under Application.dataPath.
                    var save = host.Add("MelriRa.RTtoFileElement", new { Path = "shot_{0}.png" });
                    host.LinkVariable(save, "FileName", host.Add("VariableString", new { _value = "one" }));
                    host.Link(host.Add("StartElement"), "DoStart", save, "SaveRT");
                    host.Run(0.5f);

                    // The FPS label reads 60 FPS although the target frame rate is set to 30. The
                    // elements also keep the screen awake and turn multi-touch off.
                    Assert.Equal(new[] { "60 FPS" }, GUI.labels);
                    Assert.Equal(30, Application.targetFrameRate);
                    Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
                    Assert.False(Input.multiTouchEnabled);
                    Assert.Equal(1, QualitySettings.GetQualityLevel());
                    Assert.False(renderer.GetComponent<Renderer>().receiveShadows);
                    // With GUIScaleCoefficient 1.25 the reference width 1280 becomes 1280 × 1.25 =
                    // 1600, while the height stays 720.
                    Assert.Equal(new Vector2(1600f, 720f), scaler.referenceResolution);
                    var file = System.IO.Path.Combine(Application.dataPath, "shot_one.png");
                    Assert.True(System.IO.File.Exists(file));
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage(System.IO.File.ReadAllBytes(file));
                    Assert.Equal(4, texture.width);
                }
            }
            finally
            {
                Screen.width = width;
                Input.multiTouchEnabled = true;
            }
        }

        /// <summary>
        /// No element is added: with the settings loaded, GameApp.Instance.NativeWrapper takes its
        /// contact address from the ConnectEmail default read here.
        /// </summary>
        [Fact]
        public void NativeWrapper_SharesMailsAndOpensStoreLinks()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                var email = ServiceFixture.Setting("GameLocalSetting").Parameters.First(p => p.Name == "ConnectEmail").DefaultValue;
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                host.Run();
                var native = GameApp.Instance.NativeWrapper;
                native.Share("Title", "Look at this");
                Assert.Equal(new KeyValuePair<string, string>("Title", "Look at this"), NativeShare.Shared.Last());
                native.ShowMailClient("Hello there", "It works");
                // The mail link percent-encodes spaces as %20 and ends the body text with two line
                // breaks (%0A%0A). StartsWith leaves whatever follows them unchecked.
                Assert.StartsWith("mailto:" + email + "?subject=Hello%20there&body=It%20works%0A%0A", Application.openedUrls.Last());
                native.OpenStoreUrl("https://example.org/app");
                Assert.Equal("https://example.org/app", Application.openedUrls.Last());
                // Opening by game ID goes through an Android Java call instead of opening a URL;
                // the last Java call logged is the native app store's OpenInAppStore method.
                native.OpenStoreUrlByGameId("com.evrofen.other");
                Assert.Equal("com.purplelilgirl.nativeappstore.NativeAppstore.OpenInAppStore", AndroidJavaObject.CallLog.Last());
            }
        }

        /// <summary>
        /// GameGlobalSetting is a RemoteSetting whose parameters take values from RemoteSettings
        /// when these are set, while GameLocalSetting is a plain setting.
        /// </summary>
        [Fact]
        public void RemoteSetting_RemoteValuesOverrideTheDefaultsAndLoadRefreshesThem()
        {
            ServiceFixture.FreshApp();
            // The remote value is set before the host loads settings, so 9 is in place right after
            // Run. Languages has no remote value and keeps its default.
            RemoteSettings.Set("PromoLaunchPeriod", 9);
            try
            {
                using (var host = new DiagramHost())
                {
                    var global = ServiceFixture.Setting("GameGlobalSetting");
                    Assert.IsType<RemoteSetting>(global);
                    Assert.IsNotType<RemoteSetting>(ServiceFixture.Setting("GameLocalSetting"));
                    var languages = global.Parameters.First(p => p.Name == "Languages").DefaultValue;
                    var db = ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"), global);
                    // Load is bound to Fire(100); probe 1 counts 1 only after that Fire, so the
                    // values seen after Run came without a Loaded message.
                    ServiceFixture.Trigger(host, 100, db, "Load");
                    host.Link(db, "Loaded", host.Probe(1), "EmptyMessage");
                    host.Run();
                    Assert.Equal(9, SettingDB.Instance["GameGlobalSetting"].GetParamterValue<int>("PromoLaunchPeriod"));
                    Assert.Equal(languages, SettingDB.Instance["GameGlobalSetting"].GetParamterValue<string>("Languages"));

                    RemoteSettings.Set("PromoLaunchPeriod", 4);
                    RemoteSettings.Set("Languages", "{}");
                    // After this Load the new remote values replace the old ones, including the
                    // string {} for Languages.
                    ServiceFixture.Fire(100);
                    Assert.Equal(1, host.Count(1));
                    Assert.Equal(4, SettingDB.Instance["GameGlobalSetting"].GetParamterValue<int>("PromoLaunchPeriod"));
                    Assert.Equal("{}", SettingDB.Instance["GameGlobalSetting"].GetParamterValue<string>("Languages"));
                }
            }
            finally
            {
                // RemoteSettings is static, so both keys are set back to null even when an assert
                // fails.
                RemoteSettings.Set("PromoLaunchPeriod", null);
                RemoteSettings.Set("Languages", null);
            }
        }
    }
}
