/*
 * Loads the shipped setting assets and localization data and checks that every parameter the game
 * reads exists and holds the type it is read as. It also checks that the URLs point at the local
 * loopback address and that each language has a resource for every tag. The culture is switched to
 * invariant for the whole test and restored in finally, so number handling does not depend on the
 * machine's settings. Finally the localization is applied through GameLocalization in a running
 * scene, to check one text and one sprite.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evrofen.Localization;
using Player;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class GameDataTests
    {
        /// <summary>Reads a parameter as the code reads it: the unboxing cast throws when the data holds another type.</summary>
        private static T Read<T>(Setting setting, string name)
        {
            // Checking the name first means a missing parameter fails as a clear assert before its
            // value is read.
            Assert.Contains(setting.Parameters, p => p.Name == name);
            return setting.GetParamterValue<T>(name);
        }

        private static void ReadAll<T>(Setting setting, params string[] names)
        {
            foreach (var name in names)
            {
                Read<T>(setting, name);
            }
        }

        [Fact]
        public void ShippedData_HoldsEveryParameterAndTextTheGameReads()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Each setting is loaded by asset name into a dictionary keyed by that name, and
                // every one is initialized before any value is read.
                var settings = new[] { "GameLocalSetting", "GameGlobalSetting", "GameplaySetting", "GUIAnimationSetting", "ExternalResourcesSetting", "ABTestSetting" }
                    .ToDictionary(name => name, name => GameAssets.LoadSetting(name));
                foreach (var setting in settings.Values)
                {
                    setting.Initialization();
                }

                var local = settings["GameLocalSetting"];
                ReadAll<int>(local, "DownloadingTimeout", "CheckInternetTimeout", "CountryDetectTimeout");
                ReadAll<float>(local, "InternetCheckingPeriod", "GUIScaleCoefficient", "AspectForApplyCoefficient", "RewardBlockTime", "ShopCloseDelay");
                ReadAll<string>(local, "AdsAndroidAppKey", "OneSignalKey", "YandexApiKey", "AppleAppId", "GoogleAppId", "ConnectEmail");
                // The shipped data must keep encryption turned off.
                Assert.False(Read<bool>(local, "UseEncryption"));
                foreach (var url in new[] { "CheckingConnectionUrl", "CheckingConnectionUrl2", "CountryDetectUrl", "AnotherGamesCatalog", "AnotherGamesImages" })
                {
                    Assert.StartsWith("http://127.0.0.1:", Read<string>(local, url));
                }

                var global = settings["GameGlobalSetting"];
                ReadAll<int>(global, "PromoNeedLevelPlay", "PromoLaunchPeriod", "OTGVersion");
                ReadAll<float>(global, "PromoNeedPlayTime");
                ReadAll<bool>(global, "RateUseIOSNative");
                Assert.NotEmpty(Read<string>(global, "Languages"));

                ReadAll<float>(settings["GameplaySetting"], "PartReturnPlaceTime", "PartMoveOutScreenSpeed", "RootRotateXSpeed", "RootRotateYSpeed",
                    "RootRotateYMinAngle", "RootRotateYMaxAngle", "BlockReplaceBoard", "SuccessPlaceDistance", "RootMotionTime", "CameraMotionTime",
                    "DelayAfterPlacePart", "WrongAlphaTarget", "WrongPulsationTime", "DelayBeforeBuildTutorial", "BuildTutorialDuration");
                ReadAll<bool>(settings["GameplaySetting"], "SkipBuild", "SkipIntro");
                // Besides having the right type, PartReturnPlaceTime must hold exactly 0.5.
                Assert.Equal(0.5f, Read<float>(settings["GameplaySetting"], "PartReturnPlaceTime"));

                ReadAll<float>(settings["GUIAnimationSetting"], "ButtonScalingPower", "ButtonScalingTime", "ButtonPulsationPower", "ButtonPulsationTime");

                var external = settings["ExternalResourcesSetting"];
                // AssetBundleUrl is a format string; filled with "Android" and "en", it must give
                // the local URL shown.
                Assert.Equal("http://127.0.0.1:8765/AssetBundles/Android/en", string.Format(Read<string>(external, "AssetBundleUrl"), "Android", "en"));
                // The IAP catalog setting names a resource id, whose URL is the parameter of that name.
                Assert.StartsWith("http://127.0.0.1:", Read<string>(external, Read<string>(external, "IAPCatalog")));

                var abTest = settings["ABTestSetting"];
                ReadAll<string>(abTest, "ABTestVariants", "ABTestConfig");
                ReadAll<int>(abTest, "AcceptedVariant");

                // One language per LanguageId, each with every tag, applied through the game's localization in a running scene.
                using (var host = new DiagramHost())
                {
                    host.Run();
                    var localization = GameAssets.LoadLocalization();
                    // The eight language names must appear in exactly this order.
                    Assert.Equal(new[] { "English", "Russian", "Spanish", "German", "Italian", "French", "Portuguese", "Turkish" },
                        localization.Languages.Select(l => l.Name));
                    foreach (var language in localization.Languages)
                    {
                        // Each language lists its resources in the same order as the
                        // localization's tags.
                        Assert.Equal(localization.Tags.Select(t => t.Name), language.Resources.Select(r => r.Tag));
                    }
                    GameLocalization.Instance.SetLocalizationTags(localization.Tags);
                    // Languages[1] is Russian. Its Play resource is a text paired with its Font,
                    // compared by the text, and its Logo resource must be a Sprite.
                    GameLocalization.Instance.SetLanguage(localization.Languages[1]);
                    Assert.Equal("Играть", ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag("Play")).Key);
                    Assert.NotNull(GameLocalization.Instance.GetResourceByTag("Logo") as Sprite);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
