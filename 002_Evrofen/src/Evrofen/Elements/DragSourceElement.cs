/*
 * Makes the bound object draggable by attaching a DragSourceHelper and registering BeginDrag, Drag
 * and EndDrag with it; Start does this after validation, and the Update input repeats it.
 * BeginDrag picks the object or a clone, optionally raises it above others, and stores its
 * position and the pointer offset. Drag moves it along the allowed axes, in world space for
 * sprites or local space for uGUI. EndDrag asks DragDropHelper whether a target accepts the
 * ObjectId, then ObjectDropped restores draw order and, on failure, snaps or tweens the object
 * back before firing SuccessDrop or UnsuccessDrop.
 */
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using Evrofen.DragDrop;

/// <summary>
/// Визуальный элемент объекта, подлежащего перетаскиванию
/// </summary>
namespace Evrofen.Elements
{
    [ElementDefinition(Name = "DragSource", Path = "GamePlay/Mechanics/DragAndDrop", Tooltip = "Dragged object", Color = "#FFEB04FF")]
    public class DragSourceElement : VSObjectAbstract<GameObject>
    {
        /// <summary>
        /// Identifier passed to DragDropHelper on drop. An empty value makes every drop count as a
        /// success without asking any target.
        /// </summary>
        [ViewInDiagram]
        public string ObjectId;

        /// <summary>
        /// When true, the drag moves a new copy created under the same parent, and the original
        /// stays where it is.
        /// </summary>
        [ViewInDiagram]
        public bool UseClone;

        [Tooltip("if true, then use events for uGUI, else use for sprite or gameobject in screen space")]
        public bool IsUnityGUI;

        /// <summary>
        /// Sorting order given to the sprite after the drop. A negative value puts back the order
        /// the sprite had before the drag.
        /// </summary>
        [Tooltip("Is used only for Unity Sprite")]
        public int PlaceSortingOrder;

        [Header("Restoration Setting")]
        public bool UseRestorePosition;

        public bool UseSmoothRestore;

        public AnimationCurve RestoreCurve;

        [Header("Drag Area")]
        public Vector2 DragAxis = Vector2.one;

        [Header("Common Setting")]
        public bool UseTouchPoint = true;

        public bool DragAboveAll = true;

        [Tooltip("Re-registration of the object being dragged")]
        public INPUT_POINT Update = new INPUT_POINT();
        public OUTPUT_POINT<VSObject> DraggedObject = new OUTPUT_POINT<VSObject>();

        public OUTPUT_POINT DragStart = new OUTPUT_POINT();
        public OUTPUT_POINT DragUpdate = new OUTPUT_POINT();
        public OUTPUT_POINT DragStop = new OUTPUT_POINT();

        public OUTPUT_POINT SuccessDrop = new OUTPUT_POINT();
        public OUTPUT_POINT UnsuccessDrop = new OUTPUT_POINT();

        private bool _dragging;

        public float RestoreTime = 1;

        private GameObject _draggedObject;
        /// <summary>
        /// Position at drag start, local for uGUI and world otherwise. A failed drop restores the
        /// object to it.
        /// </summary>
        private Vector3 _storePosition = Vector2.zero;
        /// <summary>
        /// Offset from the pointer to the object, captured in BeginDrag and added back on every
        /// Drag. It stays zero when UseTouchPoint is off.
        /// </summary>
        private Vector3 _deltaPosition = Vector2.zero;
        /// <summary>
        /// Holds either the previous sprite sorting order or, for uGUI, the previous sibling index,
        /// depending on IsUnityGUI.
        /// </summary>
        private int _storeOrder;
        
        /// <summary>
        /// A new drag sets this to ask a still-running smooth restore of the same object to stop.
        /// </summary>
        private bool _breakRestoration;


        public override void Constructor()
        {
            Update.Handler = () => UpdateHandler();
        }

        private void Start()
        {
            DoActionAfterValidation(() =>
            {
                RegisterDragSource(unityObject);
            });
        }

        private void UpdateHandler()
        {
            // Re-runs the registration against whatever unityObject is at that moment.
            Start();
        }

        #region DragDrop

