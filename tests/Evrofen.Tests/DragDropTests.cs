/*
 * Checks drag and drop between diagram source and target elements for UI, 3D and 2D objects, and
 * the pool that reuses returned objects. Each scene object reaches its element through a
 * VariableVSObject linked to the element's UnityObject variable. The diagram is run once, and
 * drags are then sent straight to the dragged object as pointer events. Probes record which
 * targets collected which ids and whether each drop succeeded.
 */
using Evrofen;
using Evrofen.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Evrofen.Tests
{
    public class DragDropTests
    {
        /// <summary>
        /// Adds an element of the given type and gives it the target object through a new
        /// VariableVSObject that names the object by the host's link id.
        /// </summary>
        private static string On(DiagramHost host, string type, Object target, object settings)
        {
            var element = host.Add(type, settings);
            host.LinkVariable(element, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(target) }));
            return element;
        }

        /// <summary>Drags the object by the pointer between two screen points, as the EventSystem would.</summary>
        private static void Drag(GameObject dragged, Vector2 from, Vector2 to)
        {
            // All three events share one PointerEventData. Begin uses the start point, while drag
            // and end use the finish point, with no frames in between.
            var data = new PointerEventData(EventSystem.current) { position = from };
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
            data.position = to;
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        }

        [Fact]
        public void Drag_OntoItsTargetSucceedsWithTheIdAndOntoAWrongTargetFailsAndRestores()
        {
            using (var host = new DiagramHost())
            {
                new GameObject("DragDrop").AddComponent<DragDropHelper>();
                var wheel = new GameObject("Wheel", typeof(RectTransform));
                var door = new GameObject("Door", typeof(RectTransform));
                // The wheel sits at the origin, the door 300 below it, the wheel slot 300 to the
                // right and the 100-unit box 300 above, so each drop point lies near just one
                // target.
                door.transform.position = new Vector3(0f, -300f, 0f);
                var slot = new GameObject("WheelSlot", typeof(RectTransform));
                slot.transform.position = new Vector3(300f, 0f, 0f);
                var box = new GameObject("Box").AddComponent<BoxCollider>();
                box.transform.position = new Vector3(0f, 300f, 0f);
                box.size = new Vector3(100f, 100f, 100f);
                // The camera is tagged MainCamera so Camera.main finds it. Its orthographic view
                // maps the world points of the bolt and hole to screen points.
                var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                camera.orthographic = true;
                camera.transform.position = new Vector3(0f, 0f, -10f);
                var bolt = new GameObject("Bolt").AddComponent<SpriteRenderer>();
                bolt.sortingOrder = 3;
                bolt.transform.position = new Vector3(-3f, 0f, 0f);
                var hole = new GameObject("Hole").AddComponent<BoxCollider2D>();
                // The hole's default 1x1 collider spans 2.5 to 3.5 in x and 0.5 to 1.5 in y, so
                // the bolt's drop point (3.25, 1.25) lies inside it.
                hole.transform.position = new Vector3(3f, 1f, 0f);

                var wheelSource = On(host, "DragSourceElement", wheel, new { ObjectId = "wheel", IsUnityGUI = true, UseRestorePosition = true });
                var doorSource = On(host, "DragSourceElement", door, new { ObjectId = "door", IsUnityGUI = true, UseRestorePosition = true, UseTouchPoint = false });
                var slotTarget = On(host, "DropGUITargetElement", slot, new { CollectObjectId = new[] { "wheel" } });
                var boxTarget = On(host, "Drop3DTargetElement", box.gameObject, new { CollectObjectId = new[] { "door" } });
                var boltSource = On(host, "DragSourceElement", bolt.gameObject, new { ObjectId = "bolt", PlaceSortingOrder = -1 });
                var holeTarget = On(host, "Drop2DTargetElement", hole.gameObject, new { CollectObjectId = new[] { "bolt" } });
                // A 2D target with no object linked also asks for "door"; the door's drop onto the
                // box must still succeed and log no error.
                host.Add("Drop2DTargetElement", new { CollectObjectId = new[] { "door" } });
                host.Link(holeTarget, "CollectedId", host.Probe(8), "DataMessage");
                host.Link(slotTarget, "CollectedId", host.Probe(1), "DataMessage");
                host.Link(slotTarget, "FailCollect", host.Probe(2), "EmptyMessage");
                host.Link(boxTarget, "CollectedId", host.Probe(3), "DataMessage");
                host.Link(boxTarget, "CollectedObj", host.Probe(4), "DataMessage");
                host.Link(wheelSource, "SuccessDrop", host.Probe(5), "EmptyMessage");
                host.Link(doorSource, "UnsuccessDrop", host.Probe(6), "EmptyMessage");
                host.Link(doorSource, "SuccessDrop", host.Probe(7), "EmptyMessage");

                host.Run();
                // The wheel lands near the slot, which collects "wheel". The door lands near the
                // same slot, which rejects it, so the slot fails and the door is restored to its
                // start.
                Drag(wheel, wheel.transform.position, new Vector2(310f, 20f));
                Drag(door, door.transform.position, new Vector2(290f, -10f));

                Assert.Equal(new object[] { "wheel" }, host.Values(1));
                Assert.Equal(1, host.Count(5));
                Assert.Equal(1, host.Count(2));
                Assert.Equal(1, host.Count(6));
                Assert.Equal(new Vector3(0f, -300f, 0f), door.transform.position);

                // The door, now back below, is dropped over the box, and the bolt over the hole,
                // with world points turned into screen points.
                Drag(door, door.transform.position, new Vector2(20f, 310f));
                Drag(bolt.gameObject, camera.WorldToScreenPoint(bolt.transform.position), camera.WorldToScreenPoint(new Vector3(3.25f, 1.25f, 0f)));

                Assert.Equal(new object[] { "door" }, host.Values(3));
                Assert.Same(door, ((VSObject)host.Values(4)[0]).Obj);
                Assert.Equal(1, host.Count(7));
                // A successful drop leaves the wheel at its drop point rather than restoring it.
                Assert.Equal(new Vector3(310f, 20f, 0f), wheel.transform.position);
                Assert.Equal(new object[] { "bolt" }, host.Values(8));
                Assert.True((new Vector3(3.25f, 1.25f, 0f) - bolt.transform.position).magnitude < 0.001f);
                // The bolt's sorting order is 3 again after the drop, even though
                // PlaceSortingOrder is -1.
                Assert.Equal(3, bolt.sortingOrder);
            }
        }

        [Fact]
        public void Pool_HandsBackAReturnedObjectUnderItsGroupOnly()
        {
            using (var host = new DiagramHost())
            {
                var pool = new GameObject("Pool").AddComponent<PoolObjectManager>();
                var prefab = new GameObject("Cone");
                var holder = new GameObject("Road");

                // The returned cone keeps the prefab's name. Destroy files it under that name,
                // deactivates it and detaches it from Road.
                var cone = PoolObjectManager.Instance.Create(prefab);
                cone.name = prefab.name;
                cone.transform.SetParent(holder.transform);
                PoolObjectManager.Instance.Destroy(cone.name, cone);

                Assert.False(cone.activeSelf);
                Assert.Null(cone.transform.parent);
                // A prefab with another name gets a new object, while the prefab named Cone gets
                // the stored cone back at the given position.
                Assert.NotSame(cone, PoolObjectManager.Instance.Create(new GameObject("Barrel")));
                Assert.Same(cone, pool.Create(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity));
                Assert.Equal(new Vector3(1f, 2f, 3f), cone.transform.position);
                // The pool now holds no Cone, so a fresh object is made rather than handing out
                // the prefab itself.
                var fresh = pool.Create(prefab);
                Assert.NotSame(cone, fresh);
                Assert.NotSame(prefab, fresh);

                // After Clear and one frame, fresh compares equal to null, as a destroyed Unity
                // object does.
                pool.Destroy("Cone", fresh);
                pool.Clear("Cone");
                EngineLoop.Frame();
                Assert.True(fresh == null);
            }
        }
    }
}
