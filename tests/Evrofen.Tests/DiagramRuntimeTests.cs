/*
 * Drives scene diagrams through a DiagramHost. Each test adds elements by type name, with an
 * anonymous object as their JSON fields, and links outputs to inputs or to probe sinks. It then
 * runs the scene, steps frames through EngineLoop, and reads what each probe id received through
 * Values and Count. Instance and external diagrams are built apart with NewDiagram and handed to
 * the controller that Run returns, so they share the GlobalEvent bus with the host's probes. The
 * last tests check the event bus itself and the sound table.
 */
using System.IO;
using System.Linq;
using DorvoRix;
using Evrofen.Elements;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class DiagramRuntimeTests
    {
        /// <summary>
        /// SendInt takes its Value of 7 from the anonymous object's JSON, so the chain
        /// StartElement, SendInt, probe 1 must deliver the single value 7.
        /// </summary>
        [Fact]
        public void SceneDiagram_CreatesElementsFromTheirJsonAndLinksThem()
        {
            using (var host = new DiagramHost())
            {
                var start = host.Add("StartElement");
                var send = host.Add("SendInt", new { Value = 7 });
                host.Link(start, "DoStart", send, "Input");
                host.Link(send, "Output", host.Probe(1), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { 7 }, host.Values(1));
            }
        }

        /// <summary>
        /// Each callback feeds its own probe, so the counts tell the callbacks apart. Start fires
        /// once, Update and LateUpdate share one count, and FixedUpdate keeps its own, all over one
        /// simulated second after Run.
        /// </summary>
        [Fact]
        public void Callbacks_StartRunsOnceAndUpdatesEveryFrame()
        {
            using (var host = new DiagramHost())
            {
                host.Link(host.Add("StartElement"), "DoStart", host.Probe(1), "EmptyMessage");
                host.Link(host.Add("UpdateElement"), "DoUpdate", host.Probe(2), "EmptyMessage");
                host.Link(host.Add("LateUpdateElement"), "DoLateUpdate", host.Probe(3), "EmptyMessage");
                host.Link(host.Add("FixedUpdateElement"), "DoFixedUpdate", host.Probe(4), "EmptyMessage");

                var controller = host.Run();
                EngineLoop.Run(1f);

                Assert.Equal(1, host.Count(1));
                Assert.Equal(61, host.Count(2));
                Assert.Equal(61, host.Count(3));
                Assert.Equal(50, host.Count(4));

                // Disabled and enabled again, the controller has let its diagrams go.
                controller.enabled = false;
                controller.enabled = true;
                // One Frame is enough here: any diagram the controller still held would add an
                // Update to probe 2.
                EngineLoop.Frame();
                Assert.Equal(61, host.Count(2));
            }
        }

        /// <summary>
        /// The links are added in the order 2, 0, 1, and only Link's last argument orders them.
        /// Probe 1 receiving 1, 2, 3 shows the call order follows that index, not the order the
        /// links were added in.
        /// </summary>
        [Fact]
        public void Links_FromOneOutputRunInCallOrder()
        {
            using (var host = new DiagramHost())
            {
                var start = host.Add("StartElement");
                var first = host.Add("SendInt", new { Value = 1 });
                var second = host.Add("SendInt", new { Value = 2 });
                var third = host.Add("SendInt", new { Value = 3 });
                var probe = host.Probe(1);
                host.Link(start, "DoStart", third, "Input", 2);
                host.Link(start, "DoStart", first, "Input", 0);
                host.Link(start, "DoStart", second, "Input", 1);
                foreach (var send in new[] { first, second, third })
                {
                    host.Link(send, "Output", probe, "DataMessage");
                }

                host.Run();

                Assert.Equal(new object[] { 1, 2, 3 }, host.Values(1));
            }
        }

        /// <summary>
        /// ToAsset writes the host's diagram as a scene asset and LoadDiagram reads it back.
        /// Elements are compared in order as Id, Type and JsonData joined into one string, and the
        /// single link must still start at the StartElement's id.
        /// </summary>
        [Fact]
        public void SavedDiagram_LoadsBackWithItsElementsAndLinks()
        {
            using (var host = new DiagramHost())
            {
                var start = host.Add("StartElement");
                host.Link(start, "DoStart", host.Probe(1), "EmptyMessage");

                var loaded = DiagramStorage.LoadDiagram(Player.FirstScene.ToAsset(host.Diagram));

                Assert.Equal(host.Diagram.Elements.Items.Select(e => e.Id + e.Type + e.JsonData), loaded.Elements.Items.Select(e => e.Id + e.Type + e.JsonData));
                Assert.Equal(start, loaded.Links.Items.Single().SourceElement);
            }
        }

        /// <summary>
        /// The InstanceDiagram element passes the run data on as Data, which a SendMessageElement
        /// sends as id 1; the receiver for id 2 forwards to id 3. Id 2 is raised once before
        /// StopDiagramInstance and once after, so Count(3) of 1 shows a stopped instance no longer
        /// receives. After one frame no InstanceDiagram may remain.
        /// </summary>
        [Fact]
        public void Instance_RunsWithItsDataAndStopDisposesItsElements()
        {
            using (var host = new DiagramHost())
            {
                var controller = host.Run();
                var instance = Player.FirstScene.NewDiagram("Instance");
                var input = instance.Elements.AddElement(typeof(InstanceDiagram).FullName, Vector2.zero, "{}").Id;
                var probe = instance.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":1}}").Id;
                var receive = instance.Elements.AddElement(typeof(ReceiveMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":2}}").Id;
                var forward = instance.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":3}}").Id;
                instance.Links.AddLink(input, probe, "Data", "DataMessage");
                instance.Links.AddLink(receive, forward, "EmptyMessage", "EmptyMessage");

                var id = controller.RunDiagramInstance(instance, "payload");
                GlobalEvent.BaseEvent<DiagramMessage>.Call(new DiagramMessage(2, null));
                controller.StopDiagramInstance(id);
                GlobalEvent.BaseEvent<DiagramMessage>.Call(new DiagramMessage(2, null));
                EngineLoop.Frame();

                Assert.Equal(new object[] { "payload" }, host.Values(1));
                Assert.Equal(1, host.Count(3));
                Assert.Empty(Object.FindObjectsOfType<InstanceDiagram>());
            }
        }

        /// <summary>
        /// The subscriber starts a second copy while the first copy's Update sends id 1. Two frames
        /// must give 3 messages, one in the first frame and two in the second, so a copy started
        /// mid-update is not ticked in that same frame.
        /// </summary>
        [Fact]
        public void Instance_RunFromAnInstancesUpdateJoinsTheNextFrame()
        {
            using (var host = new DiagramHost())
            {
                var controller = host.Run();
                var instance = Player.FirstScene.NewDiagram("Instance");
                var update = instance.Elements.AddElement(typeof(UpdateElement).FullName, Vector2.zero, "{}").Id;
                var updated = instance.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":1}}").Id;
                instance.Links.AddLink(update, updated, "DoUpdate", "EmptyMessage");
                GlobalEvent.Instance.Subscribe<DiagramMessage>(m =>
                {
                    if (host.Count(1) == 1)
                    {
                        controller.RunDiagramInstance(instance, null);
                    }
                });

                controller.RunDiagramInstance(instance, null);
                EngineLoop.Frame();
                EngineLoop.Frame();

                Assert.Equal(3, host.Count(1));
            }
        }

        /// <summary>
        /// Load starts the scene in place of host.Run, and Listen attaches the probes. An empty
        /// instance run before any frame must not swallow the scene's pending Start, which still
        /// fires once.
        /// </summary>
        [Fact]
        public void Instance_RunBeforeTheFirstFrameLeavesTheSceneStart()
        {
            using (var host = new DiagramHost())
            {
                host.Link(host.Add("StartElement"), "DoStart", host.Probe(1), "EmptyMessage");
                var controller = Player.FirstScene.Load(host.Objects, host.Diagram);
                host.Listen();

                controller.RunDiagramInstance(Player.FirstScene.NewDiagram("Instance"), null);
                EngineLoop.Frame();

                Assert.Equal(1, host.Count(1));
            }
        }

        /// <summary>
        /// An instance with an id-less receiver is started and stopped before id 2 is raised.
        /// host.Received must then hold keys 1 and 2 in that order, so the stopped instance leaves
        /// the scene receiver's handling intact.
        /// </summary>
        [Fact]
        public void Message_SentFromAReceiverAfterAnInstanceStoppedReachesEveryHandler()
        {
            using (var host = new DiagramHost())
            {
                var receive = host.Add("ReceiveMessageElement", new { Message = new { Id = 2 } });
                host.Link(receive, "EmptyMessage", host.Probe(1), "EmptyMessage");
                var controller = host.Run();
                var instance = Player.FirstScene.NewDiagram("Instance");
                instance.Elements.AddElement(typeof(ReceiveMessageElement).FullName, Vector2.zero, "{}");
                controller.StopDiagramInstance(controller.RunDiagramInstance(instance, null));

                GlobalEvent.BaseEvent<DiagramMessage>.Call(new DiagramMessage(2, null));

                Assert.Equal(new[] { 1, 2 }, host.Received.Select(m => m.Key));
            }
        }

        /// <summary>
        /// A diagram added to a scene that is already running must still get one Start, and its
        /// Update must join the loop: six id-2 messages over 0.1 simulated seconds.
        /// </summary>
        [Fact]
        public void DiagramAddedAtRunTime_StartsAndJoinsTheFrameLoop()
        {
            using (var host = new DiagramHost())
            {
                var controller = host.Run();
                var external = Player.FirstScene.NewDiagram("External");
                var start = external.Elements.AddElement(typeof(StartElement).FullName, Vector2.zero, "{}").Id;
                var update = external.Elements.AddElement(typeof(UpdateElement).FullName, Vector2.zero, "{}").Id;
                var started = external.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":1}}").Id;
                var updated = external.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":2}}").Id;
                external.Links.AddLink(start, started, "DoStart", "EmptyMessage");
                external.Links.AddLink(update, updated, "DoUpdate", "EmptyMessage");

                controller.RunDiagramExternal(external);
                EngineLoop.Run(0.1f);

                Assert.Equal(1, host.Count(1));
                Assert.Equal(6, host.Count(2));
            }
        }

        /// <summary>
        /// OnSet fires on every assignment, giving 5 then 6. OnChanged fires only when the value
        /// differs, so setting 5 over the initial 5 is skipped and probe 2 counts one.
        /// </summary>
        [Fact]
        public void VariableLink_CarriesSetAndChangedEvents()
        {
            using (var host = new DiagramHost())
            {
                var variable = host.Add("VariableInt", new { _value = 5 });
                var subscriber = host.Add("SubscriberVariableInt");
                host.LinkVariable(subscriber, "Variable", variable);
                host.Link(subscriber, "OnSet", host.Probe(1), "DataMessage");
                host.Link(subscriber, "OnChanged", host.Probe(2), "EmptyMessage");
                host.Run();

                var value = Object.FindObjectOfType<VariableInt>();
                value.Value = 5;
                value.Value = 6;

                Assert.Equal(new object[] { 5, 6 }, host.Values(1));
                Assert.Equal(1, host.Count(2));
            }
        }

        private class Ping : GlobalEvent.BaseEvent<Ping>
        {
        }

        /// <summary>
        /// Derived from Ping so that Listener also handles a second, related event type.
        /// </summary>
        private class LoudPing : Ping
        {
        }

        /// <summary>
        /// Subscribe(object) finds these private methods through HandlerEvent. OnLoudPing leaves
        /// Calls alone, so Calls counts OnPing only.
        /// </summary>
        private class Listener
        {
            public int Calls;

            [GlobalEvent.HandlerEvent]
            private void OnPing(Ping ping)
            {
                Calls++;
            }

            [GlobalEvent.HandlerEvent]
            private void OnLoudPing(LoudPing ping)
            {
            }
        }

        /// <summary>
        /// The listener is removed after the first raise and the delegate after the second. Over
        /// three raises Calls must be 1 and handled 2, so each removal must leave the other
        /// subscriber in place.
        /// </summary>
        [Fact]
        public void GlobalEvent_SubscribeRaiseAndUnsubscribeByObjectAndByHandler()
        {
            using (var host = new DiagramHost())
            {
                host.Run();
                var listener = new Listener();
                var handled = 0;
                System.Action<Ping> handler = p => handled++;
                GlobalEvent.Instance.Subscribe(listener);
                GlobalEvent.Instance.Subscribe(handler);

                GlobalEvent.BaseEvent<Ping>.Call();
                GlobalEvent.Instance.Unsubscribe(listener);
                GlobalEvent.BaseEvent<Ping>.Call();
                GlobalEvent.Instance.Unsubscribe(handler);
                GlobalEvent.BaseEvent<Ping>.Call();

                Assert.Equal(1, listener.Calls);
                Assert.Equal(2, handled);
            }
        }

        /// <summary>
        /// Two objects named Click each carry a one-second clip (44100 samples at 44100 Hz). Errors
        /// recorded during Run are dropped; the test only requires that Click can still be played
        /// and reports isPlaying.
        /// </summary>
        [Fact]
        public void SoundEngine_KeepsItsTableWhenTwoSoundsShareAName()
        {
            using (var host = new DiagramHost())
            {
                foreach (var name in new[] { "Click", "Click" })
                {
                    var source = new GameObject(name).AddComponent<AudioSource>();
                    source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
                }
                host.Run();
                host.Errors.Clear();

                SoundEngine.Instance.PlaySoundSingle("Click", "Default");

                Assert.True(SoundEngine.Instance.GetSound("Click").isPlaying);
            }
        }
    }
}