        private void BeginDrag(PointerEventData eventData)
        {
            // A second begin while a drag is already running is ignored.
            if (_dragging)
            {
                return;
            }

            if (UseRestorePosition && UseSmoothRestore)
            {
                // Asks any running smooth restore to stop so it does not keep moving the object
                // during the new drag. The tween only obeys this when it is restoring the object
                // now being dragged.
                _breakRestoration = true;
            }

            if (!UseClone)
            {
                _draggedObject = unityObject;
            }
            else
            {
                // The clone gets the same parent, so its local position and sibling index are
                // measured in the same space as the original's.
                _draggedObject = GameObject.Instantiate(unityObject, unityObject.transform.parent);
            }

            if (DragAboveAll)
            {
                if (!IsUnityGUI)
                {
                    SpriteRenderer sprite = _draggedObject.GetComponentInChildren<SpriteRenderer>();
                    if (sprite != null)
                    {
                        _storeOrder = sprite.sortingOrder;
                        // A sorting order of 1000 draws the sprite above sprites in the same layer
                        // that have lower orders.
                        sprite.sortingOrder = 1000;
                    }
                }
                else
                {
                    _storeOrder = _draggedObject.transform.GetSiblingIndex();
                    // In uGUI the last sibling is drawn on top of its siblings.
                    _draggedObject.transform.SetAsLastSibling();
                }
            }

            _storePosition = IsUnityGUI ? _draggedObject.transform.localPosition : _draggedObject.transform.position;

            if (UseTouchPoint)
            {
                if (IsUnityGUI)
                {
                    // Here the offset mixes localPosition with the screen pointer position, and
                    // Drag adds it back to the pointer. For example, local (100, 50) and pointer
                    // (300, 200) give a delta of (-200, -150); when the pointer moves to (320,
                    // 200), the object goes to local (120, 50), following the pointer pixel for
                    // pixel.
                    _deltaPosition = _storePosition - (Vector3)eventData.position;
                }
                else
                {
                    Vector3 store = eventData.position;
                    // ScreenToWorldPoint takes z as a distance from the camera. Using the object's
                    // depth minus the camera's z projects the pointer onto the object's plane when
                    // the camera faces along z.
                    store.z = _storePosition.z - Camera.main.transform.position.z;
                    Vector3 eventWorldPosition = Camera.main.ScreenToWorldPoint(store);
                    // The pointer's z is set to the object's z so the offset has only x and y
                    // parts.
                    eventWorldPosition.z = _draggedObject.transform.position.z;
                    _deltaPosition = _draggedObject.transform.position - eventWorldPosition;
                }
                
            }

            _dragging = true;
            DragStart.Execute();
            // Publishes the object actually being moved, either the original or the clone, to
            // connected elements.
            DraggedObject.Execute(new VSObject(_draggedObject));
        }

        private void Drag(PointerEventData eventData)
        {
            if (_dragging)
            {
                if (!IsUnityGUI)
                {
                    Vector3 store = eventData.position;
                    store.z = _draggedObject.transform.position.z - Camera.main.transform.position.z;
                    Vector3 eventWorldPosition = Camera.main.ScreenToWorldPoint(store);
                    eventWorldPosition.z = _draggedObject.transform.position.z;

                    // The pointer's world position plus the start offset keeps the grab point
                    // under the pointer.
                    Vector3 thisWorldPoistion = eventWorldPosition + _deltaPosition;
                    if (DragAxis.x == 0)
                    {
                        thisWorldPoistion.x = _draggedObject.transform.position.x;
                    }

                    if (DragAxis.y == 0)
                    {
                        thisWorldPoistion.y = _draggedObject.transform.position.y;
                    }

                    // Depth is never changed by dragging.
                    thisWorldPoistion.z = _draggedObject.transform.position.z;

                    _draggedObject.transform.position = thisWorldPoistion;
                }
                else
                {
                    Vector2 local = eventData.position + (Vector2) _deltaPosition;
                    if (DragAxis.x == 0)
                    {
                        local.x = _draggedObject.transform.localPosition.x;
                    }

                    if (DragAxis.y == 0)
                    {
                        local.y = _draggedObject.transform.localPosition.y;
                    }

                    _draggedObject.transform.localPosition = local;
                }

                DragUpdate.Execute();
            }
        }

