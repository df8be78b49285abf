/*
 * Tests single diagram elements on a DiagramHost. Elements are added by type name with their
 * settings and wired output to input, and the last argument of Link orders the links leaving one
 * output. Each diagram is run, and the test reads what numbered probes received. The cases cover
 * typed save and load, scene load modes, downloads from a local TestServer, analytics custom
 * events and ad results. Tests that expect errors check them and then clear host.Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrofen.Elements;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

namespace Evrofen.Tests
{
    public class SaveSceneWebElementTests
    {
        /// <summary>
        /// Adds a sender element that holds value. Trigger's DoStart reaches the sender at position
        /// order, and the sender's Output reaches target's input. Returns the sender's id so
        /// callers can link it further.
        /// </summary>
        private static string Send(DiagramHost host, string type, object value, string trigger, string target, string input, int order = -1)
        {
            var send = host.Add(type, new { Value = value });
            host.Link(trigger, "DoStart", send, "Input", order);
            host.Link(send, "Output", target, input);
            return send;
        }

        /// <summary>
        /// Start fires its links in order: it saves 42, 2.5 and "Kapa", then Load returns them to
        /// probe 1. The second element shares the definitions but has no outputs linked, so its
        /// Load adds nothing. Clear then wipes the values, and the last Load returns the defaults
        /// 0, 0f and null, which makes six values in all.
        /// </summary>
        [Fact]
        public void SaveLoad_SavedIntsFloatsAndStringsLoadBack()
        {
            using (var host = new DiagramHost())
            {
                var definitions = new[]
                {
                    new { Id = "Score", DataType = (int)CustomDataTypeEnum.Int },
                    new { Id = "Speed", DataType = (int)CustomDataTypeEnum.Float },
                    new { Id = "Hero", DataType = (int)CustomDataTypeEnum.String },
                };
                var saveLoad = host.Add("SaveLoadElement", new { DataDefinition = definitions });
                var unlinked = host.Add("SaveLoadElement", new { DataDefinition = definitions });
                var start = host.Add("StartElement");
                Send(host, "SendInt", 42, start, saveLoad, "SaveScore", 0);
                Send(host, "SendFloat", 2.5f, start, saveLoad, "SaveSpeed", 1);
                Send(host, "SendString", "Kapa", start, saveLoad, "SaveHero", 2);
                host.Link(start, "DoStart", saveLoad, "Load", 3);
                host.Link(start, "DoStart", unlinked, "Load", 4);
                host.Link(start, "DoStart", saveLoad, "Clear", 5);
                host.Link(start, "DoStart", saveLoad, "Load", 6);
                host.Link(saveLoad, "ReturnScore", host.Probe(1), "DataMessage");
                host.Link(saveLoad, "ReturnSpeed", host.Probe(1), "DataMessage");
                host.Link(saveLoad, "ReturnHero", host.Probe(1), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { 42, 2.5f, "Kapa", 0, 0f, null }, host.Values(1));
            }
        }

        [Fact]
        public void LoadScene_LoadsByNameSimpleAsyncAndAdditive()
        {
            using (var host = new DiagramHost())
            {
                var built = new List<string>();
                SceneManager.RegisterScene("Level", () => built.Add(new GameObject("level").name));
                SceneManager.RegisterScene("Overlay", () => built.Add(new GameObject("overlay").name));
                var additive = host.Add("LoadSceneElement", new { LoadType = (int)SceneLoadTypeEnum.Additive, Scene = new { _sceneId = "Overlay" } });
                var async = host.Add("LoadSceneElement", new { LoadType = (int)SceneLoadTypeEnum.Async, Scene = new { _sceneId = "Level" } });
                var simple = host.Add("LoadSceneElement", new { LoadType = (int)SceneLoadTypeEnum.Simple, Scene = new { _sceneId = "Level" } });
                var unknown = host.Add("LoadSceneElement", new { LoadType = (int)SceneLoadTypeEnum.Async, Scene = new { _sceneId = "Nowhere" } });
                // The loads wait for this 0.1 s delay, so the controller and survivor are marked
                // DontDestroyOnLoad after Run but before any single load clears the scene.
                // Additive Overlay and async "Nowhere" start together. Overlay's Complete starts
                // async Level, whose Complete starts the simple Level load.
                var delay = host.Add("DelayElement", new { Delay = 0.1f });
                host.Link(host.Add("StartElement"), "DoStart", delay, "Start");
                host.Link(delay, "Complete", additive, "LoadAdditive");
                host.Link(delay, "Complete", unknown, "LoadAsync");
                host.Link(additive, "Progress", host.Probe(1), "DataMessage");
                host.Link(additive, "Complete", host.Probe(2), "EmptyMessage");
                host.Link(additive, "Complete", async, "LoadAsync");
                host.Link(async, "Progress", host.Probe(3), "DataMessage");
                host.Link(async, "Complete", host.Probe(4), "EmptyMessage");
                host.Link(async, "Complete", simple, "Load");
                host.Link(unknown, "Complete", host.Probe(5), "EmptyMessage");

                host.Run();
                UnityEngine.Object.DontDestroyOnLoad(host.Controller);
                var survivor = new GameObject("survivor");
                UnityEngine.Object.DontDestroyOnLoad(survivor);
                EngineLoop.Run(1f);

                var progress = host.Values(1).Cast<float>().ToArray();
                // The additive load must report more than two progress values that never decrease
                // and end at exactly 1.
                Assert.True(progress.Length > 2 && progress.Last() == 1f && progress.Zip(progress.Skip(1), (a, b) => a <= b).All(x => x));
                Assert.Equal(1f, (float)host.Values(3).Last());
                // Complete fires once each for the additive and async loads and never for the
                // scene that couldn't be found.
                Assert.Equal(new[] { 1, 1, 0 }, new[] { host.Count(2), host.Count(4), host.Count(5) });
                Assert.Equal(new[] { "overlay", "level", "level" }, built);
                // Each single load dropped the earlier scene's objects; additive ones and DontDestroyOnLoad ones stay.
                Assert.Equal(new[] { "DiagramController", "survivor", "level" },
                    UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.name).ToArray());
                Assert.Single(host.Errors, e => e.Contains("'Nowhere' couldn't be loaded"));
                host.Errors.Clear();
            }
        }

        /// <summary>
        /// Builds only a 33-byte PNG start: the signature, the IHDR length and its type. Width and
        /// height go into the low byte of their big-endian fields at offsets 16 to 19 and 20 to 23,
        /// so only sizes 0 to 255 fit. The texture test reads back 3 by 2 from it.
        /// </summary>
        private static byte[] Png(int width, int height)
        {
            var bytes = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(bytes, 0);
            bytes[19] = (byte)width;
            bytes[23] = (byte)height;
            return bytes;
        }

        [Fact]
        public void WWW_ReturnsTextTextureAndBundleAssetAndLogsAFailedDownload()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                // Text returns this object for chaining, so all routes are set in one statement.
                server.Text("one.txt", "first").Text("two.txt", "second").Bytes("pic.png", Png(3, 2)).Text("levels", "{ \"assets\": { \"Assets/Texts/greeting.txt\": \"hi there\" } }");
                var start = host.Add("StartElement");
                var text = host.Add("WWWElement", new { DataType = (int)WWWDataType.Text });
                var texture = host.Add("WWWElement", new { DataType = (int)WWWDataType.Texture, Url = server.Url + "pic.png" });
                var bundle = host.Add("WWWElement", new { DataType = (int)WWWDataType.Bundle, Url = server.Url + "levels", FromCache = true, Version = 1 });
                var missing = host.Add("WWWElement", new { DataType = (int)WWWDataType.Text, Url = server.Url + "missing.txt" });
                var assets = host.Add("AssetBundleElement", new { IsTextAsset = true });
                // The text element gets two URLs, so it downloads twice and its answers may arrive
                // in either order, which is why they are sorted below. The other three elements
                // use their own Url via InternalUrl.
                Send(host, "SendString", server.Url + "one.txt", start, text, "ExternalUrl");
                Send(host, "SendString", server.Url + "two.txt", start, text, "ExternalUrl");
                host.Link(start, "DoStart", texture, "InternalUrl");
                host.Link(start, "DoStart", bundle, "InternalUrl");
                host.Link(start, "DoStart", missing, "InternalUrl");
                host.Link(text, "Text", host.Probe(1), "DataMessage");
                host.Link(texture, "Texture", host.Probe(2), "DataMessage");
                // The bundle output reaches the assets element first (order 0) and the name
                // "greeting" second (order 1). Looking that name up returns the text served under
                // Assets/Texts/greeting.txt.
                host.Link(bundle, "AssetBundle", assets, "Bundle", 0);
                var name = host.Add("SendString", new { Value = "greeting" });
                host.Link(bundle, "AssetBundle", name, "Input", 1);
                host.Link(name, "Output", assets, "GetAssetByName");
                host.Link(assets, "TextAsset", host.Probe(3), "DataMessage");

                host.Run();
                // Downloads finish on real HTTP, so frames run with 5 ms sleeps for up to 10 s,
                // about 2000 frames. The return value is ignored, so a timeout shows up as failed
                // asserts below. The single expected error is the 404 for missing.txt, which has
                // no route.
                ServiceFixture.FramesUntil(() => host.Count(1) == 2 && host.Count(2) == 1 && host.Count(3) == 1 && host.Errors.Count == 1);

                Assert.Equal(new[] { "first", "second" }, host.Values(1).Cast<string>().OrderBy(s => s).ToArray());
                var picture = ((VSObject)host.Values(2).Single()).Get<Texture2D>();
                Assert.Equal(new[] { 3, 2 }, new[] { picture.width, picture.height });
                Assert.Equal("hi there", ((TextAsset)host.Values(3).Single()).text);
                Assert.Single(host.Errors, e => e.Contains("404"));
                host.Errors.Clear();
            }
        }

        /// <summary>
        /// The four senders set "Set"+name inputs in order 0 to 3, and SendCustomEvent fires at 4.
        /// The element with an empty name is triggered at 5 but sends nothing and fires no
        /// Complete, so Analytics.Sent holds exactly one event.
        /// </summary>
        [Fact]
        public void Analytics_CustomEventReachesTheServiceWithItsParameters()
        {
            using (var host = new DiagramHost())
            {
                var data = new[]
                {
                    new { Name = "level", DataType = (int)AnalyticsEventDataTypeEnum.Int },
                    new { Name = "time", DataType = (int)AnalyticsEventDataTypeEnum.Float },
                    new { Name = "hero", DataType = (int)AnalyticsEventDataTypeEnum.String },
                    new { Name = "won", DataType = (int)AnalyticsEventDataTypeEnum.Bool },
                };
                var custom = host.Add("UnityAnalyticsCustomEventElement", new { CustomEventName = "level_done", CustomEventData = data });
                var unnamed = host.Add("UnityAnalyticsCustomEventElement", new { CustomEventName = "" });
                var start = host.Add("StartElement");
                Send(host, "SendInt", 3, start, custom, "Setlevel", 0);
                Send(host, "SendFloat", 12.5f, start, custom, "Settime", 1);
                Send(host, "SendString", "Kapa", start, custom, "Sethero", 2);
                Send(host, "SendBool", true, start, custom, "Setwon", 3);
                host.Link(start, "DoStart", custom, "SendCustomEvent", 4);
                host.Link(start, "DoStart", unnamed, "SendCustomEvent", 5);
                host.Link(custom, "Complete", host.Probe(1), "EmptyMessage");
                host.Link(unnamed, "Complete", host.Probe(2), "EmptyMessage");

                host.Run();

                var sent = UnityEngine.Analytics.Analytics.Sent.Single();
                Assert.Equal("level_done", sent.Key);
                Assert.Equal(new Dictionary<string, object> { { "level", 3 }, { "time", 12.5f }, { "hero", "Kapa" }, { "won", true } }, sent.Value);
                Assert.Equal(new[] { 1, 0 }, new[] { host.Count(1), host.Count(2) });
            }
        }

        [Fact]
        public void UnityAds_FiresTheOutputOfHowTheAdEnded()
        {
            using (var host = new DiagramHost())
            {
                Advertisement.MakeReady("video", ShowResult.Finished);
                Advertisement.MakeReady("rewarded", ShowResult.Skipped);
                var start = host.Add("StartElement");
                var placements = new[] { "video", "rewarded", "unloaded" };
                // Each placement's probes are numbered i*3 for Finished, i*3+1 for Skipped and
                // i*3+2 for Failed. For example, rewarded is i=1 and made ready as Skipped, so it
                // hits probe 4. Unloaded is i=2 and was never made ready, so it fails and hits
                // probe 8.
                for (var i = 0; i < placements.Length; i++)
                {
                    var ads = host.Add("UnityAdsElement", new { PlacementId = placements[i] });
                    host.Link(start, "DoStart", ads, "Show");
                    host.Link(ads, "Finished", host.Probe(i * 3), "EmptyMessage");
                    host.Link(ads, "Skipped", host.Probe(i * 3 + 1), "EmptyMessage");
                    host.Link(ads, "Failed", host.Probe(i * 3 + 2), "EmptyMessage");
                }

                host.Run();

                // video finished, rewarded was skipped, the never-loaded ad failed.
                Assert.Equal(new[] { 0, 4, 8 }, host.Received.Select(m => m.Key).OrderBy(k => k).ToArray());
            }
        }
    }
}
