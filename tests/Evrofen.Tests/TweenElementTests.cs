/*
 * Checks the tween elements through DiagramHost. Each element is started at time zero or after a
 * DelayElement and may be broken by another delay. Its Value output goes to a numbered probe,
 * whose recorded values are checked against the expected path. FromTo and UpDown tweens are
 * checked for their values, loops, ping-pong and break, the transform tweens for where the scene
 * objects end up, and TweenVisible for the alpha of sprites and a material. Time adds up over
 * host.Run and the later EngineLoop.Run calls.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class TweenElementTests
    {
        /// <summary>
        /// Values for the elements' LoopType setting.
        /// </summary>
        private const int Once = 0, Loop = 1, PingPong = 2;

        private static object V3(float x, float y, float z)
        {
            // Settings are anonymous objects, so a vector is written as fields x, y and z.
            return new { x, y, z };
        }

        private static object Motion(int motion, float amplitude = 0f, float peaks = 0f)
        {
            // Motion settings with no axis fluctuation; Motion(0) leaves amplitude and peaks at
            // zero.
            return new { Motion = motion, Amplitude = amplitude, Peaks = peaks, AxisFluctuation = V3(0f, 0f, 0f) };
        }

        /// <summary>
        /// Returns the new element's id so the caller can link its outputs.
        /// </summary>
        private static string Started(DiagramHost host, string type, object settings, float at = 0f)
        {
            var element = host.Add(type, settings);
            // With a positive at, Start comes from a delay of that length; otherwise it comes
            // straight from a new StartElement.
            if (at > 0f)
            {
                var delay = host.Add("DelayElement", new { Delay = at });
                host.Link(host.Add("StartElement"), "DoStart", delay, "Start");
                host.Link(delay, "Complete", element, "Start");
            }
            else
            {
                host.Link(host.Add("StartElement"), "DoStart", element, "Start");
            }
            return element;
        }

        private static void BreakAt(DiagramHost host, string element, float at)
        {
            // Break arrives at the given time through a delay and StartElement of its own.
            var delay = host.Add("DelayElement", new { Delay = at });
            host.Link(host.Add("StartElement"), "DoStart", delay, "Start");
            host.Link(delay, "Complete", element, "Break");
        }

        /// <summary>
        /// Returns the element's id with the target bound through a VariableVSObject on its
        /// UnityObject input.
        /// </summary>
        private static string On(DiagramHost host, string type, UnityEngine.Object target, object settings = null)
        {
            var element = host.Add(type, settings);
            host.LinkVariable(element, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(target) }));
            return element;
        }

        private static float[] Xs(DiagramHost host, int id)
        {
            // Takes x from Vector2 values and from every other value cast to Vector3, so a value
            // of any other type throws.
            return host.Values(id).Select(v => v is Vector2 v2 ? v2.x : ((Vector3)v).x).ToArray();
        }

        /// <summary>How many times the values turn from rising to falling or back.</summary>
        private static int Turns(float[] values)
        {
            var turns = 0;
            for (var i = 2; i < values.Length; i++)
            {
                // Two neighbouring differences of opposite sign mean a turn, while a zero
                // difference gives 0 and is not counted. For 0, 5, 3 the signs are +1 and -1,
                // their product is -1, and one turn is counted.
                if (Math.Sign(values[i] - values[i - 1]) * Math.Sign(values[i - 1] - values[i - 2]) < 0)
                {
                    turns++;
                }
            }
            return turns;
        }

        [Fact]
        public void FromTo_MovesFromStartToEndOverItsTimeLoopsPingPongsAndStopsOnBreak()
        {
            using (var host = new DiagramHost())
            {
                // Goes from black to white over 0.5 s and plays once.
                var color = Started(host, "TweenColorFromTo", new { LoopType = Once, Time = 0.5f, DefaultFromValue = new { r = 0f, g = 0f, b = 0f, a = 1f }, DefaultToValue = new { r = 1f, g = 1f, b = 1f, a = 1f } });
                host.Link(color, "Value", host.Probe(1), "DataMessage");
                host.Link(color, "Complete", host.Probe(2), "EmptyMessage");
                // Moves x to 10 over 1 s while the motion with amplitude 2 and one peak bends y.
                var wave = Started(host, "TweenVector2FromTo", new { LoopType = Once, Time = 1f, DefaultToValue = new { x = 10f, y = 0f }, MotionParameter = Motion(1, 2f, 1f) });
                host.Link(wave, "Value", host.Probe(3), "DataMessage");
                // The loop and the ping-pong share the same 0.5 s path to x 10 with no motion.
                var loop = Started(host, "TweenVector3FromTo", new { LoopType = Loop, Time = 0.5f, DefaultToValue = V3(10f, 0f, 0f), MotionParameter = Motion(0) });
                host.Link(loop, "Value", host.Probe(4), "DataMessage");
                var pingPong = Started(host, "TweenVector3FromTo", new { LoopType = PingPong, Time = 0.5f, DefaultToValue = V3(10f, 0f, 0f), MotionParameter = Motion(0) });
                host.Link(pingPong, "Value", host.Probe(5), "DataMessage");
                // Turns to 90 degrees around y over 1 s and goes back to its start when broken.
                var turn = Started(host, "TweenQuaternionFromTo", new { LoopType = Once, Time = 1f, DefaultToValue = V3(0f, 90f, 0f), ResetToStartIfBreak = true });
                host.Link(turn, "Value", host.Probe(6), "DataMessage");
                host.Link(turn, "Complete", host.Probe(7), "EmptyMessage");
                // The break comes half-way through the turn.
                BreakAt(host, turn, 0.5f);

                host.Run(0.25f);
                // At 0.25 s the colour tween is half done, so red is near 0.5.
                var half = (Color)host.Values(1).Last();
                Assert.InRange(half.r, 0.4f, 0.6f);
                // 1.75 s in all: three and a half periods of the 0.5 s loops.
                EngineLoop.Run(1.5f);

                Assert.Equal(new Color(1f, 1f, 1f, 1f), (Color)host.Values(1).Last());
                // One value per frame while it runs, about 30 over its half second, and none after
                // it ends.
                Assert.InRange(host.Count(1), 29, 31);
                Assert.Equal(1, host.Count(2));

                var waveValues = host.Values(3).Cast<Vector2>().ToArray();
                // This is the first value a quarter of the way along x, 2.5 of 10, and y there is
                // at the amplitude 2.
                var quarter = waveValues.First(v => v.x >= 2.5f);
                Assert.InRange(quarter.y, 1.9f, 2.01f);
                // At the end x reaches 10 and the motion has brought y back to 0.
                Assert.InRange(waveValues.Last().x, 9.99f, 10.01f);
                Assert.InRange(waveValues.Last().y, -0.01f, 0.01f);

                var loopValues = Xs(host, 4);
                // The count is of drops between neighbours: the loop jumps back at 0.5, 1.0 and
                // 1.5 s, three times in 1.75 s. It never emits x 0 itself.
                Assert.Equal(3, loopValues.Zip(loopValues.Skip(1), (a, b) => b < a).Count(dropped => dropped));
                Assert.True(loopValues.All(x => x > 0f && x <= 10f));
                var pingPongValues = Xs(host, 5);
                // Ping-pong turns at the same three moments instead of jumping, and it stays
                // between 0 and 10.
                Assert.Equal(3, Turns(pingPongValues));
                Assert.True(pingPongValues.All(x => x >= 0f && x <= 10f));

                // The quaternion tween's values are read as Vector3 angles.
                var turnValues = host.Values(6).Cast<Vector3>().ToArray();
                // The second-to-last value comes from just before the break at 0.5 s, near 45 of
                // the 90 degrees.
                Assert.InRange(turnValues[turnValues.Length - 2].y, 40f, 50f);
                // The last value is the reset to the start.
                Assert.Equal(Vector3.zero, turnValues.Last());
                // Once broken, the tween never completes.
                Assert.Equal(0, host.Count(7));
            }
        }

        [Fact]
        public void UpDown_GoesUpThenDownLoopsAndStopsOnBreak()
        {
            using (var host = new DiagramHost())
            {
                // Goes up to x 4 over 0.5 s, then down to x 1 over 0.5 s, once.
                var once = Started(host, "TweenVector3UpDown", new { LoopType = Once, UpTime = 0.5f, DownTime = 0.5f, DefaultUpValue = V3(4f, 0f, 0f), DefaultDownValue = V3(1f, 0f, 0f) });
                host.Link(once, "Value", host.Probe(1), "DataMessage");
                host.Link(once, "Complete", host.Probe(2), "EmptyMessage");
                // Red rises to 1 and falls back to 0 in each half-second loop.
                var loop = Started(host, "TweenColorUpDown", new { LoopType = Loop, UpTime = 0.25f, DownTime = 0.25f, DefaultFromValue = new { r = 0f, g = 0f, b = 0f, a = 1f }, DefaultUpValue = new { r = 1f, g = 0f, b = 0f, a = 1f }, DefaultDownValue = new { r = 0f, g = 0f, b = 0f, a = 1f } });
                host.Link(loop, "Value", host.Probe(3), "DataMessage");
                // A loop of 1 s up and 1 s down, broken at 0.5 s.
                var broken = Started(host, "TweenQuaternionUpDown", new { LoopType = Loop, UpTime = 1f, DownTime = 1f, DefaultUpValue = V3(0f, 90f, 0f) });
                host.Link(broken, "Value", host.Probe(4), "DataMessage");
                BreakAt(host, broken, 0.5f);
                var pingPong = Started(host, "TweenVector3UpDown", new { LoopType = PingPong, UpTime = 0.25f, DownTime = 0.25f, DefaultUpValue = V3(4f, 0f, 0f), DefaultDownValue = V3(1f, 0f, 0f) });
                host.Link(pingPong, "Value", host.Probe(5), "DataMessage");

                // 1.9 s in all.
                host.Run(1.9f);

                var onceValues = Xs(host, 1);
                Assert.Equal(4f, onceValues.Max());
                // x 4 is reached at the end of the up half, around the 30th value.
                Assert.InRange(Array.IndexOf(onceValues, 4f), 28, 31);
                // The down half ends exactly on x 1, and the tween completes once.
                Assert.Equal(1f, onceValues.Last());
                Assert.Equal(1, host.Count(2));
                var reds = host.Values(3).Select(v => ((Color)v).r).ToArray();
                // The peaks of the half-second loop fall at 0.25, 0.75, 1.25 and 1.75 s, and three
                // or four of them land exactly on red 1.
                Assert.InRange(reds.Count(r => r == 1f), 3, 4);
                Assert.True(reds.All(r => r >= 0f && r <= 1f));
                // Values arrive only for the half second before the break.
                Assert.InRange(host.Count(4), 29, 31);
                // Ping-pong plays the down tween back, then the up tween back to the start.
                var pingPongValues = Xs(host, 5);
                // Only values after the first x 4 are searched, so one below 0.5 means the tween
                // went back past x 1 toward its start.
                Assert.Contains(pingPongValues.Skip(Array.IndexOf(pingPongValues, 4f)), x => x < 0.5f);
            }
        }

        [Fact]
        public void TransformTweens_TranslateRotateOrbitFollowShakeAndStop()
        {
            using (var host = new DiagramHost())
            {
                var car = new GameObject("Car");
                var wheel = new GameObject("Wheel");
                var moon = new GameObject("Moon");
                moon.transform.position = new Vector3(1f, 0f, 0f);
                var camera = new GameObject("Camera");
                camera.transform.position = new Vector3(0f, 0f, -10f);
                var crate = new GameObject("Crate");
                crate.transform.position = new Vector3(5f, 5f, 5f);
                var box = new GameObject("Box");
                box.transform.position = new Vector3(1f, 2f, 3f);

                // Moves 2 units a second along x until the stop at 1 s, so the car ends near x 2.
                var translate = On(host, "TweenTranslateElement", car, new { SpaceType = 0, DefaultSpeed = 2f, DefaultDirection = V3(1f, 0f, 0f) });
                host.Link(host.Add("StartElement"), "DoStart", translate, "StartTranslate");
                var stop = host.Add("DelayElement", new { Delay = 1f });
                host.Link(host.Add("StartElement"), "DoStart", stop, "Start");
                host.Link(stop, "Complete", translate, "StopTranslate");
                // No UnityObject variable is linked to this one; the test starts it anyway and
                // checks only the other objects.
                var missing = host.Add("TweenTranslateElement", new { DefaultSpeed = 2f, DefaultDirection = V3(1f, 0f, 0f) });
                host.Link(host.Add("StartElement"), "DoStart", missing, "StartTranslate");

                // Turns 45 degrees a second around y and is never stopped, so 1.5 s gives 67.5
                // degrees.
                var rotate = On(host, "TweenRotateElement", wheel, new { SpaceType = 0, DefaultAxis = V3(0f, 1f, 0f), DefaultSpeed = 45f });
                host.Link(host.Add("StartElement"), "DoStart", rotate, "StartRotate");
                // Orbits at 90 degrees a second around z until the stop at 1 s: a quarter turn
                // from (1, 0, 0) to about (0, 1, 0).
                var orbit = On(host, "TweenRotateAroundElement", moon, new { DefaultAxis = V3(0f, 0f, 1f), DefaultSpeed = 90f });
                host.Link(host.Add("StartElement"), "DoStart", orbit, "StartRotate");
                host.Link(stop, "Complete", orbit, "StopRotate");

                // Follows the car on x only, so the camera keeps y 0 and z -10.
                var follower = On(host, "TweenFollower", camera, new { FollowAxis = V3(1f, 0f, 0f), Board = new { } });
                host.LinkVariable(follower, "Target", host.Add("VariableVSObject", new { _value = host.Object(car) }));
                host.Link(host.Add("StartElement"), "DoStart", follower, "StartFollow");

                // Shakes by up to 0.5 on x and y from 0.05 s, fading out over 0.5 s.
                var shake = On(host, "TweenShake", crate, new { IntensityPosition = V3(0.5f, 0.5f, 0f), AttenuationTime = 0.5f });
                var shakeAt = host.Add("DelayElement", new { Delay = 0.05f });
                host.Link(host.Add("StartElement"), "DoStart", shakeAt, "Start");
                host.Link(shakeAt, "Complete", shake, "Shake");
                // With no attenuation time the shake ends at once.
                host.Link(shakeAt, "Complete", On(host, "TweenShake", box, new { IntensityPosition = V3(0.5f, 0f, 0f) }), "Shake");

                // At 0.25 s the crate is still shaking.
                host.Run(0.25f);
                Assert.NotEqual(new Vector3(5f, 5f, 5f), crate.transform.position);
                // 1.5 s in all.
                EngineLoop.Run(1.25f);

                Assert.InRange(car.transform.position.x, 1.9f, 2.1f);
                Assert.InRange(wheel.transform.eulerAngles.y, 67f, 69.5f);
                Assert.InRange(moon.transform.position.x, -0.1f, 0.01f);
                Assert.InRange(moon.transform.position.y, 0.99f, 1.001f);
                // The camera's x equals the car's exactly.
                Assert.Equal(new Vector3(car.transform.position.x, 0f, -10f), camera.transform.position);
                // The shake has ended and left the crate where it started.
                Assert.Equal(new Vector3(5f, 5f, 5f), crate.transform.position);
                Assert.Equal(new Vector3(1f, 2f, 3f), box.transform.position);
            }
        }

        [Fact]
        public void Visible_HidesAndShowsSpritesAndMaterialsAndStartsAgain()
        {
            using (var host = new DiagramHost())
            {
                var sign = new GameObject("Sign");
                var front = sign.AddComponent<SpriteRenderer>();
                var back = new GameObject("Back").AddComponent<SpriteRenderer>();
                // The child renderer is expected to fade together with the parent's.
                back.transform.SetParent(sign.transform);
                var box = new GameObject("Box").AddComponent<Renderer>();
                box.material = new Material(Shader.Find("Standard"));

                var signObject = host.Add("VariableVSObject", new { _value = host.Object(sign) });
                // hide fades alpha to 0 over 0.25 s, and show brings it back to 1 over 0.25 s.
                var hide = host.Add("TweenVisible", new { VisibleType = 0, Time = 0.25f, TargetVisible = 0f, IsSprite = true });
                var show = host.Add("TweenVisible", new { VisibleType = 1, Time = 0.25f, TargetVisible = 1f, IsSprite = true });
                host.LinkVariable(hide, "SceneObject", signObject);
                host.LinkVariable(show, "SceneObject", signObject);
                host.Link(host.Add("StartElement"), "DoStart", hide, "Start");
                // hide and show start each other, so they keep alternating until the break.
                host.Link(hide, "Complete", show, "Start");
                host.Link(show, "Complete", hide, "Start");
                // Counts each time hide completes.
                host.Link(hide, "Complete", host.Probe(1), "EmptyMessage");
                // Fades the box's material to alpha 0 over 0.5 s.
                var fade = Started(host, "TweenVisible", new { VisibleType = 0, Time = 0.5f, TargetVisible = 0f });
                host.LinkVariable(fade, "SceneObject", host.Add("VariableVSObject", new { _value = host.Object(box.gameObject) }));
                // The second hide starts at 0.5 s and is broken half-way, at 0.625 s.
                BreakAt(host, hide, 0.625f);

                host.Run(0.125f);
                // Half-way through the first hide.
                Assert.InRange(front.color.a, 0.35f, 0.65f);
                EngineLoop.Run(0.25f);
                // At 0.375 s, half-way through the show that began at 0.25 s, the child renderer's
                // alpha is checked.
                Assert.InRange(back.color.a, 0.35f, 0.65f);
                EngineLoop.Run(1f);

                // Only the first hide completes; the broken second one never does.
                Assert.Equal(1, host.Count(1));
                // The break leaves the alpha part-way rather than at 0 or 1.
                Assert.InRange(front.color.a, 0.1f, 0.9f);
                Assert.Equal(0f, box.material.color.a);
            }
        }
    }
}
