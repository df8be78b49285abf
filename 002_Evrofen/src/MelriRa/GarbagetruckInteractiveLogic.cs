/*
 * Runs a garbage-truck lane game. The truck moves along +x in LateUpdate while currentDirection is
 * positive. GenerateGameplayObject scatters pooled garbage and oil obstacles over each block
 * between point_Start and point_End markers, spread across lanes. ChangePlace messages slide the
 * truck in z between Places transforms, ignoring new requests until the slide ends. Entering
 * garbage lifts it onto the truck, scores it and removes it, while entering oil slows the truck
 * until it leaves the trigger.
 */
using System;
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
  [ElementDefinition(Name = "Garbagetruck Interactive Logic",
    Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Garbagetruck", Tooltip = "Garbagetruck interactive specific logic")]
  public class GarbagetruckInteractiveLogic : BaseInteractiveLogic
  {
    // Messages
    public static class MessageInterface
    {
      /// <summary>
      /// Sent by the GUI with Direction +1 or -1; BlockDirection is invoked when the move reaches
      /// the first or last place.
      /// </summary>
      public sealed class ChangePlace : GlobalEvent.BaseEvent<MessageInterface.ChangePlace>
      {
        public ChangePlace(int direction, Action blockDirection)
        {
          Direction = direction;
          BlockDirection = blockDirection;
        }

        public int Direction { get; private set; }
        public Action BlockDirection { get; private set; }
      }
    }

    [Serializable]
    public class BlockGameplayObjectData
    {
      public VSObject Block;
      public VSObject GameplayContainer;
    }

    [Header("Gameplay Objects")]
    public VSObject[] Objects;
    public VSObject[] Obstacles;
    public VSObject[] Places;
    public BlockGameplayObjectData[] BlockGameplayObjects;

    public INPUT_POINT<Collider> ObjectEnter = new INPUT_POINT<Collider>();
    public INPUT_POINT<Collider> ObjectExit = new INPUT_POINT<Collider>();
    public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();
    public OUTPUT_POINT Oil = new OUTPUT_POINT();
    public OUTPUT_POINT Garbage = new OUTPUT_POINT();
    public VARIABLE_LINK<AnimationCurve> ObjectMotionCurve = new VARIABLE_LINK<AnimationCurve>();

    private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();
	/// <summary>
	/// Queue of lane indices, refilled from Randomizer.RandomIndices(3) when empty and consumed one
	/// per spawned object.
	/// </summary>
	private List<int> _lines = new List<int>();
    private bool _isInChangePlace;
    /// <summary>
    /// Makes the first block passed to GenerateGameplayObject receive no objects.
    /// </summary>
    private bool _notGenerateFirstBlock = true;
    /// <summary>
    /// Full speed from settings; the oil slowdown scales it, and leaving oil restores motionSpeed
    /// to it.
    /// </summary>
    private float _maxSpeed;
    private string _currentAnimationState;

    // Const
    private const string FORWARD_STATE = "MotionForward";
    private const string CAUGHT_STATE = "Caught";
    private const string POINT_START = "point_Start_{0}";
    private const string POINT_END = "point_End_{0}";
    private const string OBJECT_TAG = "Object";
    private const string OBSTACLE_TAG = "Obstacle";

    // Settings
    private float _minDistance = 4;
    private float _maxDistance = 8;
    private float _changePlaceTime = 0.5f;
    private float _obstaclePropability = 25;
    private float _speedDownKoef = 0.5f;
    private float _objectMotionTime = 0.5f;
    private float _objectMotionHeight = 0.3f;
    private float _objectMotionDistance = 0.3f;

    // For change place algorithm
    int _currentPlace = 1;

    public GarbagetruckInteractiveLogic() { }

    public override void Constructor()
    {
      base.Constructor();

      foreach (var data in BlockGameplayObjects)
      {
        _gameplayObjects.Add(data.Block.Get<GameObject>(), data.GameplayContainer.Get<GameObject>());
      }
      ObjectEnter.Handler = ObjectEnterHandler;
      ObjectExit.Handler = ObjectExitHandler;
    }

    [ExecuteOrder(Order = 0)]
    protected override void Start()
    {
      setting = SingletonElement<SettingDB>.Instance[SettingName.Value];
      // Settings are read before base.Start, so the base start code sees them.
      motionSpeed = _maxSpeed = setting.GetParamterValue<float>("Speed");
      leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
      wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");
      _minDistance = setting.GetParamterValue<float>("MinDistance");
      _maxDistance = setting.GetParamterValue<float>("MaxDistance");
      _changePlaceTime = setting.GetParamterValue<float>("ChangePlaceTime");
      _obstaclePropability = setting.GetParamterValue<float>("ObstaclePropability");
      _speedDownKoef = setting.GetParamterValue<float>("SpeedDownKoef");
      _objectMotionTime = setting.GetParamterValue<float>("ObjectMotionTime");
      _objectMotionHeight = setting.GetParamterValue<float>("ObjectMotionHeight");
      _objectMotionDistance = setting.GetParamterValue<float>("ObjectMotionDistance");

      PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

      base.Start();
    }

    protected override void GenerateGameplayObject(GameObject block)
    {
      if (_notGenerateFirstBlock)
      {
        _notGenerateFirstBlock = false;
        return;
      }

      if (!_gameplayObjects.ContainsKey(block))
      {
        return;
      }
      Transform gameplayObjectContainer = _gameplayObjects[block].transform;
      Vector3 start = gameplayObjectContainer.Find(POINT_START.Fmt(1)).position;
      Vector3 end = gameplayObjectContainer.Find(POINT_END.Fmt(1)).position;

      float distance = 0.0f;
      // Objects are spaced along x by float steps, and Random.Range(float, float) includes both
      // ends. For example, with start.x 0, end.x 20 and steps 6, 5 and 7, objects go at 6, 11 and
      // 18, and the next step ends the loop.
      while (distance < (end.x - start.x))
      {
        distance += UnityEngine.Random.Range(_minDistance, _maxDistance);
        if(distance < (end.x - start.x))
        {
			if(_lines.Count==0){
				_lines.AddRange(Randomizer.RandomIndices(3));
			}
			// Lane numbers in point names are one-based, so index 0 looks up point_Start_1.
			int line = _lines[0] + 1;
			_lines.RemoveAt(0);
          Vector3 start1 = gameplayObjectContainer.Find(POINT_START.Fmt(line)).position;
          // The position takes y from lane 1's start point, x from the running distance and z from
          // the chosen lane's start point.
          Vector3 newObjectPosition = start;
          newObjectPosition.x += distance;
          newObjectPosition.z = start1.z;

          // Object and obstacle generation
          float probability = UnityEngine.Random.Range(0.0f, 100.0f);
          GameObject interactiveObject;
          if (probability <= _obstaclePropability)
          {
            // The index comes from rounding a float between 0 and Length-1, so it stays inside the
            // array.
            interactiveObject = Obstacles[Mathf.RoundToInt(UnityEngine.Random.Range(0.0f, Obstacles.Length - 1))].Get<GameObject>();
          }
          else
          {
            interactiveObject = Objects[Mathf.RoundToInt(UnityEngine.Random.Range(0.0f, Objects.Length - 1))].Get<GameObject>();
          }
          GameObject newObject = PoolObjectManager.Instance.Create(interactiveObject);
          newObject.name = interactiveObject.name;
          newObject.transform.position = newObjectPosition;
          var collider = newObject.GetComponentInChildren<Collider>(true);
          // The collider is turned back on because a caught piece had it disabled before returning
          // to the pool.
          collider.enabled = true;
          newObject.SetActive(true);

          // List of interactive objects
          currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(newObject, null));
        }
      }
    }

    protected override void PersonageMotion()
    {
      // The forward bool is set on each call and never cleared here.
      personageAnimator.SetBool(FORWARD_STATE, true);
    }

    /// <summary>
    /// Replaces the base late update: motion along x, wheel rotation at -1 and
    /// UpdateInteractiveObject happen here only while currentDirection is positive.
    /// </summary>
    protected override void LateUpdate()
    {
      if (currentDirection > 0)
      {
        Vector3 personagePosition = personage.position;
        personagePosition.x += motionSpeed * Time.deltaTime;
        personage.position = personagePosition;

        WheelHeroRotation(-1);

        UpdateInteractiveObject();
      }
    }

    [GlobalEvent.HandlerEvent]
    void OnChangePlace(MessageInterface.ChangePlace ev)
    {
      // Requests that arrive during a running slide are dropped.
      if (_isInChangePlace)
      {
        return;
      }

      // Calc current place
      _currentPlace = Mathf.Clamp(_currentPlace + ev.Direction, 0, Places.Length - 1);

      // Block button if last place
      if (_currentPlace == 0 || _currentPlace == Places.Length -1)
      {
        // The clamp keeps the index in range. With three places, going up from 1 gives 2, the last
        // place, so BlockDirection disables the up button.
        ev.BlockDirection.Invoke();
      }

      float from = personage.position.z;
      // Only z is tweened, from the current value to the target place over ChangePlaceTime;
      // LateUpdate keeps advancing x meanwhile.
      float to = Places[_currentPlace].Get<Transform>().position.z;

      _isInChangePlace = true;
      TaskManager.Task.Create(
        Utils.Tween.Float(from, to, _changePlaceTime, value =>
        {
          Vector3 personagePosition = personage.position;
          personagePosition.z = value;
          personage.position = personagePosition;
        })).Subscribe(() => { 
          // Clears the guard when the tween finishes, so the next request is accepted.
          _isInChangePlace = false;
        }).Start();
    }

    private void ObjectEnterHandler(Collider collider)
    {
      // The tag decides the outcome: Object means garbage to collect and Obstacle means oil.
      if (String.Compare(collider.gameObject.tag, OBJECT_TAG, StringComparison.Ordinal) == 0)
      {
        // Object was caught
        collider.enabled = false;

        // The collider was disabled just before, so the piece cannot be caught twice while its
        // tween runs.
        Garbage.Execute();

        GameObject obj = collider.gameObject;
        // Parenting to the personage makes the piece travel with the truck, so the tweens below
        // work in local space.
        obj.transform.SetParent(personage);

        float fromZ = obj.transform.localPosition.z;
        float toZ = obj.transform.localPosition.z - _objectMotionDistance;

        float fromY = obj.transform.localPosition.y;
        float toY = obj.transform.localPosition.y + _objectMotionHeight;

        var curve = ObjectMotionCurve.Value;

        // Each caught piece gets its own TaskManager, not shared with other catches.
        TaskManager taskManager = new TaskManager();
        taskManager.AddTask(
          Utils.Tween.Float(fromZ, toZ, _objectMotionTime, value =>
          {
            Vector3 newPos = obj.transform.localPosition;
            newPos.z = value;
            obj.transform.localPosition = newPos;
          }), TaskManager.TaskPriorityEnum.RunOutQueue);

        // Height follows ObjectMotionCurve as y = Lerp(fromY, toY, curve(t)) for t from 0 to 1,
        // with t clamped by Mathf.Lerp. For example, fromY 0.2 and height 0.3 with curve(t) = 1
        // give 0.5.
        taskManager.AddTask(
          Utils.Tween.Float(0.0f, 1.0f, _objectMotionTime, value =>
          {
            Vector3 newPos = obj.transform.localPosition;
            newPos.y = Mathf.Lerp(fromY, toY, curve.Evaluate(value));
            obj.transform.localPosition = newPos;
          }), () =>
        {
          // When the lift ends: play the effect, add score, pool the piece, drop it from
          // currentInteractiveObjects and broadcast Complete.
          GetEffectByName("GarbageGet").Play(true);

          GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.AddScore>.Call();
          PoolObjectManager.Instance.Destroy(obj.name, obj);
          currentInteractiveObjects.RemoveAll(item => item.Key == obj);
          GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Complete>.Call();
        }, TaskManager.TaskPriorityEnum.Default);
      }
      else if (String.Compare(collider.gameObject.tag, OBSTACLE_TAG, StringComparison.Ordinal) == 0)
      {
        // Oil was stropped
        Oil.Execute();

        // Slows the truck to a fraction of full speed, for example 10 × 0.5 = 5; ObjectExitHandler
        // restores full speed.
        motionSpeed = _maxSpeed*_speedDownKoef;
        GameObject particle = UnityEngine.Object.Instantiate(GetEffectByName("OilSplat").gameObject, collider.gameObject.transform.position, Quaternion.identity);
        // The splash copy is destroyed after 1.5 seconds.
        UnityEngine.Object.Destroy(particle, 1.5f);
      }
    }

    private void ObjectExitHandler(Collider collider)
    {
      if (String.Compare(collider.gameObject.tag, OBSTACLE_TAG, StringComparison.Ordinal) == 0)
      {
        // Oil was stropped
        motionSpeed = _maxSpeed;
      }
    }

    protected override void RemoveObject(GameObject obj, GameObject cube)
    {
      // Returns the object to the pool under its name, which GenerateGameplayObject set to the
      // prefab's name.
      PoolObjectManager.Instance.Destroy(obj.name, obj);
    }
  }
}
