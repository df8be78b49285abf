/*
 * Rotates the root object when the player drags on it. Initialize reads rotation speeds and
 * vertical angle limits from the gameplay settings and stores the starting rotation. Pointer down
 * and up switch rotate mode on and off and call the optional start and stop callbacks. In rotate
 * mode, each drag event adds yaw and pitch relative to the starting rotation, then calls the
 * update callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MelriRa;

public class RootPartLogic : MonoBehaviour, IRootPart, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    //Parameters
    System.Action _startCallback;
    System.Action _updateCallback;
    System.Action _stopCallback;
    Vector2 _speedRotation = Vector2.zero;
    Vector2 _angleYBoard = Vector2.zero;

    Quaternion _storeRotation;
    float _rotationX;
    float _rotationY;
    bool _isRotateMode;

    //Methods
    public void Initialize()
    {
        var setting = SingletonElement<SettingDB>.Instance["GameplaySetting"];
        _speedRotation.x = setting.GetParamterValue<float>("RootRotateXSpeed");
        _speedRotation.y = setting.GetParamterValue<float>("RootRotateYSpeed");
        _angleYBoard.x = setting.GetParamterValue<float>("RootRotateYMinAngle");
        _angleYBoard.y = setting.GetParamterValue<float>("RootRotateYMaxAngle");

        _storeRotation = transform.rotation;
    }

    public void RegisterRotateCallback(System.Action start, System.Action update, System.Action stop)
    {
        _startCallback = start;
        _updateCallback = update;
        _stopCallback = stop;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isRotateMode = true;

        if (_startCallback != null)
            _startCallback();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isRotateMode = false;

        if (_stopCallback != null)
            _stopCallback();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_isRotateMode)
        {
            // Only the drag direction counts, because the delta is normalized; each step is speed
            // times frame time, whatever the drag distance.
            _rotationX -= _speedRotation.x * eventData.delta.normalized.x * Time.deltaTime;
            _rotationX = ClampAngle(_rotationX, -360, 360);
            _rotationY += _speedRotation.y * eventData.delta.normalized.y * Time.deltaTime;
            _rotationY = ClampAngle(_rotationY, _angleYBoard.x, _angleYBoard.y);

            Quaternion rotationX = Quaternion.AngleAxis(_rotationX, Vector3.up);
            Quaternion rotationY = Quaternion.AngleAxis(_rotationY, Vector3.right);
            // Both rotations are applied on top of the stored rotation: yaw about world up first,
            // then pitch about world right.
            transform.rotation = rotationY * rotationX * _storeRotation;

            if (_updateCallback != null)
                _updateCallback();
        }
    }

    float ClampAngle(float angle, float min, float max)
    {
        // Wraps once by 360 before clamping; e.g. -362 becomes -2, and for pitch the result is
        // then clamped into the configured limits.
        if (angle < -360)
            angle += 360;

        if (angle > 360)
            angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }
}
