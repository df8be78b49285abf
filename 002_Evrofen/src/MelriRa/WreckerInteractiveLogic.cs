/*
 * Places broken-down cars along the road and plays a tow-truck cut-scene when the player acts at
 * one. Constructor maps blocks to checkpoint containers. GenerateGameplayObject spawns pooled
 * evacuation objects at random gaps and shows one random car under each object's States child. A
 * TriggerOn collider sets currentInteractiveObject and broadcasts EvacuationMode; a TriggerOff
 * collider disables the object's colliders. DoEvacuation queues a parking, pickup, tow and return
 * sequence on _taskManager. RemoveObject hides every car and re-enables colliders before pooling.
 */
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using UnityEngine;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using static DorvoRix.GlobalEvent;


namespace MelriRa
{
    [ElementDefinition(Name = "Wrecker Interactive Logic", 
		Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Wrecker", 
		Tooltip = "Wrecker interactive specific logic")]

	public class WreckerInteractiveLogic : BaseInteractiveLogic
    {
        #region Messages

        public sealed class MessageInterface
        {
			/// <summary>
			/// Broadcast with true on entering a TriggerOn collider and with false on leaving it.
			/// The GUI and the tutorial both listen.
			/// </summary>
			public sealed class EvacuationMode : BaseEvent<EvacuationMode>
			{
				public EvacuationMode(bool state)
				{
					State = state;
				}

				public bool State { get; private set; }
			}

			/// <summary>
			/// Raised by the GUI button; handled by OnDoEvacuation here and by the tutorial.
			/// </summary>
			public sealed class DoEvacuation : BaseEvent<DoEvacuation> { }

        }

        #endregion

		#region Inputs

		public INPUT_POINT<Collider> EvacuationEnter = new INPUT_POINT<Collider>();
		public INPUT_POINT<Collider> EvacuationExit = new INPUT_POINT<Collider>();

		#endregion

		#region Outputs

		/// <summary>
		/// Receives MaxScoreForFullStar once, from Start.
		/// </summary>
		public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();
		public OUTPUT_POINT Evacuation = new OUTPUT_POINT();

        #endregion

		#region Verificators



		#endregion

		#region Defines

		#endregion

        #region GameplayObjects

		[Header("Gameplay Objects")]
		public VSObject EvacuationObject;

		[System.Serializable]
		public class BlockGameplayObjectData
		{
			public VSObject Block;
			public VSObject GameplayContainer;
		}

		public BlockGameplayObjectData[] BlockGameplayObjects;

        TaskManager _taskManager = new TaskManager();
        Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// These defaults are replaced in Start; the int Random.Range upper bound is exclusive, so
        /// 4 and 8 give gaps of 4 to 7 children.
        /// </summary>
        int _minCubeDistance = 4;
        int _maxCubeDistance = 8;

        float _smoothRotation = 5f;
        float _timeRotateAfterParking = 0.5f;
        /// <summary>
        /// Multiplies motionSpeed for the reverse into the parking place; 0.5 with a speed of 4
        /// gives 2.
        /// </summary>
        float _parkingMotionSpeedKoef = 0.5f;

        #endregion

        /// <summary>
        /// Last motion bool set to true, kept so it can be turned off later.
        /// </summary>
        string _currentAnimationState;
		const string FORWARD_STATE = "MotionForward";
        const string BACK_STATE = "MotionBack";
        const string EVACUATION_FORWARD_STATE = "EvacuationMotionForward";
        const string EVACUATION_STATE = "Evacuation";

        const string TRIGGER_ON_NAME = "TriggerOn";
        const string TRIGGER_OFF_NAME = "TriggerOff";

        const string POINT_START_PARKING = "point_StartParking";
        const string POINT_END_PARKING = "point_EndParking";
        const string POINT_PARKING_PLACE ="point_PlaceWrecker";
        const string POINT_RETURN = "point_ReturnToRoad";

        /// <summary>
        /// Name of the child that holds the alternative car objects of an evacuation object.
        /// </summary>
        const string STATES = "States";

        public override void Constructor()
        {
            base.Constructor();

			// Dictionary.Add throws if two entries share a Block.
			foreach (var goData in BlockGameplayObjects)
			{
				_gameplayObjects.Add(goData.Block.Get<GameObject>(), goData.GameplayContainer.Get<GameObject>());
			}

			EvacuationEnter.Handler = EvacuationEnterHandler;
			EvacuationExit.Handler = EvacuationExitHandler;
        }
        
