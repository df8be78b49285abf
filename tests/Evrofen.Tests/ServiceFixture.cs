using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using AppodealAds.Unity.Api;
using DorvoRix;
using Evrofen;
using Evrofen.Elements;
using GameAnalyticsSDK;
using UnityEngine;

namespace Evrofen.Tests
{
    /// <summary>
    /// What the service tests share: a fresh application state (the game's singletons, the stand-ins and the saved data
    /// as at a first start), the shipped settings with some values changed, the SettingDB element, and a frame loop
    /// that waits for real HTTP answers.
    /// </summary>
    internal static class ServiceFixture
    {
        public static void FreshApp()
        {
            foreach (var type in new[] { typeof(Singleton<GameApp>), typeof(Singleton<Network>), typeof(Singleton<ExternalResourceManager>) })
            {
                type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            Appodeal.ResetForTest();
            OneSignal.ResetForTest();
            GameAnalytics.ResetForTest();
            YandexAppMetricaAndroid.ResetForTest();
            AndroidJavaObject.ResetForTest();
            AndroidPermissionsManager.ResetForTest();
            UnityEngine.RemoteSettings.Set("Languages", null);
            foreach (var folder in new[] { MelriRa.Utils.Path.Data, MelriRa.Utils.Path.Cache })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>A shipped setting asset with the named parameters (name, value, name, value...) changed.</summary>
        public static Setting Setting(string name, params string[] changes)
        {
            var setting = Player.GameAssets.LoadSetting(name);
            for (int i = 0; i < changes.Length; i += 2)
            {
                setting.Parameters.First(p => p.Name == changes[i]).DefaultValue = changes[i + 1];
            }
            return setting;
        }

        /// <summary>The SettingDB element with the given settings; add it first, as the launch diagram has it.</summary>
        public static string SettingDB(DiagramHost host, params Setting[] settings)
        {
            return host.Add("MelriRa.SettingDB", new { Settings = settings.Select(host.Object).ToArray() });
        }

        /// <summary>Links a ReceiveMessageElement of this id (100 and up) to the input; Fire(id) then drives it.</summary>
        public static void Trigger(DiagramHost host, int id, string target, string input)
        {
            host.Link(host.Add("ReceiveMessageElement", new { Message = new { Id = id } }), "EmptyMessage", target, input);
        }

        public static void Fire(int id)
        {
            GlobalEvent.BaseEvent<DiagramMessage>.Call(new DiagramMessage(id, null));
        }

        /// <summary>Runs frames (real time passes for the HTTP worker) until the condition holds or the seconds have passed.</summary>
        public static bool FramesUntil(Func<bool> condition, float seconds = 10f)
        {
            for (int i = 0; i < seconds * 200 && !condition(); i++)
            {
                Thread.Sleep(5);
                EngineLoop.Frame();
            }
            return condition();
        }

        /// <summary>A fresh 127.0.0.1 port with nothing listening on it.</summary>
        public static string DeadUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }
    }

    /// <summary>
    /// An HTTP server on a free 127.0.0.1 port: each path answers with what its function returns for the request body
    /// (null: 404). It records every request as "METHOD /path body" and counts the answers sent.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly string Url;
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly ConcurrentDictionary<string, Func<HttpListenerRequest, string, byte[]>> Routes = new ConcurrentDictionary<string, Func<HttpListenerRequest, string, byte[]>>();
        private int _answered;

        public int Answered
        {
            get { return Volatile.Read(ref _answered); }
        }

        public TestServer()
        {
            Url = ServiceFixture.DeadUrl();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public TestServer Text(string path, string text)
        {
            return Bytes(path, Encoding.UTF8.GetBytes(text));
        }

        public TestServer Bytes(string path, byte[] bytes)
        {
            Routes[path] = (request, body) => bytes;
            return this;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                var requestBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                Requests.Enqueue(context.Request.HttpMethod + " /" + path + " " + requestBody);
                Func<HttpListenerRequest, string, byte[]> route;
                var answer = Routes.TryGetValue(path, out route) ? route(context.Request, requestBody) : null;
                context.Response.StatusCode = answer == null ? 404 : 200;
                answer = answer ?? Encoding.UTF8.GetBytes("not here");
                context.Response.ContentLength64 = answer.Length;
                if (context.Request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                context.Response.Close();
                Interlocked.Increment(ref _answered);
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
