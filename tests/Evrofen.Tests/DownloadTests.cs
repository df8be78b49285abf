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
        private const string Manifest = "ManifestFileVersion: 0\nCRC: 1\nHashes:\n  AssetFileHash:\n    serializedVersion: 2\n    Hash: {0}\n";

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

        [Fact]
        public void ExternalResources_LoadTheStartPackWithProgressAndServeTheCacheWhenADownloadFails()
        {
            ServiceFixture.FreshApp();
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                server.Text("info.txt", "text v1").Bytes("pic.png", new Texture2D(3, 2).EncodeToPNG())
                    .Text("levels", "{ \"assets\": { \"intro.txt\": \"first level\" } }").Text("levels.manifest", string.Format(Manifest, "0123456789abcdef0123456789abcdef"));
                server.InHalves.Add("info.txt");
                var info = ScriptableObject.CreateInstance<ExternalResourcesInfo>();
                info.Resources = new[]
                {
                    Resource("info", ExternalResourceManager.ResourceEnumType.Text, true),
                    Resource("pic", ExternalResourceManager.ResourceEnumType.Texture, true),
                    Resource("levels", ExternalResourceManager.ResourceEnumType.AssetBundle, true),
                    Resource("later", ExternalResourceManager.ResourceEnumType.Text, false),
                };
                ServiceFixture.SettingDB(host, ServiceFixture.Setting("GameLocalSetting"), Resources(server, "info", "info.txt", "pic", "pic.png", "levels", "levels", "later", "later.txt"));
                var resources = host.Add("MelriRa.ExternalResources", new { Resources = host.Object(info) });
                host.Link(host.Add("StartElement"), "DoStart", resources, "Prepare");
                var loading = host.Add("MelriRa.LoadingExternalResourceMessage");
                host.Link(loading, "Start", host.Probe(1), "EmptyMessage");
                host.Link(loading, "Progress", host.Probe(2), "DataMessage");
                host.Link(loading, "Stop", host.Probe(3), "EmptyMessage");
                var loaded = new Dictionary<string, object>();
                host.Run();
                GlobalEvent.Instance.Subscribe<ExternalResourceManager.ResourcesLoaded>(r => loaded.Add(r.Id, r.Data));

                Assert.True(ServiceFixture.FramesUntil(() => host.Count(3) == 1));
                Assert.Equal(new[] { "info", "levels", "pic" }, loaded.Keys.OrderBy(k => k));
                Assert.Equal("text v1", loaded["info"]);
                Assert.Equal(3, ((Texture2D)loaded["pic"]).width);
                Assert.Equal("first level", ((AssetBundle)loaded["levels"]).LoadAsset<TextAsset>("intro").text);
                var progress = host.Values(2).Cast<float>().ToArray();
                Assert.Equal(1, host.Count(1));
                Assert.Contains(progress, p => p > 0f && p < 1f);
                Assert.All(progress, p => Assert.InRange(p, 0f, 1f));
                Assert.Equal(1f, progress.Last());

                // The server fails: the cached text and bundle are served, and the loading ends.
                var manager = ExternalResourceManager.Instance;
                server.Routes.Clear();
                var answers = new List<object>();
                manager.GetText("info", (text, cached) => answers.Add(text + cached));
                manager.GetAssetBundle("levels", bundle => answers.Add(bundle.LoadAsset<TextAsset>("intro").text));
                manager.GetTextureByUrl(server.Url + "pic.png", (texture, cached) => answers.Add(texture.width + "" + cached));
                manager.GetText("later", (text, cached) => answers.Add(text ?? "nothing"));
                ServiceFixture.FramesUntil(() => answers.Count == 4 && host.Count(3) == 4);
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
            }
        }
    }
}
