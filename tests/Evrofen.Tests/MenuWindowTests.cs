/*
 * MenuScene loads the Player's first scene with its settings rewritten by PointAt and runs
 * real-time frames until the main screen has faded in under an open window. Its helpers then press
 * through the notices, click named objects through the EventSystem and answer the parental gate
 * from its own text. MenuWindowTests uses these to open each menu window. Each test checks the
 * texts shown and what the GameApp singleton saved: settings, permissions, ad and analytics calls
 * and promo parameters. Without a TestServer every network setting points at a dead URL, so the
 * launch always ends offline behind the no-internet alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvoRix;
using Evrofen;
using MelriRa;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Evrofen.Tests
{
    /// <summary>
    /// The Player's first scene run to its main screen, with a finger on its buttons as the Player delivers it.
    /// </summary>
    internal sealed class MenuScene
    {
        /// <summary>
        /// Read by the settings test to find the scene's single AudioMixer among its object links.
        /// </summary>
        public readonly DiagramController Controller;

        /// <summary>Loads the scene and runs it to the main screen; with a server, its settings point at it, so the launch finds the network.</summary>
        public MenuScene(DiagramHost host, TestServer server = null)
        {
            // The launch asks the country service over real HTTP (no answer there), so frames go on in real time;
            // the requests that find no answer log errors, also late ones.
            host.IgnoredErrors.Add("[Netowrk]");
            // The action from PointAt rewrites the setting defaults that the scene's launch
            // requests use.
            Controller = Player.FirstScene.Load(PointAt(server));
            // The main screen can be fully faded in under the offline alert or a dialog, so the
            // wait accepts any of the three windows being open.
            RunUntil(() => Window("MainScreen").alpha == 1f && (IsOpen("AlertWindow") || IsOpen("DialogWindow") || IsOpen("MainScreen")));
        }

        /// <summary>
        /// Points the settings at the server (if any), which answers the connection check and holds the store's
        /// catalogue (the scene's products in the bundle form, with the manifest that names its hash): the country, the
        /// other games' catalogue and images and the purchase validation. The other shipped 127.0.0.1:8765 URLs point
        /// at a port where nothing listens.
        /// </summary>
        public static Action<Setting> PointAt(TestServer server)
        {
            // Every shipped default that points at the local test host is redirected to this dead
            // URL, so no request reaches a listener unless a server is given.
            var dead = ServiceFixture.DeadUrl();
            // url is null without a server. The dictionary below then holds bare path suffixes,
            // but it is read only when a server exists.
            var url = server == null ? null : server.Url;
            // Registers answers only on a given server: "ok" for the connection check, the store
            // catalogue built from the scene's own products, and its manifest. "country" and
            // "catalog" are left for tests to register.
            server?.Text("check", "ok")
                .Text("iap_catalog", "{\"objects\":{\"Catalog\":{\"type\":\"ProductsPlatformInfo\",\"data\":" + JsonUtility.ToJson(Player.FirstScene.Products()) + "}}}")
                .Text("iap_catalog.manifest", "ManifestFileVersion: 0\nCRC: 1\nHashes:\n  AssetFileHash:\n    serializedVersion: 2\n    Hash: 0123456789abcdef0123456789abcdef\n");
            // Maps each setting name to a server path, so a server answers the connection check,
            // the country lookup, the other-games catalogue and images, purchase validation and
            // the store catalogue.
            var settings = new Dictionary<string, string>
            {
                { "CheckingConnectionUrl", url + "check" },
                { "CheckingConnectionUrl2", url + "check" },
                { "CountryDetectUrl", url + "country" },
                { "AnotherGamesCatalog", url + "catalog" },
                { "AnotherGamesImages", url + "images/{0}" },
                { "IAPValidationUrl", url + "validate" },
                { "iap_catalog", url + "iap_catalog" }
            };
            // The returned action is handed to Player.FirstScene.Load and edits each parameter's
            // DefaultValue. With a server, the listed names point at it. Every other parameter,
            // and all of them without a server, gets the local host replaced by the dead URL; null
            // defaults stay null through ?.
            return setting =>
            {
                foreach (var parameter in setting.Parameters)
                {
                    string value;
                    parameter.DefaultValue = server != null && settings.TryGetValue(parameter.Name, out value) ? value : parameter.DefaultValue?.Replace("http://127.0.0.1:8765/", dead);
                }
            };
        }

        /// <summary>The launch's notices answered: the offline alert and the quality and voice dialogs.</summary>
        public MenuScene ToMainScreen()
        {
            // Each pass answers whatever stands on top: the alert's OK or the dialog's Yes. Each
            // click runs half a second, so the next window has faded in before IsOpen is checked
            // again.
            while (!IsOpen("MainScreen"))
            {
                Click(IsOpen("AlertWindow") ? "AlertOkButton" : "DialogYesButton");
            }
            return this;
        }

        /// <summary>
        /// The wait is in real seconds of frames, 20 by default, because the launch waits on real
        /// HTTP answers.
        /// </summary>
        public static void RunUntil(Func<bool> done, float seconds = 20f)
        {
            Assert.True(ServiceFixture.FramesUntil(done, seconds));
        }

        public static CanvasGroup Window(string name)
        {
            // transform.Find also finds inactive children, unlike GameObject.Find, so a closed
            // window's group can still be read.
            return GameObject.Find("Canvas").transform.Find(name).GetComponent<CanvasGroup>();
        }

        public static bool IsOpen(string window)
        {
            var group = Window(window);
            // A window that is still fading in or is not yet interactable counts as closed.
            return group.gameObject.activeInHierarchy && group.alpha >= 1f && group.interactable;
        }

        public static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        /// <summary>Presses and releases a finger on the active object of that name, as the Player does, then runs half a second.</summary>
        public static void Click(string name, float seconds = 0.5f)
        {
            // FindObjectsOfType returns only active objects, so a hidden object of the same name
            // is skipped. First throws when no active object has that name.
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).First(g => g.name == name);
            var data = new PointerEventData(EventSystem.current) { clickCount = 1 };
            // As with a real press, the object that handled pointer down, or else the one that
            // would handle the click, is recorded as pressed before up and click are sent.
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            // The frames after the click let fades and delayed reactions finish before the caller
            // checks windows.
            EngineLoop.Run(seconds);
        }

        /// <summary>Answers the parental gate from what it shows: the digits it names (from the skip-th on), or three shown digits it does not name.</summary>
        public static void AnswerGate(bool right, int skip = 0, int take = 10)
        {
            var names = new List<string> { "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten" };
            // The part after "tap " is a comma list of number words, each turned into its 1-based
            // place in names. For example, "tap three, one" gives [3, 1], and a word not in the
            // list gives 0.
            var asked = Text("ParentalWindow/ParentalQuestion").Split(new[] { "tap " }, StringSplitOptions.None)[1].Split(',').Select(n => names.IndexOf(n.Trim()) + 1).ToList();
            var buttons = GameObject.Find("ParentalWindow/Digits").GetComponentsInChildren<Button>();
            // Only interactable digit buttons count as shown, each read from its label.
            var shown = buttons.Where(b => b.interactable).Select(b => int.Parse(b.GetComponentInChildren<Text>().text)).ToList();
            // The right answer is the asked digits reversed, which checks that order does not
            // matter. The wrong answer is as many shown digits that were not asked; with [3, 1]
            // asked and 1 to 9 shown, that is [2, 4].
            var answer = right ? Enumerable.Reverse(asked).ToList() : shown.Where(d => !asked.Contains(d)).Take(asked.Count).ToList();
            // skip and take let a test tap part of the answer now and the rest later, as the
            // parental gate test does with (0, 2) and then (2).
            foreach (var digit in answer.Skip(skip).Take(take))
            {
                // Buttons are matched by label and then clicked by object name, so the click goes
                // through the same pointer path as the other clicks.
                Click(buttons.First(b => b.GetComponentInChildren<Text>().text == digit.ToString()).name);
            }
        }
    }

    public class MenuWindowTests
    {
        [Fact]
        public void MainScreen_OfflineLaunchShowsTheAlertThenTheNoticesThenAsksForTheMenuInterstitial()
        {
            using (var host = new DiagramHost())
            {
                // Without a server the launch is offline, so the no-internet alert stands over the
                // main screen.
                new MenuScene(host);
                var ads = new List<string>();
                // Records every ad request as "type placement", so the assert at the end can check
                // for a single menu interstitial.
                GlobalEvent.Instance.Subscribe<GamesAds.ShowAds>(ev => ads.Add(ev.AdsType + " " + ev.Placement));
                Assert.True(MenuScene.IsOpen("AlertWindow"));
                Assert.Equal("No internet connection", MenuScene.Text("AlertWindow/AlertText"));
                Assert.False(MenuScene.Window("MainScreen").interactable);

                MenuScene.Click("AlertOkButton");
                Assert.True(MenuScene.IsOpen("DialogWindow"));
                Assert.Equal("You can change the graphics quality in the settings.", MenuScene.Text("DialogWindow/DialogText"));
                // The "don't ask" toggle before Yes saves DontShowQualityInfo. The voice notice is
                // answered without it, so DontShowVoiceInfo stays false.
                MenuScene.Click("DialogDontAskToggle");
                MenuScene.Click("DialogYesButton");
                Assert.True(Singleton<GameApp>.Instance.UserPermission.DontShowQualityInfo);
                Assert.Equal("Turn on the sound to hear the voice.", MenuScene.Text("DialogWindow/DialogText"));
                Assert.Empty(ads);
                MenuScene.Click("DialogYesButton");

                Assert.True(MenuScene.IsOpen("MainScreen"));
                Assert.False(Singleton<GameApp>.Instance.UserPermission.DontShowVoiceInfo);
                // The levels are locked, so the menu asks for its interstitial once the notices are done.
                Assert.Equal(new[] { "INTERSTITIAL Menu_cp" }, ads);
            }
        }

        [Fact]
        public void ParentalGate_AWrongAnswerAsksAgain_TheCloseButtonRefuses_TooFewDigitsWait_TheRightDigitsInAnyOrderPass()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                MenuScene.Click("SettingsButton");
                Assert.True(MenuScene.IsOpen("ParentalWindow"));
                var question = MenuScene.Text("ParentalWindow/ParentalQuestion");

                // A wrong answer keeps the gate open with a question again, and the settings stay
                // closed.
                MenuScene.AnswerGate(false);
                Assert.True(MenuScene.IsOpen("ParentalWindow"));
                Assert.StartsWith("For parents: tap ", MenuScene.Text("ParentalWindow/ParentalQuestion"));
                Assert.False(MenuScene.IsOpen("SettingsWindow"));

                MenuScene.Click("ParentalCloseButton");
                Assert.False(MenuScene.IsOpen("ParentalWindow"));
                Assert.False(MenuScene.IsOpen("SettingsWindow"));
                Assert.True(MenuScene.IsOpen("MainScreen"));

                MenuScene.Click("SettingsButton");
                // Only the first two digits are tapped, so the gate stays open and waits; tapping
                // the rest at 574 opens the settings.
                MenuScene.AnswerGate(true, 0, 2);
                Assert.True(MenuScene.IsOpen("ParentalWindow"));
                Assert.False(MenuScene.IsOpen("SettingsWindow"));
                MenuScene.AnswerGate(true, 2);
                Assert.False(MenuScene.IsOpen("ParentalWindow"));
                Assert.True(MenuScene.IsOpen("SettingsWindow"));
                Assert.NotEqual("", question);
            }
        }

        [Fact]
        public void SettingsWindow_SwitchesMusicSoundAndQuality_AndTheBackKeyClosesIt()
        {
            using (var host = new DiagramHost())
            {
                var scene = new MenuScene(host).ToMainScreen();
                // Turning parental control off lets the settings button open the settings window
                // directly, without the gate.
                Singleton<GameApp>.Instance.Statuses.UseParentalControl = false;
                MenuScene.Click("SettingsButton");
                Assert.True(MenuScene.IsOpen("SettingsWindow"));
                Assert.False(MenuScene.IsOpen("MainScreen"));
                // Single throws unless the controller links exactly one AudioMixer.
                var mixer = scene.Controller.ObjectLinks.Select(l => l.Obj).OfType<AudioMixer>().Single();
                float volume;

                // For each toggle, the first click saves false, shows Off and sets the mixer
                // volume to −80. The second click saves true and sets 0.
                foreach (var name in new[] { "Music", "Sound" })
                {
                    Func<bool> saved = () => name == "Music" ? Singleton<GameApp>.Instance.GameSetting.Music : Singleton<GameApp>.Instance.GameSetting.Sound;
                    MenuScene.Click(name + "Toggle");
                    Assert.False(saved());
                    var toggle = GameObject.Find(name + "Toggle").transform;
                    Assert.True(toggle.Find("Off").gameObject.activeSelf && !toggle.Find("On").gameObject.activeSelf);
                    Assert.True(mixer.GetFloat(name + "Volume", out volume) && volume == -80f);
                    MenuScene.Click(name + "Toggle");
                    Assert.True(saved());
                    Assert.True(mixer.GetFloat(name + "Volume", out volume) && volume == 0f);
                }

                // Setting Slider.value from code fires its onValueChanged, so this works like
                // dragging the slider to its lowest step.
                GameObject.Find("SettingsWindow/QualitySlider").GetComponent<Slider>().value = 0;
                Assert.Equal(GameApp.QualityLevelEnum.Low, Singleton<GameApp>.Instance.GameSetting.Quality);
                Assert.Equal("Quality: Low", MenuScene.Text("QualitySlider/Text"));

                // The Escape key goes through the test input, and the half second of frames lets
                // the settings window close.
                Input.PressKey(KeyCode.Escape);
                EngineLoop.Run(0.5f);
                Assert.False(MenuScene.IsOpen("SettingsWindow"));
                Assert.True(MenuScene.IsOpen("MainScreen"));
            }
        }

        [Fact]
        public void LanguagesWindow_ChangesTheLanguageOfTheTextsAndSavesIt()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                Singleton<GameApp>.Instance.Statuses.UseParentalControl = false;
                MenuScene.Click("SettingsButton");
                MenuScene.Click("LanguageButton");
                Assert.True(MenuScene.IsOpen("LanguagesWindow"));
                Assert.False(MenuScene.IsOpen("SettingsWindow"));

                // Language1 switches the shown texts to Russian and saves id 1; Language0 switches
                // them back and saves 0.
                MenuScene.Click("Language1");
                Assert.False(MenuScene.IsOpen("LanguagesWindow"));
                Assert.True(MenuScene.IsOpen("SettingsWindow"));
                Assert.Equal(1, Singleton<GameApp>.Instance.GameSetting.LanguageId);
                Assert.Equal("Играть", MenuScene.Text("PlayButton/Text"));
                Assert.Equal("Музыка", MenuScene.Text("MusicToggle/Text"));

                MenuScene.Click("LanguageButton");
                MenuScene.Click("Language0");
                Assert.Equal(0, Singleton<GameApp>.Instance.GameSetting.LanguageId);
                Assert.Equal("Play", MenuScene.Text("PlayButton/Text"));
            }
        }

        [Fact]
        public void CreditsWindow_OpensFromTheSettingsAndCloses()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                Singleton<GameApp>.Instance.Statuses.UseParentalControl = false;
                MenuScene.Click("SettingsButton");
                MenuScene.Click("CreditsButton");
                Assert.True(MenuScene.IsOpen("CreditsWindow"));
                Assert.Equal("Credits", MenuScene.Text("CreditsWindow/CreditsHeader"));
                Assert.False(MenuScene.IsOpen("SettingsWindow"));
                MenuScene.Click("CreditsCloseButton");
                Assert.False(MenuScene.IsOpen("CreditsWindow"));
                Assert.True(MenuScene.IsOpen("SettingsWindow"));
            }
        }

        [Fact]
        public void RateWindow_HighRatingOpensTheShareInvite_LowRatingOffersAMessage_AndItOpensAgain()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                // Resets RateBox so that an earlier test's rating state does not change which
                // window the rating opens.
                PaperPlaneTools.RateBox.ResetForTest();
                new MenuScene(host, server).ToMainScreen();
                Singleton<GameApp>.Instance.Statuses.UseParentalControl = false;
                MenuScene.Click("SettingsButton");
                MenuScene.Click("RateButton");
                Assert.True(MenuScene.IsOpen("RateWindow"));
                // Sending stays disabled until a star is chosen.
                Assert.False(GameObject.Find("RateSendButton").GetComponent<Button>().interactable);

                // Five stars send the player to the share invite; two stars open a dialog offering
                // to write. Refusing it returns to the settings without setting RateDenied.
                MenuScene.Click("Star5");
                MenuScene.Click("RateSendButton");
                Assert.False(MenuScene.IsOpen("RateWindow"));
                Assert.True(MenuScene.IsOpen("ShareInviteWindow"));
                Assert.Equal("Tell your friends about the game!", MenuScene.Text("ShareInviteWindow/ShareInviteText"));
                MenuScene.Click("ShareInviteButton");
                MenuScene.Click("ShareInviteCloseButton");
                Assert.False(MenuScene.IsOpen("ShareInviteWindow"));
                Assert.True(MenuScene.IsOpen("SettingsWindow"));

                MenuScene.Click("RateButton");
                MenuScene.Click("Star2");
                MenuScene.Click("RateSendButton");
                Assert.True(MenuScene.IsOpen("DialogWindow"));
                Assert.Equal("Would you like to write to us?", MenuScene.Text("DialogWindow/DialogText"));
                Assert.False(MenuScene.IsOpen("ShareInviteWindow"));
                MenuScene.Click("DialogNoButton");
                Assert.True(MenuScene.IsOpen("SettingsWindow"));
                Assert.False(Singleton<GameApp>.Instance.UserPermission.RateDenied);
            }
        }

        [Fact]
        public void OtherGamesWindow_ShowsTheCatalogueFromTheSettingsUrlInPages()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                // The served catalogue has version 1 and two games. The window is expected to show
                // three active cards, the third without a Title child.
                server.Text("catalog", "{\"Version\":1,\"Games\":[{\"UID\":\"a\",\"Title\":\"Game A\",\"ImageUrl\":\"a.png\",\"StoreUrl\":\"http://127.0.0.1/a\",\"Status\":1},{\"UID\":\"b\",\"Title\":\"Game B\",\"ImageUrl\":\"b.png\",\"StoreUrl\":\"http://127.0.0.1/b\",\"Status\":2}]}");
                new MenuScene(host, server).ToMainScreen();
                MenuScene.Click("OtherGamesButton");
                // The catalogue arrives over real HTTP, so frames run for up to 10 seconds until
                // three active cards are shown.
                MenuScene.RunUntil(() => GameObject.Find("OtherGamesScroll/Content") != null && GameObject.Find("OtherGamesScroll/Content").transform.Cast<Transform>().Count(c => c.gameObject.activeSelf) == 3, 10f);
                Assert.True(MenuScene.IsOpen("OtherGamesWindow"));
                var cards = GameObject.Find("OtherGamesScroll/Content").transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).ToList();
                Assert.Equal(new[] { "Game A", "Game B" }, cards.Take(2).Select(c => c.Find("Title").GetComponent<Text>().text));
                Assert.Null(cards[2].Find("Title"));
                Assert.Equal(1, Singleton<GameApp>.Instance.AnotherGames.GetStoredVersion());

                MenuScene.Click("OtherGamesCloseButton");
                Assert.False(MenuScene.IsOpen("OtherGamesWindow"));
                Assert.True(MenuScene.IsOpen("MainScreen"));
            }
        }

        [Fact]
        public void GDPRWindows_TheAnswerIsSavedAndTheResultWindowsCloseButtonClosesIt()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                Singleton<GameApp>.Instance.Statuses.UseParentalControl = false;
                MenuScene.Click("SettingsButton");
                MenuScene.Click("AdsDataButton");
                Assert.True(MenuScene.IsOpen("GDPRWindow"));

                // Refusing saves GDPRAccept false and GlobalDisablingDataCollection true; agreeing
                // later flips both.
                MenuScene.Click("GDPRDontAgreeButton");
                Assert.False(MenuScene.IsOpen("GDPRWindow"));
                Assert.True(MenuScene.IsOpen("GDPRResultWindow"));
                Assert.Equal("Personalised ads are off.", MenuScene.Text("GDPRResultWindow/GDPRResultText"));

                MenuScene.Click("GDPRResultCloseButton");
                Assert.False(MenuScene.IsOpen("GDPRResultWindow"));
                Assert.False(Singleton<GameApp>.Instance.UserPermission.GDPRAccept);
                Assert.True(Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection);
                MenuScene.Click("AdsDataButton");
                Assert.True(MenuScene.IsOpen("GDPRWindow"));

                // A second answer in the same session opens the result window again.
                MenuScene.Click("GDPRAgreeButton");
                Assert.Equal("Thank you, personalised ads are on.", MenuScene.Text("GDPRResultWindow/GDPRResultText"));
                MenuScene.Click("GDPRResultCloseButton");
                Assert.True(Singleton<GameApp>.Instance.UserPermission.GDPRAccept);
                Assert.False(Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection);
            }
        }

        [Fact]
        public void GDPRRequest_OnAFirstStartInAGdprCountryTheLaunchAsks_AndTheServicesUseTheAnswer()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                // FreshApp starts the app as if first launched. The served country is marked EU,
                // so the launch asks for GDPR consent before the main screen.
                ServiceFixture.FreshApp();
                server.Text("country", "{\"country\":{\"code\":\"DE\",\"eu\":true}}");
                Player.FirstScene.Load(MenuScene.PointAt(server));
                MenuScene.RunUntil(() => MenuScene.IsOpen("GDPRWindow"));
                // Until the answer is given, OneSignal is not initialized; after agreeing, consent
                // reaches both OneSignal and Appodeal.
                Assert.Null(OneSignal.Initialized);
                MenuScene.Click("GDPRAgreeButton");
                MenuScene.Click("GDPRResultCloseButton");
                MenuScene.RunUntil(() => MenuScene.Window("MainScreen").alpha == 1f);
                Assert.True(Singleton<GameApp>.Instance.UserPermission.GDPRAccept);
                Assert.True(OneSignal.UserProvidedConsent);
                Assert.True(AppodealAds.Unity.Api.Appodeal.HasConsent);
            }
        }

        [Fact]
        public void AnalyticsHandler_TheLaunchAndAStartedLevelReachAnalytics()
        {
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                new MenuScene(host).ToMainScreen();
                MenuScene.Click("PlayButton");
                // Click takes the first active object named "Play", here the first level card's
                // play button.
                MenuScene.Click("Play");
                var reported = YandexAppMetricaAndroid.Reports.Select(r => r.Name).ToList();
                Assert.Contains("AppStarted", reported);
                Assert.Contains("LevelStarted", reported);
            }
        }

        [Fact]
        public void LevelsScreen_AFreeLevelStartsBehindTheLoadingScreen_PaidLevelsShowBuy()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                MenuScene.Click("PlayButton");
                Assert.True(MenuScene.IsOpen("LevelsScreen"));
                // Of the 12 active cards, card 0 is free and shows Play, card 4 is unlocked by an
                // ad and shows AdsEnabled, and card 7 is paid and shows Buy.
                var cards = GameObject.Find("LevelsScroll/Content").transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).ToList();
                Func<int, string, bool> shows = (i, button) => cards[i].Find(button).gameObject.activeSelf;
                Assert.Equal(12, cards.Count);
                Assert.True(shows(0, "Play") && !shows(0, "Buy"));
                Assert.True(shows(4, "AdsEnabled") && !shows(4, "Play"));
                Assert.True(shows(7, "Buy") && !shows(7, "Play"));

                var loading = MenuScene.Window("LoadingScreen");
                // Only 0.1 s runs after this click, so the loading screen is caught while it is
                // still visible.
                MenuScene.Click("Play", 0.1f);
                Assert.True(loading.alpha > 0f);
                // The level counts as loaded once this log line appears, within 5 seconds.
                MenuScene.RunUntil(() => host.Log.Contains("[Scene] Bulldozer loaded (the level's scene is not written here)"), 5f);
                Assert.Equal("Bulldozer", Singleton<GameApp>.Instance.GameInternal.CurrentLevelName);
                Assert.True(Singleton<GameApp>.Instance.GameInternal.LastLevelIsFree);
            }
        }

        [Fact]
        public void CompleteWindow_ContinueClosesItOnlyAfterTheCelebration()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                // The window opens with null arguments. The first Continue, about a second after
                // opening, leaves it open; after 4.5 more seconds the second Continue closes it.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowCompleteWindow>.Call(new GameApp.MessageInterface.GUI.ShowCompleteWindow(null, null));
                EngineLoop.Run(0.5f);
                Assert.True(MenuScene.IsOpen("CompleteWindow"));
                MenuScene.Click("CompleteContinueButton");
                Assert.True(MenuScene.IsOpen("CompleteWindow"));
                EngineLoop.Run(4.5f);
                MenuScene.Click("CompleteContinueButton");
                Assert.False(MenuScene.IsOpen("CompleteWindow"));
            }
        }

        [Fact]
        public void PromoRules_RateAfterEnoughPlayOnceThenEveryLaunchPeriod_ShopWhenEveryRewardLevelIsSpent()
        {
            using (var host = new DiagramHost())
            {
                new MenuScene(host).ToMainScreen();
                var app = Singleton<GameApp>.Instance;
                var shown = new List<string>();
                GlobalEvent.Instance.Subscribe<GameApp.MessageInterface.GUI.ShowRate>(ev => shown.Add("rate"));
                GlobalEvent.Instance.Subscribe<GameApp.MessageInterface.GUI.ShowShop>(ev => shown.Add("shop"));
                // Returns whether ShowIfPossible showed a promo for the place, with no callbacks.
                Func<PromoControllerWrapper.PromoPlaceTypeEnum, bool> promo = place => app.PromoController.ShowIfPossible(place, (Action)null, (Action)null);

                // With reward levels the main screen never prompts first; after a game it does once enough was played.
                app.PromoParameters.PlayTime = 300f;
                for (var i = 0; i < 3; i++)
                {
                    // 300 seconds of play plus the first three levels marked as played are enough
                    // for the rate prompt after a paid game, but not after a free one or on the
                    // main screen.
                    app.GameSave.GetLevelData(Player.FirstScene.Levels[i]).WasPlaying = true;
                }
                Assert.False(promo(PromoControllerWrapper.PromoPlaceTypeEnum.MainScreen));
                app.GameInternal.LastLevelIsFree = true;
                Assert.False(promo(PromoControllerWrapper.PromoPlaceTypeEnum.LevelsScreenAfterGame));
                app.GameInternal.LastLevelIsFree = false;
                Assert.True(promo(PromoControllerWrapper.PromoPlaceTypeEnum.LevelsScreenAfterGame));
                // Showing the rate prompt resets the play time and clears every level's WasPlaying
                // mark.
                Assert.Equal(0f, app.PromoParameters.PlayTime);
                Assert.DoesNotContain(app.GameSave.LevelStates, l => l.WasPlaying);

                app.PromoParameters.RateWasShow = true;
                // Once the rate prompt has been shown, the main screen shows it again only after
                // five launches: 4 launches since the last is too few and 5 is enough. RateDenied
                // then blocks it entirely.
                app.PromoParameters.LastLaunchValue = app.PromoParameters.LaunchCount - 4;
                Assert.False(promo(PromoControllerWrapper.PromoPlaceTypeEnum.MainScreen));
                app.PromoParameters.LastLaunchValue = app.PromoParameters.LaunchCount - 5;
                Assert.True(promo(PromoControllerWrapper.PromoPlaceTypeEnum.MainScreen));
                app.UserPermission.RateDenied = true;
                Assert.False(promo(PromoControllerWrapper.PromoPlaceTypeEnum.MainScreen));

                // The shop comes by itself only when every reward level's ad was watched.
                for (var i = 4; i < 7; i++)
                {
                    Assert.False(promo(PromoControllerWrapper.PromoPlaceTypeEnum.LevelsScreenAfterMain));
                    // Levels 4 to 6 are the reward levels. Until all three have a reward time, the
                    // shop is not offered; after the third, it is.
                    app.GameSave.GetLevelData(Player.FirstScene.Levels[i]).LastRewardTime = DateTime.Now.ToBinary();
                }
                Assert.True(promo(PromoControllerWrapper.PromoPlaceTypeEnum.LevelsScreenAfterMain));
                // Two rate prompts, from 850 and 858, then the shop.
                Assert.Equal(new[] { "rate", "rate", "shop" }, shown);
            }
        }
    }
}
