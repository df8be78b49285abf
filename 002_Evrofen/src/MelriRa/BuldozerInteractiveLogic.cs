/*
 * Runs the bulldozer mini-game: it spaces sand pits along each block's spawn points, reacts when
 * the hero enters or leaves a pit, and plays a scripted sequence that buries the pit and sends its
 * robot away. Constructor fills the block-to-container map and hooks the trigger handlers, so it
 * must run before GenerateGameplayObject. SandEnterHandler stores the current pit and its robot,
 * and OnDoBuryPit reads both, so a bury only works after an enter. OnDoBuryPit adds the bury steps
 * to _taskManager in the order they should play. RemoveObject undoes what spawning and burying
 * changed, then returns the pit to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static GameApp.MessageInterface;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using DorvoRix;
using static DorvoRix.GlobalEvent;
using UnityEngine;
using static MelriRa.Utils;

namespace MelriRa
{
    /// <summary>
    /// Bulldozer variant of the interactive logic. It builds on BaseInteractiveLogic's personage,
    /// animator and interactive-object fields and fills in the bulldozer-specific overrides.
    /// </summary>
    [Evrofen.ElementDefinition(Name = "Buldozer Interactive Logic",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Buldozer",
        Tooltip = "Buldozer interactive specific logic")]
    public class BuldozerInteractiveLogic : BaseInteractiveLogic
    {
        #region VSObjects

        /// <summary>
        /// Prefab cloned from the pool for every pit. Clones take its rotation, and each clone must
        /// have a child named "Robot".
        /// </summary>
        [Header("Gameplay Objects")]
        public VSObject SandObject;

        /// <summary>
        /// Textures handed out to spawned robots by SetRobotTexture, in batches of shuffled
        /// indices.
        /// </summary>
        public VSObject[] RobotTextures;

        /// <summary>
        /// Each Block becomes a key in _gameplayObjects, so listing the same block twice makes
        /// Constructor throw.
        /// </summary>
        public BlockGameplayObjectData[] BlockGameplayObjects;

        #endregion

        #region Other Components

        private Animator _statesAnimator;
        /// <summary>
        /// Robot of the pit entered last. It is set by SandEnterHandler and read later by the
        /// OnDoBuryPit steps.
        /// </summary>
        private GameObject _currentRobot;
        /// <summary>
        /// Second material of the personage's skinned mesh. Its texture offsets are scrolled to
        /// animate the tracks.
        /// </summary>
        private Material _caterpillarMaterial;
        private AudioSource[] _robotAngrySounds;
        /// <summary>
        /// Pending replay of the angry sound. While it is non-null the angry loop is running, and
        /// PlayRobotAngry(false) uses that to know what to stop.
        /// </summary>
        private TaskManager.Task _currentSoundAngryTask;
        private AudioSource _currentSoundAngry;
        /// <summary>
        /// Name of the last movement bool set true on personageAnimator, so it can be switched off
        /// later. It stays null until the first move.
        /// </summary>
        private string _currentAnimationState;

        #endregion

        #region Constants

        private const string FORWARD_STATE = "MotionForward";
        private const string BACK_STATE = "MotionBack";

        private const string LADLE_DOWN_STATE = "LadleDown";
        private const string BURY_STATE = "Bury";

        private const string POINT_START_PARKING = "point_StartParking";
        private const string POINT_PARKING_PLACE = "point_BuldozerPlace";
        private const string POINT_RETURN = "point_ReturnToRoad";
        private const string POINT_BURY_COMPLETE = "point_BuryComplete";

        private const string STATES = "States";
        private const string STATES_FILL_STATE = "Fill";
        private const string ROBOT = "Robot";
        private const string ROBOT_FORWARD_STATE = "MotionForward";
        private const string ROBOT_JOY_STATE = "Joy";
        private const string ROBOT_ANGRY_STATE = "Angry";
        private const string ROBOT_ANGRY_SOUNDS = "RobotAngry";
        private const string ROBOT_ENGINE_SOUNDS = "RobotEngine";

        #endregion

        #region Unity Properties

        public INPUT_POINT<Collider> SandEnter = new INPUT_POINT<Collider>();
        public INPUT_POINT<Collider> SandExit = new INPUT_POINT<Collider>();
        public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();
        public OUTPUT_POINT BuryPit = new OUTPUT_POINT();
        public OUTPUT_POINT RobotJoy = new OUTPUT_POINT();

        #endregion

        #region Variables
        
        /// <summary>
        /// Holds the queued bury sequence built by OnDoBuryPit.
        /// </summary>
        private TaskManager _taskManager = new TaskManager();

        /// <summary>
        /// Maps a block to the container whose children are the candidate spawn points.
        /// </summary>
        private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();
        /// <summary>
        /// Used with the integer Random.Range, which leaves out the upper bound, so the gap between
        /// pits is 4 to 7 children.
        /// </summary>
        private int _minCubeDistance = 4;
        private int _maxCubeDistance = 8;
        private float _robotMotionTime = 2;
        
        private float _smoothRotation = 5f;
        private float _timeRotateAfterParking = .5f;
        private float _parkingMotionSpeedKoef = .5f;
        
        private float _buryTime = 1f;
        private float _buryAnimationSpeed = .5f;
        
        private float _caterpillarSpeed = 1f;

        /// <summary>
        /// Texture indices left in the current shuffled batch.
        /// </summary>
        private List<int> _robotTextureIndicies = new List<int>();

        #endregion

        #region Interface MonoBehaviour

        #region Messages

        /// <summary>
        /// Events raised and handled around the bury action. BuryPitMode carries whether the hero
        /// is inside a pit.
        /// </summary>
        public sealed class MessageInterface
        {
            // ---
            public sealed class DoBuryPit : BaseEvent<DoBuryPit>
            {
            }

            // ---
            public sealed class BuryPitMode : BaseEvent<BuryPitMode>
            {
                public BuryPitMode(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }
        }

        #endregion

        #region Data

        [Serializable]
        public class BlockGameplayObjectData
        {
            public VSObject Block;
            public VSObject GameplayContainer;
        }

        #endregion

        #region Constructors

        public BuldozerInteractiveLogic()
        {
        }

        /// <summary>
        /// Needs BlockGameplayObjects already assigned, because it resolves each pair into the
        /// lookup map before any pits are generated.
        /// </summary>
        public override void Constructor()
        {
            base.Constructor();

            foreach (var gpObj in BlockGameplayObjects)
            {
                // Dictionary.Add throws if the same block appears twice.
                _gameplayObjects.Add(gpObj.Block.Get<GameObject>(), gpObj.GameplayContainer.Get<GameObject>());
            }

            SandEnter.Handler = SandEnterHandler;
            SandExit.Handler = SandExitHandler;
        }

        #endregion

        #region Events

        [ExecuteOrder(Order = 0)] // Order
        protected override void Start()
        {
            // Copies all tuning values from the setting named by SettingName before base.Start
            // runs.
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

            _buryTime = setting.GetParamterValue<float>("BuryTime");
            _buryAnimationSpeed = setting.GetParamterValue<float>("BuryAnimationSpeed");

            _caterpillarSpeed = setting.GetParamterValue<float>("CaterpillarSpeed");
            _robotMotionTime = setting.GetParamterValue<float>("RobotMotionTime");

            // Reports the score needed for a full star to the progress controller before the base
            // start-up.
            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

            base.Start();

            // Read after base.Start. Index 1 requires the mesh to have at least two materials.
            // Renderer.materials gives per-renderer copies, so scrolling affects only this
            // personage.
            _caterpillarMaterial = personage.GetComponentInChildren<SkinnedMeshRenderer>().materials[1];
        }

        /// <summary>
        /// Places pits along the block's container at random gaps. With 20 children and gaps of 5,
        /// 7, 4 and 6, i goes 5, 12, 16, 22, so pits appear at children 5, 12 and 16 and the loop
        /// stops at 22. Child 0 is never used.
        /// </summary>
        protected override void GenerateGameplayObject(GameObject block)
        {
            // Blocks without a container get no pits.
            if (!_gameplayObjects.ContainsKey(block))
            {
                return;
            }

            var sandObject = SandObject.Get<GameObject>();
            var containerTransform = _gameplayObjects[block].transform;

            for (var i = 0; i < containerTransform.childCount;)
            {
                var distance = UnityEngine.Random.Range(_minCubeDistance, _maxCubeDistance);
                i += distance;
                
                // The last random step can pass the end. Nothing is placed then, and the loop
                // exits.
                if (i < containerTransform.childCount)
                {
                    var childObject = containerTransform.GetChild(i);
                    var obj = MonoBehaviourSingleton<PoolObjectManager>.Instance.Create(sandObject);
                    // Gives the clone the prefab's name, because RemoveObject returns it to the
                    // pool by name.
                    obj.name = sandObject.name;
                    obj.transform.position = childObject.transform.position;
                    obj.transform.rotation = sandObject.transform.rotation;

                    // The texture is set before activation, so the robot never shows with the old
                    // texture.
                    SetRobotTexture(obj.transform.Find(ROBOT).gameObject);
                    
                    obj.SetActive(true);
                    // Hides the spawn point the pit replaces. RemoveObject shows it again as the
                    // cube.
                    childObject.gameObject.SetActive(false);

                    // Pairs the pit with its hidden spawn point, so the two can be restored
                    // together.
                    currentInteractiveObjects.Add(
                        new KeyValuePair<GameObject, GameObject>(obj, childObject.gameObject));
                }   
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moving forward or backward sets that state's bool and remembers its name. When direction
        /// is zero, the remembered bool is cleared.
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

        #region Sand

        /// <summary>
        /// The collider's parent is taken as the pit root. It must hold the "Robot" child and the
        /// parking points that OnDoBuryPit looks up.
        /// </summary>
        private void SandEnterHandler(Collider collider)
        {
            InteractiveTrigger(true);

            currentInteractiveObject = collider.gameObject.transform.parent;

            _currentRobot = currentInteractiveObject.Find(ROBOT).gameObject;
            var robotAnimator = _currentRobot.GetComponent<Animator>();
            robotAnimator.SetBool(ROBOT_FORWARD_STATE, true);
            robotAnimator.SetTrigger(ROBOT_ANGRY_STATE);
            // The angry clips are the AudioSources under the robot's "RobotAngry" child.
            _robotAngrySounds = _currentRobot.transform.Find(ROBOT_ANGRY_SOUNDS).GetComponentsInChildren<AudioSource>();
            PlayRobotAngry();
            
            // Tells listeners, such as the tutorial, that a bury can now be done.
            GlobalEvent.BaseEvent<MessageInterface.BuryPitMode>.Call(new MessageInterface.BuryPitMode(true));
        }

        /// <summary>
        /// Disables every collider on the pit, so it cannot fire enter or exit again until
        /// RemoveObject turns them back on.
        /// </summary>
        private void SandExitHandler(Collider collider)
        {
            InteractiveTrigger(false);
            
            GlobalEvent.BaseEvent<MelriRa.BuldozerInteractiveLogic.MessageInterface.BuryPitMode>.Call(new MelriRa.BuldozerInteractiveLogic.MessageInterface.BuryPitMode(false));
            
            var parentObj = collider.gameObject.transform.parent.gameObject;
            var colliders = parentObj.GetComponentsInChildren<Collider>();
            foreach (var col in colliders)
            {
                col.enabled = false;
            }
        }

        #endregion

        #region Handler

        [HandlerEvent]
        private void OnDoBuryPit(MelriRa.BuldozerInteractiveLogic.MessageInterface.DoBuryPit ev)
        {
            var interactivePersonagePlace = currentInteractiveObject.transform
                .Find(POINT_START_PARKING).position;
            var interactiveBuldozerPlace = currentInteractiveObject.transform
                .Find(POINT_PARKING_PLACE).position;
            var interactiveObjectPlace = currentInteractiveObject.Find(POINT_BURY_COMPLETE).position;
            var interactivePersonageReturnPlace = currentInteractiveObject.Find(POINT_RETURN).position;

            var robotFromPoint = _currentRobot.transform.position;
            var robotEngine = _currentRobot.transform.Find(ROBOT_ENGINE_SOUNDS).GetComponentInChildren<AudioSource>();
            // The robot drives off 2.5 units along world negative X.
            var robotToPoint = robotFromPoint - 2.5f * Vector3.right;

            // Passed where other moves pass a speed: distance divided by _buryTime. For example, 3
            // units with BuryTime 1.5 gives 2.
            var interactiveObjectTime = Vector3.Distance(interactiveObjectPlace, interactiveBuldozerPlace) / _buryTime;
            
            var statesAnimator = currentInteractiveObject.transform.Find(STATES).GetComponent<Animator>();

            var robotAnimator = _currentRobot.GetComponent<Animator>();

            //move from start point   v  MOVING  
            var dot = Vector3.Dot(personage.forward, (interactivePersonagePlace - personage.position).normalized);
            // A positive dot means the start point is ahead, so the hero drives forward. Zero or
            // negative means it reverses.
            int startPointDirection = 0;
            if (dot > 0)
            {
                startPointDirection = 1;
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            }
            else
            {
                startPointDirection = -1;
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
            }
            // ^ MOVING

            personageAnimator.SetBool(BURY_STATE, true);
            
            // Marks a cut-scene move. Each leg below is wrapped in true/false pairs of this event.
            GlobalEvent.BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));

            //move from start point

            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(interactivePersonagePlace, motionSpeed, startPointDirection),
                () =>
                {
                    // Clears whichever direction bool the first leg set.
                    personageAnimator.SetBool(_currentAnimationState, false);
                });

            _taskManager.AddTask(new System.Action(() =>
            {
                // Parking is always done moving forward.
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            }));

            // Parks at a fraction of normal speed. For example, 0.5 × 4 gives 2.
            _taskManager.AddTask(
                PersonageSmoothMoveToPlace(interactiveBuldozerPlace, _smoothRotation,
                    _parkingMotionSpeedKoef * motionSpeed),
                () =>
                {
                    personageAnimator.SetBool(_currentAnimationState, false);
                    //turn cut scene movement off
                    GlobalEvent.BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
                });

            //rotate to orientation
            _taskManager.AddTask(
                PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));
            
            // A short pause, then the ladle drops and the BuryPit output fires.
            _taskManager.AddTask(new WaitForSeconds(0.25f),
                () =>
                {
                    personageAnimator.SetTrigger(LADLE_DOWN_STATE);
                    BuryPit.Execute();
                });

            _taskManager.AddTask(new WaitForSeconds(1.25f));

            _taskManager.AddTask(new System.Action(() =>
            {
                // Slows the whole personage animator during the push. It is set back to 1 when the
                // push finishes.
                personageAnimator.speed = _buryAnimationSpeed;
            }));
            
            _taskManager.AddTask(new System.Action(() =>
            {
                statesAnimator.SetBool(STATES_FILL_STATE, true);
                GlobalEvent.BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));
            }));
            
            _taskManager.AddTask(new System.Action(() =>
            {
                GetEffectByName("Dust").Play(true); 
            }));

            // Pushes forward (direction 1) from the parking place to the bury-complete point.
            _taskManager.AddTask(PersonageMoveToPlaceWithSpeed(interactiveObjectPlace, interactiveObjectTime, 1),
                () =>
                {
                    personageAnimator.speed = 1;
                    personageAnimator.SetBool(BURY_STATE, false);
                    GlobalEvent.BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
                    
                    // A score is added only after the push finishes.
                    GlobalEvent.BaseEvent<AddScore>.Call();
                });

            _taskManager.AddTask(new System.Action(() =>
            {
                GetEffectByName("Dust").Stop(true); 
            }));
            
            _taskManager.AddTask(new WaitForSeconds(1.25f));
            //move comeback point
            _taskManager.AddTask(new System.Action(() =>
            {
                // Switches to the reverse animation for the return trip.
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
                
                GlobalEvent.BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));
            }));
            
            // Backs up to the parking place at parking speed (direction -1).
            _taskManager.AddTask(
                PersonageMoveToPlaceWithSpeed(interactiveBuldozerPlace, _parkingMotionSpeedKoef * motionSpeed,
                    -1));
            _taskManager.AddTask(new WaitForSeconds(0.15f));
            _taskManager.AddTask(PersonageSmoothMoveToPlace(interactivePersonageReturnPlace, _smoothRotation,
                _parkingMotionSpeedKoef * motionSpeed), () =>
            {
                personageAnimator.SetBool(_currentAnimationState, false);
                GlobalEvent.BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
            });
            //rotate to orientation
            _taskManager.AddTask(
                PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));

            // Once the hero is back, the robot cheers and its angry loop stops.
            _taskManager.AddTask(new System.Action(() =>
            {
                robotAnimator.SetTrigger(ROBOT_JOY_STATE);
                PlayRobotAngry(false);
                RobotJoy.Execute();
            }));
            // Waits 3.1 s before the engine starts, then the robot drives off.
            _taskManager.AddTask(new WaitForSeconds(3.1f),
                () =>
                {
                    robotEngine.Play();
                });
            // Moves the robot from where it was to robotToPoint over _robotMotionTime.
            _taskManager.AddTask(
                Tween.Vector(robotFromPoint, robotToPoint, _robotMotionTime,
                    (value) =>
                    {
                        _currentRobot.transform.position = value;
                    }), () =>
                {
                    robotEngine.Stop();
                    // Puts the robot back at its start and hides it, so RemoveObject can show it
                    // again in place. Movement mode is then turned back on.
                    _currentRobot.transform.position = robotFromPoint;
                    _currentRobot.SetActive(false);
                    GlobalEvent.BaseEvent<MovementMode>.Call(new MovementMode(true));
                });
        }

        #endregion

        /// <summary>
        /// Undoes what spawning and burying changed: stops the sound loop, resets Fill, turns the
        /// colliders back on, shows the robot and the hidden spawn point, and returns the pit to
        /// the pool.
        /// </summary>
        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {
            PlayRobotAngry(false);
            
            var statesAnimator = interactiveObject.transform.Find(STATES).GetComponent<Animator>();
            statesAnimator.SetBool(STATES_FILL_STATE, false);

            //bring back colliders
            var colliders = interactiveObject.GetComponentsInChildren<Collider>();
            foreach (var col in colliders)
            {
                col.enabled = true;
            }

            //bring back robot
            var robotObject = interactiveObject.transform.Find(ROBOT).gameObject;
            robotObject.GetComponent<Animator>().SetBool(ROBOT_FORWARD_STATE, false);
            robotObject.SetActive(true);

            //bring back gameplay object
            cube.gameObject.SetActive(true);

            // Uses the name given at spawn, which matches the prefab's name.
            MonoBehaviourSingleton<PoolObjectManager>.Instance.Destroy(interactiveObject.name, interactiveObject,
                true);
        }

        /// <summary>
        /// Scrolls the track texture with the wheels. With deltaTime 0.02, direction 1 and speed 1,
        /// the Y offset grows by 0.02 per frame. The bump map's Y is copied from the main one so
        /// the two stay lined up.
        /// </summary>
        protected override void WheelHeroRotation(int direction)
        {
            base.WheelHeroRotation(direction);
            var mainOffset = _caterpillarMaterial.GetTextureOffset("_MainTex");
            var normalOffset = _caterpillarMaterial.GetTextureOffset("_BumpMap");
            mainOffset.y += Time.deltaTime * direction * _caterpillarSpeed;
            normalOffset.y = mainOffset.y;
            _caterpillarMaterial.SetTextureOffset("_MainTex", mainOffset);
            _caterpillarMaterial.SetTextureOffset("_BumpMap", normalOffset);
        }

        /// <summary>
        /// With true, any running loop is stopped, a random clip plays, and a task is started to
        /// call this again when the clip ends. So the sound keeps looping until it is called with
        /// false.
        /// </summary>
        private void PlayRobotAngry(bool state = true)
        {
            if (state)
            {
                PlayRobotAngry(false);
                // Random.Range on floats includes both ends. With 3 clips, a value in 0..200
                // divided by 100 and rounded gives index 0, 1 or 2, and the end indices are half
                // as likely. With 1 clip the index is always 0.
                var index = Mathf.RoundToInt(UnityEngine.Random.Range(0f, (_robotAngrySounds.Length - 1) * 100f) / 100f);
                _currentSoundAngry = _robotAngrySounds[index];
                _currentSoundAngry.Play();
                _currentSoundAngryTask = TaskManager.Task.Create(WaitForEndSound(_currentSoundAngry.clip.length,
                    () =>
                    {
                        _currentSoundAngryTask = null;
                        PlayRobotAngry();
                    }));
                _currentSoundAngryTask.Start();
            }
            else
            {
                // Calling with false when no loop is running does nothing.
                if (_currentSoundAngryTask != null)
                {
                    _currentSoundAngry.Stop();
                    // Stops the pending task so the finished clip does not start another one.
                    _currentSoundAngryTask.Stop();
                    _currentSoundAngryTask = null;
                }
            }
        }

        /// <summary>
        /// Uses real time, so the wait ignores Time.timeScale.
        /// </summary>
        private IEnumerator WaitForEndSound(float time, Action feedback)
        {
            yield return new WaitForSecondsRealtime(time);
            feedback();
        }

        /// <summary>
        /// Deals textures like a deck. When the list is empty it is refilled from
        /// Randomizer.RandomIndices(RobotTextures.Length) and taken from the front, so every index
        /// in a batch is used before the next batch starts.
        /// </summary>
        private void SetRobotTexture(GameObject robot)
        {
            var renderer = robot.GetComponentInChildren<Renderer>(true);

            if (_robotTextureIndicies.Count == 0)
            {
                _robotTextureIndicies.AddRange(Randomizer.RandomIndices(RobotTextures.Length));
            }

            var index = _robotTextureIndicies[0];
            _robotTextureIndicies.RemoveAt(0);

            var texture = RobotTextures[index].Get<Texture>();
            // Renderer.material gives this renderer its own copy, so the shared material is not
            // changed for the other robots.
            renderer.material.SetTexture("_MainTex", texture);
        }

        #endregion

        #endregion
    }
}
