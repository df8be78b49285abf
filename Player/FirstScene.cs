using System;
using System.Collections.Generic;
using System.IO;
using DorvoRix;
using Evrofen;
using Evrofen.Localization;
using MelriRa;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The game's first scene as the Unity scene would hold it: a root object with the DiagramController, whose scene
    /// diagram is saved with Evrofen.Serialization and handed over as a TextAsset, and the objects it links: the
    /// launch (settings, language, country, analytics, push, ads, the launch message), the loading screen and the
    /// main screen with their widgets, the audio and the level controller.
    /// </summary>
    public static class FirstScene
    {
        public const string DiagramName = "Launch";

        public static readonly string[] SettingAssets = { "GameLocalSetting", "GameGlobalSetting", "GameplaySetting", "GUIAnimationSetting", "ExternalResourcesSetting", "ABTestSetting" };

        public static DiagramController Load()
        {
            var scene = new SceneBuilder(DiagramName);
            var canvas = SceneBuilder.Canvas();

            var settings = Array.ConvertAll(SettingAssets, name => scene.Link(GameAssets.LoadSetting(name)));
            var localization = scene.Link(GameAssets.LoadLocalization());
            var rules = new object[8];
            var systemLanguages = new[] { SystemLanguage.English, SystemLanguage.Russian, SystemLanguage.Spanish, SystemLanguage.German, SystemLanguage.Italian, SystemLanguage.French, SystemLanguage.Portuguese, SystemLanguage.Turkish };
            for (var i = 0; i < rules.Length; i++)
            {
                rules[i] = new { LocalizationId = i, Languages = new[] { (int)systemLanguages[i] } };
            }

            var loadingWindow = SceneBuilder.Window("LoadingScreen", canvas);
            var progress = SceneBuilder.Object("Progress", loadingWindow.transform, true, typeof(RectTransform));
            var loading = scene.Add(typeof(LoadingScreen), new
            {
                Window = scene.Link(loadingWindow),
                ProgressContainer = scene.Link(progress),
                ProgressBar = scene.Link(SceneBuilder.Object("ProgressBar", progress.transform, true, typeof(Image))),
                ProgressText = scene.Link(SceneBuilder.Object("ProgressText", progress.transform, true, typeof(Text)))
            });

            scene.LocalizedText(SceneBuilder.Object("LoadingText", loadingWindow.transform, true, typeof(Text)), "Loading");

            var mainWindow = SceneBuilder.Window("MainScreen", canvas);
            var buttons = new Dictionary<string, GameObject>();
            foreach (var name in new[] { "Settings", "Play", "OtherGames", "Shop" })
            {
                buttons[name] = SceneBuilder.Button(name + "Button", mainWindow.transform);
                scene.LocalizedText(buttons[name].transform.Find("Text").gameObject, name);
            }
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

            scene.Add(typeof(CommonController));
            scene.Add(typeof(AndroidGuidline));
            scene.Add(typeof(PermissionRequest), new { RequiredPermission = new[] { (int)PermissionRequest.AndroidPermission.WRITE_EXTERNAL_STORAGE } });
            var audio = scene.Add(typeof(AudioController), new { MusicVolumeParam = "MusicVolume", SoundVolumeParam = "SoundVolume", Mixer = scene.Link(new AudioMixer { name = "Mixer" }) });

            var start = scene.Add(typeof(StartEnumerator));
            var settingDb = scene.Add(typeof(SettingDB), new { Settings = settings });
            var language = scene.Add(typeof(MelriRa.GamesLocalization), new { DefaultLocalization = localization, AutoDetectLanguage = true, LocalizationRules = rules });
            var country = scene.Add(typeof(CountryDetector));
            var analytics = scene.Add(typeof(GamesAnalytics));
            var push = scene.Add(typeof(GamesPushNotification));
            var ads = scene.Add(typeof(GamesAds), new { WaitLoadingTimeout = 5f, AdsType = new { _mask = -1 } });
            var launch = scene.Add(typeof(GameAppLaunchMessage));

            scene.Connect(start, "DoStart", settingDb, "Load");
            scene.Connect(settingDb, "Loaded", audio, "Prepare", 0);
            scene.Connect(settingDb, "Loaded", language, "Prepare", 1);
            scene.Connect(settingDb, "Loaded", country, "Detect", 2);
            scene.Connect(country, "Complete", push, "PreInitialize", 0);
            scene.Connect(country, "Complete", analytics, "Prepare", 1);
            scene.Connect(analytics, "Complete", push, "PostInitialize");
            scene.Connect(push, "Complete", ads, "Prepare");
            scene.Connect(ads, "Complete", launch, "Send");

            return scene.Load();
        }

        public static DiagramStorage NewDiagram(string name)
        {
            return new DiagramStorage { Id = Guid.NewGuid().ToString(), Name = name, SceneName = DiagramName };
        }

        public static DiagramController Load(params DiagramStorage[] diagrams)
        {
            return Load(new DiagramController.ObjectLinkData[0], diagrams);
        }

        /// <summary>
        /// Creates the scene root and its DiagramController with these object links and scene diagrams; Awake builds them.
        /// </summary>
        public static DiagramController Load(IEnumerable<DiagramController.ObjectLinkData> links, params DiagramStorage[] diagrams)
        {
            var root = new GameObject("DiagramController");
            root.SetActive(false);
            var controller = root.AddComponent<DiagramController>();
            controller.ObjectLinks.AddRange(links);
            foreach (var diagram in diagrams)
            {
                controller.SceneDiagrams.Add(new DiagramController.SceneDiagramData(diagram.Id, diagram.Name, ToAsset(diagram)));
            }
            root.SetActive(true);
            return controller;
        }

        /// <summary>Saves the diagram as the editor does and reads the file back as the scene's TextAsset.</summary>
        public static TextAsset ToAsset(DiagramStorage diagram)
        {
            var folder = Path.Combine(Application.temporaryCachePath, "Diagrams");
            var fileName = diagram.Id + ".bytes";
            Serialization.Serialize(diagram, folder, fileName);
            return new TextAsset(File.ReadAllBytes(Path.Combine(folder, fileName))) { name = diagram.Name };
        }
    }
}
