/*
 * Runs the external resource and localization services against a local TestServer whose routes
 * serve text, PNG bytes, bundle JSON and manifest text. Setting helpers point each resource id or
 * bundle folder at the server's URL, and StartElement prepares the services. FramesUntil then
 * steps frames until the downloads, cache hits or events arrive. Clearing the server's routes
 * turns later requests into failures, which is how the cache fallback is reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorvoRix;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// Manifest text for a bundle: string.Format puts the given hash at {0}, and each bundle
        /// route gets a ".manifest" route built from it.
        /// </summary>
        private const string Manifest = "ManifestFileVersion: 0\nCRC: 1\nHashes:\n  AssetFileHash:\n    serializedVersion: 2\n    Hash: {0}\n";

        /// <summary>
        /// Arguments come in id/path pairs, and each pair adds one string parameter whose default
        /// is the server URL plus the path. For ("info", "info.txt", "pic", "pic.png") the loop
        /// runs at i = 0 and 2, adding info = Url + "info.txt" and pic = Url + "pic.png".
        /// </summary>
        private static Setting Resources(TestServer server, params string[] idAndPath)
        {
            var setting = ServiceFixture.Setting("ExternalResourcesSetting");
            var parameters = setting.Parameters.ToList();
            for (int i = 0; i < idAndPath.Length; i += 2)
            {
                parameters.Add(new Setting.ParameterData { Name = idAndPath[i], ParameterType = Setting.ParameterTypeEnum.String, DefaultValue = server.Url + idAndPath[i + 1] });
            }
            setting.Parameters = parameters.ToArray();
            return setting;
        }

        private static ExternalResourcesInfo.ExternalResourceInfo Resource(string id, ExternalResourceManager.ResourceEnumType type, bool onStart)
        {
            return new ExternalResourcesInfo.ExternalResourceInfo { Id = id, ResourceType = type, LoadOnStart = onStart };
        }

        /// <summary>
        /// Only info, pic and levels are LoadOnStart, so the loaded ids must be exactly those three
        /// and "later" stays unloaded. Progress values must never fall and must end at 1, with one
        /// Start message and one Stop message.
        /// </summary>
        [Fact]
        public void ExternalResources_LoadTheStartPackWithProgressAndServeTheCacheWhenADownloadFails()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                server.Text("info.txt", "text v1").Bytes("pic.png", new Texture2D(3, 2).EncodeToPNG())
                    .Text("levels", "{ \"assets\": { \"intro.txt\": \"first level\" } }").Text("levels.manifest", string.Format(Manifest, "0123456789abcdef0123456789abcdef"));
                var info = ScriptableObject.CreateInstance<ExternalResourcesInfo>();
                info.Resources = new[]
                {
                    Resource("info", ExternalResourceManager.ResourceEnumType.Text, true),
                    Resource("pic", ExternalResourceManager.ResourceEnumType.Texture, true),
                    Resource("levels", ExternalResourceManager.ResourceEnumType.AssetBundle, true),
                    Resource("later", ExternalResourceManager.ResourceEnumType.Text, false),
                };
                // later.txt has no route on the server, so "later" cannot download at any point in
                // this test.
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"), Resources(server, "info", "info.txt", "pic", "pic.png", "levels", "levels", "later", "later.txt"));
                var resources = host.Add("MelriRa.ExternalResources", new { Resources = host.Object(info) });
                host.Link(host.Add("StartElement"), "DoStart", resources, "Prepare");
                var loading = host.Add("MelriRa.LoadingExternalResourceMessage");
                host.Link(loading, "Start", host.Probe(1), "EmptyMessage");
                host.Link(loading, "Progress", host.Probe(2), "DataMessage");
                host.Link(loading, "Stop", host.Probe(3), "EmptyMessage");
                var send = host.Add("MelriRa.SendLoadingExternalResourceMessage");
                // Ids 100 and 101 let Fire drive the send element's Start and Stop inputs further
                // down.
                ServiceFixture.Trigger(host, 100, send, "Start");
                ServiceFixture.Trigger(host, 101, send, "Stop");
                var loaded = new Dictionary<string, object>();
                host.Run();
                // The subscription comes after Run, yet FramesUntil still sees every start-pack
                // ResourcesLoaded event arrive.
                GlobalEvent.Instance.Subscribe<ExternalResourceManager.ResourcesLoaded>(r => loaded.Add(r.Id, r.Data));

                Assert.True(ServiceFixture.FramesUntil(() => host.Count(3) == 1));
                Assert.Equal(new[] { "info", "levels", "pic" }, loaded.Keys.OrderBy(k => k));
                Assert.Equal("text v1", loaded["info"]);
                Assert.Equal(3, ((Texture2D)loaded["pic"]).width);
                Assert.Equal("first level", ((AssetBundle)loaded["levels"]).LoadAsset<TextAsset>("intro").text);
                var progress = host.Values(2).Cast<float>().ToArray();
                Assert.Equal(1, host.Count(1));
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.Equal(1f, progress.Last());

                // The server fails: the cached text and bundle are served, and the loading ends.
                var manager = ExternalResourceManager.Instance;
                // With every route gone, each request fails. Answers are sorted before comparing
                // because the callbacks may finish in any order. "text v1True" and "3True" come
                // from the cache with the cached flag set, the bundle comes from its cached copy,
                // and "later", never loaded, yields null, written as "nothing".
                server.Routes.Clear();
                var answers = new List<object>();
                manager.GetText("info", (text, cached) => answers.Add(text + cached));
                manager.GetAssetBundle("levels", bundle => answers.Add(bundle.LoadAsset<TextAsset>("intro").text));
                manager.GetTextureByUrl(server.Url + "pic.png", (texture, cached) => answers.Add(texture.width + "" + cached));
                manager.GetText("later", (text, cached) => answers.Add(text ?? "nothing"));
                ServiceFixture.FramesUntil(() => answers.Count == 4 && host.Count(3) == 4);
                // Errors from the failed downloads are discarded before the answers are checked.
                host.Errors.Clear();
                Assert.Equal(new object[] { "3True", "first level", "nothing", "text v1True" }, answers.OrderBy(a => a.ToString()));
                Assert.Equal(new[] { 4, 4 }, new[] { host.Count(1), host.Count(3) });

                // An unchanged text leaves the cached file alone; a changed one replaces it.
                var cachedInfo = Path.Combine(MelriRa.Utils.Path.Cache, "info.text");
                var old = new DateTime(2001, 1, 1);
                File.SetLastWriteTime(cachedInfo, old);
                server.Text("info.txt", "text v1");
                manager.GetText("info", (text, cached) => answers.Add(text));
                Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 5));
                Assert.Equal(old, File.GetLastWriteTime(cachedInfo));
                server.Text("info.txt", "text v2");
                manager.GetText("info", (text, cached) => answers.Add(text));
                Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 6));
                Assert.Equal("text v2", File.ReadAllText(cachedInfo));

                // Other loaders report through the same messages.
                ServiceFixture.Fire(100);
                ServiceFixture.Fire(101);
                // Start and Stop each go from 4 to 7, so messages from other loaders reach the
                // same probes.
                Assert.Equal(new[] { 7, 7 }, new[] { host.Count(1), host.Count(3) });

                // A cleared texture is downloaded again, also when its name holds a dash.
                var dashed = server.Url + "new-pic.png";
                server.Bytes("new-pic.png", new Texture2D(4, 2).EncodeToPNG());
                manager.GetTextureByUrl(dashed, (texture, cached) => answers.Add(texture.width + "" + cached));
                Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 7));
                server.Bytes("new-pic.png", new Texture2D(5, 2).EncodeToPNG());
                manager.ClearRawTextureCache(dashed);
                manager.GetTextureByUrl(dashed, (texture, cached) => answers.Add(texture.width + "" + cached));
                Assert.True(ServiceFixture.FramesUntil(() => answers.Count == 8));
                Assert.Equal(new object[] { "4False", "5False" }, answers.Skip(6));
            }
        }

        /// <summary>
        /// The route served shows AssetBundleUrl "AssetBundles/{0}/{1}" filled with Android and the
        /// language's Url: language 8 maps to AssetBundles/Android/chinese, while 9's "greek" has
        /// no route and fails. The states string takes entries from the ninth on and writes D for
        /// default, C for cached, S for soon.
        /// </summary>
        [Fact]
        public void GamesLocalization_DownloadsALanguageBundleCachesAndDeletesItAndFallsBackWhenADownloadFails()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                ServiceFixture.FreshApp();
                var chinese = "{\"objects\":{\"Chinese\":{\"type\":\"Evrofen.Localization.LocalizationData\",\"data\":"
                    + "{\"Tags\":[{\"Name\":\"Play\",\"ResourceType\":0}],\"Languages\":[{\"Name\":\"Chinese\",\"Resources\":[{\"Tag\":\"Play\",\"StringData\":\"Kaishi\"}]}]}}}}";
                server.Text("AssetBundles/Android/chinese", chinese).Text("AssetBundles/Android/chinese.manifest", string.Format(Manifest, "00000000000000000000000000000abc"));
                var languages = "{\"ExternalLanguages\":[{\"Id\":8,\"Url\":\"chinese\"},{\"Id\":9,\"Url\":\"greek\"}]}";
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"), ServiceFixture.Setting("GameGlobalSetting", "Languages", languages),
                    ServiceFixture.Setting("ExternalResourcesSetting", "AssetBundleUrl", server.Url + "AssetBundles/{0}/{1}"));
                var start = host.Add("StartElement");
                var info = ScriptableObject.CreateInstance<ExternalResourcesInfo>();
                info.Resources = new ExternalResourcesInfo.ExternalResourceInfo[0];
                var resources = host.Add("MelriRa.ExternalResources", new { Resources = host.Object(info) });
                var localization = host.Add("MelriRa.GamesLocalization", new
                {
                    DefaultLocalization = host.Object(Player.GameAssets.LoadLocalization()),
                    AutoDetectLanguage = false,
                    LocalizationRules = Enumerable.Range(0, 11).Select(i => new { LocalizationId = i, Languages = new int[0] }).ToArray()
                });
                host.Link(start, "DoStart", resources, "Prepare", 0);
                host.Link(start, "DoStart", localization, "Prepare", 1);
                host.Run();
                // Reads the resource for tag Play as a string and font pair and keeps the string:
                // "Play" from the default localization, "Kaishi" from language 8's bundle.
                Func<string> play = () => ((KeyValuePair<string, Font>)Evrofen.Localization.GameLocalization.Instance.GetResourceByTag("Play")).Key;
                Func<string> states = () =>
                {
                    var text = "";
                    GlobalEvent.BaseEvent<MelriRa.GamesLocalization.GetLanguagesState>.Call(new MelriRa.GamesLocalization.GetLanguagesState(list =>
                        text = string.Join(",", list.Skip(8).Select(l => (l.IsDefault ? "D" : "") + (l.IsChached ? "C" : "") + (l.IsSoon ? "S" : "")))));
                    return text;
                };
                Assert.Equal("Play", play());
                // Before any download, the first two listed entries carry no flag and the third is
                // marked soon.
                Assert.Equal(",,S", states());
                var failed = new List<int>();
                GlobalEvent.Instance.Subscribe<MelriRa.GamesLocalization.ErrorDownloadLanguage>(e => failed.Add(e.LanguageId));

                // Setting language 8 must download and apply its bundle, after which its entry
                // carries C for the cached copy.
                GlobalEvent.BaseEvent<MelriRa.GamesLocalization.SetLanguage>.Call(new MelriRa.GamesLocalization.SetLanguage(8));
                Assert.True(ServiceFixture.FramesUntil(() => play() == "Kaishi"));
                Assert.Equal("C,,S", states());

                // A language that does not download: the built-in first language is applied.
                GlobalEvent.BaseEvent<MelriRa.GamesLocalization.SetLanguage>.Call(new MelriRa.GamesLocalization.SetLanguage(9));
                ServiceFixture.FramesUntil(() => failed.Count == 1);
                host.Errors.Clear();
                Assert.Equal(new[] { 9 }, failed);
                Assert.Equal("Play", play());

                // Deleting language 8 removes its cached copy, so its entry loses C again.
                GlobalEvent.BaseEvent<MelriRa.GamesLocalization.DeleteLanguage>.Call(new MelriRa.GamesLocalization.DeleteLanguage(8));
                Assert.Equal(",,S", states());
            }
        }
    }
}
