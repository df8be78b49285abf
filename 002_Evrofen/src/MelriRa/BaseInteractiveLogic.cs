/*
 * Runs a scene where a character with wheels drives along and deals with interactive objects;
 * subclasses supply block generation, the motion rules and object removal. Constructor wires the
 * input points and subscribes to GlobalEvent, Start resolves the wheels, the character and the
 * settings, and Dispose unsubscribes. Each LateUpdate moves the character by currentDirection,
 * spins the wheels and culls interactive objects that have scrolled off the left of the screen. A
 * MovementMode event with State false saves the camera pose and moves the camera to the current
 * object's orientation point; State true brings it back and then raises Interactive.Complete. The
 * coroutine helpers clamp their timer so the last frame lands exactly on the target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evrofen;
using DorvoRix;
using Evrofen.Common;
using Evrofen.Elements;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using static GameApp.MessageInterface.GamePlay;

namespace MelriRa
{
	public abstract class BaseInteractiveLogic : Element, IDisposable
	{
		/// <summary>
		/// Pairs a name with a scene object; Constructor resolves its ParticleSystem so that
		/// GetEffectByName can find it by Name.
		/// </summary>
		[Serializable]
		public class EffectData
		{
			public string Name;
			public VSObject Effect;
		}

		protected const int FORWARD = 1;
		protected const int BACK = -1;
		private const string POINT_CAMERA_ORIENTATION = "point_CameraOrientation";

		/// <summary>
		/// Viewport x at or below which a backward step is undone, so the character cannot go past
		/// the left tenth of the screen.
		/// </summary>
		protected float leftViewPortBoard = 0.1f;
		protected float motionSpeed = 1f;
		protected float currentSpeedKoef = 1f;
		/// <summary>
		/// Value that currentSpeedKoef takes while InteractiveTrigger(true) is in effect, which
		/// halves travel speed.
		/// </summary>
		protected float triggerMotionSpeedK = 0.5f;
		/// <summary>
		/// Wheel spin in degrees per second; at 180 and 60 frames per second, each frame turns a
		/// wheel 3 degrees.
		/// </summary>
		protected float wheelSpeedRotation = 180f;
		/// <summary>
		/// Start replaces both defaults with settings values; the move to the interactive point
		/// uses cameraReturnTime and the way back uses cameraPlaceTime.
		/// </summary>
		protected float cameraPlaceTime = 0.5f;
		protected float cameraReturnTime = 0.5f;
		/// <summary>
		/// Set while the signal sound plays, so touches during that time start no second sound.
		/// </summary>
		protected bool signalSoundPlaying = false;

		/// <summary>
		/// This class never assigns it, yet a MovementMode event with State false needs an object
		/// here with a point_CameraOrientation child.
		/// </summary>
		protected Transform currentInteractiveObject;
		protected Transform personage;
		protected Animator personageAnimator;
		protected int currentDirection = 0;
		protected Setting setting;

		protected List<Transform> wheels = new List<Transform>();
		/// <summary>
		/// Key is the interactive object whose screen position decides removal; both parts of the
		/// pair go to RemoveObject.
		/// </summary>
		protected List<KeyValuePair<GameObject, GameObject>> currentInteractiveObjects = new List<KeyValuePair<GameObject, GameObject>>();
		
		private Dictionary<string, ParticleSystem> _effects = new Dictionary<string, ParticleSystem>();

		private Quaternion _storeCameraRotation;
		private Vector3 _storeCameraPosition;
		private Transform _cameraInteractivePoint;

		public INPUT_POINT PersonageTouch = new INPUT_POINT();
		public INPUT_POINT<int> Movement = new INPUT_POINT<int>();
		public INPUT_POINT<GameObject> PrepareBlock = new INPUT_POINT<GameObject>();

		public SoundDefinition SignalSound;
		public EffectData[] Effects;

		public OUTPUT_POINT<bool> CameraFollowMode = new OUTPUT_POINT<bool>();
		public OUTPUT_POINT<bool> MovementMode = new OUTPUT_POINT<bool>();

		public VARIABLE_LINK<string> SettingName = new VARIABLE_LINK<string>();
		public VARIABLE_LINK<VSObject[]> Wheels = new VARIABLE_LINK<VSObject[]>();
		public VARIABLE_LINK<VSObject> Personage = new VARIABLE_LINK<VSObject>();

		public bool UseCustomMotionCamera = true;

		public override void Constructor()
		{
			if (Effects != null)
			{
				foreach (var e in Effects)
				{
					// Dictionary.Add throws on a repeated Name, so each effect name must be
					// unique.
					_effects.Add(e.Name, e.Effect.Get<ParticleSystem>());
				}
			}

			// Paired with the Unsubscribe in Dispose.
			MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);

			PrepareBlock.Handler = PrepareBlockHandler;
			// The stored direction drives LateUpdate: negative moves back, positive moves forward,
			// zero stops, and the subclass then reacts through PersonageMotion.
			Movement.Handler = (value) => 
			{
				currentDirection = value;
				PersonageMotion();
			};
			// The touch is raised as a global event rather than handled here, so OnPersonageTouch
			// deals with it like any other subscriber.
			PersonageTouch.Handler = () => 
			{
				GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.PersonageTouch>.Call();
			};
		}

		[GlobalEvent.HandlerEvent]
		protected void OnMovementMode(MovementMode ev)
		{
			// State false enters interactive mode: the camera heads for the object's point, and
			// the MovementMode output is switched off at once.
			if (!ev.State)
			{
				_cameraInteractivePoint = currentInteractiveObject.Find(POINT_CAMERA_ORIENTATION);

				// The pose is saved before any camera task starts; its x is then swapped for the
				// point's x, so the return ends level with the object rather than at the original
				// x.
				_storeCameraRotation = Camera.main.transform.rotation;
				_storeCameraPosition = Camera.main.transform.position;

				// Смещение положения камеры по Х
				_storeCameraPosition.x = _cameraInteractivePoint.position.x;

				// Custom motion moves and rotates the camera together and turns camera follow off
				// at once; otherwise only rotation runs, and follow is turned on when it finishes.
				if (UseCustomMotionCamera)
				{
					TaskManager.Task.Create(CameraMoveTo(_cameraInteractivePoint.position, cameraReturnTime)).Start();
					TaskManager.Task.Create(CameraRotateTo(_cameraInteractivePoint.rotation, cameraReturnTime)).Start();

					CameraFollowMode.Execute(ev.State);
				}
				else
				{
					TaskManager.Task.Create(CameraRotateTo(_cameraInteractivePoint.rotation, cameraReturnTime)).Subscribe(delegate
					{
						CameraFollowMode.Execute(true);
					}).Start();
				}

				MovementMode.Execute(ev.State);
			}
			else
			{
				// Leaving interactive mode restores normal travel speed before the camera returns.
				InteractiveTrigger(false);

				if (UseCustomMotionCamera)
				{
					TaskManager.Task.Create(CameraRotateTo(_storeCameraRotation, cameraPlaceTime)).Start();
					// Camera follow resumes when the camera arrives; Interactive.Complete and the
					// MovementMode output come 0.5 seconds after that.
					TaskManager.Task.Create(CameraMoveTo(_storeCameraPosition, cameraPlaceTime)).Subscribe(delegate
					{
						TaskManager.Task.Create(new WaitForSeconds(0.5f)).Subscribe(delegate
						{
							GlobalEvent.BaseEvent<Interactive.Complete>.Call();

							MovementMode.Execute(ev.State);
						}).Start();
						
						CameraFollowMode.Execute(ev.State);
					}).Start();
				}
				else
				{
					// Here follow mode resumes at once, and completion is raised when the rotation
					// ends, with no extra wait.
					TaskManager.Task.Create(CameraRotateTo(_storeCameraRotation, cameraPlaceTime)).Subscribe(delegate
					{
						GlobalEvent.BaseEvent<Interactive.Complete>.Call();

						MovementMode.Execute(ev.State);
					}).Start();

					CameraFollowMode.Execute(ev.State);
				}
			}
		}

		[GlobalEvent.HandlerEvent]
		protected void OnPersonageTouch(Interactive.PersonageTouch ev)
		{
			// Touches are ignored while the sound still plays; the sound's completion callback
			// clears the flag.
			if (signalSoundPlaying)
			{
				return;
			}

			signalSoundPlaying = true;

			// Needs an effect registered under VisualSound, because the lookup returns null
			// otherwise.
			GetEffectByName("VisualSound").Play();
			MonoBehaviourSingleton<SoundEngine>.Instance.PlaySoundSingle(SignalSound.Name, SignalSound.Channel, SoundChannelMode.NO, 0, delegate { signalSoundPlaying = false; });
		}

		protected virtual void Start()
		{
			// Start also reads setting, which this class never assigns, so it must hold a value
			// before Start runs.
			foreach (var wheel in Wheels.Value) 
			{
				wheels.Add(wheel.Get<Transform>());
			}
			
			personage = Personage.Value.Get<Transform>();
			personageAnimator = personage.GetComponent<Animator>();

			cameraPlaceTime = setting.GetParamterValue<float>("CameraPlaceTime");
			cameraReturnTime = setting.GetParamterValue<float>("CameraReturnTime");
		}

		private void PrepareBlockHandler(GameObject value)
		{
			GenerateGameplayObject(value);
		}

		protected virtual void LateUpdate()
		{
			if (currentDirection != 0)
			{
				// A backward step is undone when the new viewport x reaches leftViewPortBoard;
				// with 0.1, a step to x 0.08 is reverted, though the wheels still spin.
				if (currentDirection < 0)
				{
					var curPos = personage.position;
					personage.Translate(-personage.forward * Time.deltaTime * motionSpeed * currentSpeedKoef, Space.World);
					if (Camera.main.WorldToViewportPoint(personage.position).x <= leftViewPortBoard)
					{
						personage.position = curPos;
					}
				}
				else
				{
					personage.Translate(personage.forward * Time.deltaTime * motionSpeed * currentSpeedKoef, Space.World);
				}

				// Wheels turn opposite to the sign of currentDirection, matching the -direction
				// used by the move coroutines.
				WheelHeroRotation(-currentDirection);
			} 

			// Runs every frame, even while the character stands still.
			UpdateInteractiveObject();
		}

		protected virtual void UpdateInteractiveObject()
		{
			for (int i = 0; i < currentInteractiveObjects.Count; ++i) 
			{
				var item = currentInteractiveObjects[i];

				// Viewport x below -0.5 means the object is more than half a screen width past the
				// left edge.
				if (Camera.main.WorldToViewportPoint(item.Key.transform.position).x < -0.5f)
				{
					RemoveObject(item.Key, item.Value);
					currentInteractiveObjects.RemoveAt(i);
				}
			}
		}

		protected virtual void InteractiveTrigger(bool state)
		{
			currentSpeedKoef = state ? triggerMotionSpeedK : 1.0f;
		}

		protected IEnumerator PersonageMoveToPlaceWithSpeed(Vector3 placePoint, float speed, int direction = 1, Action<float> update = null)
		{
			// The duration is distance over speed, so 4 units at speed 2 takes 2 seconds; clamping
			// t puts the last frame exactly on placePoint, and the do-while always runs at least
			// one frame.
			float distance = Vector3.Distance(personage.position, placePoint);
			Vector3 from = personage.position;
			Vector3 to = placePoint;
			var time = distance / speed;
			float t = 0f;

			do
			{
				t = Mathf.Clamp(t + Time.deltaTime, 0f, time);
				var normilizedTime =  t / time;

				personage.position = Vector3.Lerp(from, to, normilizedTime);

				WheelHeroRotation(-direction);

				if (update != null)
				{
					// update receives progress from 0 to 1, so callers can drive other animation
					// in step.
					update.Invoke(normilizedTime);
				}

				yield return null;
			} while (t < time);
		}

		protected virtual ParticleSystem GetEffectByName(string name)
		{
			// An unknown name returns null instead of throwing.
			if (_effects.ContainsKey(name))
			{
				return _effects[name];
			}

			return null;
		}

		protected IEnumerator PersonageSmoothMoveToPlace(Vector3 placePoint, float smooth, float speed, int direction = 1, Action<float> update = null)
		{
			float distance = Vector3.Distance(personage.position, placePoint);
			Vector3 from = personage.position;
			Vector3 to = placePoint;
			var time = distance / speed;
			float t = 0f;

			do
			{
				t = Mathf.Clamp(t + Time.deltaTime, 0f, time);
				var normilizedTime =  t / time;
				
				personage.position = Vector3.Lerp(from, to, normilizedTime);
				// Each frame the heading eases toward the target by deltaTime times smooth, so a
				// larger smooth turns faster, while the position still follows the straight lerp.
				personage.forward = Vector3.Lerp(personage.forward, (placePoint - personage.position).normalized, Time.deltaTime * smooth);

				WheelHeroRotation(-direction);

				if (update != null)
				{
					update.Invoke(normilizedTime);
				}

				yield return null;
			} while (t < time);
		}

		private IEnumerator CameraMoveTo(Vector3 position, float time)
		{
			// The start pose is read when the coroutine first runs, so each tween begins from
			// wherever the camera is at that moment.
			Vector3 fromPos = Camera.main.transform.position;
			Vector3 toPos = position;

			float t = 0f;

			do
			{
				t = Mathf.Clamp(t + Time.deltaTime, 0f, time);
				var normilizedTime =  t / time;

				Camera.main.transform.position = Vector3.Lerp(fromPos, toPos, normilizedTime);

				yield return null;
			} while (t < time);
		}

		private IEnumerator CameraRotateTo(Quaternion rotation, float time)
		{
			Quaternion fromRot = Camera.main.transform.rotation;
			Quaternion toRot = rotation;

			float t = 0f;

			do
			{
				t = Mathf.Clamp(t + Time.deltaTime, 0f, time);
				var normilizedTime =  t / time;
				
				Camera.main.transform.rotation = Quaternion.Lerp(fromRot, toRot, normilizedTime);

				yield return null;
			} while (t < time);
		}

		protected IEnumerator PersonageRotateToOrientation(Vector3 orientation, float time, Action update = null)
		{
			Vector3 from = personage.forward;
			Vector3 to = orientation;

			float t = 0f;

			do
			{
				t = Mathf.Clamp(t + Time.deltaTime, 0f, time);
				// The direction vectors are blended linearly, and assigning forward turns the
				// transform to face the blended vector.
				personage.forward = Vector3.Lerp(from, to, t / time);

				if (update != null)
				{
					update.Invoke();
				}

				yield return null;
			} while (t < time);
		}

		protected virtual void WheelHeroRotation(int direction)
		{
			WheelRotation(wheels, wheelSpeedRotation, direction);
		}

		protected virtual void WheelRotation(List<Transform> wheelTransforms, float speed, int direction)
		{
			foreach (var wheel in wheelTransforms) 
			{
				// Each wheel turns about its local z axis; direction only sets the sign.
				wheel.Rotate(Vector3.forward, direction * speed * Time.deltaTime, Space.Self);
			}
		}

		public void Dispose() 
		{
			// Call this to undo the subscription made in Constructor.
			MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
		}

		/// <summary>
		/// GenerateGameplayObject runs for each block that arrives on PrepareBlock, PersonageMotion
		/// after each Movement input, and RemoveObject when UpdateInteractiveObject culls a pair.
		/// </summary>
		protected abstract void GenerateGameplayObject(GameObject block);
		protected abstract void PersonageMotion();
		protected abstract void RemoveObject(GameObject interactiveObject, GameObject cube);
	}
}
