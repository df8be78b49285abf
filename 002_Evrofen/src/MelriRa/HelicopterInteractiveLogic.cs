/*
 * Drives the helicopter mini-game. When a block is generated, interactive objects are scattered
 * along child points of that block's container; each holds a box and two robots. When the
 * helicopter enters one, the move-box button is offered. Pressing it queues a cut-scene that flies
 * to a start point and hooks the box, then carries it to an end point, drops it and returns to the
 * road. The HookPrepared and HookComplete inputs pick a pickup or drop branch by whether
 * _currentBox is set. Animator motion blends go through a separate _motionTaskManager, and objects
 * far off the left of the camera are reset and pooled.
 */
namespace MelriRa
{
    using Evrofen;
    using DorvoRix;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    [ElementDefinition(Name = "Helicopter Interactive Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Helicopter", Tooltip = "Helicopter interactive specific logic")]
    public class HelicopterInteractiveLogic : BaseInteractiveLogic
    {
        [Header("Gameplay Objects")]
        public VSObject InteractiveObject;
        public VSObject HelicopterHook;
        /// <summary>
        /// Each entry pairs a level block with the container whose children are the candidate spawn
        /// points for that block.
        /// </summary>
        public BlockGameplayObjectData[] BlockGameplayObjects;

        public INPUT_POINT<Collider> InteractiveEnter = new INPUT_POINT<Collider>();
        public INPUT_POINT<Collider> InteractiveExit = new INPUT_POINT<Collider>();

        public INPUT_POINT HookPrepared = new INPUT_POINT();
        public INPUT_POINT HookComplete = new INPUT_POINT();

        public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();

        public OUTPUT_POINT TakeBox = new OUTPUT_POINT();
        public OUTPUT_POINT PutBox = new OUTPUT_POINT();

        public OUTPUT_POINT RobotJoy = new OUTPUT_POINT();

        private TaskManager _taskManager = new TaskManager();

        private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();
        /// <summary>
        /// Holds each spawned object's box local pose at spawn time; RemoveObject restores it
        /// before pooling, so a reused instance starts with its box in place.
        /// </summary>
        private Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>> _boxStorePosition = new Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>>();

        /// <summary>
        /// These defaults are replaced in Start from settings. Unity's integer Random.Range
        /// excludes the maximum, so the defaults give gaps of 4 to 7 points.
        /// </summary>
        private int _minCubeDistance = 4;
        private int _maxCubeDistance = 8;

        private float _motionBlendTime = 0.25f;
        private float _waitBeforeMoveBox = 1f;
        private float _waitBeforeReturn = 1f;

        private Animator _currentRobotStart;
        private Animator _currentRobotEnd;
        /// <summary>
        /// When non-null, a box is hanging from the hook, which is how the hook handlers tell
        /// pickup from drop.
        /// </summary>
        private Transform _currentBox;

        private const string MOTION_STATE = "Motion";
        private const string HOOK_STATE = "Hook";
        private const string TRIGGER_ON_NAME = "TriggerOn";

        private const string POINT_START_PLACE = "point_PlaceCopterStart";
        private const string POINT_STOP_PLACE = "point_PlaceCopterEnd";
        private const string POINT_RETURN = "point_ReturnToRoad";

        private const string ROBOT_START = "Robot_Start";
        private const string ROBOT_END = "Robot_End";

        private const string ROBOT_JOY_STATE = "Joy";
        private const string ROBOT_HELP_STATE = "Help";
        private const string ROBOT_SAD_STATE = "Sad";

        private const string ROBOT_HELP_SOUND = "RobotHelp";

        private const string BOX = "Box";
        private const string BOX_OPEN_STATE = "Open";

        private TaskManager _motionTaskManager = new TaskManager();

        public override void Constructor()
        {
            base.Constructor();

            foreach (BlockGameplayObjectData blockGam in BlockGameplayObjects)
            {
                // Dictionary.Add throws if two entries name the same block.
                _gameplayObjects.Add(blockGam.Block.Get<GameObject>(), blockGam.GameplayContainer.Get<GameObject>());
            }
            InteractiveEnter.Handler = InteractiveEnterHandler;
            InteractiveExit.Handler = InteractiveExitHandler;
            HookPrepared.Handler = HookPreparedHandler;
            HookComplete.Handler = HookCompleteHandler;
        }

