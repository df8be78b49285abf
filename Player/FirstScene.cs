/*
 * Builds the launch scene in code: Load(adjustSetting) feeds settings, localization, UI objects
 * and elements into a SceneBuilder, wires their events into the launch order and returns the
 * DiagramController that scene.Load gives. BuildMenu adds the menu's windows and controllers to
 * the same builder, and Builders and Products make the assets that CommonController and
 * PurchaseManager are linked to. The DiagramStorage overloads of Load take another route: ToAsset
 * saves each diagram to a temporary file and reads it back as a TextAsset, which goes onto a new
 * DiagramController whose root stays inactive until it is filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorvoRix;
using Evrofen;
using Evrofen.Localization;
using MelriRa;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The game's first scene as the Unity scene would hold it: a root object with the DiagramController, whose scene
    /// diagram is saved with Evrofen.Serialization and handed over as a TextAsset, and the objects it links: the
    /// launch (settings, language, country, GDPR request, analytics, push, network check, ads, A/B test, purchases,
    /// external resources with the store's catalogue, the launch message), the loading screen, the main screen and the
    /// menu's windows with their widgets, the audio, the level and shop controllers, and the app-wide elements
    /// (analytics events, the mobile-data question, the internet check that restarts the game, graphics and GUI scale).
    /// </summary>
    public static class FirstScene
    {
        /// <summary>
        /// Used as the builder's diagram name, the id registered for a restart, the scene the
        /// restart element loads, and the SceneName of every diagram NewDiagram makes, so changing
        /// it changes all four together.
        /// </summary>
        public const string DiagramName = "Launch";

        /// <summary>
        /// The same name goes to ShopController as UnlockProductName and to the single entry of
        /// Products, so both refer to one catalogue entry.
        /// </summary>
        public const string UnlockProduct = "unlock_all";

        /// <summary>The store's catalogue: the asset bundle that ExternalResourcesSetting names (IAPCatalog) and locates.</summary>
        public const string CatalogBundle = "iap_catalog";

        /// <summary>The level scenes, one a vehicle, in the order of the level cards.</summary>
        public static readonly string[] Levels = { "Bulldozer", "Crane", "Destructor", "Garbagetruck", "Helicopter", "Kapa", "Mixer", "Roller", "WaterMachine", "Wrecker" };

        /// <summary>
        /// Loaded in this order, and SettingDB receives the linked settings in the same order.
        /// </summary>
        public static readonly string[] SettingAssets = { "GameLocalSetting", "GameGlobalSetting", "GameplaySetting", "GUIAnimationSetting", "ExternalResourcesSetting", "ABTestSetting" };

        public static DiagramController Load()
        {
            // The cast selects the Action<Setting> overload; a bare null would fit the
            // DiagramStorage[] overloads just as well, so the call would be ambiguous.
            return Load((Action<Setting>)null);
        }

        /// <summary>The first scene, with each Setting asset handed to <paramref name="adjustSetting"/> as it is loaded.</summary>
        public static DiagramController Load(Action<Setting> adjustSetting)
        {
            // The first scene is the build's scene 0: a restart loads it again.
            SceneManager.RegisterScene(DiagramName, () => Load(adjustSetting));
            // Every element, link and connection below is added to this builder, and the method
            // returns what scene.Load makes of them.
            var scene = new SceneBuilder(DiagramName);
            // The one canvas that every window here is made under; GUIScaleAdapter later gets its
            // CanvasScaler.
            var canvas = SceneBuilder.Canvas();

            // Each setting is adjusted by the caller before it is linked, so the linked asset
            // already carries the change.
            var settings = Array.ConvertAll(SettingAssets, name =>
            {
                var setting = GameAssets.LoadSetting(name);
                // A null adjustSetting skips the adjustment and the asset is linked as loaded.
                adjustSetting?.Invoke(setting);
                return scene.Link(setting);
            });
            var localization = scene.Link(GameAssets.LoadLocalization());
            // Rule i pairs localization id i with the system language at index i; for example rule
            // 1 holds id 1 and the int of SystemLanguage.Russian. The loop runs over rules.Length,
            // so rules and systemLanguages must keep the same length of eight.
            var rules = new object[8];
            var systemLanguages = new[] { SystemLanguage.English, SystemLanguage.Russian, SystemLanguage.Spanish, SystemLanguage.German, SystemLanguage.Italian, SystemLanguage.French, SystemLanguage.Portuguese, SystemLanguage.Turkish };
            for (var i = 0; i < rules.Length; i++)
            {
                rules[i] = new { LocalizationId = i, Languages = new[] { (int)systemLanguages[i] } };
            }

            var loadingWindow = SceneBuilder.Window("LoadingScreen", canvas);
            // ProgressBar and ProgressText are made as children of this object, which is also
            // linked on its own as ProgressContainer.
            var progress = SceneBuilder.Object("Progress", loadingWindow.transform, true, typeof(RectTransform));
            // The anonymous object gives the element's field values by field name; scene.Link
            // turns a Unity object into a reference the diagram keeps.
            var loading = scene.Add(typeof(LoadingScreen), new
            {
                Window = scene.Link(loadingWindow),
                ProgressContainer = scene.Link(progress),
                ProgressBar = scene.Link(SceneBuilder.Object("ProgressBar", progress.transform, true, typeof(Image))),
                ProgressText = scene.Link(SceneBuilder.Object("ProgressText", progress.transform, true, typeof(Text)))
            });

            // The loading text gets its words through the localization tag Loading instead of
            // fixed text.
            scene.LocalizedText(SceneBuilder.Object("LoadingText", loadingWindow.transform, true, typeof(Text)), "Loading");

            var mainWindow = SceneBuilder.Window("MainScreen", canvas);
            var buttons = new Dictionary<string, GameObject>();
            // Each key yields a button named key plus Button whose child Text is localized by the
            // key, e.g. Play gives PlayButton with tag Play. Find returns null if the button has
            // no child named Text, and then this line throws.
            foreach (var name in new[] { "Settings", "Play", "OtherGames", "Shop" })
            {
                buttons[name] = SceneBuilder.Button(name + "Button", mainWindow.transform);
                scene.LocalizedText(buttons[name].transform.Find("Text").gameObject, name);
            }
            // MainScreen picks its buttons out of the dictionary by the keys above. Tags are
            // objects with a Tag field, and LogoTag also carries the int of
            // LocalizationResourceType.Image.
            scene.Add(typeof(MainScreen), new
            {
                Window = scene.Link(mainWindow),
                SettingButtonContainer = scene.Link(buttons["Settings"]),
                PlayButtonContainer = scene.Link(buttons["Play"]),
                AnotherGamesButtonContainer = scene.Link(buttons["OtherGames"]),
                AnotherGameAnimationContainer = scene.Link(SceneBuilder.Object("AnotherGamesAnimation", mainWindow.transform, false, typeof(RectTransform))),
                ShopButtonContainer = scene.Link(buttons["Shop"]),
                Logo = scene.Link(SceneBuilder.Object("Logo", mainWindow.transform, true, typeof(Image))),
                LogoTag = new { Tag = "Logo", ResourceType = (int)LocalizationResourceType.Image },
                QualityTag = new { Tag = "QualityInfo" },
                VoiceTag = new { Tag = "VoiceInfo" },
                NoInternetTag = new { Tag = "NoInternet" },
                NoPermissionTag = new { Tag = "NoPermission" }
            });

            BuildMenu(scene, canvas);

            scene.Add(typeof(AndroidGuidline));
            // Required permissions are stored as ints of the AndroidPermission enum.
            scene.Add(typeof(PermissionRequest), new { RequiredPermission = new[] { (int)PermissionRequest.AndroidPermission.WRITE_EXTERNAL_STORAGE } });
            // The mixer is made here and named Mixer; the two strings are the parameter names the
            // controller is given for music and sound volume.
            var audio = scene.Add(typeof(AudioController), new { MusicVolumeParam = "MusicVolume", SoundVolumeParam = "SoundVolume", Mixer = scene.Link(new AudioMixer { name = "Mixer" }) });

            // The launch chain starts from this element: its DoStart event calls SettingDB.Load
            // below.
            var start = scene.Add(typeof(StartEnumerator));
            var settingDb = scene.Add(typeof(SettingDB), new { Settings = settings });
            // GamesLocalization gets the loaded localization as its default and the eight rules
            // built above, with automatic language detection on.
            var language = scene.Add(typeof(MelriRa.GamesLocalization), new { DefaultLocalization = localization, AutoDetectLanguage = true, LocalizationRules = rules });
            var country = scene.Add(typeof(CountryDetector));
            var externalResources = ScriptableObject.CreateInstance<ExternalResourcesInfo>();
            externalResources.name = "ExternalResources";
            // The only external resource is the catalogue bundle, marked to load on start and
            // named by CatalogBundle.
            externalResources.Resources = new[]
            {
                new ExternalResourcesInfo.ExternalResourceInfo { Id = CatalogBundle, ResourceType = ExternalResourceManager.ResourceEnumType.AssetBundle, LoadOnStart = true }
            };
            var resources = scene.Add(typeof(ExternalResources), new { Resources = scene.Link(externalResources) });
            var analytics = scene.Add(typeof(GamesAnalytics));
            var push = scene.Add(typeof(GamesPushNotification));
            // A mask of -1 has all bits set; WaitLoadingTimeout is given as 5.
            var ads = scene.Add(typeof(GamesAds), new { WaitLoadingTimeout = 5f, AdsType = new { _mask = -1 } });
            var abTest = scene.Add(typeof(ABTestSupport));
            var network = scene.Add(typeof(NetworkChecking));
            // PurchaseManager is linked to the catalogue that Products makes.
            var purchases = scene.Add(typeof(PurchaseManager), new { ProductsPlatform = scene.Link(Products()) });
            var launch = scene.Add(typeof(GameAppLaunchMessage));
            var gdpr = scene.Add(typeof(GDPRRequest));
            var internetChecking = scene.Add(typeof(InternetChecking), new { InternetRespawnTag = new { Tag = "InternetBack" } });
            // Loads the scene registered under DiagramName, which is this one; InternetChecking's
            // Restart event triggers it.
            var restart = scene.Add(typeof(Evrofen.Elements.LoadSceneElement), new { Scene = new { _sceneId = DiagramName } });
            scene.Add(typeof(BaseAnalyticsEventHandler));
            scene.Add(typeof(MobileQuestionHandler), new { QuestionTag = new { Tag = "UseMobileQuestion" } });
            scene.Add(typeof(GraphicsSetup));
            scene.Add(typeof(GUIScaleAdapter), new { CurrentCanvasScaler = scene.Link(canvas.GetComponent<CanvasScaler>()) });

            // Connect takes source, event, target and method; the trailing numbers give the
            // targets of one event their indices, here 0 audio, 1 language, 2 country after
            // Loaded.
            scene.Connect(start, "DoStart", settingDb, "Load");
            scene.Connect(settingDb, "Loaded", audio, "Prepare", 0);
            scene.Connect(settingDb, "Loaded", language, "Prepare", 1);
            scene.Connect(settingDb, "Loaded", country, "Detect", 2);
            // The GDPR answer is asked for once the country is known, before the services that read it start.
            scene.Connect(country, "Complete", gdpr, "Request");
            // Both GDPR events start push pre-initialization and analytics, so either one carries
            // the launch on.
            foreach (var answered in new[] { "Complete", "Accepted" })
            {
                scene.Connect(gdpr, answered, push, "PreInitialize", 0);
                scene.Connect(gdpr, answered, analytics, "Prepare", 1);
            }
            scene.Connect(analytics, "Complete", push, "PostInitialize");
            // The ads and the store read the internet status, so the network is checked before them.
            scene.Connect(push, "Complete", network, "Check");
            // Each network result, IsNone included, starts the ads and the internet checking, so
            // the chain continues when no connection is found.
            foreach (var result in new[] { "IsNone", "IsWiFi", "IsMobile" })
            {
                scene.Connect(network, result, ads, "Prepare", 0);
                scene.Connect(network, result, internetChecking, "StartChecking", 1);
            }
            // Ads, A/B test and purchases follow one another, each waiting for the previous
            // Complete.
            scene.Connect(ads, "Complete", abTest, "Prepare");
            scene.Connect(abTest, "Complete", purchases, "Prepare");
            // The resources load once the store waits for its catalogue, so it receives the bundle however fast it comes.
            scene.Connect(purchases, "Complete", resources, "Prepare", 0);
            scene.Connect(purchases, "Complete", launch, "Send", 1);
            // InternetChecking was started with the ads; when it raises Restart, the whole first
            // scene loads again through the element above.
            scene.Connect(internetChecking, "Restart", restart, "Load");

            return scene.Load();
        }

        /// <summary>
        /// The menu's windows, each linked to its element as the element's fields name them, and the controllers
        /// behind them: levels, settings, languages, credits, rate, other games, share invite, GDPR request and
        /// result, the parental gate, alert, message dialog, complete window and shop.
        /// </summary>
        private static void BuildMenu(SceneBuilder scene, Transform canvas)
        {
            // Shorthands: tag wraps a name as a tag object, window makes a window under the canvas
            // and returns its transform, and link and linkObject turn a transform's object or an
            // object into a scene link.
            Func<string, object> tag = name => new { Tag = name };
            Func<string, Transform> window = name => SceneBuilder.Window(name, canvas).transform;
            Func<Transform, object> link = t => scene.Link(t.gameObject);
            Func<GameObject, object> linkObject = go => scene.Link(go);

            // CommonController is linked to the level builders that Builders makes.
            scene.Add(typeof(CommonController), new { BuilerdsSet = scene.Link(Builders()) });
            scene.Add(typeof(ShopController), new { UnlockProductName = UnlockProduct });

            var levels = window("LevelsScreen");
            var levelsLeft = SceneBuilder.Button("LevelsLeftButton", levels);
            var levelsRight = SceneBuilder.Button("LevelsRightButton", levels);
            // Carousel gets the left and right buttons and returns a transform that the card
            // template and the empty card are made under.
            var levelCards = SceneBuilder.Carousel("LevelsScroll", levels, levelsLeft, levelsRight);
            // The card is a template that LevelsScreen receives as LevelCardContainer.
            var card = SceneBuilder.Object("LevelCard", levelCards, false, typeof(RectTransform));
            SceneBuilder.Object("Preview", card.transform, true, typeof(Image), typeof(Button));
            // Play and Buy start hidden on the template.
            scene.Button("Play", card.transform, "Play").SetActive(false);
            // The reward buttons stay active on the card: LevelsScreen animates them as it makes the cards and shows
            // the one that fits each reward card as the screen opens.
            scene.Button("AdsEnabled", card.transform, "WatchAd");
            SceneBuilder.Button("AdsDisabled", card.transform);
            scene.Button("Buy", card.transform, "Buy").SetActive(false);
            var stars = SceneBuilder.Object("Stars", card.transform, true, typeof(RectTransform));
            // Three stars are made as children of Stars.
            for (var i = 0; i < 3; i++)
            {
                SceneBuilder.Object("Star", stars.transform, true, typeof(Image));
            }
            // LevelsScrollContainer is the parent of the transform Carousel returned, while the
            // card templates are made inside that transform.
            scene.Add(typeof(LevelsScreen), new
            {
                Window = link(levels),
                ReturnButtonContainer = linkObject(SceneBuilder.Button("LevelsReturnButton", levels)),
                LeftScrollingButtonContainer = linkObject(levelsLeft),
                RightScrollingButtonContainer = linkObject(levelsRight),
                LevelsScrollContainer = link(levelCards.parent),
                LevelCardContainer = linkObject(card),
                LevelCardVirtualContainer = linkObject(SceneBuilder.Object("EmptyCard", levelCards, false, typeof(RectTransform)))
            });

            var setting = window("SettingsWindow");
            // Eight placeholder flag sprites, Flag0 to Flag7, the same count as the language rules
            // and language buttons.
            var flags = new object[8];
            for (var i = 0; i < flags.Length; i++)
            {
                flags[i] = scene.Link(GameAssets.BlankSprite("Flag" + i));
            }
            var toggles = new Dictionary<string, GameObject>();
            // Each toggle gets On and Off child texts in lower case; Music gets the texts music on
            // and music off.
            foreach (var name in new[] { "Music", "Sound" })
            {
                toggles[name] = SceneBuilder.Toggle(name + "Toggle", setting);
                foreach (var state in new[] { "On", "Off" })
                {
                    SceneBuilder.Object(state, toggles[name].transform, true, typeof(Text)).GetComponent<Text>().text = name.ToLowerInvariant() + " " + state.ToLowerInvariant();
                }
            }
            var quality = SceneBuilder.Object("QualitySlider", setting, true, typeof(Slider));
            SceneBuilder.Object("Text", quality.transform, true, typeof(Text));
            var slider = quality.GetComponent<Slider>();
            // With the slider's default minimum of 0 and whole numbers, the quality value takes
            // one of three steps: 0, 1 or 2.
            slider.maxValue = 2;
            slider.wholeNumbers = true;
            var privacy = SceneBuilder.Object("PrivacySettings", setting, true, typeof(RectTransform));
            SceneBuilder.Object("Text", privacy.transform, true, typeof(Text));
            // GameSettingWindow receives each container and tag under the field names listed here.
            var settingWindow = scene.Add(typeof(GameSettingWindow), new
            {
                Window = link(setting),
                LanguageFlags = flags,
                ReturnButtonContainer = linkObject(SceneBuilder.Button("SettingsReturnButton", setting)),
                MusicToggleContainer = linkObject(toggles["Music"]),
                SoundToogleContainer = linkObject(toggles["Sound"]),
                LanguagesContainer = linkObject(SceneBuilder.Button("LanguageButton", setting)),
                ConnectWithUsContainer = linkObject(SceneBuilder.Button("SupportButton", setting)),
                RateButtonContainer = linkObject(scene.Button("RateButton", setting, "Rate")),
                ShareButtonContainer = linkObject(scene.Button("ShareButton", setting, "Share")),
                RestorePurchasesButtonContainer = linkObject(SceneBuilder.Button("RestoreButton", setting)),
                CreditsButtonContainer = linkObject(SceneBuilder.Button("CreditsButton", setting)),
                AnotherGamesButtonContainer = linkObject(scene.Button("SettingsOtherGamesButton", setting, "OtherGames")),
                QualityContainer = linkObject(quality),
                PrivacySettingsContainer = linkObject(privacy),
                PrivacyPolicyContainer = linkObject(SceneBuilder.Button("PrivacyPolicyButton", setting)),
                AdsDataContainer = linkObject(SceneBuilder.Button("AdsDataButton", setting)),
                UnityContainer = linkObject(SceneBuilder.Button("AnalyticsDataButton", setting)),
                MusicTag = tag("Music"),
                SoundTag = tag("Sound"),
                LanguageTag = tag("Language"),
                RestorePurchaseTag = tag("RestorePurchases"),
                SupportTag = tag("Support"),
                CreditsTag = tag("Credits"),
                QualityBaseTag = tag("QualityBase"),
                QualityTag = tag("QualityNames"),
                PrivacySettingsTag = tag("PrivacySettings"),
                PrivacyPolicyTag = tag("PrivacyPolicy"),
                AdsDataTag = tag("AdsData"),
                UnityTag = tag("AnalyticsData"),
                EmailSubjectTag = tag("EmailSubject"),
                EmailBodyTag = tag("EmailBody"),
                SuccessRestorePurchaseTag = tag("RestoreSuccess"),
                UnsuccessRestorePurchaseTag = tag("RestoreFailed"),
                NoInternetTag = tag("NoInternet"),
                PrivacyUrlTag = tag("PrivacyUrl"),
                ShareTitleTag = tag("ShareTitle"),
                ShareTextTag = tag("ShareText"),
                ShareUrlTag = tag("ShareUrl")
            });
            // A second GDPRRequest, separate from the launch one, is added here; the settings
            // window's ChangeConsent event calls its Request.
            scene.Connect(settingWindow, "ChangeConsent", scene.Add(typeof(GDPRRequest)), "Request");

            var languages = window("LanguagesWindow");
            // The names follow LanguageId order, so button i carries the name for id i, from
            // English at 0 to Türkçe at 7.
            var names = new[] { "English", "Русский", "Español", "Deutsch", "Italiano", "Français", "Português", "Türkçe" };
            var languageButtons = new object[names.Length];
            for (var i = 0; i < names.Length; i++)
            {
                var button = SceneBuilder.Button("Language" + i, languages);
                // GetComponentInChildren returns the first Text found on the button or its
                // children, which is the label the button was made with.
                button.GetComponentInChildren<Text>().text = names[i];
                languageButtons[i] = scene.Link(button);
            }
            scene.Add(typeof(LanguagesWindow), new
            {
                Window = link(languages),
                CloseButtonContainer = linkObject(SceneBuilder.Button("LanguagesCloseButton", languages)),
                HeaderContainer = linkObject(scene.Text("LanguagesHeader", languages)),
                LanguagesContainer = languageButtons,
                HeaderTag = tag("Language"),
                NoInternetTag = tag("NoInternet"),
                DeleteLanguageQuestionTag = tag("DeleteLanguageQuestion"),
                ErrorDownloadTag = tag("LanguageDownloadError"),
                NotEnoughDiskSpaceTag = tag("NotEnoughDiskSpace")
            });

            var credits = window("CreditsWindow");
            var author = SceneBuilder.Object("CreditsAuthor", credits, true, typeof(Image));
            // The credits text is made inside the author image and localized by the tag
            // CreditsAuthors.
            scene.Text("Text", author.transform, "CreditsAuthors");
            scene.Add(typeof(CreditsWindow), new
            {
                Window = link(credits),
                HeaderContainer = linkObject(scene.Text("CreditsHeader", credits)),
                AutorContainer = linkObject(author),
                CloseButtonContainer = linkObject(SceneBuilder.Button("CreditsCloseButton", credits)),
                HeaderTag = tag("Credits"),
                AutorInfoTag = tag("CreditsArt")
            });

            var rate = window("RateWindow");
            var rateStars = SceneBuilder.Object("Stars", rate, true, typeof(RectTransform));
            // Five stars named Star1 to Star5, each with an EventTrigger so it can receive pointer
            // events.
            for (var i = 1; i <= 5; i++)
            {
                SceneBuilder.Object("Star" + i, rateStars.transform, true, typeof(Image), typeof(UnityEngine.EventSystems.EventTrigger));
            }
            // The fixed texts and UseDebugMode carry the same names as the text and debug
            // parameters of INativeWrapper.InitRateWindow.
            scene.Add(typeof(RateRequestWindow), new
            {
                Window = link(rate),
                UseDebugMode = false,
                Title = "Rate",
                RateButtonTitle = "Rate",
                PostponeButtonTitle = "Later",
                RejectButtonTittle = "No",
                HeaderContainer = linkObject(scene.Text("RateHeader", rate)),
                QuestionContainer = linkObject(scene.Text("RateQuestion", rate)),
                StarsContainer = linkObject(rateStars),
                RateButtonContainer = linkObject(scene.Button("RateSendButton", rate, "Rate")),
                LaterButtonContainer = linkObject(scene.Button("RateLaterButton", rate, "Cancel")),
                HeaderTag = tag("Rate"),
                QuestionTag = tag("RateQuestion"),
                EmailRequestQuestionTag = tag("RateEmailQuestion"),
                EmailSubjectTag = tag("EmailSubject"),
                EmailBodyTag = tag("EmailBody")
            });

            var otherGames = window("OtherGamesWindow");
            var gamesLeft = SceneBuilder.Button("OtherGamesLeftButton", otherGames);
            var gamesRight = SceneBuilder.Button("OtherGamesRightButton", otherGames);
            var gameCards = SceneBuilder.Object("OtherGamesCards", otherGames, true, typeof(RectTransform));
            // The carousel sits inside OtherGamesCards, which is linked as CardsContainer, while
            // the game card and the empty card are made inside the carousel as templates.
            var gameCardList = SceneBuilder.Carousel("OtherGamesScroll", gameCards.transform, gamesLeft, gamesRight);
            var gameCard = SceneBuilder.Object("GameCard", gameCardList, false, typeof(Image), typeof(Button));
            SceneBuilder.Object("Title", gameCard.transform, true, typeof(Text));
            SceneBuilder.Object("Icon", gameCard.transform, true, typeof(RawImage));
            SceneBuilder.Object("Status", gameCard.transform, true, typeof(Image));
            SceneBuilder.Object("Progress", gameCard.transform, false, typeof(RectTransform));
            // Three cards are viewed at a time; the status icons are blank sprites in the order
            // Free, New, Sale, Soon.
            scene.Add(typeof(AnotherGamesWindow), new
            {
                Window = link(otherGames),
                CardsViewCount = 3,
                LoadingProgress = linkObject(SceneBuilder.Object("OtherGamesProgress", otherGames, false, typeof(RectTransform))),
                EmptyIcon = scene.Link(GameAssets.BlankTexture("EmptyIcon")),
                DefaultStatusIcons = Array.ConvertAll(new[] { "Free", "New", "Sale", "Soon" }, status => scene.Link(GameAssets.BlankSprite(status))),
                CloseButtonContainer = linkObject(SceneBuilder.Button("OtherGamesCloseButton", otherGames)),
                LeftScrollContainer = linkObject(gamesLeft),
                RightScrollContainer = linkObject(gamesRight),
                CardsContainer = linkObject(gameCards),
                GameCardPrefab = linkObject(gameCard),
                EmptyCardPrefab = linkObject(SceneBuilder.Object("EmptyGameCard", gameCardList, false, typeof(RectTransform))),
                HeaderContainer = linkObject(scene.Text("OtherGamesHeader", otherGames)),
                QuestionContainer = linkObject(scene.Text("OtherGamesQuestion", otherGames)),
                NoInternetTag = tag("NoInternet"),
                NotEnoughDiskSpaceTag = tag("NotEnoughDiskSpace"),
                HeaderTag = tag("OtherGames")
            });

            var share = window("ShareInviteWindow");
            scene.Add(typeof(ShareInviteWindow), new
            {
                Window = link(share),
                InfoTextContainer = linkObject(scene.Text("ShareInviteText", share)),
                CloseButtonContainer = linkObject(SceneBuilder.Button("ShareInviteCloseButton", share)),
                ShareButtonContainer = linkObject(scene.Button("ShareInviteButton", share, "Share")),
                ShareTitleTag = tag("ShareTitle"),
                ShareTextTag = tag("ShareText"),
                ShareUrlTag = tag("ShareUrl"),
                ShareInviteTag = tag("ShareInvite")
            });

            var gdpr = window("GDPRWindow");
            scene.Add(typeof(GDPRRequestWindow), new
            {
                Window = link(gdpr),
                GDPRInfoContainer = linkObject(scene.Text("GDPRInfo", gdpr)),
                PrivacyPolicyContainer = linkObject(scene.Button("GDPRPrivacyButton", gdpr, "PrivacyPolicy")),
                AgreeContainer = linkObject(SceneBuilder.Button("GDPRAgreeButton", gdpr)),
                DontAgreeContainer = linkObject(scene.Button("GDPRDontAgreeButton", gdpr, "No")),
                UnderstandContainer = linkObject(scene.Text("GDPRUnderstand", gdpr)),
                GDPRInfoTag = tag("GDPRInfo"),
                AgreeTag = tag("Agree"),
                UnderstandTag = tag("GDPRUnderstand"),
                PrivacyUrlTag = tag("PrivacyUrl")
            });

            var gdprResult = window("GDPRResultWindow");
            scene.Add(typeof(GDPRResultWindow), new
            {
                Window = link(gdprResult),
                CloseWindowContainer = linkObject(SceneBuilder.Button("GDPRResultCloseButton", gdprResult)),
                ResultInfoContainer = linkObject(scene.Text("GDPRResultText", gdprResult)),
                CloseWindowTag = tag("Ok"),
                AgreeResultTag = tag("GDPRAgreeResult"),
                DontAgreeResultTag = tag("GDPRDontAgreeResult")
            });

            var parental = window("ParentalWindow");
            var digits = SceneBuilder.Object("Digits", parental, true, typeof(RectTransform));
            // Ten digit buttons, Digit0 to Digit9, made as children of Digits, which the window
            // gets as DigitsContainer.
            for (var i = 0; i < 10; i++)
            {
                SceneBuilder.Button("Digit" + i, digits.transform);
            }
            scene.Add(typeof(ParentalControlWindow), new
            {
                Window = link(parental),
                DigitsContainer = linkObject(digits),
                QuestionTextContainer = linkObject(scene.Text("ParentalQuestion", parental)),
                CloseButtonContainer = linkObject(SceneBuilder.Button("ParentalCloseButton", parental)),
                QuestionTag = tag("ParentalQuestion"),
                DigitsTag = tag("ParentalDigits")
            });

            var alert = window("AlertWindow");
            scene.Add(typeof(AlertMessageWindow), new
            {
                Window = link(alert),
                InfoTextContainer = linkObject(scene.Text("AlertText", alert)),
                CloseButtonContainer = linkObject(SceneBuilder.Button("AlertCloseButton", alert)),
                OkButtonContainer = linkObject(scene.Button("AlertOkButton", alert, "Ok"))
            });

            var dialog = window("DialogWindow");
            scene.Add(typeof(MessageDialogWindow), new
            {
                Window = link(dialog),
                QuestionTextContainer = linkObject(scene.Text("DialogText", dialog)),
                YesButtonContainer = linkObject(scene.Button("DialogYesButton", dialog, "Yes")),
                NoButtonContainer = linkObject(scene.Button("DialogNoButton", dialog, "No")),
                CloseButtonContainer = linkObject(SceneBuilder.Button("DialogCloseButton", dialog)),
                DontAskToggleContainer = linkObject(SceneBuilder.Toggle("DialogDontAskToggle", dialog)),
                DontAskTag = tag("DontAskAgain"),
                DontShowTag = tag("DontShowAgain")
            });

            // The complete window gets its image, two buttons and a ParticleSystem effect as
            // linked objects.
            var complete = window("CompleteWindow");
            scene.Add(typeof(CompleteWindow), new
            {
                Window = link(complete),
                LevelImage = linkObject(SceneBuilder.Object("CompleteLevelImage", complete, true, typeof(Image))),
                ContinueButton = linkObject(SceneBuilder.Button("CompleteContinueButton", complete)),
                ReturnButton = linkObject(SceneBuilder.Button("CompleteReturnButton", complete)),
                CompleteEffect = linkObject(SceneBuilder.Object("CompleteEffect", complete, true, typeof(ParticleSystem)))
            });

            var shop = window("ShopWindow");
            var adButton = SceneBuilder.Button("ShopAdButton", shop);
            var buyButton = SceneBuilder.Button("ShopBuyButton", shop);
            // PriceTextContainer is the buy button's own Text child, and AdAvailable and AdLoading
            // are texts made inside the ad button.
            scene.Add(typeof(ShopWindow), new
            {
                Window = link(shop),
                CloseButtonContainer = linkObject(SceneBuilder.Button("ShopCloseButton", shop)),
                AdButtonContainer = linkObject(adButton),
                BuyProductButtonContainer = linkObject(buyButton),
                PriceTextContainer = link(buyButton.transform.Find("Text")),
                HeaderTextContainer = linkObject(scene.Text("ShopHeader", shop)),
                InfoPart01TextContainer = linkObject(scene.Text("ShopInfo1", shop)),
                InfoPart02TextContainer = linkObject(scene.Text("ShopInfo2", shop)),
                CarsCountInfoContainer = linkObject(scene.Text("ShopCarsCount", shop)),
                CarsTextContainer = linkObject(scene.Text("ShopCarsText", shop)),
                AdAvailableContainer = linkObject(scene.Text("AdAvailable", adButton.transform, "WatchAd")),
                AdLoadingContainer = linkObject(scene.Text("AdLoading", adButton.transform, "Loading")),
                NoInternetTag = tag("NoInternet"),
                AdsFailedTag = tag("AdsFailed"),
                PurchaseFailedTag = tag("PurchaseFailed"),
                InfoPart01Tag = tag("ShopInfo1"),
                InfoPart02Tag = tag("ShopInfo2"),
                HeaderTag = tag("Shop"),
                CarsTextTag = tag("ShopCars"),
                CarsModifyTag = tag("ShopCarsEnding"),
                BuyTag = tag("Buy")
            });
        }

        /// <summary>
        /// The level cards' builders, one a level scene, with blank previews. The level scenes are not written here:
        /// each is registered as an empty scene that logs its load.
        /// </summary>
        public static ObjectBuilderSet Builders()
        {
            var set = ScriptableObject.CreateInstance<ObjectBuilderSet>();
            set.name = "Levels";
            // One builder per entry of Levels, in the same order, named after its level with a
            // blank preview sprite.
            set.ObjectBuilders = Array.ConvertAll(Levels, level =>
            {
                var builder = ScriptableObject.CreateInstance<ObjectBuilder>();
                builder.name = level;
                builder.Preview = GameAssets.BlankSprite(level);
                // FromJsonOverwrite sets only the fields named in the JSON, so for Crane the
                // builder's Level gets _sceneId Crane and its other fields keep their values. The
                // level names hold no quotes, so plain string joining yields valid JSON.
                JsonUtility.FromJsonOverwrite("{\"Level\":{\"_sceneId\":\"" + level + "\"}}", builder);
                SceneManager.RegisterScene(level, () => Debug.Log("[Scene] " + level + " loaded (the level's scene is not written here)"));
                return builder;
            });
            return set;
        }

        /// <summary>The products registered with the store: the unlock of every level.</summary>
        public static ProductsPlatformInfo Products()
        {
            var products = ScriptableObject.CreateInstance<ProductsPlatformInfo>();
            products.name = "Products";
            products.Products = new List<ProductsPlatformInfo.ProductPlatformInfo>
            {
                new ProductsPlatformInfo.ProductPlatformInfo { ProductName = UnlockProduct, PlatformNames = new[] { "local.evrofen.unlock_all", "local.evrofen.unlock_all" }, PurchaseType = UnityEngine.Purchasing.ProductType.NonConsumable }
            };
            return products;
        }

        public static DiagramStorage NewDiagram(string name)
        {
            // A new GUID as id gives each call a distinct id, and so a distinct file in ToAsset;
            // SceneName ties the diagram to this first scene.
            return new DiagramStorage { Id = Guid.NewGuid().ToString(), Name = name, SceneName = DiagramName };
        }

        public static DiagramController Load(params DiagramStorage[] diagrams)
        {
            // Passes an empty link array, so the controller gets only the diagrams.
            return Load(new DiagramController.ObjectLinkData[0], diagrams);
        }

        /// <summary>
        /// Creates the scene root and its DiagramController with these object links and scene diagrams; Awake builds them.
        /// </summary>
        public static DiagramController Load(IEnumerable<DiagramController.ObjectLinkData> links, params DiagramStorage[] diagrams)
        {
            var root = new GameObject("DiagramController");
            // The root stays inactive while the controller is added and filled, so its Awake runs
            // only at SetActive(true), after the links and diagrams are in place.
            root.SetActive(false);
            var controller = root.AddComponent<DiagramController>();
            // List.AddRange throws on a null links argument.
            controller.ObjectLinks.AddRange(links);
            foreach (var diagram in diagrams)
            {
                // Each diagram goes through ToAsset, so it is written to disk and read back before
                // the controller gets it.
                controller.SceneDiagrams.Add(new DiagramController.SceneDiagramData(diagram.Id, diagram.Name, ToAsset(diagram)));
            }
            root.SetActive(true);
            return controller;
        }

        /// <summary>Saves the diagram as the editor does and reads the file back as the scene's TextAsset.</summary>
        public static TextAsset ToAsset(DiagramStorage diagram)
        {
            var folder = Path.Combine(Application.temporaryCachePath, "Diagrams");
            // The file is named by the diagram's id, so two diagrams with the same id are written
            // to the same path.
            var fileName = diagram.Id + ".bytes";
            Serialization.Serialize(diagram, folder, fileName);
            // The asset takes the diagram's name, which may differ from the file name built from
            // its id.
            return new TextAsset(File.ReadAllBytes(Path.Combine(folder, fileName))) { name = diagram.Name };
        }
    }
}
