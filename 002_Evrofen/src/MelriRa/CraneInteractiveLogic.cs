/*
 * Runs the crane interaction. It places pooled catch objects along the gameplay containers that
 * belong to track blocks, and when the personage reaches one it plays a scripted catch and
 * release. CatchEnter records the touched object as currentInteractiveObject and broadcasts
 * CatchMode. A DoCatch event then queues the approach and parking moves on _taskManager. The
 * HoldRobot and ReleaseRobot inputs attach the robot to the magnet and later animate the robot and
 * Leva away before putting them back. _currentRobot, _currentLeva and the stored local poses are
 * shared across these steps, so CatchEnter must come before DoCatch, and DoCatch before the robot
 * handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrofen;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Crane Interactive Logic",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Crane",
        Tooltip = "Crane interactive specific logic")]
    public class CraneInteractiveLogic: BaseInteractiveLogic
    {
        /// <summary>
        /// Events this crane sends and receives through the global event system; the tutorial and
        /// GUI classes subscribe to the same types.
        /// </summary>
        public sealed class MessageInterface
        {
            public sealed class DoCatch: BaseEvent<DoCatch> {}

            /// <summary>
            /// Carries whether a catch object is currently in reach: true from CatchEnterHandler,
            /// false from CatchExitHandler.
            /// </summary>
            public sealed class CatchMode: BaseEvent<CatchMode>
            {
                public bool State { get; private set; }

                public CatchMode(bool state)
                {
                    State = state;
                }
            }
        }

        [System.Serializable]
        public class BlockGameplayObjectData
        {
            public VSObject Block;
            public VSObject GameplayContainer;
        }

        [Header("Gameplay Objects")]
        public VSObject CatchObject;
        public VSObject Magnet;
        public VSObject[] RobotTextures;

        public BlockGameplayObjectData[] BlockGameplayObjects;

        /// <summary>
        /// Trigger inputs that receive the collider of a catch object; CatchEnterHandler expects
        /// that collider to be a direct child of the spawned object's root.
        /// </summary>
        public VSCore.INPUT_POINT<Collider> CatchEnter = new VSCore.INPUT_POINT<Collider>();
        public VSCore.INPUT_POINT<Collider> CatchExit = new VSCore.INPUT_POINT<Collider>();
        public VSCore.INPUT_POINT HoldRobot = new VSCore.INPUT_POINT();
        public VSCore.INPUT_POINT ReleaseRobot = new VSCore.INPUT_POINT();

        /// <summary>
        /// Receives MaxScoreForFullStar from the settings once, during Start.
        /// </summary>
        public VSCore.OUTPUT_POINT<int> PrepareProgressController = new VSCore.OUTPUT_POINT<int>();
        public VSCore.OUTPUT_POINT CatchRobot = new VSCore.OUTPUT_POINT();
        public VSCore.OUTPUT_POINT RobotJoy = new VSCore.OUTPUT_POINT();

        TaskManager _taskManager = new TaskManager();
        /// <summary>
        /// Maps each block GameObject to its container GameObject, filled in Constructor and read
        /// by GenerateGameplayObject.
        /// </summary>
        Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Name of the last animator bool set to true, so it can later be switched off without
        /// knowing which direction was used.
        /// </summary>
        string _currentAnimationState;

        /// <summary>
        /// Defaults used until Start overwrites every one of these with values from the settings.
        /// </summary>
        int _minCubeDistance = 4;
        int _maxCubeDistance = 8;
        float _smoothRotation = 5f;
        float _timeRotateAfterParking = 0.5f;
        float _parkingMotionSpeedKoef = 0.5f;
        float _robotRotationTime = 0.25f;
        float _robotMoveTime = 2f;
        float _levaRotationTime = 0.25f;
        float _levaMoveTime = 2f;
        float _levaDelayMoveTime = 2f;

        GameObject _currentRobot;
        GameObject _currentLeva;
        Vector3 _storeLevaPosition;
        Quaternion _storeLevaRotation;
        Vector3 _storeRobotPosition;
        Quaternion _storeRobotRotation;
        /// <summary>
        /// The four wheel bones of the current Leva, spun while it drives off in
        /// ReleaseRobotHandler.
        /// </summary>
        List<Transform> _currentLevaWheels = new List<Transform>();

        /// <summary>
        /// Remaining texture indices in the current batch; SetRobotTexture takes from the front and
        /// refills only when the list is empty.
        /// </summary>
        List<int> _robotTextureInicies = new List<int>();

        const string FORWARD_STATE = "MotionForward";
        const string BACK_STATE = "MotionBack";
        const string TRIGGER_ON_NAME = "TriggerOn";
        const string TRIGGER_OFF_NAME = "TriggerOff";

        const string POINT_START_PARKING = "point_StartParking";
        const string POINT_PARKING_PLACE = "point_PlaceCrane";
        const string POINT_RETURN = "point_ReturnToRoad";

        const string CATCH_STATE = "Catch";
        const string ROBOT_HUNG_STATE = "Hung";
        const string ROBOT_JOY_STATE = "Joy";
        const string ROBOT_HELP_STATE = "Help";
        const string ROBOT_ENGINE_SOUND = "Engine";
        const string ROBOT_HELP_SOUND = "Help";

        const string LEVA = "Leva";
        const string ROBOT = "Robot";

        public override void Constructor()
        {
            base.Constructor();

            // Dictionary.Add throws if two entries share the same Block object.
            foreach (var gameObject in BlockGameplayObjects)
                _gameplayObjects.Add(gameObject.Block.Get<GameObject>(), gameObject.GameplayContainer.Get<GameObject>());

            CatchEnter.Handler = CatchEnterHandler;
            CatchExit.Handler = CatchExitHandler;
            HoldRobot.Handler = HoldRobotHandler;
            ReleaseRobot.Handler = ReleaseRobotHandler;
        }

        [ExecuteOrder(Order = 0)]
        protected override void Start()
        {
            // Settings are looked up by SettingName, and each value replaces the field default.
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
            _robotRotationTime = setting.GetParamterValue<float>("RobotRotationTime");
            _robotMoveTime = setting.GetParamterValue<float>("RobotMoveTime");
            _levaRotationTime = setting.GetParamterValue<float>("LevaRotationTime");
            _levaMoveTime = setting.GetParamterValue<float>("LevaMoveTime");
            _levaDelayMoveTime = setting.GetParamterValue<float>("LevaDelayMoveTime");

            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

            // base.Start runs only after all values are loaded, so it sees the configured values
            // rather than the field defaults.
            base.Start();
        }

        protected override void GenerateGameplayObject(GameObject block)
        {
            // Blocks without a configured container get no catch objects.
            if (!_gameplayObjects.ContainsKey(block))
                return;

            var prefab = CatchObject.Get<GameObject>();
            var container = _gameplayObjects[block].transform;

            for (int index = 0; index < container.childCount;)
            {
                // Unity's integer Random.Range excludes the max, so with 4 and 8 the step is 4 to
                // 7. For a container of 20 children, steps 5, 6 and 7 spawn at children 5, 11 and
                // 18, and the next step passes 20 and ends the loop. Child 0 is never used.
                var step = Random.Range(_minCubeDistance, _maxCubeDistance);
                index += step;

                if (index < container.childCount)
                {
                    var child = container.GetChild(index);
                    var obj = MonoBehaviourSingleton<PoolObjectManager>.Instance.Create(prefab);
                    obj.name = prefab.name;
                    obj.transform.position = child.transform.position;
                    obj.transform.rotation = prefab.transform.rotation;
                    obj.SetActive(true);

                    // Each spawned robot gets the next texture from the shuffled batch.
                    SetRobotTexture(obj.transform.Find(ROBOT).gameObject);

                    // The spawned object is stored together with the spawn child it sits on;
                    // RemoveObject later receives both.
                    currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(obj, child.gameObject));
                }
            }
        }

        /// <summary>
        /// Maps the sign of currentDirection to the forward or back animator bool. A zero direction
        /// switches off whichever bool was last set, and does nothing if none was.
        /// </summary>
        protected override void PersonageMotion()
        {
            if (currentDirection != 0)
            {
                if (currentDirection > 0)
                {
                    personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
                }
                else
                {
                    personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
                }
            }
            else if (!string.IsNullOrEmpty(_currentAnimationState))
            {
                personageAnimator.SetBool(_currentAnimationState, false);
            }
        }

        void CatchEnterHandler(Collider collider)
        {
            InteractiveTrigger(true);

            // The catch object's root is the trigger collider's parent, and its Robot child plays
            // the help animation and sound.
            currentInteractiveObject = collider.gameObject.transform.parent;
            _currentRobot = currentInteractiveObject.Find(ROBOT).gameObject;
            _currentRobot.GetComponent<Animator>().SetTrigger(ROBOT_HELP_STATE);
            _currentRobot.transform.Find(ROBOT_HELP_SOUND).GetComponentInChildren<AudioSource>().Play();

            // Lets the GUI and tutorial know a catch can now be started.
            MessageInterface.CatchMode.Call(new MessageInterface.CatchMode(true));
        }

        void CatchExitHandler(Collider collider)
        {
            InteractiveTrigger(false);

            MessageInterface.CatchMode.Call(new MessageInterface.CatchMode(false));
        }

        [HandlerEvent]
        void OnDoCatch(MessageInterface.DoCatch ev)
        {
            // Relies on currentInteractiveObject and _currentRobot having been set by
            // CatchEnterHandler.
            var startPoint = currentInteractiveObject.transform.Find(POINT_START_PARKING).position;
            var endPoint = currentInteractiveObject.Find(POINT_PARKING_PLACE).position;

            // A positive dot product means the start point lies ahead of the personage, so it
            // drives forward. Zero or negative, including exactly sideways, makes it drive
            // backward.
            var dot = Vector3.Dot(personage.forward, (startPoint - personage.position).normalized);
            var direction = 0;

            if (dot > 0)
            {
                direction = 1;
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            }
            else
            {
                direction = -1;
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
            }

            // Disables every collider on the object so its triggers stay quiet during the scripted
            // sequence; RemoveObject turns them back on.
            var colliders = currentInteractiveObject.GetComponentsInChildren<Collider>();
            foreach (var item in colliders)
                item.enabled = false;

            _currentLeva = currentInteractiveObject.Find(LEVA).gameObject;
            _currentLevaWheels.Clear();
            _currentLevaWheels.Add(_currentLeva.transform.Find("LevaPelvis/LevaPelvisBone001"));
            _currentLevaWheels.Add(_currentLeva.transform.Find("LevaPelvis/LevaPelvisBone002"));
            _currentLevaWheels.Add(_currentLeva.transform.Find("LevaPelvis/LevaPelvisBone003"));
            _currentLevaWheels.Add(_currentLeva.transform.Find("LevaPelvis/LevaPelvisBone004"));
            // Local poses are saved so ReleaseRobotHandler can reparent the robot and Leva and put
            // them back exactly where they started.
            _storeLevaPosition = _currentLeva.transform.localPosition;
            _storeLevaRotation = _currentLeva.transform.localRotation;

            _storeRobotPosition = _currentRobot.transform.localPosition;
            _storeRobotRotation = _currentRobot.transform.localRotation;

            // Queued in order: drive to the start point, switch to forward, slow approach to the
            // parking place at ParkingMotionSpeedKoef times the speed, turn to face the object's
            // right axis, pause 0.5 seconds, then trigger the catch.
            _taskManager.AddTask(
                PersonageMoveToPlaceWithSpeed(startPoint, motionSpeed, direction),
                () => personageAnimator.SetBool(_currentAnimationState, false));
            _taskManager.AddTask(() => personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true));
            _taskManager.AddTask(
                PersonageSmoothMoveToPlace(endPoint, _smoothRotation, _parkingMotionSpeedKoef * motionSpeed),
                () =>
                {
                    personageAnimator.SetBool(_currentAnimationState, false);
                    // Sent with false once parking ends, before the final turn.
                    GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
                });
            _taskManager.AddTask(
                PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking),
                () => personageAnimator.SetBool(_currentAnimationState, false));
            _taskManager.AddTask(new WaitForSeconds(0.5f));
            _taskManager.AddTask(
                () =>
                {
                    personageAnimator.SetTrigger(CATCH_STATE);
                    // CatchRobot hands control to the crane sequence elsewhere, which is expected
                    // to call HoldRobot and ReleaseRobot back.
                    CatchRobot.Execute();
                });
        }

        void HoldRobotHandler()
        {
            _currentRobot.GetComponent<Animator>().SetTrigger(ROBOT_HUNG_STATE);
            // Parenting to the magnet makes the robot follow it; SetParent keeps the robot's
            // current world pose.
            _currentRobot.transform.SetParent(Magnet.Get<Transform>());
        }

        void ReleaseRobotHandler()
        {
            // Start and end values are captured before unparenting. The robot turns to face world
            // -X and moves 2.5 units that way, while Leva faces +X and moves 2.5 units the other
            // way.
            var robotForwardFrom = _currentRobot.transform.forward;
            var robotForwardTo = -Vector3.right;
            var robotPositionFrom = _currentRobot.transform.position;
            var robotPositionTo = robotPositionFrom - 2.5f * Vector3.right;
            
            var levaForwardFrom = _currentLeva.transform.forward;
            var levaForwardTo = Vector3.right;
            var levaPositionFrom = _currentLeva.transform.position;
            var levaPositionTo = levaPositionFrom + 2.5f * Vector3.right;

            var pointReturnToRoad = currentInteractiveObject.Find(POINT_RETURN).position;
            var robotEngine = _currentRobot.transform.Find(ROBOT_ENGINE_SOUND).GetComponentInChildren<AudioSource>();
            var levaEngine = _currentLeva.GetComponentInChildren<AudioSource>();
            TaskManager levaMotionTaskManager = new TaskManager();

            // Unparenting makes the world-space tweens act directly, unaffected by the catch
            // object's transform.
            _currentRobot.transform.SetParent(null);
            _currentLeva.transform.SetParent(null);

            _taskManager.AddTask(
                Utils.Tween.Vector(robotForwardFrom, robotForwardTo, _robotRotationTime,
                value => { _currentRobot.transform.forward = value; }
            ));
            // Once the robot has turned, the score is added and the joy animation and RobotJoy
            // output fire.
            _taskManager.AddTask(
                () => {
                    GameApp.MessageInterface.GamePlay.AddScore.Call();
                    _currentRobot.GetComponent<Animator>().SetTrigger(ROBOT_JOY_STATE);
                    RobotJoy.Execute();
                }
            );
            // After a 3.09 second wait, the Leva sequence and the personage's return are built on
            // a separate local TaskManager, apart from the robot's move queued next on
            // _taskManager.
            _taskManager.AddTask(
                new WaitForSeconds(3.09f),
                () =>
                {
                    levaMotionTaskManager.AddTask(new WaitForSeconds(_levaDelayMoveTime));
                    levaMotionTaskManager.AddTask(
                        Utils.Tween.Vector(levaForwardFrom, levaForwardTo, _levaRotationTime,
                        value => { _currentLeva.transform.forward = value; }),
                        () =>
                        {
                            // Engine volume and pitch ramp from 0.5 to 1 over half a second, as a
                            // standalone task not tied to either queue.
                            TaskManager.Task.Create(Utils.Tween.Float(0.5f, 1f, 0.5f, value => {
                                levaEngine.volume = value;
                                levaEngine.pitch = value;
                            })).Start();
                        }
                    );
                    levaMotionTaskManager.AddTask(
                        Utils.Tween.Vector(levaPositionFrom, levaPositionTo, _levaMoveTime,
                        value => {
                            _currentLeva.transform.position = value;
                            // A direction of -1 spins the wheels to match the backward-facing
                            // drive.
                            WheelRotation(_currentLevaWheels, wheelSpeedRotation, -1);
                        }),
                        () => {
                            TaskManager.Task.Create(Utils.Tween.Float(1f, 0.5f, 0.5f, value => {
                                levaEngine.volume = value;
                                levaEngine.pitch = value;
                            })).Start();

                            // Reparenting keeps the world pose, so the stored local pose is
                            // written straight after to restore the original placement before Leva
                            // is hidden.
                            _currentLeva.transform.SetParent(currentInteractiveObject);
                            _currentLeva.transform.localPosition = _storeLevaPosition;
                            _currentLeva.transform.localRotation = _storeLevaRotation;

                            _currentLeva.SetActive(false);
                        }
                    );
                    // The personage drives back to the road at full motionSpeed, turns to the
                    // object's right, then stops and hands movement back to the player.
                    levaMotionTaskManager.AddTask(
                        () => {
                            personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
                            GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(true));
                        }
                    );
                    levaMotionTaskManager.AddTask(
                        PersonageSmoothMoveToPlace(pointReturnToRoad, _smoothRotation, motionSpeed)
                    );
                    levaMotionTaskManager.AddTask(
                        PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking),
                        () => {
                            personageAnimator.SetBool(_currentAnimationState, false);
                            GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
                            GameApp.MessageInterface.GamePlay.MovementMode.Call(new GameApp.MessageInterface.GamePlay.MovementMode(true));
                        }
                    );
                }
            );
            // The robot slides 2.5 units along -X over RobotMoveTime, playing its engine while
            // moving.
            _taskManager.AddTask(
                Utils.Tween.Vector(robotPositionFrom, robotPositionTo, _robotMoveTime,
                value => {
                    _currentRobot.transform.position = value;
                    // Play is only called when the engine is not already playing.
                    if (!robotEngine.isPlaying)
                        robotEngine.Play();
                }),
                () => {
                    // Restored the same way as Leva: reparented, reset to its stored local pose,
                    // engine stopped, then hidden until RemoveObject shows it again.
                    _currentRobot.transform.SetParent(currentInteractiveObject);
                    _currentRobot.transform.localPosition = _storeRobotPosition;
                    _currentRobot.transform.localRotation = _storeRobotRotation;
                    robotEngine.Stop();

                    _currentRobot.SetActive(false);
                }
            );
        }

        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {
            // Undoes what a catch left behind (hidden robot and Leva, disabled colliders), so a
            // pooled instance comes back whole when reused.
            var robot = interactiveObject.transform.Find(ROBOT).gameObject;
            var leva = interactiveObject.transform.Find(LEVA).gameObject;
            robot.SetActive(true);
            leva.SetActive(true);
            var colliders = interactiveObject.GetComponentsInChildren<Collider>();
            foreach (var item in colliders)
                item.enabled = true;

            // Returned under its name, which GenerateGameplayObject set to the prefab name.
            MonoBehaviourSingleton<PoolObjectManager>.Instance.Destroy(interactiveObject.name, interactiveObject, true);
        }

        void SetRobotTexture(GameObject robot)
        {
            var robotRenderer = robot.GetComponentInChildren<Renderer>();

            // When the batch is empty, it refills with indices from Randomizer.RandomIndices for
            // the number of textures.
            if (_robotTextureInicies.Count == 0)
                _robotTextureInicies.AddRange(Randomizer.RandomIndices(RobotTextures.Length));

            var index = _robotTextureInicies[0];
            _robotTextureInicies.RemoveAt(0);

            var texture = RobotTextures[index].Get<Texture>();
            // Renderer.material gives this renderer its own material instance, so setting the main
            // texture does not change other robots.
            robotRenderer.material.SetTexture("_MainTex", texture);
        }
    }
}