        [ExecuteOrder(Order = 0)]
        protected override void Start()
        {
            // Settings are read before base.Start runs, so any use of these fields there already
            // sees the configured values.
            setting = SettingDB.Instance[SettingName.Value];

            motionSpeed = setting.GetParamterValue<float>("Speed");
            triggerMotionSpeedK = setting.GetParamterValue<float>("TriggerMotionSpeedK");
            leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
            wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");

            _minCubeDistance = setting.GetParamterValue<int>("MinCubeDistance");
            _maxCubeDistance = setting.GetParamterValue<int>("MaxCubeDistance");
       
            _motionBlendTime = setting.GetParamterValue<float>("MotionBlendTime");
            _waitBeforeMoveBox = setting.GetParamterValue<float>("WaitBeforeMoveBox");
            _waitBeforeReturn = setting.GetParamterValue<float>("WaitBeforeReturn");

            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

            base.Start();
        }

        protected override void GenerateGameplayObject(GameObject block)
        {
            // Blocks that have no container in BlockGameplayObjects get no interactive objects.
            if (!_gameplayObjects.ContainsKey(block)) return;

            GameObject interObj = InteractiveObject.Get<GameObject>();
            Transform containerObj = _gameplayObjects[block].transform;

            // Example: with 20 children and random gaps 5, 6 and 7, objects spawn at children 5,
            // 11 and 18; the next gap pushes i to 22 or more and the loop ends. Child 0 is never
            // used.
            int i = 0;
            while (i < containerObj.childCount)
            {
                int delta = UnityEngine.Random.Range(_minCubeDistance, _maxCubeDistance);
                i += delta;

                if (i < containerObj.childCount)
                {
                    Transform childTransform = containerObj.GetChild(i);

                    GameObject newObj = PoolObjectManager.Instance.Create(interObj);
                    newObj.name = interObj.name;
                    newObj.transform.position = childTransform.transform.position;
                    // Position comes from the spawn point, but rotation comes from the template.
                    newObj.transform.rotation = interObj.transform.rotation;
                    newObj.SetActive(true);

                    currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(newObj, childTransform.gameObject));

                    // The template must have a child named Box; its pose is saved so it can be
                    // restored later.
                    Transform boxContainer = newObj.transform.Find(BOX);
                    _boxStorePosition.Add(newObj, new KeyValuePair<Vector3, Quaternion>(boxContainer.localPosition, boxContainer.localRotation));
                }
            }
        }

        protected override void PersonageMotion()
        {
            // Only the animator's Motion value is blended here; the actual translation happens in
            // LateUpdate.
            ChangeMotionState(currentDirection);
        }

        private void InteractiveEnterHandler(Collider collider)
        {
            InteractiveTrigger(true);

            // The trigger collider sits under the interactive object, so its parent holds the
            // robots, the sound and the placement points.
            currentInteractiveObject = collider.gameObject.transform.parent;
            _currentRobotStart = currentInteractiveObject.Find(ROBOT_START).GetComponent<Animator>();
            _currentRobotEnd = currentInteractiveObject.Find(ROBOT_END).GetComponent<Animator>();

            _currentRobotStart.SetTrigger(ROBOT_HELP_STATE);
            _currentRobotEnd.SetBool(ROBOT_SAD_STATE, true);

            AudioSource helpSound = currentInteractiveObject.Find(ROBOT_HELP_SOUND).GetComponent<AudioSource>();
            helpSound.Play();
            // A true state lets the GUI enable the button and the tutorial enter interactive mode.
            GlobalEvent.BaseEvent<MessageInterface.MoveBoxMode>.Call(new MessageInterface.MoveBoxMode(true));
        }

        private void InteractiveExitHandler(Collider collider)
        {
            InteractiveTrigger(false);
            GlobalEvent.BaseEvent<MessageInterface.MoveBoxMode>.Call(new MessageInterface.MoveBoxMode(false));

            GameObject interactiveObj = collider.gameObject.transform.parent.gameObject;
            Collider interCollider = interactiveObj.GetComponentInChildren<Collider>();
            // The collider is disabled so the same object cannot trigger again; RemoveObject turns
            // it back on before pooling.
            interCollider.enabled = false;
        }