        [ExecuteOrder(Order = 0)]
        protected override void Start()
        {
            // Settings
            setting = SingletonElement<SettingDB>.Instance[SettingName.Value];
            // Every value is read from the SettingDB entry named by SettingName before
            // base.Start() is called.
            motionSpeed = setting.GetParamterValue<float>("Speed");
            triggerMotionSpeedK = setting.GetParamterValue<float>("TriggerMotionSpeedK");
            leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
            wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");

            _minCubeDistance = setting.GetParamterValue<int>("MinCubeDistance");
            _maxCubeDistance = setting.GetParamterValue<int>("MaxCubeDistance");

            _smoothRotation = setting.GetParamterValue<float>("SmoothRotation");
            _timeRotateAfterParking = setting.GetParamterValue<float>("TimeRotateAfterParking");
            _parkingMotionSpeedKoef = setting.GetParamterValue<float>("ParkingMotionSpeedKoef");

            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

            base.Start();
        }


        protected override void GenerateGameplayObject(GameObject block)
        {
            if (!_gameplayObjects.ContainsKey(block))
            {
                return;
            }

			var wrecker = EvacuationObject.Get<GameObject>();

			var gameplayContainer = _gameplayObjects[block].transform;

			// Strides start from index 0 and skip it; with 20 children and strides 4, 7 and 6,
			// objects land at 4, 11 and 17, and the next stride passes 20.
			var checkPointIndex = 0;
			while (checkPointIndex < gameplayContainer.childCount)
			{
				var cubeDistance = Random.Range(_minCubeDistance, _maxCubeDistance);
				checkPointIndex += cubeDistance;

				if (checkPointIndex >= gameplayContainer.childCount)
				{
					break;
				}

				var checkPointTransform = gameplayContainer.GetChild(checkPointIndex);

				var wreckerObject = PoolObjectManager.Instance.Create(wrecker);
				wreckerObject.name = wrecker.name;
				wreckerObject.transform.position = checkPointTransform.transform.position;
				wreckerObject.transform.rotation = wrecker.transform.rotation;
				wreckerObject.SetActive(true);

				Transform carsContainer = wreckerObject.transform.Find(STATES);
				// A float in [0, childCount-1] rounded to the nearest int. With 3 cars, indices 0,
				// 1 and 2 are possible, and the two ends are half as likely as the middle.
				int carIndex = Mathf.RoundToInt(Random.Range(0f, carsContainer.childCount - 1));
				carsContainer.GetChild(carIndex).gameObject.SetActive(true);
			    
				// Unlike the water machine, the checkpoint object is stored with the spawned
				// object.
				currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(wreckerObject, checkPointTransform.gameObject));
			}
        }

