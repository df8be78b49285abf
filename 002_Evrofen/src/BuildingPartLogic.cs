/*
 * Lets the player drag a part from its resting transform onto a target transform. On pointer down
 * the part records where it was grabbed and how far it starts from the target. On each drag frame
 * it follows the pointer and, unless the start callback rejected it, blends its depth, scale and
 * rotation toward the target by how much of that distance it has covered. When the check callback
 * reports done, the part snaps to the target, is reparented and stops taking pointer input;
 * otherwise, on release, it tweens back. Initialize and RegisterCallback must run before any
 * pointer event, because the handlers use the settings and call the callbacks without null checks.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using MelriRa;

public class BuildingPartLogic : MonoBehaviour, IBuildingPart, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    //Parameters
    List<Transform> _parents;
    Transform _targetPosition;
    /// <summary>
    /// Called on pointer down with the part, the parent list and the target; a false result marks
    /// the part as failed for the rest of the drag.
    /// </summary>
    System.Func<GameObject, List<Transform>, Transform, bool> _startDragFeedback;
    /// <summary>
    /// Given the part's distance to the target in the target's plane on each drag frame; true ends
    /// the drag, but only for a part that is not failed.
    /// </summary>
    System.Func<float, bool> _checkDragFeedback;
    /// <summary>
    /// Called with the part, whether it was placed and the failed flag.
    /// </summary>
    System.Action<GameObject, bool, bool> _stopDragFeedback;

    float _returnToPlaceTime;
    float _moveOutScreenSpeed;
    Collider _collider;
    bool _isDragging;
    bool _isPlaced;
    /// <summary>
    /// Resting transform captured in Initialize; drags blend away from it, and returns and
    /// ChangeVisible(true) tween back to it.
    /// </summary>
    Vector3 _storePosition;
    Quaternion _storeRotation;
    Vector3 _storeScale;
    Vector3 _currentEventPosition;
    /// <summary>
    /// Screen position at pointer down; the distance baseline is always measured from it, even
    /// after later moves.
    /// </summary>
    Vector3 _holdPointerEventPosition;
    /// <summary>
    /// Offset from the pointer's world point to the part, with z kept at zero, so the part keeps
    /// its grab point instead of jumping its pivot under the pointer.
    /// </summary>
    Vector3 _deltaPosition;
    Vector3 _deltaToTarget;
    /// <summary>
    /// Distance to the target at grab time; it is the denominator of the drag blend.
    /// </summary>
    float _distanceToTarget;
    bool _isFailedPart;
    Coroutine _moveOutScreenCoroutine;
    Camera _currentMainCamera;

    public Collider PartCollider { get { return _collider; } }

    public void Initialize(List<Transform> parents, Transform targetPosition)
    {
        var setting = SingletonElement<SettingDB>.Instance["GameplaySetting"];

        _currentMainCamera = Camera.main;
        _returnToPlaceTime = setting.GetParamterValue<float>("PartReturnPlaceTime");
        _moveOutScreenSpeed = setting.GetParamterValue<float>("PartMoveOutScreenSpeed");
        _parents = parents;
        _targetPosition = targetPosition;
        _collider = this.gameObject.GetComponent<Collider>();
        _storePosition = this.gameObject.transform.position;
        _storeRotation = this.gameObject.transform.rotation;
        _storeScale = this.gameObject.transform.localScale;
    }

    public void RegisterCallback(System.Func<GameObject, List<Transform>, Transform, bool> startDrag, System.Func<float, bool> checkDrag, System.Action<GameObject, bool, bool> stopDrag)
    {
        _startDragFeedback = startDrag;
        _checkDragFeedback = checkDrag;
        _stopDragFeedback = stopDrag;
    }

    public void ChangeVisible(bool state)
    {
        // A running exit is stopped first so it cannot keep pushing the part while it returns, or
        // run beside a second exit.
        if (_moveOutScreenCoroutine != null)
        {
            StopCoroutine(_moveOutScreenCoroutine);
            _moveOutScreenCoroutine = null;
        }

        if (state)
        {
            // Only position is tweened back, over the drag return time; rotation and scale are
            // left as they are.
            Vector3 sourcePosition = transform.position;
            DOVirtual.Float(0f, 1f, _returnToPlaceTime, value =>
            {
                transform.position = Vector3.Lerp(sourcePosition, _storePosition, value);
            });
        }
        else
        {
            // Direction runs from the world origin to the part with z removed, so the part leaves
            // through the screen plane; e.g. a part at (2, -1, 5) moves along about (0.894,
            // -0.447, 0).
            Vector3 direction = Vector3.ProjectOnPlane(transform.position - Vector3.zero, -Vector3.forward).normalized;
            _moveOutScreenCoroutine = StartCoroutine(MoveOutScreen(direction));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // This runs before anything else here, so the start callback must already be registered.
        _isFailedPart = !_startDragFeedback(gameObject, _parents, _targetPosition);

        _currentEventPosition = _holdPointerEventPosition = (Vector3)eventData.position;
        // Order matters: the distance baseline adds the grab offset computed on the line just
        // before it.
        UpdateDeltaPosition();
        UpdateDistanceToTarget();

        BuildController.SetSelectedState(gameObject, true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isDragging)
            return;

        Vector3 eventPosition = (Vector3)eventData.position;
        // The screen point gets the part's z distance from the camera as its depth, so
        // ScreenToWorldPoint lands at the part's depth.
        eventPosition.z = transform.position.z - _currentMainCamera.transform.position.z;

        // Distance is measured in the target's plane from where the part was before this frame's
        // move. Example: a baseline of 4 and a current distance of 1 give a blend of 0.75; a part
        // farther away than the baseline clamps the blend to 0.
        Vector3 lowerTransform = transform.position;
        lowerTransform.z = _targetPosition.position.z;
        float currentDistanceToTarget = Vector3.Distance(lowerTransform, _targetPosition.position);
        float lerpValue = Mathf.Clamp01(1f - (currentDistanceToTarget / _distanceToTarget));

        Vector3 position = _currentMainCamera.ScreenToWorldPoint(eventPosition) + _deltaPosition;
        // Failed parts skip the blend toward the target's depth, scale and rotation and only
        // follow the pointer.
        if (!_isFailedPart)
        {
            position.z = Mathf.Lerp(_storePosition.z, _targetPosition.position.z, lerpValue);
            transform.localScale = Vector3.Lerp(_storeScale, _targetPosition.localScale, lerpValue);
            transform.rotation = Quaternion.Lerp(_storeRotation, _targetPosition.rotation, lerpValue);
        }
        transform.position = position;
        _currentEventPosition = eventPosition;

        // The check callback also runs for failed parts, but only a part that is not failed can
        // finish.
        bool finish = _checkDragFeedback(currentDistanceToTarget);

        if (finish && !_isFailedPart)
            FinishDrag();
    }

    /// <summary>
    /// Puts the part back under the last pointer position with the stored grab offset, then
    /// recomputes the baseline from the pointer-down position.
    /// </summary>
    public void ForceUpdatePosition()
    {
        _currentEventPosition.z = transform.position.z - _currentMainCamera.transform.position.z;
        transform.position = _currentMainCamera.ScreenToWorldPoint(_currentEventPosition) + _deltaPosition;

        UpdateDistanceToTarget();
    }

    /// <summary>
    /// OnEndDrag handles release after a drag began; OnPointerUp handles release without a drag.
    /// Both ignore a part that is already placed.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isDragging || _isPlaced)
            return;

        ReturnToInitialPlace();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_isDragging || _isPlaced)
            return;

        ReturnToInitialPlace();
    }

    void FinishDrag()
    {
        _isDragging = false;
        _isPlaced = true;
        BuildController.SetSelectedState(gameObject, false);

        // With the collider off, raycasts miss the part, so a placed part gets no further pointer
        // events.
        _collider.enabled = false;

        transform.position = _targetPosition.position;
        transform.rotation = _targetPosition.rotation;
        transform.localScale = _targetPosition.localScale;

        // The part is parented to the first entry of the parents list, so that list must not be
        // empty.
        transform.SetParent(_parents[0]);

        // FinishDrag runs only for parts that are not failed, so the failed flag passed here is
        // always false.
        _stopDragFeedback(gameObject, true, _isFailedPart);
    }

    void ReturnToInitialPlace()
    {
        _isDragging = false;

        Vector3 sourcePosition = transform.position;
        Quaternion sourceRotation = transform.rotation;
        Vector3 sourceScale = transform.localScale;

        // Tweens position, rotation and scale from where the drag left them back to the resting
        // values; the part stays selected until the tween completes.
        var tween = DOVirtual.Float(0f, 1f, _returnToPlaceTime, value =>
        {
            transform.position = Vector3.Lerp(sourcePosition, _storePosition, value);
            transform.rotation = Quaternion.Lerp(sourceRotation, _storeRotation, value);
            transform.localScale = Vector3.Lerp(sourceScale, _storeScale, value);
        });
        tween.onComplete += () => { BuildController.SetSelectedState(gameObject, false); };

        // The stop callback fires at once, not when the tween ends.
        _stopDragFeedback(gameObject, false, _isFailedPart);
    }

    IEnumerator MoveOutScreen(Vector3 direction)
    {
        bool state = true;
        while (state)
        {
            transform.Translate(direction * _moveOutScreenSpeed * Time.deltaTime, Space.World);

            Vector3 viewportPos = _currentMainCamera.WorldToViewportPoint(transform.position);
            // Stops once the part's viewport position is more than half a screen past any edge,
            // e.g. x below -0.5 or above 1.5.
            if (viewportPos.x < -0.5f || viewportPos.x > 1.5f || viewportPos.y < -0.5f || viewportPos.y > 1.5f)
            {
                state = false;
                _moveOutScreenCoroutine = null;
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Example: a part at (2, 1, z) and a pointer world point of (1.5, 0.5) give an offset of (0.5,
    /// 0.5, 0).
    /// </summary>
    void UpdateDeltaPosition()
    {
        _currentEventPosition.z = transform.position.z - _currentMainCamera.transform.position.z;
        Vector3 deltaEventPositionInWorldSpace = _currentMainCamera.ScreenToWorldPoint(_currentEventPosition);
        deltaEventPositionInWorldSpace.z = transform.position.z;
        _deltaPosition = transform.position - deltaEventPositionInWorldSpace;
    }

    /// <summary>
    /// Projects the pointer-down position at the resting depth, adds the grab offset and flattens
    /// it to the target's z, so the baseline is where the part stood at grab time, measured in the
    /// target's plane.
    /// </summary>
    void UpdateDistanceToTarget()
    {
        _holdPointerEventPosition.z = _storePosition.z - _currentMainCamera.transform.position.z;

        Vector3 holdEventPositionInWorldSpace = _currentMainCamera.ScreenToWorldPoint(_holdPointerEventPosition) + _deltaPosition;
        holdEventPositionInWorldSpace.z = _targetPosition.position.z;
        _distanceToTarget = Vector3.Distance(holdEventPositionInWorldSpace, _targetPosition.position);
    }
}