        [GlobalEvent.HandlerEvent]
        private void OnDoMoveBox(MessageInterface.DoMoveBox ev)
        {
            Vector3 helicopterPlace = currentInteractiveObject.Find(POINT_START_PLACE).position;
            // A positive dot product means the start point lies ahead, so the helicopter moves
            // forward (1). Zero or negative means it moves back (-1).
            float sideView = Vector3.Dot(personage.forward, (helicopterPlace - personage.position).normalized);

            int direction = 0;
            if (sideView > 0)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }
            // The cut-scene is queued as three tasks: start the blend and the cut-scene, move to
            // the start point and then end the cut-scene, then fire the hook animation and
            // TakeBox.
            _taskManager.AddTask(() =>
            {
                ChangeMotionState(direction);
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(true));
            });

            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(helicopterPlace, motionSpeed, direction), () =>
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
                ChangeMotionState();
            });

            _taskManager.AddTask(() =>
            {
                personageAnimator.SetTrigger(HOOK_STATE);
                TakeBox.Execute();
            });
        }

        private void HookPreparedHandler()
        {
            // With nothing on the hook this is a pickup; otherwise the box is being set down.
            if (_currentBox == null)
            {
                _currentBox = currentInteractiveObject.Find(BOX);
                // Parenting the box to the hook makes it follow the helicopter.
                _currentBox.SetParent(HelicopterHook.Get<Transform>());

                _currentRobotStart.SetTrigger(ROBOT_JOY_STATE);

                RobotJoy.Execute();
            }
            else
            {
                ParticleSystem marker = _currentBox.GetComponentInChildren<ParticleSystem>();

                // The marker particles start half a second after the drop.
                _taskManager.AddTask(new WaitForSeconds(0.5f), () =>
                {
                    marker.Play();
                });

                // The box goes back under the interactive object, so it scrolls with it and
                // RemoveObject can find it by name.
                _currentBox.SetParent(currentInteractiveObject);
                _currentBox.GetComponent<Animator>().SetBool(BOX_OPEN_STATE, true);

                // Clearing the box makes the next HookComplete take the return-to-road branch and
                // the next HookPrepared count as a pickup.
                _currentBox = null;
                _currentRobotEnd.SetBool(ROBOT_SAD_STATE, false);
                _currentRobotEnd.SetTrigger(ROBOT_JOY_STATE);


                RobotJoy.Execute();
                
                // Score is added only on delivery, not on pickup.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.AddScore>.Call();
            }
        }

        private void HookCompleteHandler()
        {
            // If a box is still hanging, it is carried to the end point and lowered; otherwise the
            // helicopter goes back to the road.
            if (_currentBox != null)
            {
                Vector3 helicopterPlace = currentInteractiveObject.Find(POINT_STOP_PLACE).position;

                _taskManager.AddTask(new WaitForSeconds(_waitBeforeMoveBox));

                _taskManager.AddTask(() =>
                {
                    ChangeMotionState(1);
                    CameraFollowMode.Execute(true);
                    GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(true));
                });

                _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(helicopterPlace, motionSpeed, 1), () =>
                {
                    GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
                    ChangeMotionState(0);
                });

                _taskManager.AddTask(new WaitForSeconds(_motionBlendTime));

                _taskManager.AddTask(() =>
                {
                    personageAnimator.SetTrigger(HOOK_STATE);
                    PutBox.Execute();
                });
            }
            else
            {
                Vector3 roadPlace = currentInteractiveObject.Find(POINT_RETURN).position;

                _taskManager.AddTask(new WaitForSeconds(_waitBeforeReturn));

                _taskManager.AddTask(() =>
                {
                    ChangeMotionState(1);
                    GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(true));
                });

                _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(roadPlace, motionSpeed, 1), () =>
                {
                    // Free movement, which the GUI turned off when the button was pressed, is
                    // restored only after the return move.
                    GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.MovementMode>.Call(new GameApp.MessageInterface.GamePlay.MovementMode(true));
                    GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement>.Call(new GameApp.MessageInterface.GamePlay.Interactive.CutSceneMovement(false));
                    ChangeMotionState();
                });
            }
        }

        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {
            // The box's open flag, the collider and the box pose are reset so the pooled instance
            // is ready for its next spawn.
            Transform box = interactiveObject.transform.Find(BOX);
            box.GetComponent<Animator>().SetBool(BOX_OPEN_STATE, false);

            Collider interCollider = interactiveObject.GetComponentInChildren<Collider>();
            interCollider.enabled = true;

            KeyValuePair<Vector3, Quaternion> storePosition = _boxStorePosition[interactiveObject];
            box.localPosition = storePosition.Key;
            box.localRotation = storePosition.Value;

            _boxStorePosition.Remove(interactiveObject);

            PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject, true);
        }

        /// <summary>
        /// Overridden with an empty body; the wheels are spun every frame by ScrewRotation instead.
        /// </summary>
        protected override void WheelHeroRotation(int direction)
        {
        }

        protected override void LateUpdate()
        {
            if (currentDirection != 0)
            {
                if (currentDirection < 0)
                {
                    Vector3 prevPosition = personage.position;
                    personage.Translate(-personage.forward * Time.deltaTime * motionSpeed * currentSpeedKoef, Space.World);
                    // Backward movement is undone if it would bring the helicopter to the left
                    // viewport border or past it. For example, with a border of 0.1, a new x of
                    // 0.08 restores the previous position. Forward movement has no such limit.
                    if (Camera.main.WorldToViewportPoint(personage.position).x <= leftViewPortBoard)
                    {
                        personage.position = prevPosition;
                    }
                }
                else
                {
                    personage.Translate(personage.forward * Time.deltaTime * motionSpeed * currentSpeedKoef, Space.World);
                }
            }

            ScrewRotation();
            UpdateInteractiveObject();
        }

        protected override void UpdateInteractiveObject()
        {
            for (int i = 0; i < currentInteractiveObjects.Count; ++i)
            {
                KeyValuePair<GameObject, GameObject> interactiveObject = currentInteractiveObjects[i];

                // A viewport x below -2 means the object is two viewport widths left of the
                // screen's left edge.
                if (Camera.main.WorldToViewportPoint(interactiveObject.Key.transform.position).x < -2)
                {
                    RemoveObject(interactiveObject.Key, interactiveObject.Value);
                    currentInteractiveObjects.RemoveAt(i);
                }
            }
        }

        private void ChangeMotionState(int targetDirection = 0)
        {
            float currentState = personageAnimator.GetFloat(MOTION_STATE);

            // No tween is added when the animator is already at the target value.
            if (currentState != targetDirection)
            {
                // The priority depends on whether a blend is already running: NeedToFinish when
                // the manager is idle, HighImportance when a blend is active.
                TaskManager.TaskPriorityEnum newTaskPriority = _motionTaskManager.ActiveTask == null ? TaskManager.TaskPriorityEnum.NeedToFinish : TaskManager.TaskPriorityEnum.HighImportance;
                // Tweens Motion from its current value to the target over _motionBlendTime. For
                // example, 0 to 1 over 0.25 seconds writes each step to the animator.
                _motionTaskManager.AddTask(Utils.Tween.Float(currentState, targetDirection, _motionBlendTime, value =>
                {
                    personageAnimator.SetFloat(MOTION_STATE, value);
                }), newTaskPriority);

            }
        }

        private void ScrewRotation()
        {
            foreach (Transform wheel in wheels)
            {
                // Each wheel turns about its local forward axis at wheelSpeedRotation degrees per
                // second, in the negative direction.
                wheel.Rotate(Vector3.forward, -wheelSpeedRotation * Time.deltaTime, Space.Self);
            }
        }

        [Serializable]
        public class BlockGameplayObjectData
        {
            public VSObject Block;
            public VSObject GameplayContainer;
        }

        #region MessageInterface

        public sealed class MessageInterface
        {
            public sealed class DoMoveBox : GlobalEvent.BaseEvent<MessageInterface.DoMoveBox>
            {
            }

            /// <summary>
            /// State is true when the helicopter enters an interactive object and false when it
            /// leaves.
            /// </summary>
            public sealed class MoveBoxMode : GlobalEvent.BaseEvent<MessageInterface.MoveBoxMode>
            {
                public MoveBoxMode(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }
        }

        #endregion
    }
}
