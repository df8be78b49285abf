/*
 * Wraps Unity's legacy Input API as diagram elements. TouchInput, KeyboardInput, MouseInput and
 * Location poll in Update every frame and fire outputs on their own. The other elements act only
 * when an input point whose handler was bound in Constructor is called. A Touch from TouchInput
 * can be wired into TouchElement, which splits it into fields, and its Phase can feed
 * GetTouchPhase. Location and Compass list different output points in GetOutputPoints depending on
 * RawData, matching the outputs their code actually uses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements {
  [ElementDefinition(Name = nameof(TouchInput),
    Path = "Input/Classic",
    Tooltip = "Handle touch input")]
  public class TouchInput : InputAbstract, IOutputPointParse {
    public VSCore.OUTPUT_POINT<Touch> TouchDone = new VSCore.OUTPUT_POINT<Touch>();

    /// <summary>
    /// 0 emits every current touch, and a positive value emits only the first N. For example,
    /// TouchLimit 2 with three touches gives Mathf.Min(2, 3) = 2, so indices 0 and 1 fire. A
    /// negative value makes the minimum negative, so nothing fires.
    /// </summary>
    [Tooltip("0 - is unlimited")]
    public int TouchLimit = 1;

    [ViewInDiagram]
    public bool SimulateOverMouse;

    public bool MultiTouch;

    private void Start() {
      // Input.multiTouchEnabled is a global Unity setting, so with several TouchInput elements the
      // one whose Start runs last decides it for all of them.
      Input.multiTouchEnabled = MultiTouch;
    }

    private void Update() {
      if (!currentState) return;

      // With no touches, TouchDone is not called at all that frame.
      if (Input.touchCount > 0) {
        if (TouchLimit == 0) {
          for (var i = 0; i < Input.touches.Length; i++) TouchDone.Execute(Input.touches[i]);
        }
        else {
          var min = Mathf.Min(TouchLimit, Input.touches.Length);
          for (var i = 0; i < min; i++) TouchDone.Execute(Input.touches[i]);
        }
      }
    }

    public Dictionary<string, object> GetOutputPoints() {
      var dic = new Dictionary<string, object>();
      // The output is published under the name "Touch", not under the field name TouchDone.
      dic.Add("Touch", TouchDone);
      return dic;
    }
  }

  [ElementDefinition(Name = "Touch",
    Path = "Input/Classic",
    Tooltip = "Handle touch data")]
  public class TouchElement : VSCore.Element {
    public VSCore.OUTPUT_POINT<Vector2> Position = new VSCore.OUTPUT_POINT<Vector2>();

    public VSCore.OUTPUT_POINT<TouchPhase> Phase = new VSCore.OUTPUT_POINT<TouchPhase>();

    public VSCore.OUTPUT_POINT<float> DeltaTime = new VSCore.OUTPUT_POINT<float>();

    public VSCore.OUTPUT_POINT<Vector2> DeltaPosition = new VSCore.OUTPUT_POINT<Vector2>();

    public VSCore.INPUT_POINT<Touch> TouchData = new VSCore.INPUT_POINT<Touch>();

    /// <summary>
    /// Any negative value accepts every touch, while 0 or above keeps only touches with that
    /// fingerId. For example, Finger 1 ignores a touch with fingerId 0.
    /// </summary>
    [Tooltip("-1 is undefined")]
    public int Finger = -1;

    public override void Constructor() {
      TouchData.Handler = TouchDataHandler;
    }

    private void TouchDataHandler(Touch touch) {
      if ((Finger >= 0 && Finger == touch.fingerId) || Finger < 0) {
        // For each accepted touch the four outputs are called in this fixed order.
        Position.Execute(touch.position);
        Phase.Execute(touch.phase);
        DeltaTime.Execute(touch.deltaTime);
        DeltaPosition.Execute(touch.deltaPosition);
      }
    }
  }

  /// <summary>
  /// Checks the key only for the event types Events.GetEvents() returns, so an unlisted type never
  /// fires even when it happens.
  /// </summary>
  [ElementDefinition(Name = nameof(KeyboardInput),
    Path = "Input/Classic",
    Tooltip = "Handle keyboard input")]
  public class KeyboardInput : InputEventsAbstract {
    [ViewInDiagram]
    public KeyCode Key;

    private void Update() {
      if (!currentState) return;

      IEnumerable<InputEventType> events = Events.GetEvents();

      foreach (var inputEventType in events) {
        switch (inputEventType) {
          case InputEventType.Down:
            if (Input.GetKeyDown(Key)) Down.Execute();
            break;
          case InputEventType.Up:
            if (Input.GetKeyUp(Key)) Up.Execute();
            break;
          // GetKey is also true on the frame the key goes down, so with Down and Hold both listed,
          // both fire on that frame.
          case InputEventType.Hold:
            if (Input.GetKey(Key)) Hold.Execute();
            break;
        }
      }
    }
  }

  [ElementDefinition(Name = nameof(MouseInput),
    Path = "Input/Classic",
    Tooltip = "Handle mouse input")]
  public class MouseInput : InputEventsAbstract {
    [ViewInDiagram]
    public MouseButtonType Button;

    private void Update() {
      if (!currentState) return;

      IEnumerable<InputEventType> events = Events.GetEvents();

      foreach (var inputEventType in events) {
        switch (inputEventType) {
          case InputEventType.Down:
            // The MouseButtonType value is cast straight to the integer button index Unity's mouse
            // functions take, so the enum's numeric values must match those indices.
            if (Input.GetMouseButtonDown((int) Button)) Down.Execute();
            break;
          case InputEventType.Up:
            if (Input.GetMouseButtonUp((int) Button)) Up.Execute();
            break;
          case InputEventType.Hold:
            if (Input.GetMouseButton((int) Button)) Hold.Execute();
            break;
        }
      }
    }
  }

  [ElementDefinition(Name = "MousePosition",
    Path = "Input/Classic",
    Tooltip = "Return current mouse pointer position")]
  public class MousePositionElement : VSCore.Element {
    public VSCore.OUTPUT_POINT<Vector3> Position = new VSCore.OUTPUT_POINT<Vector3>();

    public VSCore.INPUT_POINT Get = new VSCore.INPUT_POINT();

    public override void Constructor() {
      Get.Handler = GetHandler;
    }

    /// <summary>
    /// Reads Input.mousePosition only when Get is called, giving screen pixel coordinates with z at
    /// 0. Nothing is sent between calls.
    /// </summary>
    private void GetHandler() {
      Position.Execute(Input.mousePosition);
    }
  }

  [ElementDefinition(Name = nameof(Accelerometer),
    Path = "Input/Classic",
    Tooltip = "this element handle acceleration over accelerometer")]
  public class Accelerometer : VSCore.Element {
    /// <summary>
    /// Per-axis multiplier applied to the reading. Vector3.one passes it unchanged, while (1, -1,
    /// 1) turns acceleration (0.2, 0.5, -1) into (0.2, -0.5, -1).
    /// </summary>
    public Vector3 Format = Vector3.one;

    public VSCore.OUTPUT_POINT<Vector3> Direction = new VSCore.OUTPUT_POINT<Vector3>();
    public VSCore.INPUT_POINT Get = new VSCore.INPUT_POINT();

    public override void Constructor() {
      Get.Handler = () => {
        Direction.Execute(new Vector3(Input.acceleration.x * Format.x,
          Input.acceleration.y * Format.y,
          Input.acceleration.z * Format.z));
      };
    }
  }

  [ElementDefinition(Name = nameof(Gyroscope),
    Path = "Input/Classic",
    Tooltip = "this element handle acceleration over gyroscope")]
  public class Gyroscope : Accelerometer {
    /// <summary>
    /// Reuses Format, Direction and Get from Accelerometer and only swaps the handler, so here
    /// Direction carries Input.gyro.userAcceleration scaled by Format.
    /// </summary>
    public override void Constructor() {
      Get.Handler = () => {
        Direction.Execute(new Vector3(Input.gyro.userAcceleration.x * Format.x,
          Input.gyro.userAcceleration.y * Format.y,
          Input.gyro.userAcceleration.z * Format.z));
      };
    }
  }

  [ElementDefinition(Name = nameof(Location),
    Path = "Input/Classic",
    Tooltip = "Handle location data")]
  public class Location : VSCore.Element, IOutputPointParse {
    [ViewInDiagram]
    public float AccuracyInMeter;

    [ViewInDiagram]
    public float DistanceInMeter;

    /// <summary>
    /// Picks between RawLocationData and Coordinate both in Update and in GetOutputPoints, so the
    /// two stay in step.
    /// </summary>
    public bool RawData;

    public VSCore.INPUT_POINT StartLocation = new VSCore.INPUT_POINT();

    public VSCore.INPUT_POINT StopLocation = new VSCore.INPUT_POINT();

    public VSCore.OUTPUT_POINT ServiceDisable = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT<Vector3> Coordinate = new VSCore.OUTPUT_POINT<Vector3>();

    public VSCore.OUTPUT_POINT<LocationInfo> RawLocationData = new VSCore.OUTPUT_POINT<LocationInfo>();

    private Vector3 _locationCoordinate = Vector3.zero;

    public override void Constructor() {
      StartLocation.Handler = StartLocationHandler;
      StopLocation.Handler = StopLocationHandler;
    }

    private void StartLocationHandler() {
      // Start takes the desired accuracy and the minimum distance moved before an update, both in
      // meters. When the user has location turned off, the service is not started and
      // ServiceDisable fires instead.
      if (Input.location.isEnabledByUser) Input.location.Start(AccuracyInMeter, DistanceInMeter);
      else ServiceDisable.Execute();
    }

    private void StopLocationHandler() {
      Input.location.Stop();
    }

    /// <summary>
    /// Polled every frame with no currentState check. While the service is running, the last
    /// reading is sent each frame even if it has not changed.
    /// </summary>
    private void Update() {
      if (Input.location.status == LocationServiceStatus.Running) {
        if (RawData) RawLocationData.Execute(Input.location.lastData);
        else {
          // Latitude goes to x, altitude to y and longitude to z. The field is reused across
          // frames, but Vector3 is a struct, so Execute receives a copy.
          _locationCoordinate.x = Input.location.lastData.latitude;
          _locationCoordinate.y = Input.location.lastData.altitude;
          _locationCoordinate.z = Input.location.lastData.longitude;

          Coordinate.Execute(_locationCoordinate);
        }
      }
    }

    public Dictionary<string, object> GetOutputPoints() {
      var dic = new Dictionary<string, object>();

      // ServiceDisable is always listed, and only one of the two data outputs is, matching the
      // branch Update takes.
      dic.Add("ServiceDisable", ServiceDisable);

      if (RawData) dic.Add("RawLocationData", RawLocationData);
      else dic.Add("Coordinate", Coordinate);

      return dic;
    }
  }

  [ElementDefinition(Name = nameof(Compass),
    Path = "Input/Classic",
    Tooltip = "Handle compass data")]
  public class Compass : VSCore.Element, IOutputPointParse {
    [Tooltip("if true, GeoNorthPole value is ignored")]
    public bool RawData;

    [ViewInDiagram]
    public bool GeoNorthPole = true;

    public VSCore.INPUT_POINT Get = new VSCore.INPUT_POINT();

    public VSCore.OUTPUT_POINT<float> Direction = new VSCore.OUTPUT_POINT<float>();

    public VSCore.OUTPUT_POINT<Vector3> RawCompassData = new VSCore.OUTPUT_POINT<Vector3>();

    public override void Constructor() {
      Get.Handler = () => {
        // RawData takes precedence over GeoNorthPole. Otherwise the true heading is used when
        // GeoNorthPole is set, and the magnetic heading when it is not.
        if (RawData) RawCompassData.Execute(Input.compass.rawVector);
        else if (!GeoNorthPole) Direction.Execute(Input.compass.magneticHeading);
        else Direction.Execute(Input.compass.trueHeading);
      };
    }

    public Dictionary<string, object> GetOutputPoints() {
      var dic = new Dictionary<string, object>();
      if (RawData) dic.Add("RawCompassData", RawCompassData);
      else dic.Add("Direction", Direction);

      return dic;
    }
  }

  [ElementDefinition(Name = nameof(GetTouchPhase),
    Path = "Input/Classic",
    Tooltip = "Call output points according to the touch phase")]
  public class GetTouchPhase : VSCore.Element {
    public VSCore.INPUT_POINT<TouchPhase> Phase = new VSCore.INPUT_POINT<TouchPhase>();

    public VSCore.OUTPUT_POINT Began = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Ended = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Canceled = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Moved = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Stationary = new VSCore.OUTPUT_POINT();

    public override void Constructor() {
      Phase.Handler = PhaseHandler;
    }

    /// <summary>
    /// Each TouchPhase value fires exactly one matching output.
    /// </summary>
    private void PhaseHandler(TouchPhase value) {
      switch (value) {
        case TouchPhase.Began:
          Began.Execute();
          break;
        case TouchPhase.Ended:
          Ended.Execute();
          break;
        case TouchPhase.Canceled:
          Canceled.Execute();
          break;
        case TouchPhase.Moved:
          Moved.Execute();
          break;
        case TouchPhase.Stationary:
          Stationary.Execute();
          break;
      }
    }
  }

  [ElementDefinition(Name = nameof(ResetInputAxis),
    Path = "Input/Classic",
    Tooltip = "Reset all input")]
  public class ResetInputAxis : VSCore.Element {
    public VSCore.INPUT_POINT Do = new VSCore.INPUT_POINT();

    public VSCore.OUTPUT_POINT Complete = new VSCore.OUTPUT_POINT();

    public override void Constructor() {
      Do.Handler = DoHandler;
    }

    private void DoHandler() {
      // Input.ResetInputAxes clears all axes before Complete fires.
      Input.ResetInputAxes();
      Complete.Execute();
    }
  }
}
