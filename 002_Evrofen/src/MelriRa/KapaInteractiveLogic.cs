/*
 * Runs a digging interaction in which the personage drives into a pit and a second vehicle, Leva,
 * rolls in beside it. Pit objects are taken from a pool and placed on spaced children of each
 * configured block's container. Trigger colliders switch digging mode on and off. The first
 * DoDiggging event plays a scripted parking sequence, and later input points step through the
 * pit's "States" children and Leva's hills. When the last state is reached, Leva drives away, a
 * joy animation plays, score is added and movement is restored. _currentPitStates is shared by
 * these handlers: zero marks the first dig of a pit, and it is set back to zero on completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameApp;
using static GameApp.MessageInterface.Boosters;
using static GameApp.MessageInterface.Context;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Context;
using static GameApp.MessageInterface.GamePlay.Interactive;
using static GameApp.MessageInterface.Tutorial;
using static GameApp.MessageInterface.Popup;
using Zenject;
using DG.Tweening;
using Evrofen;
using DorvoRix;
using static DorvoRix.GlobalEvent;
using Evrofen.VSMessageInterface.Common.Application;

namespace MelriRa
{
    [ElementDefinition(Name = "Kapa Interactive Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Kapa",
		Tooltip = "kapa interactive specific logic")]	
	public class KapaInteractiveLogic : BaseInteractiveLogic 	
	{
		#region MessageInterface

		/// <summary>
		/// Events raised by this logic; KapuInteractiveTutorial also handles both of them.
		/// </summary>
		public sealed class MessageInterface
		{
			/// <summary>
			/// Parameterless event handled by OnDigging here; each call performs one dig.
			/// </summary>
			public sealed class DoDiggging : BaseEvent<DoDiggging> { }
			
			/// <summary>
			/// State is true when the TriggerOn collider is entered or a dig step ends without
			/// finishing the pit, and false when that collider is left.
			/// </summary>
			public sealed class DiggingMode : BaseEvent<DiggingMode>
			{
				public DiggingMode(Boolean state)
				{
					State = state;
				}
						
				public Boolean State { get; private set; }
			}
		}

		#endregion
		
		#region Inputs
		
		/// <summary>
		/// Colliders entering and leaving the pit; Constructor routes them to PitEnterHandler and
		/// PitExitHandler.
		/// </summary>
		public INPUT_POINT<Collider> PitEnter = new INPUT_POINT<Collider>();

		public INPUT_POINT<Collider> PitExit = new INPUT_POINT<Collider>();
		
		public INPUT_POINT ChangePitState = new INPUT_POINT();

		public INPUT_POINT ShowHill = new INPUT_POINT();

		public INPUT_POINT HideHill = new INPUT_POINT();
        
		public INPUT_POINT CompleteCurrentDigging = new INPUT_POINT();
		
		#endregion
		
		#region Outputs

		/// <summary>
		/// Fired once from Start with the MaxScoreForFullStar setting.
		/// </summary>
		public OUTPUT_POINT<Int32> PrepareProgressController = new OUTPUT_POINT<Int32>();
		
		public OUTPUT_POINT DiggingSound = new OUTPUT_POINT();
		
		public OUTPUT_POINT JoySound = new OUTPUT_POINT();
		
		#endregion
		
		#region VariableLink

		/// <summary>
		/// Wheel objects whose transforms are cached in Start and spun while Leva moves.
		/// </summary>
		public VARIABLE_LINK<VSObject[]> LevaWheels = new VARIABLE_LINK<VSObject[]>();
		
		#endregion

		#region PrivateMembers

		/// <summary>
		/// Pairs a block with the container whose children are candidate spots for pit objects.
		/// </summary>
		[Serializable]
		public class BlockGameplayObjectData
		{
			public VSObject Block;

			public VSObject GameplayContainer;
		}
		
		private TaskManager _taskManager = new TaskManager();
		
		/// <summary>
		/// Maps each block to its container; a block listed twice makes Dictionary.Add throw in
		/// Constructor.
		/// </summary>
		private Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();
		
		/// <summary>
		/// Defaults that Start replaces from settings; Random.Range on Int32 excludes the max, so a
		/// step is min through max-1.
		/// </summary>
		private Int32 _minCubeDistance = 4;
		
		private Int32 _maxCubeDistance = 8;

		private Single _levaMotionTime = 2.0f;

		private Single _smoothRotation = 5.0f;

		private Single _timeRotateAfterParking = 0.5f;

		private Single _parkingMotionSpeedKoef = 0.5f;

		private Single _delayBeforeJoy = 0.0f;

		private List<Transform> _levaWheels = new List<Transform>();

		/// <summary>
		/// Name of the animator bool last set true, so it can be cleared later; empty until the
		/// first move.
		/// </summary>
		private String _currentAnimationState = String.Empty;

		/// <summary>
		/// Index of the visible child under _pitStates; 0 means the next dig starts the parking
		/// sequence.
		/// </summary>
		private Int32 _currentPitStates = 0;
		
		private const String FORWARD_STATE = "MotionForward";
		
		private const String BACK_STATE = "MotionBack";
		
		private const String JOY_STATE = "Joy";
		
		private const String DIGGING_STATE = "Digging";
		
		private const String TRIGGER_ON_NAME = "TriggerOn";
		
		private const String TRIGGER_OFF_NAME = "TriggerOff";
				
		private const String POINT_START_PARKING = "point_StartParking";

		private const String POINT_PARKING_PLACE = "point_PlaceKapa";

		private const String POINT_LEVA_PLACE = "point_PlaceLeva";

		private const String POINT_RETURN = "point_ReturnToRoad";

		private const String STATES = "States";

		private const String LEVA_FORWARD_STATE = "MotionForward";

		private const String LEVA_BACK_STATE = "MotionBack";

		private const String LEVA_SHAKE_STATE = "Shake";
		
		/// <summary>
		/// Assigned only when the parking sequence in OnDigging ends; ChangePitStateHandler and
		/// CompleteCurrentDiggingHandler read it, so they depend on that sequence having run.
		/// </summary>
		private Transform _pitStates = null;

		/// <summary>
		/// Leva's rotation as captured in Start; it is turned back to this when leaving the pit.
		/// </summary>
		private Quaternion _storeLevaRotation;
		
		#endregion

		#region Links

		[Header("Gameplay Objects")]
        public VSObject Leva;
		
		public VSObject PitObject;
		
		public VSObject KapuHill;

		public VSObject LevaHills;
		
		public BlockGameplayObjectData[] BlockGameplayObjects;

		private Transform _leva;

		private Animator _levaAnimator;

		private AudioSource _levaEngine;

		#endregion

		/// <summary>
		/// Builds the block map and binds every input point to its handler; both hill inputs share
		/// one handler with a flag.
		/// </summary>
		public override void Constructor()
		{
			base.Constructor();

			foreach (BlockGameplayObjectData data in BlockGameplayObjects)
			{				
				_gameplayObjects.Add(data.Block.Get<GameObject>(), data.GameplayContainer.Get<GameObject>());
			}
			
			PitEnter.Handler = PitEnterHandler;
			
			PitExit.Handler = PitExitHandler;
			
			ChangePitState.Handler = ChangePitStateHandler;
			
			ShowHill.Handler = () => ChangeHillStateHandler(true);
			
			HideHill.Handler = () => ChangeHillStateHandler(false);

			CompleteCurrentDigging.Handler = CompleteCurrentDiggingHandler;
		}

		[ExecuteOrder(Order = 0)]
		protected override void Start()
		{
			// All tuning values come from the SettingDB entry named by SettingName and replace the
			// field defaults.
			setting = SingletonElement<SettingDB>.Instance[SettingName.Value];

			motionSpeed = setting.GetParamterValue<Single>("Speed");

			triggerMotionSpeedK = setting.GetParamterValue<Single>("TriggerMotionSpeedK");

			leftViewPortBoard = setting.GetParamterValue<Single>("LeftViewPortBoard");
			
			wheelSpeedRotation = setting.GetParamterValue<Single>("WheelSpeedRotation");
			
			_minCubeDistance = setting.GetParamterValue<Int32>("MinCubeDistance");
			
			_maxCubeDistance = setting.GetParamterValue<Int32>("MaxCubeDistance");
			
			_levaMotionTime = setting.GetParamterValue<Single>("LevaMotionTime");
			
			_smoothRotation = setting.GetParamterValue<Single>("SmoothRotation");
			
			_timeRotateAfterParking = setting.GetParamterValue<Single>("TimeRotateAfterParking");
			
			_parkingMotionSpeedKoef = setting.GetParamterValue<Single>("ParkingMotionSpeedKoef");
			
			_delayBeforeJoy = setting.GetParamterValue<Single>("DelayBeforeJoy");
			
			_leva = Leva.Get<GameObject>().transform;
			
			_storeLevaRotation = _leva.rotation;
            
			_levaAnimator = _leva.GetComponent<Animator>();
			
			_levaEngine = _leva.GetComponentInChildren<AudioSource>();

			PrepareProgressController.Execute(setting.GetParamterValue<Int32>("MaxScoreForFullStar"));
			
			foreach (VSObject wheel in LevaWheels.Value)
			{
				_levaWheels.Add(wheel.Get<Transform>());
			}
			
			// base.Start runs only after every setting and cached component above is in place.
			base.Start();
		}

		/// <summary>
		/// Blocks not in the map are ignored. From index 0 the walk jumps a random step each time
		/// and converts the child it lands on. Example: 20 children, min 4, max 8, steps 5, 7, 6
		/// give indexes 5, 12 and 18, and the next step passes 19 and ends the loop. Index 0 is
		/// never used. Each chosen child is hidden, a pooled copy of PitObject takes its position,
		/// and the pair is added to currentInteractiveObjects.
		/// </summary>
		protected override void GenerateGameplayObject(GameObject block)
		{
			if (!_gameplayObjects.ContainsKey(block))
			{
				return;
			}

			var interactiveObjectOrigin = PitObject.Get<GameObject>();
			
			var transform_ = _gameplayObjects[block].transform;
			
			for (var index = 0; index < transform_.childCount;)
			{
				var distance = UnityEngine.Random.Range(_minCubeDistance, _maxCubeDistance);

				index += distance;
				
				// The last step can overshoot the child count, so it is checked before GetChild.
				if (index < transform_.childCount)
				{
					var child = transform_.GetChild(index);
				
					var instance = PoolObjectManager.Instance.Create(interactiveObjectOrigin);

					// The instance takes the origin's name; RemoveObject passes this name back to
					// the pool.
					instance.name = interactiveObjectOrigin.name;

					instance.transform.position = child.transform.position;

					instance.transform.rotation = interactiveObjectOrigin.transform.rotation;
					
					instance.SetActive(true);

					child.gameObject.SetActive(false);
					
					currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(instance, child.gameObject));
				}
			}	
		}

		/// <summary>
		/// A positive direction sets MotionForward and a negative one sets MotionBack. At zero, the
		/// bool last set is cleared.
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
			else if(!String.IsNullOrEmpty(_currentAnimationState))
			{
				personageAnimator.SetBool(_currentAnimationState, false);
			}
		}
		
		/// <summary>
		/// TriggerOn enables interaction, stores the collider's parent as the current pit and
		/// announces digging mode. TriggerOff disables every collider under its parent pit.
		/// </summary>
		private void PitEnterHandler(Collider collider)
		{
			if (String.Compare(collider.name, TRIGGER_ON_NAME) == 0)
			{
				InteractiveTrigger(true);

				currentInteractiveObject = collider.gameObject.transform.parent;
				
				MessageInterface.DiggingMode.Call(new MessageInterface.DiggingMode(true));
			}
			else if (String.Compare(collider.name, TRIGGER_OFF_NAME) == 0)
			{
				var interactivePart = collider.gameObject.transform.parent.gameObject;

				var colliders = interactivePart.GetComponentsInChildren<Collider>();

				foreach (var item in colliders)
				{
					item.enabled = false;	
				}
			}
		}
		
		/// <summary>
		/// Only the TriggerOn collider ends digging mode; leaving any other collider does nothing.
		/// </summary>
		private void PitExitHandler(Collider collider)
		{			
			if (String.Compare(collider.name, TRIGGER_ON_NAME) == 0)
			{
				InteractiveTrigger(false);
				
				MessageInterface.DiggingMode.Call(new MessageInterface.DiggingMode(false));
			}
		}

		/// <summary>
		/// The first dig of a pit, when _currentPitStates is 0, plays the full parking and Leva
		/// arrival sequence. Any later dig only starts the Digging animation and sound.
		/// </summary>
		[HandlerEvent]
		private void OnDigging(MessageInterface.DoDiggging ev)
		{
			if (_currentPitStates == 0)
			{
				// The pit's colliders stay disabled until RemoveObject enables them again.
				var colliders = currentInteractiveObject.GetComponentsInChildren<Collider>();

				foreach (var item in colliders)
				{
					item.enabled = false;	
				}

				var pitStartPointPosition = currentInteractiveObject.transform.Find(POINT_START_PARKING).position;

				var kapaPitPosition = currentInteractiveObject.transform.Find(POINT_PARKING_PLACE).position;
				
				var levaPit = currentInteractiveObject.transform.Find(POINT_LEVA_PLACE);
				
				// The sign of the dot product picks the gear. Positive means the start point lies
				// ahead, so the personage drives forward (1). Zero or negative means it reverses
				// (-1) with MotionBack.
				var direction = Vector3.Dot(personage.forward, (pitStartPointPosition - personage.position).normalized);
				
				var moveDirection = 0;
			
				if (direction > 0)
				{
					moveDirection = 1;
					personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
				}
				else
				{
					moveDirection = -1;
					personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);					
				}
                
				// Personage steps go on _taskManager one after another: start the cut-scene, reach
				// the start point, park at the Kapa point at reduced speed, end the cut-scene,
				// then turn to the pit's right axis.
				_taskManager.AddTask(() => CutSceneMovement.Call(new CutSceneMovement(true)));
				
				_taskManager.AddTask(PersonageMoveToPlaceWithSpeed(pitStartPointPosition, motionSpeed, moveDirection),
					() => personageAnimator.SetBool(_currentAnimationState, false));

				_taskManager.AddTask(() => personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true));
				
				_taskManager.AddTask(PersonageSmoothMoveToPlace(kapaPitPosition, _smoothRotation,
					_parkingMotionSpeedKoef * motionSpeed, 1),() =>
				{
					personageAnimator.SetBool(_currentAnimationState, false);

					CutSceneMovement.Call(new CutSceneMovement(false));
				});
				
				_taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));

				// Leva's arrival is queued on its own TaskManager, apart from the personage queue.
				TaskManager taskManager = new TaskManager();

				var levaRotationSource = _leva.rotation;

				var levaRotationTarget = levaPit.rotation;

				taskManager.AddTask(() =>
				{
					_leva.gameObject.SetActive(true);
					
					_levaAnimator.SetBool(LEVA_BACK_STATE, true);
				});

				// Leva moves from 2.5 units along world +X to its place over _levaMotionTime,
				// spinning its wheels on each update. When it arrives, engine volume and pitch
				// fade from 1.0 to 0.5 over 0.5 s.
				taskManager.AddTask(Utils.Tween.Vector((levaPit.position + Vector3.right * 2.5f), levaPit.position, _levaMotionTime,
					(Vector3 value) =>
					{
						_leva.position = value;
				
						WheelRotation(_levaWheels, wheelSpeedRotation, 1);
					}), () =>
					{
						TaskManager.Task.Create(Utils.Tween.Float(1.0f, 0.5f, 0.5f, (Single value) =>
						{
							_levaEngine.volume = value;

							_levaEngine.pitch = value;
						})).Start();
					});

				// Leva then turns from its current rotation to the place's rotation. At the end,
				// _pitStates is assigned and the first Digging animation and sound start.
				taskManager.AddTask(Utils.Tween.Float(0.0f, 1.0f, _timeRotateAfterParking,
					(Single value) => { _leva.rotation = Quaternion.Lerp(levaRotationSource, levaRotationTarget, value); }),
					() =>
					{
						_levaAnimator.SetBool(LEVA_BACK_STATE, false);
						
						_pitStates = currentInteractiveObject.Find(STATES);
						
						personageAnimator.SetTrigger(DIGGING_STATE);
						
						DiggingSound.Execute();
					});
				
				// Raised at once when the sequence is queued, not as one of its tasks.
				GlobalEvent.BaseEvent<MovementMode>.Call(new MovementMode(false));
			}
			else
			{
				personageAnimator.SetTrigger(DIGGING_STATE);
				
				DiggingSound.Execute();
			}
		}
		
		/// <summary>
		/// Hides the current state and shows the next one with dust. Example with 3 states: 0→1
		/// shows child 1, and 1→2 shows child 2. A further call raises the counter to 3 but swaps
		/// nothing.
		/// </summary>
		private void ChangePitStateHandler()
		{
			var currentState = _pitStates.GetChild(_currentPitStates++);
			
			if (_currentPitStates < _pitStates.childCount)
			{
				var nextState = _pitStates.GetChild(_currentPitStates);
					
				currentState.gameObject.SetActive(false);

				nextState.gameObject.SetActive(true);
				
				GetEffectByName("PitDust").Play(true);
			}
		}

		/// <summary>
		/// Shows or hides KapuHill. On hide, it shows Leva's hill at _currentPitStates-1 and hides
		/// the one before it. For example, at 2 it shows hill 1 and hides hill 0. The counter must
		/// be at least 1 here.
		/// </summary>
		private void ChangeHillStateHandler(bool value)
		{
			KapuHill.Get<GameObject>().SetActive(value);

			if (!value)
			{
				var hills = LevaHills.Get<Transform>();

				var index = _currentPitStates - 1;
				
				hills.GetChild(index).gameObject.SetActive(true);

				var previousHill = index - 1;
				
				if (previousHill >= 0)
                {
	                hills.GetChild(previousHill).gameObject.SetActive(false);
                }
				
				_levaAnimator.SetTrigger(LEVA_SHAKE_STATE);
				
				GetEffectByName("LevaDust").Play(true);
			}
		}
		
		/// <summary>
		/// On the last state the pit is finished and the leaving sequence is queued. Otherwise
		/// digging mode is announced again for the next dig.
		/// </summary>
		private void CompleteCurrentDiggingHandler()
		{			
			// With 3 states, the pit completes when the counter equals 2.
			if (_currentPitStates == (_pitStates.childCount - 1))
			{	                              
				_currentPitStates = 0;

				var returnPoint = currentInteractiveObject.Find(POINT_RETURN).position;
				
				var levaRotationSource = _leva.rotation;
				
				TaskManager taskManager = new TaskManager();

				// Leva turns back to _storeLevaRotation, and its engine fades from 0.5 to 1. It
				// then drives 2.5 units along +X with wheels spun the other way. Last, all hills
				// and Leva are hidden.
				taskManager.AddTask(Utils.Tween.Float(0.0f, 1.0f, _timeRotateAfterParking,
					(Single value) => { _leva.rotation = Quaternion.Lerp(levaRotationSource, _storeLevaRotation, value); }));
				
				taskManager.AddTask(() =>
				{	
					_levaAnimator.SetBool(LEVA_FORWARD_STATE, true);
					
					TaskManager.Task.Create(Utils.Tween.Float(0.5f, 1.0f, 0.5f, (Single value) =>
					{
						_levaEngine.volume = value;

						_levaEngine.pitch = value;
					})).Start();
				});
				
				taskManager.AddTask(Utils.Tween.Vector(_leva.position, (_leva.position + Vector3.right * 2.5f), _levaMotionTime,
						(Vector3 value) =>
						{
							_leva.position = value;
				
							WheelRotation(_levaWheels, wheelSpeedRotation, -1);
						}),
										() =>
				{
					var hills = LevaHills.Get<Transform>();

					foreach (Transform hill in hills)
					{
						hill.gameObject.SetActive(false);
					}
					
					_leva.gameObject.SetActive(false);
				});
				
				_taskManager.AddTask(new WaitForSeconds(_delayBeforeJoy));
				
				_taskManager.AddTask(() => personageAnimator.SetTrigger(JOY_STATE));
				
				// JoySound fires at once, ahead of the queued delay and Joy trigger.
				JoySound.Execute();

				// A fixed wait on the personage queue before score is added and the cut-scene
				// starts.
				_taskManager.AddTask(new WaitForSeconds(3.2f));

				_taskManager.AddTask(() =>
				{
					AddScore.Call();
					
					CutSceneMovement.Call(new CutSceneMovement(true));
				});

				_taskManager.AddTask(() => personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true));
				
				_taskManager.AddTask(PersonageSmoothMoveToPlace(returnPoint, _smoothRotation,
						_parkingMotionSpeedKoef * motionSpeed, 1), () => personageAnimator.SetBool(_currentAnimationState, false));
				
				// After the final turn, movement mode is restored and the cut-scene ends.
				_taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right,
						_timeRotateAfterParking), () =>
				{
					GlobalEvent.BaseEvent<MovementMode>.Call(new MovementMode(true));

					CutSceneMovement.Call(new CutSceneMovement(false));
				});
			}
			else
			{
				MessageInterface.DiggingMode.Call(new MessageInterface.DiggingMode(true));
			}
		}

		/// <summary>
		/// Puts a pit back to its first state and enables its colliders again. It also shows the
		/// block child it replaced and returns the instance to the pool under the name given in
		/// GenerateGameplayObject.
		/// </summary>
		protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
		{
			var child = interactiveObject.transform.Find(STATES);

			for (int i = 0; i < child.childCount; i++)
			{
				child.GetChild(i).gameObject.SetActive(i == 0);
			}
    		
			var colliders = interactiveObject.GetComponentsInChildren<Collider>();
				
			foreach (var item in colliders)
			{
				item.enabled = true;	
			}
			
			cube.SetActive(true);
			
			PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject);
		}
	}
}