		protected override void PersonageMotion()
		{
			// Non-zero direction sets the matching motion bool; zero clears the last one set, if
			// any.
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

        #region Evacuation zone logic

		void EvacuationEnterHandler(Collider collider)
		{
            // Only the TriggerOn collider opens evacuation mode and records the object root.
            if (string.Compare(collider.name, TRIGGER_ON_NAME) == 0)
            {
                InteractiveTrigger(true);
                currentInteractiveObject = collider.gameObject.transform.parent;

				BaseEvent<MessageInterface.EvacuationMode>.Call(new MessageInterface.EvacuationMode(true));
            }
            else if (string.Compare(collider.name, TRIGGER_OFF_NAME) == 0)
            {
                // Touching TriggerOff disables every collider on the object, so it can no longer
                // offer evacuation; RemoveObject restores them.
                var wreckerObject = collider.gameObject.transform.parent.gameObject;
                var colliders = wreckerObject.GetComponentsInChildren<Collider>();
                foreach (var child in colliders)
                {
                    child.enabled = false;
                }
            }
		}

		void EvacuationExitHandler(Collider collider)
		{
            // Exits from other colliders are ignored, so only leaving TriggerOn closes the mode.
            if (string.Compare(collider.name, TRIGGER_ON_NAME) == 0)
			{
				InteractiveTrigger(false);
				BaseEvent<MessageInterface.EvacuationMode>.Call(new MessageInterface.EvacuationMode(false));
            }
		}


		[HandlerEvent]
		void OnDoEvacuation(MessageInterface.DoEvacuation ev)
		{
			// Needs currentInteractiveObject to be set and to contain all three parking points.
			var pointStartParking = currentInteractiveObject.Find(POINT_START_PARKING).position;
			var pointEndParking = currentInteractiveObject.Find(POINT_END_PARKING).position;
			var pointParkingPlace = currentInteractiveObject.Find(POINT_PARKING_PLACE).position;
			// Return points lie 2.5 units either side of the parking place. For a parking place at
			// (10,0,3) and personage z 0, pointReturn is (12.5,0,3) and pointOutScreenFoReturn is
			// (7.5,0,0).
			var pointReturn = pointParkingPlace + Vector3.right * 2.5f;
            var pointOutScreenFoReturn = pointParkingPlace - Vector3.right * 2.5f;
            pointOutScreenFoReturn.z = personage.position.z;

			var personageRestorePosition = personage.position;

			Transform cars = currentInteractiveObject.Find(STATES);
			GameObject currentCar = null;
			// The car shown at spawn is the first active child of States; its local position is
			// saved so it can be put back after towing.
			for (int i = 0; i < cars.childCount; i++)
			{
				GameObject car = cars.GetChild(i).gameObject;
				if (car.activeSelf)
				{
					currentCar = car;
					break;
				}
			}

			var storeCarPosition = currentCar.transform.localPosition;

			personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);

			BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));

			// Drive forward to the start point, curve to the end point, turn to the object's
			// right, then reverse into place at the reduced speed.
			_taskManager.AddTask(PersonageMoveToPlaceWithSpeed(pointStartParking, motionSpeed, 1));

			_taskManager.AddTask(PersonageSmoothMoveToPlace(pointEndParking, _smoothRotation, motionSpeed, 1));

			_taskManager.AddTask(PersonageRotateToOrientation(currentInteractiveObject.right, _timeRotateAfterParking));


			_taskManager.AddTask(PersonageMoveToPlaceWithSpeed(pointParkingPlace, _parkingMotionSpeedKoef * motionSpeed, -1),
				() => {
					personageAnimator.SetBool(_currentAnimationState, false);
					BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
				});

			_taskManager.AddTask(new WaitForSeconds(0.5f));
			// After a 0.5 s pause, the personage and the car start their Evacuation triggers in
			// the same step.
			_taskManager.AddTask(() => {
				Evacuation.Execute();
				personageAnimator.SetTrigger(EVACUATION_STATE);
				currentCar.GetComponent<Animator>().SetTrigger(EVACUATION_STATE);
			});

			_taskManager.AddTask(new WaitForSeconds(1.05f),
				() => {
					BaseEvent<AddScore>.Call();
					// After 1.05 s the score is added and the car is parented to the personage, so
					// it moves with the truck.
					currentCar.transform.SetParent(personage);
				});

			_taskManager.AddTask(() => {
                BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));
			});

			_taskManager.AddTask(PersonageMoveToPlaceWithSpeed(pointReturn, motionSpeed, 1),
				() => {
					// At pointReturn the car is detached, hidden and restored to its saved spot.
					// The personage then jumps to the out-screen point and reverses back to where
					// it began.
					currentCar.transform.SetParent(cars);
					currentCar.SetActive(false);
					currentCar.transform.localPosition = storeCarPosition;
					personage.position = pointOutScreenFoReturn;

					personageAnimator.SetBool(EVACUATION_FORWARD_STATE, false);
					personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);

				});

			_taskManager.AddTask(PersonageMoveToPlaceWithSpeed(personageRestorePosition, motionSpeed, -1),
				() => {
					BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
					personageAnimator.SetBool(_currentAnimationState, false);
					personageAnimator.SetBool(EVACUATION_FORWARD_STATE, true);
					BaseEvent<MovementMode>.Call(new MovementMode(true));
				});

		}

        #endregion

        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {	
			var interactiveObjects = interactiveObject.transform.Find(STATES);

			// Hides every car, so the next spawn from the pool shows only the one it picks.
			for (int i = 0; i < interactiveObjects.childCount; i++)
			{
				interactiveObjects.GetChild(i).gameObject.SetActive(false);
			}

			var colliders = interactiveObject.GetComponentsInChildren<Collider>();
			foreach (var child in colliders)
			{
				child.enabled = true;
			}

            // The name given at spawn identifies the pool entry.
            PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject, true);
        }
    }
}
