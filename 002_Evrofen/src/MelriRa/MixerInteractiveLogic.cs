/*
 * Drives the mixer interactive: it places pooled foundation objects along level blocks, and when
 * the personage enters a foundation trigger it raises FillFoundationMode so listeners such as
 * MixerInteractiveTutorial can react. A DoFillFoundation event then adds a cutscene to
 * _taskManager: drive to point_StartParking, park at point_PlaceMixer, turn, and start the fill
 * animation. The StartFill and StopFill input points raise the concrete plane, drive back to the
 * road, step the house through its States children and award the score. currentInteractiveObject,
 * set on trigger entry, is the state every later step reads, so entry has to come first.
 * RemoveObject undoes the spawn setup before the object returns to the pool.
 */
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using DorvoRix;
using static DorvoRix.GlobalEvent;
using System.Collections.Generic;
using UnityEngine;

namespace MelriRa
{
    /// <summary>
    /// Mixer interactive specific logic
    /// </summary>
    [ElementDefinition(Name = "Mixer Interactive Logic",
    Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Mixer",
    Tooltip = "Mixer interactive specific logic")]
    public class MixerInteractiveLogic : BaseInteractiveLogic
    {
        #region Message interface

        /// <summary>
        /// Events this logic exchanges with other elements through the global event system.
        /// </summary>
        public sealed class MessageInterface
        {
            public sealed class FillFoundationMode : BaseEvent<FillFoundationMode>
            {
                /// <summary>
                /// State is true when the personage enters a foundation trigger and false when it
                /// leaves it.
                /// </summary>
                public FillFoundationMode(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }

            /// <summary>
            /// Carries no data; raising it starts the parking cutscene in OnFillFoundation.
            /// </summary>
            public sealed class DoFillFoundation : BaseEvent<DoFillFoundation> { }
        }

        #endregion

        /// <summary>
        /// Pairs a level block with the container whose children mark the candidate foundation
        /// spots on that block.
        /// </summary>
        [System.Serializable]
        public class BlockGameplayObjectData
        {
            public VSObject Block;

            public VSObject GameplayContainer;
        }

        #region Inspector
        /// <summary>
        /// Source cloned from the pool for each foundation; its name is also the pool key
        /// RemoveObject uses to give clones back.
        /// </summary>
        [Header("Gameplay Objects")]
        public VSObject FoundationObject;

        public BlockGameplayObjectData[] BlockGameplayObjects;

        /// <summary>
        /// Its Animator gets the Concrete trigger as the last step of the parking sequence.
        /// </summary>
        public VSObject MixerEffect;
        #endregion

        private Transform _gruzik;

        private Animator _gruzikAnimator;

        /// <summary>
        /// Name of the animator bool last set to true, kept so it can be reset to false when motion
        /// stops or a move task ends; it stays empty until the first move.
        /// </summary>
        private string _currentAnimationState;

        /// <summary>
        /// Bound to FoundationEnterHandler in Constructor, and FoundationExit to
        /// FoundationExitHandler.
        /// </summary>
        public INPUT_POINT<Collider> FoundationEnter = new INPUT_POINT<Collider>();

        public INPUT_POINT<Collider> FoundationExit = new INPUT_POINT<Collider>();

        public INPUT_POINT StartFill = new INPUT_POINT();

        public INPUT_POINT StopFill = new INPUT_POINT();

        /// <summary>
        /// Sent MaxScoreForFullStar once, in Start.
        /// </summary>
        public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();

        public OUTPUT_POINT FillFoundation = new OUTPUT_POINT();

        public OUTPUT_POINT HouseBuild = new OUTPUT_POINT();

        /// <summary>
        /// Queue of cutscene steps; each handler adds its steps one after another in the order
        /// written.
        /// </summary>
        private TaskManager _taskManager = new TaskManager();

        /// <summary>
        /// Maps a block GameObject to its foundation-spot container and is filled in Constructor;
        /// blocks missing from it get no foundations.
        /// </summary>
        private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();

        #region Settings parameters 

