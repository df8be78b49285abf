/*
 * Tests the physics diagram elements against real colliders and rigidbodies placed with helpers
 * from SceneElementTests. Casts are started by one StartElement that sends SetSource, SetDirection
 * and then the cast input. Their hits are read through hit-parameter elements into numbered
 * probes. Collision and trigger elements are fed by sending Unity's physics messages to their
 * target object. Force and state elements change bodies whose velocity, mass and flags are
 * asserted after a single Run.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Evrofen.Tests.SceneElementTests;

namespace Evrofen.Tests
{
    public class PhysicsElementTests
    {
        /// <summary>
        /// Turns a vector into an anonymous x, y, z object, the shape element settings and Send
        /// values take here.
        /// </summary>
        private static object V(Vector3 v)
        {
            return new { v.x, v.y, v.z };
        }

        /// <summary>
        /// Creates an untagged object through Go at the position and layer, then adds the
        /// component; layer 0 is the only one the casts' mask of 1 covers.
        /// </summary>
        private static T Body<T>(string name, Vector3 position, int layer = 0) where T : Component
        {
            return Go(name, position, "Untagged", layer).AddComponent<T>();
        }

        /// <summary>A cast element from source along direction, started in order by one StartElement.</summary>
        private static string Cast(DiagramHost host, string type, object settings, object source, object direction, string sendType, string run)
        {
            var start = host.Add("StartElement");
            var cast = host.Add(type, settings);
            // Orders 0, 1 and 2 make source and direction reach the element before the input that
            // runs the cast.
            AtStart(host, cast, "SetSource", 0, sendType, source, start);
            AtStart(host, cast, "SetDirection", 1, sendType, direction, start);
            AtStart(host, cast, run, 2, null, null, start);
            return cast;
        }

        /// <summary>
        /// Routes the cast's hit through a parameter element to the probe; the parameter id is
        /// returned so more of its outputs can be linked.
        /// </summary>
        private static object Hit(DiagramHost host, string cast, string parameterType, int probe)
        {
            var parameter = host.Add(parameterType);
            host.Link(cast, "RaycastHit", parameter, "Data");
            host.Link(parameter, "GameObj", host.Probe(probe), "DataMessage");
            return parameter;
        }

        [Fact]
        public void Casts_ReportTheColliderTheyHitAndMissWhatIsOffTheirPath()
        {
            using (var host = new DiagramHost())
            {
                // A default box is one unit wide, so Near spans z 4.5 to 5.5 and a ray from the
                // origin hits it at distance 4.5.
                var near = Body<BoxCollider>("Near", new Vector3(0, 0, 5));
                var body = near.gameObject.AddComponent<Rigidbody>();
                var far = Body<BoxCollider>("Far", new Vector3(0, 0, 10));
                var aside = Body<BoxCollider>("Aside", new Vector3(5, 0, 5));
                // Nearest on the ray but on layer 8, outside the mask m_Bits = 1, so the 3D casts
                // pass it by.
                Body<BoxCollider>("OtherLayer", new Vector3(0, 0, 3), 8);
                var flat = Body<BoxCollider2D>("Flat", new Vector3(0, 5, 0));
                var all = new { Layers = new { m_Bits = 1 }, MaxDistance = 100f };

                var ray = Cast(host, "PhysicsRaycast", new { all.Layers, all.MaxDistance, PhyicsRaycast = 1 }, V(Vector3.zero), V(Vector3.forward), "SendVector3", "Raycast");
                var hit = Hit(host, ray, "PhysicsRaycastHitParameter", 1);
                host.Link((string)hit, "Distance", host.Probe(2), "DataMessage");
                host.Link((string)hit, "RigidBody", host.Probe(3), "DataMessage");
                // CastAll reports every hit on the path, Near before Far.
                var rayAll = Cast(host, "PhysicsRaycast", new { all.Layers, all.MaxDistance, PhyicsRaycast = 1, CastAll = true }, V(Vector3.zero), V(Vector3.forward), "SendVector3", "Raycast");
                Hit(host, rayAll, "PhysicsRaycastHitParameter", 4);
                // Radius 1 from x = 4 sweeps x 3 to 5: it reaches Aside, whose box starts at 4.5,
                // but not Near, which ends at 0.5.
                var sphere = Cast(host, "PhysicsSphereCast", new { all.Layers, all.MaxDistance, PhyicsRaycast = 1, DefaultRadius = 1f }, V(new Vector3(4, 0, 0)), V(Vector3.forward), "SendVector3", "Raycast");
                Hit(host, sphere, "PhysicsRaycastHitParameter", 6);
                // The 2D ray goes up from the origin to Flat at y = 5.
                var ray2D = Cast(host, "PhysicsRaycast2D", all, new { x = 0f, y = 0f }, new { x = 0f, y = 1f }, "SendVector2", "Raycast");
                Hit(host, ray2D, "PhysicsRaycastHit2DParameter", 7);
                // From x = 1.2 a radius-1 circle covers x 0.2 to 2.2, overlapping Flat's box edge
                // at 0.5, so it hits although its centre line misses.
                var circle = Cast(host, "PhysicsCircleCast", new { all.Layers, all.MaxDistance, DefaultRadius = 1f }, new { x = 1.2f, y = 0f }, new { x = 0f, y = 1f }, "SendVector2", "CircleCast");
                Hit(host, circle, "PhysicsRaycastHit2DParameter", 8);

                var camera = Go("Camera", Vector3.zero).AddComponent<Camera>();
                var toRay = host.Add("CameraScreenToRay");
                Target(host, toRay, camera);
                AtStart(host, toRay, "ScreenPosition", -1, "SendVector3", V(new Vector3(Screen.width / 2f, Screen.height / 2f, 0)));
                // Has no source or direction of its own; it casts along the ray CameraScreenToRay
                // sends to RaycastRay.
                var byRay = host.Add("PhysicsRaycast", new { all.Layers, all.MaxDistance });
                host.Link(toRay, "WorldRay", byRay, "RaycastRay");
                Hit(host, byRay, "PhysicsRaycastHitParameter", 10);

                host.Run();

                Assert.Same(near.gameObject, ((VSObject)host.Values(10).Single()).Obj);
                Assert.Same(near.gameObject, ((VSObject)host.Values(1).Single()).Obj);
                // Compared to three decimal places.
                Assert.Equal(4.5f, (float)host.Values(2).Single(), 3);
                Assert.Same(body, ((VSObject)host.Values(3).Single()).Obj);
                Assert.Equal(new[] { near.gameObject, far.gameObject }, host.Values(4).Select(v => ((VSObject)v).Obj));
                Assert.Same(aside.gameObject, ((VSObject)host.Values(6).Single()).Obj);
                Assert.Same(flat.gameObject, ((VSObject)host.Values(7).Single()).Obj);
                Assert.Same(flat.gameObject, ((VSObject)host.Values(8).Single()).Obj);
            }
        }

        [Fact]
        public void CollisionsAndTriggers_ReachTheirOutputsUntilStopped()
        {
            using (var host = new DiagramHost())
            {
                var target = Go("Target", Vector3.zero);
                var other = Body<SphereCollider>("Other", Vector3.one);
                var other2D = Body<CircleCollider2D>("Other2D", Vector3.one);
                // Destroyed before Run, so the element targeting it reports that its target is not
                // a GameObject.
                var gone = Go("Gone", Vector3.zero);

                var trigger = host.Add("PhysicsTrigger", new { Events = new { } });
                var collision = host.Add("PhysicsCollision", new { Events = new { } });
                var trigger2D = host.Add("PhysicsTrigger2D", new { Events = new { } });
                var collision2D = host.Add("PhysicsCollision2D", new { Events = new { _mask = 1 } });
                var wrong = host.Add("PhysicsTrigger", new { Events = new { } });
                foreach (var element in new[] { trigger, collision, trigger2D, collision2D })
                {
                    Target(host, element, target);
                }
                Target(host, wrong, gone);
                var enter = host.Add("PhysicsColliderParameter");
                host.Link(trigger, "Enter", enter, "Data");
                host.Link(enter, "GameObj", host.Probe(1), "DataMessage");
                // Exit goes straight to a probe, so probe 2 receives the Collider itself rather
                // than a wrapped GameObject.
                host.Link(trigger, "Exit", host.Probe(2), "DataMessage");
                var hit = host.Add("PhysicsCollisionParameter");
                host.Link(collision, "Enter", hit, "Data");
                host.Link(hit, "GameObj", host.Probe(3), "DataMessage");
                host.Link(hit, "ContactPoint", host.Probe(4), "DataMessage");
                host.Link(trigger2D, "Stay", host.Probe(5), "DataMessage");
                var hit2D = host.Add("PhysicsCollision2DParameter");
                host.Link(collision2D, "Enter", hit2D, "Data");
                host.Link(hit2D, "RelativeVelocity", host.Probe(6), "DataMessage");
                // After 0.5 s this stops the 3D trigger; the second OnTriggerEnter sent later must
                // not reach probe 1.
                var stopAt = host.Add("DelayElement", new { Delay = 0.5f });
                AtStart(host, stopAt, "Start");
                host.Link(stopAt, "Complete", trigger, "Stop");

                Object.DestroyImmediate(gone);
                host.Run();
                Assert.Contains(host.Errors, e => e.Contains("target is not GameObject"));
                host.Errors.Clear();
                // Events arrive by SendMessage instead of a physics step, so each handler runs
                // once per call.
                target.SendMessage("OnTriggerEnter", other);
                target.SendMessage("OnTriggerExit", other);
                target.SendMessage("OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { point = Vector3.up } } });
                target.SendMessage("OnTriggerStay2D", other2D);
                target.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other2D, relativeVelocity = Vector2.one });
                // Nothing is linked to this exit; DontRequireReceiver keeps SendMessage from
                // logging if no handler takes it.
                target.SendMessage("OnCollisionExit2D", new Collision2D { collider = other2D }, SendMessageOptions.DontRequireReceiver);
                // Runs past the 0.5 s delay so Stop has reached the trigger.
                EngineLoop.Run(1f);
                target.SendMessage("OnTriggerEnter", other);

                Assert.Same(other.gameObject, ((VSObject)host.Values(1).Single()).Obj);
                Assert.Same(other, host.Values(2).Single());
                Assert.Same(other.gameObject, ((VSObject)host.Values(3).Single()).Obj);
                Assert.Equal(new object[] { Vector3.up }, host.Values(4));
                Assert.Same(other2D, host.Values(5).Single());
                Assert.Equal(new object[] { Vector2.one }, host.Values(6));
            }
        }

        [Fact]
        public void Forces_AndRigidbodyStateChangeTheBodies()
        {
            // Gravity is global and SetGravity changes it, so the finally block restores it.
            var gravity = Physics.gravity;
            try
            {
                using (var host = new DiagramHost())
                {
                    var pushed = Body<Rigidbody>("Pushed", Vector3.zero);
                    // Impulse (0, 0, 10) on mass 2 gives velocity (0, 0, 5), so the force acts
                    // while the mass is still 2, before SetMass makes it 3.
                    pushed.mass = 2f;
                    var turned = Body<Rigidbody>("Turned", Vector3.zero);
                    // Yawed 90 degrees, its local forward is world +x, so the relative velocity
                    // change of 1 ends up as (1, 0, 0).
                    turned.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
                    // Placed 2 units along +z; the explosion leaves it moving along +z at 5.
                    var blown = Body<Rigidbody>("Blown", new Vector3(0, 0, 2));
                    var flat = Body<Rigidbody2D>("Flat", Vector3.zero);
                    var sleeper = Body<Rigidbody>("Sleeper", Vector3.zero);
                    var walls = Go("Walls", Vector3.zero);
                    var wallA = walls.AddComponent<BoxCollider>();
                    var wallB = walls.AddComponent<SphereCollider>();

                    var force = host.Add("PhysicsRigidbodyForce", new { DefualtForce = V(new Vector3(0, 0, 10)), Mode = ForceMode.Impulse });
                    var relative = host.Add("PhysicsRigidbodyForce", new { PhysicForce = 2, DefualtForce = V(Vector3.forward), Mode = ForceMode.VelocityChange });
                    var explosion = host.Add("PhysicsRigidbodyExplosion", new { DefaultForce = 10f, DefaultRadius = 4f, Mode = ForceMode.Impulse });
                    // Impulse (2, 0) on the default mass of 1 gives velocity (2, 0).
                    var force2D = host.Add("PhysicsRigidbody2DForce", new { DefualtForce = new { x = 2f, y = 0f }, Mode = ForceMode2D.Impulse });
                    var settings = host.Add("PhysicsRigidbody");
                    var state = host.Add("PhysicsRigidbodyState");
                    // SetInternal applies InternalValue, false here, to both colliders on Walls.
                    var colliders = host.Add("PhysicsCollidersState", new { InternalValue = false });
                    var setGravity = host.Add("PhysicsGravity");
                    Target(host, force, pushed);
                    Target(host, relative, turned);
                    Target(host, explosion, blown);
                    Target(host, force2D, flat);
                    Target(host, settings, pushed);
                    Target(host, state, sleeper);
                    Target(host, colliders, walls);
                    AtStart(host, force, "AddForce");
                    AtStart(host, relative, "AddRelativeForce");
                    AtStart(host, explosion, "DoExplosion");
                    AtStart(host, force2D, "AddForce");
                    AtStart(host, settings, "SetMass", -1, "SendFloat", 3f);
                    AtStart(host, settings, "SetUseGravity", -1, "SendBool", false);
                    AtStart(host, state, "Sleep");
                    AtStart(host, colliders, "SetInternal");
                    AtStart(host, setGravity, "SetGravity", -1, "SendVector3", V(new Vector3(0, -1, 0)));
                    // Fires once per setter call, SetMass and SetUseGravity, hence a count of 2.
                    host.Link(settings, "Complete", host.Probe(2), "EmptyMessage");
                    // Each of these three force elements completes once; the explosion is not
                    // linked, so the count is 3.
                    foreach (var pushing in new[] { force, relative, force2D })
                    {
                        host.Link(pushing, "Complete", host.Probe(3), "EmptyMessage");
                    }

                    host.Run();

                    Assert.Equal(new Vector3(0, 0, 5), pushed.velocity);
                    // A tolerance is used because the rotation leaves tiny float errors in the
                    // velocity.
                    Assert.True(Vector3.Distance(new Vector3(1, 0, 0), turned.velocity) < 1e-4f);
                    Assert.Equal(new Vector3(0, 0, 5), blown.velocity);
                    Assert.Equal(new Vector2(2, 0), flat.velocity);
                    Assert.Equal(3f, pushed.mass);
                    Assert.False(pushed.useGravity);
                    Assert.Equal(2, host.Count(2));
                    Assert.Equal(3, host.Count(3));
                    Assert.True(sleeper.IsSleeping());
                    Assert.False(wallA.enabled || wallB.enabled);
                    Assert.Equal(new Vector3(0, -1, 0), Physics.gravity);
                }
            }
            finally
            {
                Physics.gravity = gravity;
            }
        }
    }
}