        private void EndDrag(PointerEventData eventData)
        {
            if (_dragging)
            {
                _dragging = false;

                if (ObjectId.Length > 0)
                {
                    ObjectDropped(DragDropHelper.Instance.DropDraggedObject(ObjectId, _draggedObject));
                }
                else
                {
                    ObjectDropped(true);
                }

                // ObjectDropped has already fired SuccessDrop or UnsuccessDrop by this point, so
                // DragStop always comes after them.
                DragStop.Execute();              
            }
        }

        private void ObjectDropped(bool success)
        {
            if (DragAboveAll)
            {
                if (!IsUnityGUI)
                {
                    SpriteRenderer sprite = _draggedObject.GetComponentInChildren<SpriteRenderer>();
                    if (sprite != null)
                    {
                        sprite.sortingOrder = PlaceSortingOrder >= 0 ? PlaceSortingOrder : _storeOrder;
                    }
                }
                else
                {
                    // Puts the object back at the sibling index saved in BeginDrag.
                    _draggedObject.transform.SetSiblingIndex(_storeOrder);
                }                
            }

            if (!success)
            {
                if (UseRestorePosition)
                {
                    if (UseSmoothRestore)
                    {
                        Vector3 from = IsUnityGUI ? _draggedObject.transform.localPosition : _draggedObject.transform.position;
                        Vector3 to = _storePosition;
                        // Captured locally so the tween keeps working on this object even after a
                        // new drag replaces _draggedObject.
                        GameObject restored = _draggedObject;
                        // Reset here so a break request left over from earlier does not stop this
                        // tween at once.
                        _breakRestoration = false;
                        CoroutineHost.StartCoroutine(TweenHelper.FromToEnumerator<Vector3>(RestoreTime, TweenLoopType.Once, t => 
                        {
                            // RestoreCurve turns tween time into progress between from and to. A
                            // curve value of 0.5 puts the object half way back.
                            return Vector3.Lerp(from, to, RestoreCurve.Evaluate(t));
                        }, (value) =>
                        {
                            if (restored != null)
                            {
                                if (IsUnityGUI)
                                {
                                    restored.transform.localPosition = value;
                                }
                                else
                                {
                                    restored.transform.position = value;
                                }
                            }
                            else
                            {
                                // Returning true stops the tween; it stops when the restored object
                                // is gone or a new drag of the same object has set the break flag.
                                return true;
                            }
                            // With UseClone, each drag makes a new clone, so this comparison is
                            // false and a clone's restore is never cut short by a later drag.
                            return _breakRestoration && restored == _draggedObject;
                        }, () => 
                        {
                            // If the object was not picked up again, StopDragging drops the
                            // reference and destroys it if it is a clone. Otherwise a leftover
                            // clone is destroyed directly, and the active drag is left alone.
                            if (_draggedObject == restored && !_dragging)
                            {
                                StopDragging();
                            }
                            else if (UseClone)
                            {
                                GameObject.Destroy(restored);
                            }
                        }));                        
                    }
                    else
                    {
                        if (IsUnityGUI)
                        {
                            _draggedObject.transform.localPosition = _storePosition;
                        }
                        else
                        {
                            _draggedObject.transform.position = _storePosition;
                        }
                        StopDragging();
                    }                    
                }
                else
                {
                    StopDragging();
                }

                // Fires as soon as the drop fails, before any smooth restore has finished.
                UnsuccessDrop.Execute();
            }
            else
            {
                SuccessDrop.Execute();
            }
        }

        /// <summary>
        /// Only failed drops reach this method, so after a successful drop the clone stays in the
        /// scene and _draggedObject keeps pointing to it.
        /// </summary>
        private void StopDragging()
        {
            if (UseClone)
            {
                GameObject.Destroy(_draggedObject);
            }

            _draggedObject = null;
        }

        private void RegisterDragSource(GameObject gameObject)
        {
            // Reuses an existing helper, so repeated registration does not add a second component.
            var dragSource = gameObject.GetComponent<DragSourceHelper>();

            if (dragSource == null)
            {
                dragSource = gameObject.AddComponent<DragSourceHelper>();
            }

            dragSource.RegisterBeginDragHanlder(BeginDrag);
            dragSource.RegisterDragHanlder(Drag);
            dragSource.RegisterEndDragHanlder(EndDrag);
        }

        #endregion
    }
}