        /// <summary>
        /// These defaults are replaced in Start by the setting parameters of the same names.
        /// </summary>
        private int _minCubeDistance = 4;

        private int _maxCubeDistance = 8;

        private float _smoothRotation = 5f;

        private float _timeRotateAfterParking = 0.5f;

        private float _parkingMotionSpeedKoef = 0.5f;

        private float _concreteFillTime = 1f;

        private float _changeHomeStateTime = 0.5f;

        #endregion

        private const string FORWARD_STATE = "MotionForward";
        private const string BACK_STATE = "MotionBack";
        private const string FILL_FOUNDATION_STATE = "FillFoundation";

        private const string POINT_START_PARKING = "point_StartParking";
        private const string POINT_PARKING_PLACE = "point_PlaceMixer";
        private const string POINT_RETURN = "point_ReturnToRoad";

        private const string STATES = "States";

        private const string CONCRETE = "Concrete";
        private const string CONCRETE_COMPLETE = "point_Concrete_Complete";

        /// <summary>
        /// Dictionary.Add throws if the same block appears twice in BlockGameplayObjects.
        /// </summary>
        public override void Constructor()
        {
            base.Constructor();

            foreach (var gameplayObject in BlockGameplayObjects)
            {
                _gameplayObjects.Add(gameplayObject.Block.Get<GameObject>(), gameplayObject.GameplayContainer.Get<GameObject>());
            }

            FoundationEnter.Handler = FoundationEnterHandler;
            FoundationExit.Handler = FoundationExitHandler;

            StartFill.Handler = StartFillHandler;
            StopFill.Handler = StopFillHandler;
        }

        [ExecuteOrder()]
        protected override void Start()
        {
            setting = SingletonElement<SettingDB>.Instance[SettingName.Value];

            // motionSpeed, triggerMotionSpeedK, leftViewPortBoard and wheelSpeedRotation are not
            // declared here and come from the base class; all values are loaded before
            // base.Start() runs.
            motionSpeed = setting.GetParamterValue<float>("Speed");
            triggerMotionSpeedK = setting.GetParamterValue<float>("TriggerMotionSpeedK");
            leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
            wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");
            _minCubeDistance = setting.GetParamterValue<int>("MinCubeDistance");
            _maxCubeDistance = setting.GetParamterValue<int>("MaxCubeDistance");
            _smoothRotation = setting.GetParamterValue<float>("SmoothRotation");
            _timeRotateAfterParking = setting.GetParamterValue<float>("TimeRotateAfterParking");
            _parkingMotionSpeedKoef = setting.GetParamterValue<float>("ParkingMotionSpeedKoef");
            _concreteFillTime = setting.GetParamterValue<float>("ConcreteFillTime");
            _changeHomeStateTime = setting.GetParamterValue<float>("ChangeHomeStateTime");

            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));
            
            base.Start();
        }

        #region Generate gameplay objects

