/*
 * Drives a house-destruction interaction for a vehicle personage. Houses are taken from a pool and
 * placed at randomly spaced children of each block's container. Entering a house trigger records
 * that house and broadcasts DestructionMode(true). A DoDestruction event then drives the personage
 * to the house's parking point and fires the Destruction output. The Destruct input plays the
 * house animation, effect and score, and DestructComplete drives the personage back to the road
 * and broadcasts MovementMode(true); these later steps all read the currentInteractiveObject set
 * on enter, so HouseEnter must run first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
  [ElementDefinition(Name = "Destructor Interactive Logic",
    Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Destructor", Tooltip = "Destructor interactive specific logic")]
  public class DestructorInteractiveLogic : BaseInteractiveLogic
  {
    // Messages
    public sealed class MessageInterface
    {
      /// <summary>
      /// Handled here by OnDoDestruction and also by DestructorInteractiveTutorial.
      /// </summary>
      public sealed class DoDestruction : GlobalEvent.BaseEvent<MessageInterface.DoDestruction>
      {}

      /// <summary>
      /// Broadcast with true when the personage enters a house trigger and false when it leaves
      /// one.
      /// </summary>
      public sealed class DestructionMode : GlobalEvent.BaseEvent<MessageInterface.DestructionMode>
      {
        public DestructionMode(bool state)
        {
          State = state;
        }

        public bool State { get; private set; }
      }
    }

    /// <summary>
    /// Pairs a level block with the container whose children are the candidate spawn spots for
    /// houses on that block.
    /// </summary>
    [Serializable]
    public class BlockGameplayObjectData
    {
      public VSObject Block;
      public VSObject GameplayContainer;
    }

    [Header("Gameplay Objects")]
    public VSObject HouseObject;
    public BlockGameplayObjectData[] BlockGameplayObjects;

    public INPUT_POINT<Collider> HouseEnter = new INPUT_POINT<Collider>();
    public INPUT_POINT<Collider> HouseExit = new INPUT_POINT<Collider>();
    /// <summary>
    /// These two inputs drive the second half of the sequence, after the Destruction output has
    /// fired.
    /// </summary>
    public INPUT_POINT Destruct = new INPUT_POINT();
    public INPUT_POINT DestructComplete = new INPUT_POINT();
    /// <summary>
    /// Receives MaxScoreForFullStar once, in Start.
    /// </summary>
    public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();
    public OUTPUT_POINT Destruction = new OUTPUT_POINT();

    private TaskManager _taskManager = new TaskManager();
    /// <summary>
    /// Maps each block object to its spawn container and is filled once in Constructor.
    /// </summary>
    private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Second material of the personage's skinned mesh; its texture offsets are scrolled to animate
    /// the tracks.
    /// </summary>
    private Material _caterpillarMaterial;
    /// <summary>
    /// Animator bool that was last set to true, kept so it can be cleared later; it stays null
    /// until the first move.
    /// </summary>
    private string _currentAnimationState;

    // Const
    private const string FORWARD_STATE = "MotionForward";
    private const string BACK_STATE = "MotionBack";
    private const string DESTRUCTION_STATE = "Destruction";

    private const string TRIGGER_ON_NAME = "TriggerOn";
    private const string POINT_START_PARKING = "point_StartParking";
    private const string POINT_PARKING_PLACE = "point_EndParking";
    private const string POINT_RETURN = "point_ReturnToRoad";
    private const string DESTRUCT_POINT = "DestructPoint";
    private const string HOUSE_EFFECT_POINT = "EffectPoint";
    private const string HOUSE = "House";

    // Settings
    private int _minCubeDistance = 4;
    private int _maxCubeDistance = 8;
    private float _smoothRotation = 5;
    private float _timeRotateAfterParking = 0.5f;
    private float _parkingMotionSpeedKoef = 0.5f;
	private float _caterpillarSpeed = 1;

    public DestructorInteractiveLogic() { }

    public override void Constructor()
    {
      base.Constructor();

      foreach (var data in BlockGameplayObjects)
      {
        // Dictionary.Add throws on a duplicate key, so each Block may appear only once in
        // BlockGameplayObjects.
        _gameplayObjects.Add(data.Block.Get<GameObject>(), data.GameplayContainer.Get<GameObject>());
      }
      HouseEnter.Handler = HouseEnterHandler;
      HouseExit.Handler = HouseExitHandler;
      Destruct.Handler = DestructHandler;
      DestructComplete.Handler = DestructCompleteHandler;
    }

    [ExecuteOrder(Order = 0)]
    protected override void Start()
    {
      // Settings are read before base.Start, so the base start code already sees the configured
      // speeds and distances.
      setting = SingletonElement<SettingDB>.Instance[SettingName.Value];
      motionSpeed = setting.GetParamterValue<float>("Speed");
      triggerMotionSpeedK = setting.GetParamterValue<float>("TriggerMotionSpeedK");
      leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
      wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");
      _minCubeDistance = setting.GetParamterValue<int>("MinCubeDistance");
      _maxCubeDistance = setting.GetParamterValue<int>("MaxCubeDistance");
      _smoothRotation = setting.GetParamterValue<float>("SmoothRotation");
      _timeRotateAfterParking = setting.GetParamterValue<float>("TimeRotateAfterParking");
      _parkingMotionSpeedKoef = setting.GetParamterValue<float>("ParkingMotionSpeedKoef");
      _caterpillarSpeed = setting.GetParamterValue<float>("CaterpillarSpeed");

      PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

      base.Start();

      // Index 1 requires at least two materials on the first SkinnedMeshRenderer under the
      // personage; Renderer.materials returns per-renderer instances.
      _caterpillarMaterial = personage.GetComponentInChildren<SkinnedMeshRenderer>().materials[1];
    }

    protected override void GenerateGameplayObject(GameObject block)
    {
      // Blocks without a configured container get no houses.
      if (!_gameplayObjects.ContainsKey(block))
      {
        return;
      }
      GameObject interactiveObject = HouseObject.Get<GameObject>();
      Transform gameplayObjectContainer = _gameplayObjects[block].transform;

      var count = 0;
      while (count < gameplayObjectContainer.childCount)
      {
        // The integer Random.Range excludes its max, so min 4 and max 8 give steps of 4 to 7
        // children. For example, with 20 children and steps 5, 7 and 6, houses go on children 5,
        // 12 and 18, and the next step passes 20 and ends the loop.
        int changePoint = UnityEngine.Random.Range(_minCubeDistance, _maxCubeDistance);
        count += changePoint;

        if (count < gameplayObjectContainer.childCount)
        {
          Transform parkingPoint = gameplayObjectContainer.GetChild(count);

          GameObject newObject = PoolObjectManager.Instance.Create(interactiveObject);
          newObject.name = interactiveObject.name;
          newObject.transform.position = parkingPoint.transform.position;
          newObject.transform.rotation = interactiveObject.transform.rotation;
          newObject.SetActive(true);

          // List of interactive objects
          currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(newObject, parkingPoint.gameObject));
        }
      }
    }

    protected override void PersonageMotion()
    {
      // A nonzero direction turns on the forward or back bool and remembers it; zero turns off
      // only the remembered bool.
      if (currentDirection != 0)
      {
        if (currentDirection > 0)
          personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
        else
          personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
      }
      else if (!String.IsNullOrEmpty(_currentAnimationState))
      {
        personageAnimator.SetBool(_currentAnimationState, false);
      }
    }

    private void HouseEnterHandler(Collider collider)
    {
      InteractiveTrigger(true);

      // Save current house as interactive object
      currentInteractiveObject = collider.gameObject.transform.parent;

      GlobalEvent.BaseEvent<MessageInterface.DestructionMode>.Call(new MessageInterface.DestructionMode(true));
    }

    private void HouseExitHandler(Collider collider)
    {
      InteractiveTrigger(false);

      GlobalEvent.BaseEvent<MessageInterface.DestructionMode>.Call(new MessageInterface.DestructionMode(false));

      var house = collider.gameObject.transform.parent;
      var houseCollider = house.GetComponentInChildren<Collider>();
      // Turns off the house trigger so the same house cannot start the interaction again;
      // RemoveObject turns it back on before pooling.
      houseCollider.enabled = false;
    }

    [GlobalEvent.HandlerEvent]
    private void OnDoDestruction(MessageInterface.DoDestruction ev)
    {
      var point = currentInteractiveObject.Find(POINT_PARKING_PLACE).position;

      // The sign of the dot product decides whether the parking point lies ahead. Facing (1,0,0)
      // with the point at (-3,0,0) relative gives -1, so the personage backs up; a dot of exactly
      // 0 also counts as backward.
      float dot = Vector3.Dot(personage.forward, (point - personage.position).normalized);

      int direction = 0;
      if (dot > 0.0f)
      {
        direction = 1;
        personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
      }
      else
      {
        direction = -1;
        personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
      }

      GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(
        new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(true));

      // Personage movement to parking place
      _taskManager.AddTask(
        PersonageMoveToPlaceWithSpeed(point, motionSpeed, direction), () =>
        {
          // Runs on arrival: it stops the motion bool, ends cut-scene movement, starts the
          // destruction animation and fires the Destruction output.
          personageAnimator.SetBool(_currentAnimationState, false);
          GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(
            new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
          personageAnimator.SetBool(DESTRUCTION_STATE, true);
          Destruction.Execute();
        }, TaskManager.TaskPriorityEnum.Default);
    }

    // Destruct house
    private void DestructHandler()
    {
      var point = currentInteractiveObject.Find(DESTRUCT_POINT).position;

      // Set destruction flag to animator
      Animator anim = currentInteractiveObject.GetComponentInChildren<Animator>();
      // Sets the house's own Animator bool; RemoveObject resets it when the house goes back to the
      // pool.
      anim.SetBool(DESTRUCTION_STATE, true);

      // Instantiate and play effect of destruction
      var effectPoint = currentInteractiveObject.Find(HOUSE_EFFECT_POINT).position;
      // The effect copy destroys itself after 2.5 seconds.
      GameObject destructionEffect = UnityEngine.Object.Instantiate(GetEffectByName("DestructHouse").gameObject, effectPoint, Quaternion.identity);
      destructionEffect.SetActive(true);
      UnityEngine.Object.Destroy(destructionEffect, 2.5f);

      // Add score message
      GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.AddScore>.Call();
    }

    private void DestructCompleteHandler()
    {
      var point = currentInteractiveObject.Find(POINT_RETURN).position;

      // Three tasks are queued in order on the same TaskManager: restore the animation and start
      // the cut-scene, drive to the return point, then rotate.
      _taskManager.AddTask(() =>
      {
        personageAnimator.SetBool(DESTRUCTION_STATE, false);
        personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);

        GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(
          new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(true));
      }, TaskManager.TaskPriorityEnum.Default);

      // Personage movement back to road
      _taskManager.AddTask(
        PersonageSmoothMoveToPlace(point, _smoothRotation, _parkingMotionSpeedKoef * motionSpeed, 1), () =>
        {
          // The return drive runs at ParkingMotionSpeedKoef times the normal speed, for example
          // 0.5 × 6 = 3; on arrival the motion bool and the cut-scene end.
          personageAnimator.SetBool(_currentAnimationState, false);

          GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(
            new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
        }, TaskManager.TaskPriorityEnum.Default);

      // The final turn is toward world +x using TimeRotateAfterParking, after which
      // MovementMode(true) is broadcast.
      _taskManager.AddTask(
        PersonageRotateToOrientation(Vector3.right, _timeRotateAfterParking), () =>
        {
          // Open map of messages for blocking controlling hero
          GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.MovementMode>.Call(
            new GameApp.MessageInterface.GamePlay.MovementMode(true));
        }, TaskManager.TaskPriorityEnum.Default);
    }

    /// <summary>
    /// Restores the trigger and the animator state before pooling, because GenerateGameplayObject
    /// reuses pooled houses.
    /// </summary>
    protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
    {
      // Return trigger for next activate
      var houseCollider = interactiveObject.GetComponentInChildren<Collider>();
      houseCollider.enabled = true;
      // Set start state
      Animator anim = interactiveObject.GetComponentInChildren<Animator>();
      anim.SetBool(DESTRUCTION_STATE, false);

      PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject);
    }

    protected override void WheelHeroRotation(int direction)
    {
      base.WheelHeroRotation(direction);

      Vector2 offset = _caterpillarMaterial.GetTextureOffset("_MainTex");
      Vector2 offset2 = _caterpillarMaterial.GetTextureOffset("_BumpMap"); 

      // Scrolls the texture along v by deltaTime × direction × CaterpillarSpeed, so 0.02 s × 1 × 1
      // adds 0.02 per frame. Copying y to the bump map keeps it aligned with the colour map, and
      // its own x offset is kept.
      offset.y += Time.deltaTime * direction * _caterpillarSpeed;
      offset2.y = offset.y;

      _caterpillarMaterial.SetTextureOffset("_MainTex", offset);
      _caterpillarMaterial.SetTextureOffset("_BumpMap", offset2);
    }
  }
}
