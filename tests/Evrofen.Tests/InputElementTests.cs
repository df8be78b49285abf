/*
 * Checks the input-reading elements against a scripted Input, and the movement of FPSWalkerElement
 * on CharacterControllers. Mouse position and acceleration are set before the run; axes, keys,
 * clicks and touches are set after it, and then frames advance so the elements can read them.
 * AtStart, Go and Target come from SceneElementTests through using static.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Evrofen.Tests.SceneElementTests;

namespace Evrofen.Tests
{
    public class InputElementTests
    {
        [Fact]
        public void AxesKeysMouseTouchesAndSensors_ReachTheirOutputs()
        {
            using (var host = new DiagramHost())
            {
                var axis = host.Add("AxisInput", new { HandleAxis = new { Name = "Horizontal" } });
                var offAxis = host.Add("AxisInput", new { HandleAxis = new { Name = "Horizontal" } });
                // offAxis receives false on SetState at start, so it must report nothing, while
                // axis reports the 0.5 set later.
                AtStart(host, offAxis, "SetState", -1, "SendBool", false);
                host.Link(axis, "CurrentState", host.Probe(1), "DataMessage");
                host.Link(offAxis, "CurrentState", host.Probe(2), "DataMessage");
                var keyboard = host.Add("KeyboardInput", new { Key = KeyCode.Space, Events = new { } });
                host.Link(keyboard, "Down", host.Probe(3), "EmptyMessage");
                host.Link(keyboard, "Up", host.Probe(4), "EmptyMessage");
                host.Link(keyboard, "Hold", host.Probe(5), "EmptyMessage");
                var mouse = host.Add("MouseInput", new { Button = 1, Events = new { _mask = 5 } });
                host.Link(mouse, "Down", host.Probe(6), "EmptyMessage");
                host.Link(mouse, "Hold", host.Probe(7), "EmptyMessage");
                var touches = host.Add("TouchInput", new { TouchLimit = 0, MultiTouch = true });
                var touch = host.Add("TouchElement", new { Finger = -1 });
                host.Link(touches, "Touch", touch, "TouchData");
                host.Link(touch, "Position", host.Probe(8), "DataMessage");
                var position = host.Add("MousePositionElement");
                var acceleration = host.Add("Accelerometer", new { Format = new { x = 1f, y = -1f, z = 0f } });
                AtStart(host, position, "Get");
                AtStart(host, acceleration, "Get");
                host.Link(position, "Position", host.Probe(9), "DataMessage");
                host.Link(acceleration, "Direction", host.Probe(10), "DataMessage");

                Input.SetMousePosition(new Vector3(10, 20, 0));
                Input.SetAcceleration(new Vector3(0.2f, 0.5f, -0.9f));
                host.Run();
                Input.SetAxis("Horizontal", 0.5f);
                Input.PressKey(KeyCode.Space);
                // There are two clicks on button 0 and one on button 1. The element watches Button
                // 1, so one Down and one Hold are expected.
                Input.ClickMouse(new Vector3(1, 1, 0), 0);
                Input.ClickMouse(new Vector3(1, 1, 0), 0);
                Input.ClickMouse(new Vector3(5, 5, 0), 1);
                // With Finger -1 the TouchElement is expected to report both fingers' positions,
                // (1, 2) and then (3, 4).
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(1, 2) }, new Touch { fingerId = 1, position = new Vector2(3, 4) });
                EngineLoop.Frame();
                Input.ClearAxis("Horizontal");
                EngineLoop.Run(0.1f);

                Assert.Contains(0.5f, host.Values(1).Cast<float>());
                Assert.Equal(0, host.Count(2));
                Assert.Equal(new[] { 1, 1, 1 }, new[] { host.Count(3), host.Count(4), host.Count(5) });
                Assert.Equal(new[] { 1, 1 }, new[] { host.Count(6), host.Count(7) });
                Assert.Equal(new object[] { new Vector2(1, 2), new Vector2(3, 4) }, host.Values(8).Take(2));
                Assert.Equal(new object[] { new Vector3(10, 20, 0) }, host.Values(9));
                // Format scales the acceleration axis by axis: (0.2, 0.5, -0.9) times (1, -1, 0)
                // gives (0.2, -0.5, 0).
                Assert.Equal(new object[] { new Vector3(0.2f, -0.5f, 0f) }, host.Values(10));
            }
        }

        [Fact]
        public void FPSWalker_MovesItsCharacterControllerAndJumpsOnce()
        {
            using (var host = new DiagramHost())
            {
                // The box's top face lies at y 0, and a default CharacterController, 2 units high
                // and centered on its object, stands on it at y 1.
                var ground = Go("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>();
                ground.size = new Vector3(100, 1, 100);
                var player = Go("Player", new Vector3(0, 1, 0));
                player.AddComponent<CharacterController>();
                // statue gets no CharacterController, and the test expects its walker to leave it
                // at (0, 1, 0).
                var statue = Go("Statue", new Vector3(0, 1, 0));

                var walker = host.Add("FPSWalkerElement", new { MaximumSimultaneousJumps = 2 });
                var stuck = host.Add("FPSWalkerElement");
                Target(host, walker, player);
                Target(host, stuck, statue);
                AtStart(host, walker, "MoveVertical", -1, "SendFloat", 1f);
                AtStart(host, stuck, "MoveVertical", -1, "SendFloat", 1f);
                var first = host.Add("DelayElement", new { Delay = 1f });
                var second = host.Add("DelayElement", new { Delay = 1.2f });
                AtStart(host, first, "Start");
                AtStart(host, second, "Start");
                host.Link(first, "Complete", walker, "Jump");
                host.Link(second, "Complete", walker, "Jump");

                // Before the first jump at 1 s the player should still be grounded, having walked
                // 5 to 6 units along z.
                host.Run(0.95f);
                Assert.Equal(1f, player.transform.position.y, 2);
                Assert.InRange(player.transform.position.z, 5f, 6f);
                Assert.True(player.GetComponent<CharacterController>().isGrounded);
                var top = 0f;
                // 120 frames track the peak height of the jumps sent at 1 and 1.2 s. The peak must
                // lie between 2.6 and 1 plus two jump heights of 1.6, which is 4.2, and the player
                // must end back at y 1.
                for (var i = 0; i < 120; i++)
                {
                    EngineLoop.Frame();
                    top = System.Math.Max(top, player.transform.position.y);
                }

                Assert.InRange(top, 2.6f, 1f + 2 * 1.6f);
                Assert.Equal(1f, player.transform.position.y, 2);
                Assert.Equal(new Vector3(0, 1, 0), statue.transform.position);
            }
        }

        [Fact]
        public void FPSWalker_FollowsItsObjectVariableToAnotherController()
        {
            using (var host = new DiagramHost())
            {
                Go("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
                var first = Go("First", new Vector3(0, 1, 0)).AddComponent<CharacterController>();
                var second = Go("Second", new Vector3(10, 1, 0)).AddComponent<CharacterController>();
                // The walker finds its target through this variable, which SetGetVariableVSObject
                // rewrites to second at 0.5 s.
                var variable = host.Add("VariableVSObject", new { _value = host.Object(first.gameObject) });
                var walker = host.Add("FPSWalkerElement");
                var change = host.Add("SetGetVariableVSObject");
                host.LinkVariable(walker, "UnityObject", variable);
                host.LinkVariable(change, "Variable", variable);
                AtStart(host, walker, "MoveVertical", -1, "SendFloat", 1f);
                var delay = host.Add("DelayElement", new { Delay = 0.5f });
                var send = host.Add("SendVSObject", new { Value = host.Object(second.gameObject) });
                AtStart(host, delay, "Start");
                host.Link(delay, "Complete", send, "Input");
                host.Link(send, "Output", change, "SetExternal");

                host.Run(1f);

                // Having moved for about half of the one-second run each, both controllers should
                // end 2.5 to 3.5 units along z.
                Assert.InRange(first.transform.position.z, 2.5f, 3.5f);
                Assert.InRange(second.transform.position.z, 2.5f, 3.5f);
            }
        }
    }
}
