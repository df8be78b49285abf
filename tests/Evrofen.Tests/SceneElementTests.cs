/*
 * Checks scene-object elements, such as search and activation, camera conversions, viewport
 * checks, sprites, NavMesh agents, particles and Animator parameters, against plain Unity objects.
 * Target binds an element to its object through a VSObject variable. AtStart wires an input to a
 * StartElement, optionally through a Send element carrying a value. Go makes positioned, tagged
 * objects. Each test runs the host, sometimes over simulated seconds, then checks both the probe
 * values and the Unity objects themselves.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Evrofen.Tests
{
    public class SceneElementTests
    {
        /// <summary>Gives the element its scene object through a VSObject variable, as the editor links it.</summary>
        internal static void Target(DiagramHost host, string element, Object obj)
        {
            // The variable holds the object in its _value field, and the element's UnityObject
            // slot is linked to that variable, not to the object. The SpriteFlip test relies on
            // this when it retargets the variable.
            host.LinkVariable(element, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(obj) }));
        }

        /// <summary>Fires the input at start (of the given StartElement, in call order); a value is sent through a Send element of the given type.</summary>
        internal static void AtStart(DiagramHost host, string target, string input, int order = -1, string sendType = null, object value = null, string start = null)
        {
            // A shared StartElement lets several calls be ordered against one another by order.
            // Otherwise each call gets its own StartElement, and the default -1 is used where
            // order does not matter.
            start = start ?? host.Add("StartElement");
            if (sendType == null)
            {
                host.Link(start, "DoStart", target, input, order);
                return;
            }
            // A Vector3 becomes an anonymous object with x, y and z, so the JSON holds the three
            // components as fields; other values go into Value unchanged.
            var send = host.Add(sendType, new { Value = value is Vector3 v ? new { v.x, v.y, v.z } : value });
            host.Link(start, "DoStart", send, "Input", order);
            host.Link(send, "Output", target, input);
        }

        internal static GameObject Go(string name, Vector3 position, string tag = "Untagged", int layer = 0)
        {
            var go = new GameObject(name) { tag = tag, layer = layer };
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// Objects are placed to separate the searches: Target and Other tagged Enemy, Near and Far
        /// tagged Item on layer 8, WrongLayer tagged Item on layer 0, and Gone, destroyed before
        /// Run.
        /// </summary>
        [Fact]
        public void GameObject_ActivatesAddsComponentsAndIsFoundByNameTagAndDistance()
        {
            using (var host = new DiagramHost())
            {
                var a = Go("Target", Vector3.zero, "Enemy");
                var b = Go("Other", new Vector3(3, 0, 0), "Enemy");
                var near = Go("Near", new Vector3(1, 0, 0), "Item", 8);
                Go("Far", new Vector3(20, 0, 0), "Item", 8);
                Go("WrongLayer", new Vector3(2, 0, 0), "Item", 0);
                var gone = Go("Gone", Vector3.zero);

                // Value false is set at order 0 and read at order 1, so Other ends inactive and
                // probe 1 sees false.
                var active = host.Add("GameObjectActive", new { Value = false });
                Target(host, active, b);
                AtStart(host, active, "SetInternal", 0);
                AtStart(host, active, "Get", 1);
                host.Link(active, "ReturnValue", host.Probe(1), "DataMessage");
                // Gone is destroyed before Run, so SetExternal must not send CompleteSet, and
                // probe 2 stays at 0.
                var destroyed = host.Add("GameObjectActive");
                Target(host, destroyed, gone);
                AtStart(host, destroyed, "SetExternal", -1, "SendBool", false);
                host.Link(destroyed, "CompleteSet", host.Probe(2), "EmptyMessage");

                var add = host.Add("GameObjectAddComponent", new { ComponentName = new { Name = "BoxCollider" } });
                AtStart(host, add, "GameObj", -1, "SendVSObject", host.Object(a));
                host.Link(add, "ObjComponent", host.Probe(3), "DataMessage");

                // "Target" is found and "Nobody" is not, giving Result true then false. GameObj
                // follows only the hit, so probe 5 holds Target alone.
                var byName = host.Add("SearchGameObjectByName", new { Name = "Target" });
                AtStart(host, byName, "InternalName");
                AtStart(host, byName, "ExternalName", -1, "SendString", "Nobody");
                host.Link(byName, "Result", host.Probe(4), "DataMessage");
                host.Link(byName, "GameObj", host.Probe(5), "DataMessage");

                // AllMatches sends every Item object, and Near, Far and WrongLayer make three
                // GameObj messages.
                var byTag = host.Add("SearchGameObjectByTag", new { Tag = "Item", AllMatches = true });
                AtStart(host, byTag, "InternalTag");
                host.Link(byTag, "GameObj", host.Probe(6), "DataMessage");

                // m_Bits 1 << 8 = 256 is a mask holding layer 8 only, and distance 5 is measured
                // from Target at the origin. Near at 1 qualifies, Far at 20 is too far, and
                // WrongLayer at 2 sits on layer 0, so probe 7 receives Near only.
                var byDistance = host.Add("SearchGameObjectByDistance", new { SearchInLayer = new { m_Bits = 1 << 8 }, SearchByTag = "", DefaultDistance = 5f });
                Target(host, byDistance, a);
                AtStart(host, byDistance, "Search");
                host.Link(byDistance, "GameObj", host.Probe(7), "DataMessage");
                // Alone is both the search's target and the only Solo object, so Result false
                // shows the target itself is left out.
                var alone = host.Add("SearchGameObjectByDistance", new { SearchByTag = "Solo", OnlyNearest = true });
                Target(host, alone, Go("Alone", Vector3.zero, "Solo"));
                AtStart(host, alone, "Search");
                host.Link(alone, "Result", host.Probe(8), "DataMessage");

                Object.DestroyImmediate(gone);
                host.Run();

                Assert.False(b.activeSelf);
                Assert.Equal(new object[] { false }, host.Values(1));
                Assert.Equal(0, host.Count(2));
                Assert.Same(a.GetComponent<BoxCollider>(), ((VSObject)host.Values(3).Single()).Obj);
                Assert.Equal(new object[] { true, false }, host.Values(4));
                Assert.Same(a, ((VSObject)host.Values(5).Single()).Obj);
                Assert.Equal(3, host.Count(6));
                Assert.Equal(new[] { near }, host.Values(7).Select(v => ((VSObject)v).Obj));
                Assert.Equal(new object[] { false }, host.Values(8));
            }
        }

        /// <summary>
        /// The camera sits at z = -10 and the point at z = 5, 15 units ahead. Plane 15 therefore
        /// puts the screen and viewport conversions back on that depth, and they must return the
        /// point within 1e-3. NotEqual checks that the screen position is not just the world x and
        /// y.
        /// </summary>
        [Fact]
        public void Camera_ConversionsRoundTripAPointAndSettersApply()
        {
            using (var host = new DiagramHost())
            {
                var camera = Go("Camera", new Vector3(1, 2, -10)).AddComponent<Camera>();
                var point = new Vector3(3, -1, 5);

                var toScreen = host.Add("CameraWorldToScreen");
                var fromScreen = host.Add("CameraScreenToWorld", new { Plane = 15f });
                var toViewport = host.Add("CameraWorldToViewport");
                var fromViewport = host.Add("CameraViewportToWorld", new { Plane = 15f });
                var fov = host.Add("CameraSetFoV", new { FieldOfView = 90 });
                var depth = host.Add("CameraSetDepth");
                foreach (var element in new[] { toScreen, fromScreen, toViewport, fromViewport, fov, depth })
                {
                    Target(host, element, camera);
                }
                AtStart(host, toScreen, "WorldPosition", -1, "SendVector3", point);
                AtStart(host, toViewport, "WorldPosition", -1, "SendVector3", point);
                host.Link(toScreen, "ScreenPosition", fromScreen, "ScreenPosition");
                host.Link(toViewport, "ViewportPosition", fromViewport, "ViewportPosition");
                host.Link(toScreen, "ScreenPosition", host.Probe(1), "DataMessage");
                host.Link(fromScreen, "WorldPosition", host.Probe(2), "DataMessage");
                host.Link(fromViewport, "WorldPosition", host.Probe(3), "DataMessage");
                // Field of view is set internally at order 2, and depth is set externally to 4 at
                // order 3 with one Complete.
                AtStart(host, fov, "SetInternal", 2);
                AtStart(host, depth, "SetExternal", 3, "SendInt", 4);
                host.Link(depth, "Complete", host.Probe(4), "EmptyMessage");

                host.Run();

                var screen = (Vector3)host.Values(1).Single();
                Assert.NotEqual(new Vector2(point.x, point.y), new Vector2(screen.x, screen.y));
                Assert.True(Vector3.Distance(point, (Vector3)host.Values(2).Single()) < 1e-3f);
                Assert.True(Vector3.Distance(point, (Vector3)host.Values(3).Single()) < 1e-3f);
                Assert.Equal(90f, camera.fieldOfView);
                Assert.Equal(4f, camera.depth);
                Assert.Equal(1, host.Count(4));
            }
        }

        /// <summary>
        /// The camera at the origin sees the box 10 units ahead. In fires once while the box stays
        /// visible, and Out fires when it moves to x = 100. In fires again when it returns to (1,
        /// 1, 10), giving two In and one Out.
        /// </summary>
        [Fact]
        public void InViewport_FiresInOnceAndOutWhenTheObjectLeaves()
        {
            using (var host = new DiagramHost())
            {
                Go("Main", Vector3.zero, "MainCamera").AddComponent<Camera>();
                var box = Go("Box", new Vector3(0, 0, 10));
                var check = host.Add("CheckingObjectInViewPort");
                Target(host, check, box);
                host.Link(check, "In", host.Probe(1), "EmptyMessage");
                host.Link(check, "Out", host.Probe(2), "EmptyMessage");

                host.Run(0.5f);
                Assert.Equal(1, host.Count(1));
                Assert.Equal(0, host.Count(2));

                box.transform.position = new Vector3(100, 0, 10);
                EngineLoop.Run(0.5f);
                box.transform.position = new Vector3(1, 1, 10);
                EngineLoop.Run(0.5f);

                Assert.Equal(2, host.Count(1));
                Assert.Equal(1, host.Count(2));
            }
        }

        /// <summary>
        /// Colour and sorting order read back what was set, and the sprite comes back as the same
        /// instance. The flags must end both on: X from the internal pair, Y from the external
        /// true. flipNothing targets an object with no SpriteRenderer and must still send Complete
        /// once.
        /// </summary>
        [Fact]
        public void Sprite_ColourOrderSpriteAndFlipReachTheRenderer()
        {
            using (var host = new DiagramHost())
            {
                var renderer = Go("Sprite", Vector3.zero).AddComponent<SpriteRenderer>();
                var plain = Go("Plain", Vector3.zero);
                var sprite = Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero);

                var color = host.Add("SpriteSetGetColor", new { Value = new Color(1f, 0f, 0f, 1f) });
                var order = host.Add("SpriteSetGetSortingOrder");
                var image = host.Add("SpriteSetGetSprite");
                var flip = host.Add("SpriteFlip", new { FlipX = true, FlipY = false });
                var flipNothing = host.Add("SpriteFlip", new { FlipX = true });
                foreach (var element in new[] { color, order, image, flip })
                {
                    Target(host, element, renderer.gameObject);
                }
                Target(host, flipNothing, plain);
                AtStart(host, color, "SetInternal", 0);
                AtStart(host, color, "Get", 1);
                host.Link(color, "ReturnValue", host.Probe(1), "DataMessage");
                AtStart(host, order, "SetExternal", 0, "SendInt", 7);
                AtStart(host, order, "Get", 1);
                host.Link(order, "ReturnValue", host.Probe(2), "DataMessage");
                AtStart(host, image, "SetExternal", 0, "SendVSObject", host.Object(sprite));
                AtStart(host, image, "Get", 1);
                host.Link(image, "ReturnValue", host.Probe(3), "DataMessage");
                AtStart(host, flip, "InternalXY");
                AtStart(host, flip, "ExternalY", -1, "SendBool", true);
                AtStart(host, flipNothing, "InternalXY");
                host.Link(flipNothing, "Complete", host.Probe(4), "EmptyMessage");

                host.Run();

                Assert.Equal(new object[] { new Color(1f, 0f, 0f, 1f) }, host.Values(1));
                Assert.Equal(new object[] { 7 }, host.Values(2));
                Assert.Equal(7, renderer.sortingOrder);
                Assert.Same(sprite, ((VSObject)host.Values(3).Single()).Obj);
                Assert.True(renderer.flipX);
                Assert.True(renderer.flipY);
                Assert.Equal(1, host.Count(4));
            }
        }

        /// <summary>
        /// One shared StartElement runs orders 0, 1 and 2: flip X on First, point the variable at
        /// Second, then flip Y. First keeping only X shows SpriteFlip reads the variable at each
        /// call.
        /// </summary>
        [Fact]
        public void SpriteFlip_FollowsItsObjectVariableToAnotherSprite()
        {
            using (var host = new DiagramHost())
            {
                var first = Go("First", Vector3.zero).AddComponent<SpriteRenderer>();
                var second = Go("Second", Vector3.zero).AddComponent<SpriteRenderer>();
                var variable = host.Add("VariableVSObject", new { _value = host.Object(first.gameObject) });
                var flip = host.Add("SpriteFlip");
                var change = host.Add("SetGetVariableVSObject");
                host.LinkVariable(flip, "UnityObject", variable);
                host.LinkVariable(change, "Variable", variable);
                var start = host.Add("StartElement");
                AtStart(host, flip, "ExternalX", 0, "SendBool", true, start);
                AtStart(host, change, "SetExternal", 1, "SendVSObject", host.Object(second.gameObject), start);
                AtStart(host, flip, "ExternalY", 2, "SendBool", true, start);

                host.Run();

                Assert.True(first.flipX && !first.flipY);
                Assert.True(second.flipY);
            }
        }

        /// <summary>
        /// Walker's own speed is 0, so DefaultSpeed 2 must drive it. Moving from the origin toward
        /// (0, 0, 3), one second covers 2 units and leaves 1, and the next second arrives with
        /// Success true once. The eleventh velocity is (0, 0, 2). Halt is stopped at order 1 right
        /// after its destination, so it never moves or reports velocity.
        /// </summary>
        [Fact]
        public void NavMeshAgent_WalksToItsDestinationUntilStopped()
        {
            using (var host = new DiagramHost())
            {
                var walker = Go("Walker", Vector3.zero).AddComponent<NavMeshAgent>();
                var stopped = Go("Stopped", Vector3.zero).AddComponent<NavMeshAgent>();
                var move = host.Add("NavMeshAgentMoving", new { DefaultSpeed = 2f });
                var halt = host.Add("NavMeshAgentMoving");
                Target(host, move, walker);
                Target(host, halt, stopped);
                walker.speed = 0f;
                var start = host.Add("StartElement");
                AtStart(host, move, "SetDestination", -1, "SendVector3", new Vector3(0, 0, 3), start);
                AtStart(host, halt, "SetDestination", 0, "SendVector3", new Vector3(0, 0, 3), start);
                AtStart(host, halt, "SetState", 1, "SendBool", false, start);
                host.Link(move, "Success", host.Probe(1), "DataMessage");
                host.Link(move, "Velocity", host.Probe(2), "DataMessage");
                host.Link(halt, "Velocity", host.Probe(3), "DataMessage");

                host.Run(1f);
                Assert.Equal(1f, walker.remainingDistance, 1);
                EngineLoop.Run(1f);

                Assert.Equal(new object[] { true }, host.Values(1));
                Assert.Equal(new Vector3(0, 0, 2), host.Values(2).Skip(10).First());
                Assert.Equal(new Vector3(0, 0, 3), walker.transform.position);
                Assert.Equal(0, host.Count(3));
                Assert.Equal(Vector3.zero, stopped.transform.position);
            }
        }

        /// <summary>
        /// Emit sends its internal 5, then an external 3, for 8 particles. Simulate with Restart
        /// false must put the child at 2 seconds and leave it paused. Frame 15 of a 30 fps,
        /// 1-second clip falls at 0.5 s of each pass, so 1.6 s fires Step at 0.5 and 1.5, twice.
        /// </summary>
        [Fact]
        public void ParticlesAndAnimator_KeepTheirStateAndParameters()
        {
            using (var host = new DiagramHost())
            {
                var particles = Go("Particles", Vector3.zero).AddComponent<ParticleSystem>();
                var child = Go("Child", Vector3.zero).AddComponent<ParticleSystem>();
                child.transform.SetParent(particles.transform);
                var clip = new AnimationClip { frameRate = 30f, length = 1f };
                var animator = Go("Animated", Vector3.zero).AddComponent<Animator>();
                animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };

                var play = host.Add("ParticlePlayStopPause");
                var emit = host.Add("ParticleEmit", new { EmitCount = 5 });
                var simulate = host.Add("ParticleSimulate", new { Restart = false });
                Target(host, play, particles);
                Target(host, emit, particles);
                Target(host, simulate, child);
                AtStart(host, play, "Play", 0);
                AtStart(host, emit, "SetInternal", 1);
                AtStart(host, emit, "SetExternal", 2, "SendInt", 3);
                AtStart(host, simulate, "Simulate", -1, "SendFloat", 2f);

                // Bool is set internally and read back true, Float gets an external 2.5, Int takes
                // its internal 3, and trigger Jump must read as set.
                var setBool = host.Add("MecanimSetGetBool", new { Parameter = new { Name = "Run" }, Value = true });
                var setFloat = host.Add("MecanimSetGetFloat", new { Parameter = new { Name = "Speed" } });
                var setInt = host.Add("MecanimSetGetInt", new { Parameter = new { Name = "Lives" }, Value = 3 });
                var trigger = host.Add("MecanimTrigger", new { Parameter = new { Name = "Jump" } });
                var events = host.Add("AnimationEventElement", new { Event = new { ClipIndex = 0, FrameEvents = new[] { new { Name = "Step", Frame = 15 } } } });
                foreach (var element in new[] { setBool, setFloat, setInt, trigger, events })
                {
                    Target(host, element, animator);
                }
                AtStart(host, setBool, "SetInternal", 0);
                AtStart(host, setBool, "Get", 1);
                host.Link(setBool, "ReturnValue", host.Probe(2), "DataMessage");
                AtStart(host, setFloat, "SetExternal", -1, "SendFloat", 2.5f);
                AtStart(host, setInt, "SetInternal");
                AtStart(host, trigger, "Set");
                host.Link(events, "Step", host.Probe(3), "EmptyMessage");

                host.Run(1.6f);

                Assert.True(particles.isPaused == false && particles.isPlaying && child.isPaused);
                Assert.Equal(8, particles.particleCount);
                Assert.Equal(2f, child.time);
                Assert.Equal(new object[] { true }, host.Values(2));
                Assert.Equal(2.5f, animator.GetFloat("Speed"));
                Assert.Equal(3, animator.GetInteger("Lives"));
                Assert.True(animator.GetBool("Jump"));
                Assert.Equal(2, host.Count(3));
            }
        }
    }
}
