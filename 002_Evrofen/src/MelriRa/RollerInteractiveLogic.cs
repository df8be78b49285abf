/*
 * Runs the roller minigame: some cubes in each gameplay block are swapped for pooled asphalt
 * patches, a patch's trigger offers a rollout, and a DoRollout event plays a scripted sequence of
 * the roller parking, rolling the patch and backing out while a truck drives in and away.
 * Constructor maps blocks to their containers and wires the trigger handlers, and Start loads
 * spacing and timing values from settings over the field defaults. currentInteractiveObject, set
 * on trigger enter, is the patch that OnDoRollout and its queued tasks work on. RemoveObject
 * restores the hidden cube and returns the patch to the pool.
 */
using System;
using System.Collections.Generic;
using Evrofen;
using UnityEngine;
using static GameApp.MessageInterface;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using DorvoRix;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Roller Interactive Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Roller", Tooltip = "Roller interactive specific logic")]
    public class RollerInteractiveLogic : BaseInteractiveLogic
    {
        /// <summary>
        /// Inspector pair linking a gameplay block to the container whose children are the cubes
        /// that may be swapped for asphalt patches; Constructor turns the array of these into
        /// _gameplayObjects.
        /// </summary>
        [Serializable]
        public class BlockGameplayObjectData
        {
            public VSObject Block;
            public VSObject GameplayContainer;
        }

        /// <summary>
        /// Queue for the roller's rollout sequence in OnDoRollout; the truck's arrival is queued on
        /// a separate local TaskManager.
        /// </summary>
        private TaskManager _taskManager = new TaskManager();

        /// <summary>
        /// Block GameObject to container GameObject; a block listed twice in BlockGameplayObjects
        /// makes Dictionary.Add throw in Constructor.
        /// </summary>
        private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Bounds of the random child-index stride between patches; Random.Range with ints excludes
        /// the upper bound, so the defaults 4 and 8 give strides of 4 to 7.
        /// </summary>
        private int _minCubeDistance = 4;

        private int _maxCubeDistance = 8;

        /// <summary>
        /// Seconds the truck takes to drive in and, later, to drive away.
        /// </summary>
        private float _gruzikMotionTime = 2f;

        private float _smoothRotation = 5f;

        private float _timeRotateAfterParking = 0.5f;

        /// <summary>
        /// Multiplier on motionSpeed for the parking and return moves, e.g. 0.5 with a speed of 4
        /// gives 2.
        /// </summary>
        private float _parkingMotionSpeedKoef = 0.5f;

        /// <summary>
        /// Target duration of the rollout drive, used to derive rolloutBoost in OnDoRollout.
        /// </summary>
        private float _rolloutTime = 1f;

        /// <summary>
        /// Animator speed for the roller during the rollout drive; it is set back to 1 when the
        /// drive ends.
        /// </summary>
        private float _rolloutAnimationSpeed = 0.5f;

        [Header("Gameplay Objects")]
        public VSObject Gruzik;
        public VSObject AsphalticObject;
        public BlockGameplayObjectData[] BlockGameplayObjects; // Элементы выбранного гемплейного блока

        private float _delayBeforeGruzikJoy;

        private Vector2 _startControlPosition;
        /// <summary>
        /// Name of the last movement bool set to true, so the code that stops motion clears that
        /// same bool; empty until the first move.
        /// </summary>
        private string _currentAnimationState;

        private const string FORWARD_STATE = "MotionForward";
        private const string BACK_STATE = "MotionBack";
        private const string TRIGGER_ON_NAME = "TriggerOn";
        private const string TRIGGER_OFF_NAME = "TriggerOff";
        private const string POINT_START_PARKING = "point_StartParking";
        private const string POINT_PARKING_PLACE = "point_PlaceRoller";
        private const string POINT_GRUZIK_PLACE = "point_PlaceGruzik";
        private const string POINT_RETURN = "point_ReturnToRoad";
        private const string POINT_ROLLOUT_COMPLETE = "point_RolloutComplete";
        private const string STATES = "States";
        private const string STATES_FILL_STATE = "Fill";
        private const string ASPHALTIC_CONES = "Cones";

        private Transform _gruzik;

        private Animator _gruzikAnimator;

        private AudioSource _gruzikEngine;

        private const string GRUZIK_FORWARD_STATE = "MotionForward";
        private const string GRUZIK_JOY = "Joy";

        private List<Transform> _gruzikWheels = new List<Transform>();

        /// <summary>
        /// Trigger inputs from a patch's collider; the collider's parent is taken as the patch
        /// root.
        /// </summary>
        public INPUT_POINT<Collider> AsphalticEnter = new INPUT_POINT<Collider>();
        public INPUT_POINT<Collider> AsphalticExit = new INPUT_POINT<Collider>();

        /// <summary>
        /// Sends the MaxScoreForFullStar setting once, in Start.
        /// </summary>
        public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();
        public OUTPUT_POINT Rollout = new OUTPUT_POINT();
        public OUTPUT_POINT GruzikJoy = new OUTPUT_POINT();
        public OUTPUT_POINT ConeHide = new OUTPUT_POINT();

        /// <summary>
        /// Wheel objects of the truck, resolved to transforms in Start and spun while it moves.
        /// </summary>
        public VARIABLE_LINK<VSObject[]> GruzikWheels = new VARIABLE_LINK<VSObject[]>();

        public override void Constructor()
        {
            base.Constructor();

            // Each block maps to its container; GenerateGameplayObject ignores any block not added
            // here.
            foreach (var item in BlockGameplayObjects)
            {
                _gameplayObjects.Add(item.Block.Get<GameObject>(), item.GameplayContainer.Get<GameObject>());
            }

            AsphalticEnter.Handler = AsphalticEnterHandler;
            AsphalticExit.Handler = AsphalticExitHandler;
        }

        [ExecuteOrder(Order = 0)]
        protected override void Start()
        {
            // The settings entry is picked by SettingName.Value, and every value read here
            // replaces the field default.
            setting = SettingDB.Instance[SettingName.Value];
            motionSpeed = setting.GetParamterValue<float>("Speed");
            triggerMotionSpeedK = setting.GetParamterValue<float>("TriggerMotionSpeedK");
            leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
            wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");

            _minCubeDistance = setting.GetParamterValue<int>("MinCubeDistance");
            _maxCubeDistance = setting.GetParamterValue<int>("MaxCubeDistance");
            _gruzikMotionTime = setting.GetParamterValue<float>("GruzikMotionTime");
            _smoothRotation = setting.GetParamterValue<float>("SmoothRotation");
            _timeRotateAfterParking = setting.GetParamterValue<float>("TimeRotateAfterParking");
            _parkingMotionSpeedKoef = setting.GetParamterValue<float>("ParkingMotionSpeedKoef");
            _rolloutTime = setting.GetParamterValue<float>("RolloutTime");
            _rolloutAnimationSpeed = setting.GetParamterValue<float>("RolloutAnimationSpeed");

            _gruzik = Gruzik.Get<GameObject>().transform;
            _gruzikAnimator = _gruzik.GetComponent<Animator>();
            _gruzikEngine = _gruzik.GetComponentInChildren<AudioSource>();

            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

            foreach (var item in GruzikWheels.Value)
                _gruzikWheels.Add(item.Get<Transform>());

            // Base Start is called only after the settings and truck references are loaded.
            base.Start();
        }

        /// <summary>
        /// Replaces some children of the block's container with asphalt patches at random spacing
        /// and records each patch with the cube it hides.
        /// </summary>
        protected override void GenerateGameplayObject(GameObject block)
        {
            if (!_gameplayObjects.ContainsKey(block))
                return;

            GameObject asphalticItemPrefab = AsphalticObject.Get<GameObject>();
            Transform gameplayContainer = _gameplayObjects[block].transform;
            int delayCounter = 0;

            // The counter advances by a random stride before each use, so with a positive minimum
            // child 0 is never replaced; e.g. with 20 children and strides 5, 7, 6, 4 the patches
            // land on children 5, 12 and 18, and the counter reaching 22 ends the loop.
            while (delayCounter < gameplayContainer.childCount)
            {
                int delay = UnityEngine.Random.Range(_minCubeDistance, _maxCubeDistance);

                delayCounter += delay;

                // The last stride can overshoot the child count; that step places nothing.
                if (delayCounter < gameplayContainer.childCount)
                {

                    Transform gameplayCube = gameplayContainer.GetChild(delayCounter);

                    GameObject asphaltItem = PoolObjectManager.Instance.Create(asphalticItemPrefab);
                    // The pooled copy gets the prefab's name, which RemoveObject passes back to
                    // the pool as its key.
                    asphaltItem.name = asphalticItemPrefab.name;
                    asphaltItem.transform.position = gameplayCube.transform.position;
                    asphaltItem.transform.rotation = asphalticItemPrefab.transform.rotation;
                    asphaltItem.SetActive(true);
                    // The cube stays hidden while the patch stands in its place; RemoveObject
                    // shows it again.
                    gameplayCube.gameObject.SetActive(false);

                    // Pair order is patch then cube, the same order as RemoveObject's parameters.
                    currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(asphaltItem, gameplayCube.gameObject));
                }
            }
        }

        /// <summary>
        /// Sets the forward or back bool from the sign of currentDirection and records it; at zero
        /// it clears only the recorded bool.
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
            else
            {
                if (!string.IsNullOrEmpty(_currentAnimationState))
                    personageAnimator.SetBool(_currentAnimationState, false);
            }
        }

        /// <summary>
        /// Remembers the patch root that OnDoRollout reads its waypoints from, and announces that a
        /// rollout can start.
        /// </summary>
        void AsphalticEnterHandler(Collider collider)
        {
            InteractiveTrigger(true);
            currentInteractiveObject = collider.gameObject.transform.parent;
            BaseEvent<MessageInterface.RolloutMode>.Call(new MessageInterface.RolloutMode(true));
        }

        void AsphalticExitHandler(Collider collider)
        {
            InteractiveTrigger(false);
            BaseEvent<MessageInterface.RolloutMode>.Call(new MessageInterface.RolloutMode(false));

            // RemoveObject repeats this lookup from the patch root, so the collider turned off
            // here is the one turned back on there; until then the patch cannot trigger again.
            GameObject cube = collider.gameObject.transform.parent.gameObject;
            Collider boxCollider = cube.GetComponentInChildren<Collider>();

            boxCollider.enabled = false;
        }

        [HandlerEvent]
        private void OnDoRollout(MessageInterface.DoRollout ev)
        {
            Vector3 placeStartParking = currentInteractiveObject.transform.Find(POINT_START_PARKING).position;
            Vector3 placeParking = currentInteractiveObject.transform.Find(POINT_PARKING_PLACE).position;
            Vector3 placeRollout = currentInteractiveObject.Find(POINT_ROLLOUT_COMPLETE).position;
            Vector3 placeReturn = currentInteractiveObject.Find(POINT_RETURN).position;
            GameObject cones = currentInteractiveObject.Find(ASPHALTIC_CONES).gameObject;
            Vector3 gruzikStartPlace = currentInteractiveObject.transform.Find(POINT_GRUZIK_PLACE).position;
            // Speed that covers the parking-to-rollout distance in _rolloutTime seconds; e.g. 6
            // units over 1 second gives 6 units per second, though the drive starts from wherever
            // the roller stands after parking.
            float rolloutBoost = Vector3.Distance(placeRollout, placeParking) / _rolloutTime;
            Animator statesAnimator = currentInteractiveObject.transform.Find(STATES).GetComponent<Animator>();

            // Separate queue for the truck's arrival, kept apart from the roller's sequence in
            // _taskManager.
            TaskManager taskManager = new TaskManager();

            taskManager.AddTask(() =>
            {
                _gruzik.gameObject.SetActive(true);
                _gruzikAnimator.SetBool("MotionForward", true);

                // Engine volume and pitch ramp from 0.5 to 1 over half a second as the truck sets
                // off.
                TaskManager.Task.Create(Utils.Tween.Float(0.5f, 1f, 0.5f,
                    value =>
                    {
                        _gruzikEngine.volume = value;
                        _gruzikEngine.pitch = value;
                    }), TaskManager.TaskPriorityEnum.Default).Start();
            });

            // The truck starts 2.5 units along the patch's right axis from its place and slides in
            // over _gruzikMotionTime, spinning its wheels at each step.
            taskManager.AddTask(Utils.Tween.Vector(gruzikStartPlace + currentInteractiveObject.right * 2.5f,
                gruzikStartPlace,
                _gruzikMotionTime,
                value =>
                {
                    _gruzik.position = value;
                    WheelRotation(_gruzikWheels, wheelSpeedRotation, -1);
                }
            ), () =>
            {
                TaskManager.Task.Create(Utils.Tween.Float(1f, 0.5f, 0.5f,
                    value =>
                    {
                        _gruzikEngine.volume = value;
                        _gruzikEngine.pitch = value;
                    }), TaskManager.TaskPriorityEnum.Default).Start();

                _gruzikAnimator.SetBool("MotionForward", false);
            });

            //выправление персонажа 
            // The sign of the dot product decides whether the roller drives forward or backward to
            // the start point, so it gets there without turning around.
            float dotPers = Vector3.Dot(personage.forward, (placeStartParking - personage.position).normalized);
            int direction = 0;

            if (dotPers > 0f)
            {
                direction = 1;
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            }
            else
            {
                direction = -1;
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
            }

            // The roller reaches the start point in the chosen direction, then switches to forward
            // for the curved approach to the parking place at reduced speed.
            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(placeStartParking, motionSpeed, direction), () => personageAnimator.SetBool(_currentAnimationState, false));
            _taskManager.AddTask(() => personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true));
            _taskManager.AddTask(PersonageSmoothMoveToPlace(placeParking,
                _smoothRotation,
                _parkingMotionSpeedKoef * motionSpeed, 1), () =>
                {
                    personageAnimator.SetBool(_currentAnimationState, false);
                    // CutSceneMovement is raised false after each curved parking move and true
                    // before the reverse move between them.
                    BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
                });

            // Lines the roller up with the patch's right axis before the rollout.
            _taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));
            _taskManager.AddTask(new WaitForSeconds(1f));

            _taskManager.AddTask(() =>
            {
                personageAnimator.speed = _rolloutAnimationSpeed;
                // This does not update _currentAnimationState, which still holds FORWARD_STATE
                // from the parking step, so the rollout's completion clears this same bool.
                personageAnimator.SetBool(FORWARD_STATE, true);
                GetEffectByName("Dust").Play(true);
                Rollout.Execute();
            });

            // Switches the patch's States animator to its filled state as the rollout drive
            // begins.
            _taskManager.AddTask(() => statesAnimator.SetBool(STATES_FILL_STATE, true));
            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(placeRollout, rolloutBoost, 1),
                () =>
                {
                    personageAnimator.speed = 1;
                    personageAnimator.SetBool(_currentAnimationState, false);
                    GetEffectByName("Dust").Stop(true);
                    // Score is added once the roller reaches the rollout end point.
                    BaseEvent<AddScore>.Call();
                }
            );

            _taskManager.AddTask(new WaitForSeconds(0.5f));
            _taskManager.AddTask(() =>
            {
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
                BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));
            });

            // Reverses back to the parking place, then takes a curved path forward to the return
            // point on the road.
            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(placeParking, _parkingMotionSpeedKoef * motionSpeed, -1));
            _taskManager.AddTask(new WaitForSeconds(0.15f));
            _taskManager.AddTask(PersonageSmoothMoveToPlace(placeReturn,
                _smoothRotation,
                _parkingMotionSpeedKoef * motionSpeed, 1), () =>
                {
                    personageAnimator.SetBool(_currentAnimationState, false);
                    BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
                }
            );
            _taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));

            // Renderers are gathered when the sequence is queued, not when the fade runs.
            Renderer[] renderers = cones.GetComponentsInChildren<Renderer>();

            _taskManager.AddTask(() => ConeHide.Execute());

            // Sets red, green, blue and alpha all to the tween value, fading the cones from opaque
            // white to transparent black over 0.25 seconds; RemoveObject sets them back to 1.
            _taskManager.AddTask(
                Utils.Tween.Float(1f, 0.0f, 0.25f, 
                    value =>
                    {
                        foreach (var item in renderers)
                        {
                            Color color = item.material.GetColor("_Color");
                            color.a = value;
                            color.r = value;
                            color.g = value;
                            color.b = value;
                            item.material.SetColor("_Color", color);
                        }
                    }
                )
            );

            _taskManager.AddTask(() =>
            {
                _gruzikAnimator.SetTrigger(GRUZIK_JOY);
                GruzikJoy.Execute();
            });

            // Waits 2.1 seconds after the Joy trigger, then holds engine volume and pitch at 1 for
            // one second.
            _taskManager.AddTask(new WaitForSeconds(2.1f), () =>
            {
                TaskManager.Task.Create(Utils.Tween.Float(1f, 1f, 1f,
                    value =>
                    {
                        _gruzikEngine.volume = value;
                        _gruzikEngine.pitch = value;
                    }), TaskManager.TaskPriorityEnum.Default).Start();
            });

            // The truck leaves 2.5 units against the patch's right axis, on the opposite side from
            // where it came in.
            _taskManager.AddTask(Utils.Tween.Vector(gruzikStartPlace,
                    gruzikStartPlace - currentInteractiveObject.right * 2.5f,
                    _gruzikMotionTime,
                    value =>
                    {
                        _gruzik.position = value;
                        WheelRotation(_gruzikWheels, wheelSpeedRotation, -1);
                    }
                ), () =>
                {
                    TaskManager.Task.Create(Utils.Tween.Float(1f, 0.5f, 0.5f,
                        value =>
                        {
                            _gruzikEngine.volume = value;
                            _gruzikEngine.pitch = value;
                        }), TaskManager.TaskPriorityEnum.Default).Start();

                    // After the drive-off the truck is hidden, and MovementMode(true) is raised as
                    // the last step of the sequence.
                    _gruzik.gameObject.SetActive(false);

                    BaseEvent<MovementMode>.Call(new MovementMode(true));
                }
            );
        }


        /// <summary>
        /// Undoes a patch: clears the Fill state, restores the cone colours, re-enables the trigger
        /// collider turned off on exit, shows the original cube and returns the patch to the pool
        /// under the prefab name it was given.
        /// </summary>
        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {
            Animator states = interactiveObject.transform.Find(STATES).GetComponent<Animator>();
            states.SetBool(STATES_FILL_STATE, false);

            GameObject cones = interactiveObject.transform.Find(ASPHALTIC_CONES).gameObject;
            Renderer[] renderers = cones.GetComponentsInChildren<Renderer>();

            foreach (var item in renderers)
            {
                Color color = item.material.GetColor("_Color");
                color.a = 1.0f;
                color.r = 1.0f;
                color.g = 1.0f;
                color.b = 1.0f;
                item.material.SetColor("_Color", color);
            }

            Collider collider = interactiveObject.GetComponentInChildren<Collider>();
            collider.enabled = true;

            cube.gameObject.SetActive(true);

            PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject, true);
        }

        /// <summary>
        /// Events for this interactive: DoRollout starts OnDoRollout, and RolloutMode tells whether
        /// the roller stands on a patch; RollerInteractiveTutorial listens to both.
        /// </summary>
        public sealed class MessageInterface
        {
            public sealed class DoRollout : BaseEvent<DoRollout> { }

            public sealed class RolloutMode : BaseEvent<RolloutMode>
            {
                public RolloutMode(bool state)
                {
                    this.State = state;
                }
                public bool State { get; private set; }
            }
        }
    }
}
