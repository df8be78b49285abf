/*
 * Places flowerbeds along the road and plays a watering cut-scene when the player acts at one.
 * Constructor maps each block to its checkpoint container. GenerateGameplayObject spawns pooled
 * flowerbeds at random gaps among that container's children, and each one gets the next texture
 * from a refillable index queue. Entering a flowerbed trigger makes it currentInteractiveObject
 * and broadcasts WaterMode(true). A later DoWater event queues the drive, turn, spray and score
 * steps on _taskManager. RemoveObject resets the flowerbed's animator and colliders before it goes
 * back to the pool.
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
    [ElementDefinition(Name = "WaterMachine Interactive Logic", 
		Path = "_MelriRa/Build with Leo/GamePlay/Interactive/WaterMachine", 
		Tooltip = "WaterMachine interactive specific logic")]
	
	public class WaterMachineInteractiveLogic : BaseInteractiveLogic
    {
        #region Messages

        public sealed class MessageInterface
        {
            /// <summary>
            /// Broadcast with true when a flowerbed trigger is entered and with false when it is
            /// left; the tutorial turns this into InteractiveMode.
            /// </summary>
            public sealed class WaterMode : BaseEvent<WaterMode>
            {
                public WaterMode(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }

            /// <summary>
            /// Carries no data; OnDoWater here and the tutorial's handler both react to it.
            /// </summary>
            public sealed class DoWater : BaseEvent<DoWater>
            {
            }

        }

        #endregion

        #region Inputs

        /// <summary>
        /// Bound to FlowerbedEnterHandler and FlowerbedExitHandler in Constructor, so they only
        /// take effect after it has run.
        /// </summary>
        public INPUT_POINT<Collider> FlowerbedEnter = new INPUT_POINT<Collider>();
        public INPUT_POINT<Collider> FlowerbedExit = new INPUT_POINT<Collider>();

        #endregion

        #region Outputs

        /// <summary>
        /// Receives MaxScoreForFullStar once, from Start.
        /// </summary>
        public OUTPUT_POINT<int> PrepareProgressController = new OUTPUT_POINT<int>();
		public OUTPUT_POINT Water = new OUTPUT_POINT();

		#endregion

		#region Verificators



		#endregion

		#region Defines

        #endregion

        #region GameplayObjects

        [Header("Gameplay Objects")]
        public VSObject FlowerbedObject;
        /// <summary>
        /// Picked through _flowerbedTextureIndicies, never by direct random access.
        /// </summary>
        public VSObject[] FlowerbedTextures;

        [System.Serializable]
        public class BlockGameplayObjectData
        {
            public VSObject Block;
            public VSObject GameplayContainer;
        }

        public BlockGameplayObjectData[] BlockGameplayObjects;

        TaskManager _taskManager = new TaskManager();
        /// <summary>
        /// Maps each block GameObject to the container whose children are the candidate flowerbed
        /// checkpoints.
        /// </summary>
        Dictionary<GameObject, GameObject> _gameplayObjects = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// These defaults are replaced in Start; they serve as Random.Range int bounds, so the
        /// upper value is exclusive (4 and 8 give gaps of 4 to 7).
        /// </summary>
        int _minCubeDistance = 4;
        int _maxCubeDistance = 8;

        float _timeRotateAfterParking = 0.5f;
        float _waterDurationTime = 3f;
        /// <summary>
        /// Pending texture indices; refilled when empty and consumed from the front.
        /// </summary>
        List<int> _flowerbedTextureIndicies = new List<int>();

        #endregion

        GameObject _currentRobot;
        Material _caterpillarMaterial;

        /// <summary>
        /// Remembers which motion bool was last set to true, so it can be cleared when the
        /// personage stops or a task finishes.
        /// </summary>
        string _currentAnimationState;
        const string FORWARD_STATE = "MotionForward";
        const string BACK_STATE = "MotionBack";
        const string WATER_STATE = "Water";
        const string TRIGGER_ON_NAME = "TriggerOn";
        const string POINT_WATER = "point_Water";
        const string FLOWERBED_WAKEUP_STATE = "WakeUp";

        public override void Constructor()
        {
            base.Constructor();

            // Dictionary.Add throws if two entries share the same Block object.
            foreach (var goData in BlockGameplayObjects)
            {
                _gameplayObjects.Add(goData.Block.Get<GameObject>(), goData.GameplayContainer.Get<GameObject>());
            }

            FlowerbedEnter.Handler = FlowerbedEnterHandler;
            FlowerbedExit.Handler = FlowerbedExitHandler;
        }

        [ExecuteOrder(Order = 0)]
        protected override void Start()
        {
            // Settings
            setting = SingletonElement<SettingDB>.Instance[SettingName.Value];
            // Every tunable is read from the SettingDB entry named by SettingName before
            // base.Start() is called.
            motionSpeed = setting.GetParamterValue<float>("Speed");
            triggerMotionSpeedK = setting.GetParamterValue<float>("TriggerMotionSpeedK");
            leftViewPortBoard = setting.GetParamterValue<float>("LeftViewPortBoard");
            wheelSpeedRotation = setting.GetParamterValue<float>("WheelSpeedRotation");

            _minCubeDistance = setting.GetParamterValue<int>("MinCubeDistance");
            _maxCubeDistance = setting.GetParamterValue<int>("MaxCubeDistance");
          
            _timeRotateAfterParking = setting.GetParamterValue<float>("TimeRotateAfterParking");
            _waterDurationTime = setting.GetParamterValue<float>("WaterDurationTime");

            PrepareProgressController.Execute(setting.GetParamterValue<int>("MaxScoreForFullStar"));

            base.Start();
        }

        protected override void GenerateGameplayObject(GameObject block)
        {
            // Blocks without a configured container get no flowerbeds.
            if (!_gameplayObjects.ContainsKey(block))
            {
                return;
            }

            var flowerbed = FlowerbedObject.Get<GameObject>();

            var gameplayContainer = _gameplayObjects[block].transform;

            // Walks the container children in random strides and never uses index 0. With 20
            // children and strides of 5, 6 and 7, flowerbeds land at 5, 11 and 18; the next stride
            // reaches at least 22, which stops the loop.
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

                // Copies the template's name and rotation and places the copy at the checkpoint;
                // the name is later passed to PoolObjectManager.Destroy in RemoveObject.
                var flowerbedObject = PoolObjectManager.Instance.Create(flowerbed);
                flowerbedObject.name = flowerbed.name;
                flowerbedObject.transform.position = checkPointTransform.transform.position;
                flowerbedObject.transform.rotation = flowerbed.transform.rotation;

                flowerbedObject.SetActive(true);

                SetFlowerbedTexture(flowerbedObject);

                // The paired value is null, since watering has no checkpoint object to track.
                currentInteractiveObjects.Add(new KeyValuePair<GameObject, GameObject>(flowerbedObject, null));
            }
        }

        protected override void PersonageMotion()
        {
            // A non-zero direction turns the matching motion bool on. Zero clears whichever state
            // was last set. Before any motion that state is null, so nothing is cleared.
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

        void FlowerbedEnterHandler(Collider collider)
        {
            InteractiveTrigger(true);
            // The trigger is a child collider, so its parent is the flowerbed root that OnDoWater
            // searches for the watering point and animator.
            currentInteractiveObject = collider.gameObject.transform.parent;

            BaseEvent<MessageInterface.WaterMode>.Call(new MessageInterface.WaterMode(true));
        }

        void FlowerbedExitHandler(Collider collider)
        {
			InteractiveTrigger(false);	
            BaseEvent<MessageInterface.WaterMode>.Call(new MessageInterface.WaterMode(false));

			// Disables the first collider under the flowerbed so the same bed cannot start
			// watering mode again; RemoveObject turns all colliders back on.
			var flowerbed = collider.gameObject.transform.parent.gameObject;
			var colliderChild = flowerbed.GetComponentInChildren<Collider>();
			colliderChild.enabled = false;
        }
			
        [HandlerEvent]
        void OnDoWater(MessageInterface.DoWater ev)
        {        
			// Relies on FlowerbedEnterHandler having set currentInteractiveObject to a flowerbed
			// that has a point_Water child.
			var wateringPoint = currentInteractiveObject.Find(POINT_WATER);

			var flowerbedAnimator = currentInteractiveObject.GetComponentInChildren<Animator>();

            // The dot product of forward with the unit direction to the point is positive when the
            // point is ahead. Ahead gives a forward drive (1); otherwise the personage reverses
            // (-1).
            var angle = Vector3.Dot(personage.forward, (wateringPoint.position - personage.position).normalized);
            var movingDirection = 0;
            if (angle > 0f)
            {
                movingDirection = 1;
                personageAnimator.SetBool(_currentAnimationState = FORWARD_STATE, true);
            } else
            {
                movingDirection = -1;
                personageAnimator.SetBool(_currentAnimationState = BACK_STATE, true);
			}

			// Player movement is handed to the cut-scene until the drive task's callback releases
			// it.
			BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(true));

			// The steps below are queued in this order: drive to the point, turn to its forward,
			// wait 0.5 s, start spraying, spray for _waterDurationTime, wait 1 s, then turn back.
			_taskManager.AddTask(PersonageMoveToPlaceWithSpeed(wateringPoint.position, motionSpeed, movingDirection), 
                () => {
				    personageAnimator.SetBool(_currentAnimationState, false);
				    BaseEvent<CutSceneMovement>.Call(new CutSceneMovement(false));
			    });

			_taskManager.AddTask(PersonageRotateToOrientation(wateringPoint.forward, _timeRotateAfterParking));

			// Fires the Water output and starts both the personage spray and the flowerbed WakeUp
			// animation together.
			_taskManager.AddTask(new WaitForSeconds(0.5f),
				() => {
					Water.Execute();
					personageAnimator.SetBool(WATER_STATE, true);
					flowerbedAnimator.SetBool(FLOWERBED_WAKEUP_STATE, true);
					GetEffectByName("WaterSprayLeft").Play();
					GetEffectByName("WaterSprayRight").Play();
				});

			// Stopping the sprays and raising AddScore come only after the full watering duration.
			_taskManager.AddTask(new WaitForSeconds(_waterDurationTime),
				() => {
					personageAnimator.SetBool(WATER_STATE, false);
					GetEffectByName("WaterSprayLeft").Stop();
					GetEffectByName("WaterSprayRight").Stop();
					BaseEvent<AddScore>.Call();
				});

			_taskManager.AddTask(new WaitForSeconds(1.0f));

			// Turning to Vector3.right restores road orientation before MovementMode(true) hands
			// control back to the player.
			_taskManager.AddTask(PersonageRotateToOrientation(Vector3.right, _timeRotateAfterParking),
				() => {

					BaseEvent<MovementMode>.Call(new MovementMode(true));

				});
			
        }

        void SetFlowerbedTexture(GameObject flowerbed)
        {
            var flowerbedRenderer = flowerbed.GetComponentInChildren<Renderer>();

			// With 3 textures, the first three flowerbeds use up one batch from
			// Randomizer.RandomIndices and the fourth triggers a refill.
			if (_flowerbedTextureIndicies.Count == 0)
            {
				_flowerbedTextureIndicies.AddRange(Randomizer.RandomIndices(FlowerbedTextures.Length));
            }

            var textureIndex = _flowerbedTextureIndicies[0];
            _flowerbedTextureIndicies.RemoveAt(0);
            
            var flowerbedTexture = FlowerbedTextures[textureIndex].Get<Texture>();

            // Renderer.material gives this renderer its own material instance, so the texture
            // change does not touch other flowerbeds.
            flowerbedRenderer.material.SetTexture("_MainTex", flowerbedTexture);
        }

        protected override void RemoveObject(GameObject interactiveObject, GameObject cube)
        {
			// Clears WakeUp and re-enables colliders so a pooled flowerbed comes back dormant and
			// triggerable; the cube argument is not used.
			var flowerbedAnimator = interactiveObject.GetComponentInChildren<Animator>();
			flowerbedAnimator.SetBool(FLOWERBED_WAKEUP_STATE, false);
			var colliders = interactiveObject.GetComponentsInChildren<Collider>();
			foreach (var child in colliders)
			{
				child.enabled = true;
			}

            PoolObjectManager.Instance.Destroy(interactiveObject.name, interactiveObject, true);
        }
    }
}