        /// <summary>
        /// Walks the block's spot container at random gaps, swapping a pooled foundation in for
        /// each chosen child; blocks not in _gameplayObjects are skipped.
        /// </summary>
        protected override void GenerateGameplayObject(GameObject block)
        {
            if (!_gameplayObjects.ContainsKey(block)) return;
            GameObject fObject = FoundationObject.Get<GameObject>();
            Transform interactiveObjectsContainer = _gameplayObjects[block].transform;

            for (var currentIndex = 0; currentIndex < interactiveObjectsContainer.childCount;)
            {
                // Unity's integer Random.Range excludes its upper bound, so with 4 and 8 each gap
                // is 4 to 7. With 20 children and gaps 5, 6 and 7, indices 5, 11 and 18 are
                // picked, and the next gap passes 20 and ends the loop; index 0 is never picked.
                int cubeDistance = Random.Range(_minCubeDistance, _maxCubeDistance);
                currentIndex += cubeDistance;
                if (currentIndex < interactiveObjectsContainer.childCount)
                {
                    var tr = interactiveObjectsContainer.GetChild(currentIndex);

                    var interactiveObject = PoolObjectManager.Instance.Create(fObject);
                    // The name is copied from the source so RemoveObject can hand the clone back
                    // to the pool under it.
                    interactiveObject.name = fObject.name;
                    interactiveObject.transform.position = tr.transform.position;
                    interactiveObject.transform.rotation = fObject.transform.rotation;

                    interactiveObject.SetActive(true);
                    // The replaced spot is hidden; RemoveObject shows it again through its cube
                    // argument.
                    tr.gameObject.SetActive(false);

                    currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(interactiveObject, tr.gameObject));
                }
            }
        }

        #endregion

        /// <summary>
        /// The sign of currentDirection picks the forward or back bool; at zero it only clears
        /// whichever bool was set last.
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
                {
                    personageAnimator.SetBool(_currentAnimationState, false);
                }
            }
        }

        #region Input points handlers

        private void FoundationEnterHandler(Collider collider)
        {
            InteractiveTrigger(true);
            // The trigger collider sits under the foundation root, so its parent is stored; every
            // later Find for parking points, Concrete and States searches under it.
            currentInteractiveObject = collider.gameObject.transform.parent;
            MessageInterface.FillFoundationMode.Call(new MessageInterface.FillFoundationMode(true));
        }

        private void FoundationExitHandler(Collider collider)
        {
            // Only the mode is reset here; currentInteractiveObject still holds the last
            // foundation.
            InteractiveTrigger(false);
            MessageInterface.FillFoundationMode.Call(new MessageInterface.FillFoundationMode(false));
        }

        #endregion

        [HandlerEvent]
        private void OnFillFoundation(MessageInterface.DoFillFoundation ev)
        {
            Vector3 targetPositionBefore = currentInteractiveObject.transform.Find(POINT_START_PARKING).position;
            Vector3 targetPositionAfter = currentInteractiveObject.transform.Find(POINT_PARKING_PLACE).position;

            // Dot of the facing with the direction to the start point: positive means the point is
            // ahead, so the mixer drives forward; zero or negative makes it reverse. For example,
            // a point straight behind gives -1 and dir -1.
            float dot = Vector3.Dot(personage.forward, (targetPositionBefore - personage.position).normalized);
            int dir = 0;
            if (dot > 0f)
            {
                dir = 1;
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            }
            else
            {
                dir = -1;
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
            }

            // Marks the approach as a cutscene; the flag is cleared once parking ends.
            CutSceneMovement.Call(new CutSceneMovement(true));

            // The completion callback clears whichever motion bool was used for the approach.
            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(targetPositionBefore, motionSpeed, dir), () =>
            {
                personageAnimator.SetBool(_currentAnimationState, false);
            });

            _taskManager.AddTask(() =>
            {
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            });

            // The final approach runs at the parking speed, for example 0.5 × motionSpeed with the
            // default factor.
            _taskManager.AddTask(PersonageSmoothMoveToPlace(targetPositionAfter, _smoothRotation, _parkingMotionSpeedKoef * motionSpeed), () =>
            {
                personageAnimator.SetBool(_currentAnimationState, false);
                CutSceneMovement.Call(new CutSceneMovement(false));
            });

            // Turns the personage to the foundation's right axis over _timeRotateAfterParking
            // seconds.
            _taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));

            // FillFoundation is signalled only after the parking and turn steps in the queue.
            _taskManager.AddTask(() =>
            {
                personageAnimator.SetTrigger(FILL_FOUNDATION_STATE);
                FillFoundation.Execute();
            });

            _taskManager.AddTask(() =>
            {
                MixerEffect.Get<GameObject>().GetComponent<Animator>().SetTrigger(CONCRETE);
            });
        }

        /// <summary>
        /// Tweens the Concrete plane's world position up to point_Concrete_Complete over
        /// _concreteFillTime seconds.
        /// </summary>
        private void StartFillHandler()
        {
            var concretePlane = currentInteractiveObject.Find(CONCRETE);
            var concretePlaneCompletePos = currentInteractiveObject.Find(CONCRETE_COMPLETE);

            _taskManager.AddTask(Utils.Tween.Vector(concretePlane.transform.position, concretePlaneCompletePos.position, _concreteFillTime, (value =>
            {
                concretePlane.position = value;
            })));
        }

        private void StopFillHandler()
        {
            // The return point is read now, at queue time, from the current foundation.
            Vector3 targetPositionAfter = currentInteractiveObject.Find(POINT_RETURN).position;

            // Adds a 0.5 s pause before the drive back to the road.
            _taskManager.AddTask(new WaitForSeconds(0.5f));

            _taskManager.AddTask(() =>
            {
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
                CutSceneMovement.Call(new CutSceneMovement(true));
            });

            _taskManager.AddTask(PersonageSmoothMoveToPlace(targetPositionAfter, _smoothRotation, _parkingMotionSpeedKoef * motionSpeed), () =>
            {
                personageAnimator.SetBool(_currentAnimationState, false);
                CutSceneMovement.Call(new CutSceneMovement(false));
            });

            _taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));

            // States and its particle system are looked up now; the queued closures use these
            // references later.
            var states = currentInteractiveObject.Find(STATES);
            var particleSystem = states.GetComponentInChildren<ParticleSystem>();

            // With 5 States children, i runs 1, 2, 3. Step 1 plays the particles, signals
            // HouseBuild and waits. Step 2 swaps child 1 for child 2 and waits. Step 3 swaps child
            // 2 for child 3 with no wait. The last child is never touched.
            for (int i = 1; i < states.childCount - 1; i++)
            {
                int iLocked = i;
                _taskManager.AddTask(() =>
                {
                    // Step 1 does no swap; the first swap is child 1 to child 2.
                    if (iLocked > 1)
                    {
                        states.GetChild(iLocked - 1).gameObject.SetActive(false);
                        states.GetChild(iLocked).gameObject.SetActive(true);
                    }
                });

                if (iLocked == 1)
                {
                    _taskManager.AddTask(() =>
                    {
                        particleSystem.Play(true);
                    });

                    _taskManager.AddTask(() =>
                    {
                        HouseBuild.Execute();
                    });
                }

                // No wait is added after the final state.
                if(iLocked < states.childCount - 2)
                {
                    _taskManager.AddTask(new WaitForSeconds(_changeHomeStateTime));
                }
            }

            // The score is added only after every house state has been shown.
            _taskManager.AddTask(() =>
            {
                AddScore.Call();
            });

            _taskManager.AddTask(() =>
            {
                particleSystem.Stop(true);
            });

            // After a further 0.5 s, MovementMode(true) gives movement back to the player.
            _taskManager.AddTask(new WaitForSeconds(0.5f), () =>
            {
               GlobalEvent.BaseEvent<MovementMode>.Call(new MovementMode(true));
            });
        }

        #region Object actions


        /// <summary>
        /// Puts a foundation back into its spawn state, shows the hidden spot again, and returns
        /// the clone to the pool.
        /// </summary>
        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {
            var concretePlane = interactiveObject.transform.Find(CONCRETE);

            var concretePlaneStartPos = concretePlane.localPosition;
            // Puts the Concrete plane back to a fixed local height, undoing the StartFill tween.
            concretePlaneStartPos.y = -0.0592f;
            concretePlane.localPosition = concretePlaneStartPos;

            var states = interactiveObject.transform.Find(STATES);
            // Child 0 is switched on and the others up to the second-last are switched off; the
            // last child is left as it is, as in StopFillHandler.
            for (int i = 0; i < states.childCount - 1; i++)
            {
                states.GetChild(i).gameObject.SetActive(i == 0 ? true : false);
            }

            var colliders = interactiveObject.GetComponentsInChildren<Collider>();

            foreach (var collider in colliders)
            {
                // Colliders are switched back on for the object's next use from the pool.
                collider.enabled = true;
            }

            cube.SetActive(true);
            // The object goes back to the pool under the name set in GenerateGameplayObject.
            PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject, true);
        }

        #endregion
    }
}
