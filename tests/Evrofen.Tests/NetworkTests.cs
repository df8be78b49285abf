/*
 * Tests the network checking and request code against a local TestServer and a DiagramHost whose
 * numbered probes count which outputs fired. Each test starts a fresh app and points the
 * connection-check URLs in the local setting database at server routes. It then runs frames until
 * the expected answers arrive. Errors logged so far are cleared between phases, so later asserts
 * on host.Errors see only new ones. The tests cover the connection check, the polling element, the
 * restart in the player's scene and the mobile-data question, in that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorvoRix;
using Evrofen.Localization;
using MelriRa;
using Player;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Adds a network-check element and wires its None, WiFi and Mobile outputs to probes 1, 2
        /// and 3, so host.Count(1..3) tells which result each check reported; the returned id is
        /// the element to link a trigger to.
        /// </summary>
        private static string Check(DiagramHost host)
        {
            var check = host.Add("MelriRa.NetworkChecking");
            host.Link(check, "IsNone", host.Probe(1), "EmptyMessage");
            host.Link(check, "IsWiFi", host.Probe(2), "EmptyMessage");
            host.Link(check, "IsMobile", host.Probe(3), "EmptyMessage");
            return check;
        }

        [Fact]
        public void Network_GetPostHeadAndTheConnectionCheckOverSeveralUrls()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                server.Text("text", "hello").Text("size", "12345");
                // Echoes the media type, with any parameters after ';' cut off, then the body, so
                // the asserts can tell a form post from a JSON post.
                server.Routes["echo"] = (request, body) => System.Text.Encoding.UTF8.GetBytes(request.ContentType.Split(';')[0] + ":" + body);
                // The first URL answers late, the last one fails at once: the check must still end once, on WiFi.
                server.Routes["slow"] = (request, body) => { Thread.Sleep(300); return new byte[] { 1 }; };
                // An address that no server answers; the second check URL appends "ok" to it, so
                // that URL fails.
                var dead = ServiceFixture.DeadUrl();
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "CheckingConnectionUrl", server.Url + "slow", "CheckingConnectionUrl2", dead + "ok"));
                host.Link(host.Add("StartElement"), "DoStart", Check(host), "Check");
                host.Run();
                // Waits until WiFi has fired once and the slow route has answered once; the errors
                // logged up to here are then cleared.
                Assert.True(ServiceFixture.FramesUntil(() => host.Count(2) == 1 && server.Answered == 1));
                host.Errors.Clear();
                // Gives any second result up to 0.5 s to show up; the return value is ignored
                // because the assert below demands exactly one output in total, WiFi.
                ServiceFixture.FramesUntil(() => host.Count(1) + host.Count(2) + host.Count(3) > 1, 0.5f);
                Assert.Equal(new[] { 0, 1, 0 }, new[] { host.Count(1), host.Count(2), host.Count(3) });
                Assert.True(GameApp.Instance.Statuses.InternetAvailable);

                var answers = new List<object>();
                // The string callbacks receive the body; the echo answers show the dictionary is
                // posted url-encoded and the JSON string as application/json.
                Network.Instance.Request(server.Url + "text", null, (string text) => answers.Add(text));
                Network.Instance.Request(server.Url + "echo", new Dictionary<string, string> { { "a", "1" } }, null, text => answers.Add(text));
                Network.Instance.Request(server.Url + "echo", "{\"b\":2}", null, text => answers.Add(text));
                // The int callback gets 5 for the body "12345", its length in bytes, not the
                // parsed value 12345.
                Network.Instance.Request(server.Url + "size", (int size) => answers.Add(size));
                // A route the server lacks hands null to the callback and logs one error naming
                // the URL.
                Network.Instance.Request(server.Url + "missing", null, (string text) => answers.Add(text ?? "failed"));
                Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 5));
                Assert.Equal(new object[] { "hello", "application/x-www-form-urlencoded:a=1", "application/json:{\"b\":2}", 5, "failed" }, answers);
                Assert.Single(host.Errors, e => e.Contains("missing"));
                host.Errors.Clear();

                // No URL answers: None, once; requests then fail at once without reaching the network.
                var requests = server.Requests.Count;
                // With slow removed and dead unanswered, neither URL answers; requests was read
                // before the check so the count at the end can isolate what this phase sends.
                server.Routes.TryRemove("slow", out _);
                Network.Instance.CheckConnection(new[] { server.Url + "slow", dead }, () => answers.Add(Network.Instance.NetworkType));
                Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 6));
                // Half a second more, so a late second callback would land in the list before the
                // assert.
                EngineLoop.Run(0.5f);
                Assert.Equal(new object[] { Network.NetworkTypeEnum.None }, answers.Skip(5));
                Assert.False(GameApp.Instance.Statuses.InternetAvailable);
                // While offline the callback runs at once with null: the assert on the next line
                // checks it without running any frames.
                Network.Instance.Request(server.Url + "text", null, (string text) => answers.Add(text ?? "offline"));
                Assert.Equal("offline", answers.Last());
                // Only the check's hit on the removed slow route reached the server; the text
                // request did not.
                Assert.Equal(requests + 1, server.Requests.Count);
                host.Errors.Clear();

                // Mobile data, through the element.
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                // Reachability is process-wide, so the finally block sets it back to the local
                // network for the tests that follow.
                try
                {
                    // Makes the first URL answer again, so the check succeeds and reports the
                    // carrier network as Mobile.
                    server.Text("slow", "up");
                    GlobalEvent.BaseEvent<NetworkChecking.Do>.Call(new NetworkChecking.Do(() => answers.Add(Network.Instance.NetworkType)));
                    // Count 8 is the five answers, None, "offline", and this one callback.
                    Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 8));
                    Assert.Equal(Network.NetworkTypeEnum.Mobile, answers.Last());
                    // Waits for the single error this check logs, which is cleared afterwards.
                    Assert.True(ServiceFixture.FramesUntil(() => host.Errors.Count == 1));
                }
                finally
                {
                    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                host.Errors.Clear();
            }
        }

        [Fact]
        public void InternetChecking_PollsWhileOfflineAndOffersARestartOnceTheConnectionIsBack()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                // Both check URLs point at "ok", a route the server lacks until later, so the
                // first check fails; the polling period is one second.
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting", "CheckingConnectionUrl", server.Url + "ok", "CheckingConnectionUrl2", server.Url + "ok", "InternetCheckingPeriod", "1"));
                var check = Check(host);
                // The polling element; its tag is the alert text expected once the connection
                // returns.
                var internet = host.Add("MelriRa.InternetChecking", new { InternetRespawnTag = new { Tag = "Play" } });
                host.Link(host.Add("StartElement"), "DoStart", check, "Check");
                // Only a None result starts the polling.
                host.Link(check, "IsNone", internet, "StartChecking");
                host.Link(internet, "Restart", host.Probe(4), "EmptyMessage");
                var alerts = new List<string>();
                host.Run();
                var localization = GameAssets.LoadLocalization();
                GameLocalization.Instance.SetLocalizationTags(localization.Tags);
                GameLocalization.Instance.SetLanguage(localization.Languages[0]);
                // Acts as the UI: records each alert text and closes the alert at once, which lets
                // the element go on to its Restart output.
                GlobalEvent.Instance.Subscribe<GameApp.MessageInterface.GUI.ShowAlert>(alert =>
                {
                    alerts.Add(alert.Information);
                    alert.Closed();
                });
                // The first check reports None, which starts the polling.
                Assert.True(ServiceFixture.FramesUntil(() => host.Count(1) == 1));
                host.Errors.Clear();

                // Offline: one more check a period, no alert.
                var requests = server.Requests.Count;
                // Just over one period, so one poll is due; each poll hits both URLs, hence two
                // more requests.
                EngineLoop.Run(1.05f);
                Assert.True(ServiceFixture.FramesUntil(() => server.Requests.Count == requests + 2));
                // An extra half second, so an alert shown while still offline would be caught.
                EngineLoop.Run(0.5f);
                Assert.Empty(alerts);
                host.Errors.Clear();

                // Online again: one check finds it, and the polling ends.
                server.Text("ok", "up");
                requests = server.Requests.Count;
                // One period later a poll finds both URLs answering.
                EngineLoop.Run(1f);
                // Both requests of that poll must be answered, along with the one alert.
                Assert.True(ServiceFixture.FramesUntil(() => alerts.Count == 1 && server.Answered == requests + 2));
                Assert.Equal(new[] { "Play" }, alerts);
                // Closing the alert fired Restart exactly once.
                Assert.Equal(1, host.Count(4));
                // Up to one more period with no new request shows that the polling ended.
                ServiceFixture.FramesUntil(() => server.Requests.Count > requests + 2, 1f);
                Assert.Equal(requests + 2, server.Requests.Count);
                host.Errors.Clear();
            }
        }

        [Fact]
        public void InternetChecking_InThePlayersSceneTheRestartLoadsTheLaunchAgain_WhichLoadsTheCatalogueOnline()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                // Routes the scene's URLs to the test server; removing check makes the start-up
                // connection check fail.
                var pointAt = MenuScene.PointAt(server);
                server.Routes.TryRemove("check", out _);
                // Errors that contain this prefix, as spelled, are ignored while the checks fail.
                host.IgnoredErrors.Add("[Netowrk]");
                Player.FirstScene.Load(setting =>
                {
                    pointAt(setting);
                    // Shortens the polling period to one second for every parameter of that name.
                    setting.Parameters.Where(p => p.Name == "InternetCheckingPeriod").ToList().ForEach(p => p.DefaultValue = "1");
                });
                // The first alert appears while offline and is dismissed before the server comes
                // back.
                MenuScene.RunUntil(() => MenuScene.IsOpen("AlertWindow"));
                MenuScene.Click("AlertOkButton");

                server.Text("check", "ok");
                MenuScene.RunUntil(() => MenuScene.IsOpen("AlertWindow") && MenuScene.Text("AlertWindow/AlertText") == "The internet connection is back. The game will restart.");
                // The catalogue manifest is not requested before the restart is confirmed.
                Assert.DoesNotContain("GET /iap_catalog.manifest ", server.Requests);
                MenuScene.Click("AlertOkButton");
                // After OK the launch runs again and this time requests the catalogue from the
                // server.
                MenuScene.RunUntil(() => server.Requests.Contains("GET /iap_catalog.manifest "));
                // Exactly one DiagramController remains, so the reload did not leave a second
                // diagram running.
                Assert.Single(Object.FindObjectsOfType<DiagramController>());
            }
        }

        [Fact]
        public void UseMobileRequest_AsksTheUserAndAfterDontAskAnswersFromTheSavedChoice()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"));
                host.Add("MelriRa.MobileQuestionHandler", new { QuestionTag = new { Tag = "Play" } });
                var request = host.Add("MelriRa.UseMobileRequestMessage");
                host.Link(request, "Accept", host.Probe(1), "EmptyMessage");
                host.Link(request, "Denied", host.Probe(2), "EmptyMessage");
                // Registers trigger 100 to send the request; ask fires it.
                ServiceFixture.Trigger(host, 100, request, "Send");
                host.Run();
                var localization = GameAssets.LoadLocalization();
                GameLocalization.Instance.SetLocalizationTags(localization.Tags);
                GameLocalization.Instance.SetLanguage(localization.Languages[0]);
                var questions = new List<MessageDialogWindow.Show>();
                GlobalEvent.Instance.Subscribe<MessageDialogWindow.Show>(questions.Add);
                System.Action ask = () => ServiceFixture.Fire(100);

                ask();
                Assert.Equal("Play", Assert.Single(questions).Question);
                // First argument false declines, so Denied fires once and the next ask shows the
                // question again.
                questions[0].Result(false, false);
                Assert.Equal(1, host.Count(2));

                ask();
                Assert.Equal(2, questions.Count);
                // Accepts with the second flag set; Accept fires and the app's permission to use
                // mobile data is granted.
                questions[1].Result(true, true);
                Assert.Equal(1, host.Count(1));
                Assert.True(GameApp.Instance.UserPermission.CanUseMobile);

                // Saved: answered without asking, also after a restart of the app.
                typeof(Singleton<GameApp>).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                // With the GameApp singleton cleared, the saved choice still answers: no new
                // question and a second Accept.
                ask();
                Assert.Equal(2, questions.Count);
                Assert.Equal(2, host.Count(1));
            }
        }
    }
}
