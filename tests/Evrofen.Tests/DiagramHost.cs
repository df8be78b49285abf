using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DorvoRix;
using Evrofen.Elements;
using Evrofen.Localization;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evrofen.Tests
{
    /// <summary>
    /// Builds a diagram with DiagramStorage's API as the editor would, runs it as the scene diagram of the Player's
    /// DiagramController, and records what the diagram's SendMessage elements (the tests' probes) send. A test fails
    /// when anything logs an error or an exception.
    /// </summary>
    public sealed class DiagramHost : IDisposable
    {
        public readonly DiagramStorage Diagram = Player.FirstScene.NewDiagram("Test");
        public readonly List<KeyValuePair<int, object>> Received = new List<KeyValuePair<int, object>>();
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Log = new List<string>();
        /// <summary>Errors that hold one of these texts do not fail the test, also those that come late.</summary>
        public readonly List<string> IgnoredErrors = new List<string>();
        public readonly List<DiagramController.ObjectLinkData> Objects = new List<DiagramController.ObjectLinkData>();
        public DiagramController Controller;

        /// <summary>How the scene that a host loads comes to run.</summary>
        public enum Start
        {
            /// <summary>A first start of the program on a new device.</summary>
            FirstStart,
            /// <summary>The program starts again on the same device: the saved data of the last host stays.</summary>
            Restart,
            /// <summary>The program goes on and loads another scene: its state and saved data stay.</summary>
            NextScene
        }

        public DiagramHost(Start start = Start.FirstStart)
        {
            EngineLoop.Reset();
            if (start != Start.NextScene)
            {
                NewProgramStart(start == Start.Restart);
            }
            Application.writeLogToConsole = false;
            Application.logMessageReceived += OnLog;
        }

        /// <summary>
        /// What a new start of the program has: the game's singletons not yet made and, unless it restarts on the same
        /// device, a data folder of its own (the last one is deleted).
        /// </summary>
        private static void NewProgramStart(bool restart)
        {
            foreach (var type in new[] { typeof(GameApp), typeof(GameDataStorage), typeof(GameLocalization), typeof(Network), typeof(ExternalResourceManager), typeof(MelriRa.Utils.SQLiteDB) })
            {
                typeof(Singleton<>).MakeGenericType(type).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            if (restart)
            {
                return;
            }
            try
            {
                Directory.Delete(Application.dataFolder, true);
            }
            catch (IOException)
            {
            }
            Application.dataFolder = Path.Combine(Path.GetTempPath(), "EvrofenTests", Guid.NewGuid().ToString("N"));
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            Log.Add(condition);
            if (type == LogType.Error || type == LogType.Exception)
            {
                Errors.Add(condition + "\n" + stackTrace);
            }
        }

        public string Add(string type, object settings = null)
        {
            var fullName = type.Contains('.') ? type : "Evrofen.Elements." + type;
            var json = Player.SceneBuilder.ElementJson(AssemblyHelper.EvrofenAssembly.GetType(fullName, true), settings);
            return Diagram.Elements.AddElement(fullName, Vector2.zero, json).Id;
        }

        public string Link(string source, string output, string target, string input, int callOrder = -1)
        {
            var link = Diagram.Links.AddLink(source, target, output, input);
            if (callOrder >= 0)
            {
                Diagram.Links.ModifyLinkByDiagram(link.Id, callOrder);
            }
            return link.Id;
        }

        public void LinkVariable(string source, string variableName, string variable)
        {
            Diagram.Links.AddLink(source, variable, variableName);
        }

        /// <summary>Adds a scene object to the controller's object links; elements name it with { Id = id } as a VSObject.</summary>
        public object Object(UnityEngine.Object obj)
        {
            var id = Guid.NewGuid().ToString();
            Objects.Add(new DiagramController.ObjectLinkData { Obj = obj, Id = id });
            return new { Id = id };
        }

        /// <summary>A SendMessage element with this message id; link an output to its DataMessage or EmptyMessage.</summary>
        public string Probe(int id)
        {
            return Add("SendMessageElement", new { Message = new { Id = id } });
        }

        /// <summary>Loads the scene, listens for the probes' messages, runs the first frame (Start) and then the given time.</summary>
        public DiagramController Run(float seconds = 0f)
        {
            Controller = Player.FirstScene.Load(Objects, Diagram);
            Listen();
            EngineLoop.Frame();
            if (seconds > 0f)
            {
                EngineLoop.Run(seconds);
            }
            return Controller;
        }

        public void Listen()
        {
            GlobalEvent.Instance.Subscribe<DiagramMessage>(m => Received.Add(new KeyValuePair<int, object>(m.MessageId, m.Data)));
        }

        public object[] Values(int id)
        {
            return Received.Where(m => m.Key == id).Select(m => m.Value).ToArray();
        }

        public int Count(int id)
        {
            return Values(id).Length;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            EngineLoop.Reset();
            Errors.RemoveAll(e => IgnoredErrors.Any(e.Contains));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
        }
    }
}
