/*
 * Moves the cached Transform after a target Transform on each Update while following is on,
 * holding the offset captured at StartFollow. Each axis moves only when its FollowAxis component
 * is positive, with optional per-axis smoothing and Board clamping; X can also follow target
 * motion in one direction only, and the object can optionally turn toward the target. StopFollow
 * or a failed validation ends following.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using DorvoRix;

namespace Evrofen.Elements{
	[Serializable]
	public class BoardDefinition{
		[Header("By X")]
		public float Left;
		public float Right;
		[Header("By Y")]
		public float Down;
		public float Up;
		[Header("By Z")]
		public float Back;
		public float Forward;
	}

	[ElementDefinition(
		Name = "TweenFollower",
		Path = "Tweens/Complex",
		Tooltip = "Follow a gameobject by another gameobject",
		Color = "#C27EFFFF"
	)]
	public class TweenFollower : GameObjectComponentAbstract<Transform>{
		public INPUT_POINT StartFollow = new INPUT_POINT();
		public INPUT_POINT StopFollow = new INPUT_POINT();

		[ViewInDiagram] public Vector3 FollowAxis;
		public Vector3 SmoothAxis;
		public Vector3 FollowDirectionByAxis;
		public bool IncludeLookAt;
		public float SmoothLookAt;
		public bool UpdateAfterStopStart;
		public VARIABLE_LINK<VSObject> Target = new VARIABLE_LINK<VSObject>();
		public BoardDefinition Board;

		private bool _inWork;
		private Transform _target;
		private Vector3 _followDelta;
		private bool _initialized;
		private Vector3 _previousTargetPosition;
		private bool _clampedX;
		private bool _clampedY;
		private bool _clampedZ;

		public override void Constructor(){
			base.Constructor();

			StartFollow.Handler = ()=>{StartFollowHandler();};
			StopFollow.Handler = ()=>{StopFollowHandler();};

			Target.AddChangedEventHandler(()=>{_target = Target.Value.Get<Transform>();});

			// Clamping flags are decided once here; editing Board later changes limits but cannot
			// enable clamping on an axis.
			CheckBoard();
		}

		private void Update(){
			if(_inWork){
				DoActionAfterValidation(()=>{
					Vector3 position = cacheComponent.position;

					if(FollowAxis.x > 0){
						// Positive direction follows only while the target's X does not fall below
						// its last followed value; e.g. target 5 then 7 moves the follower, but a
						// later 6 is ignored until X passes 7 again.
						if(FollowDirectionByAxis.x > 0){
							if(_target.position.x >= _previousTargetPosition.x){
								FollowByAxis(ref position.x, _target.position.x + _followDelta.x, SmoothAxis.x);
								_previousTargetPosition.x = _target.position.x;
							}
						}
						else if(FollowDirectionByAxis.x < 0){
							if(_target.position.x <= _previousTargetPosition.x){
								FollowByAxis(ref position.x, _target.position.x + _followDelta.x, SmoothAxis.x);
								_previousTargetPosition.x = _target.position.x;
							}
						}
						else{
							FollowByAxis(ref position.x, _target.position.x + _followDelta.x, SmoothAxis.x);
						}

						if(_clampedX){
							position.x = Mathf.Clamp(position.x, Board.Left, Board.Right);
						}
					}

					if(FollowAxis.y > 0){
						FollowByAxis(ref position.y, _target.position.y + _followDelta.y, SmoothAxis.y);

						if(_clampedY){
							position.y = Mathf.Clamp(position.y, Board.Down, Board.Up);
						}
					}

					if(FollowAxis.z > 0){
						FollowByAxis(ref position.z, _target.position.z + _followDelta.z, SmoothAxis.z);

						if(_clampedZ){
							position.z = Mathf.Clamp(position.z, Board.Back, Board.Forward);
						}
					}

					cacheComponent.position = position;

					if(IncludeLookAt){
						Quaternion lookAt = Quaternion.LookRotation(_target.position - position);
						if(SmoothLookAt > 0){							
							cacheComponent.rotation = Quaternion.Slerp(cacheComponent.rotation, lookAt, SmoothLookAt * Time.deltaTime);
						}
						else{
							cacheComponent.rotation = lookAt;
						}
					}
				}, ()=>{
					_inWork = false;
				});
			}
		}

		private void StartFollowHandler(){
			DoActionAfterValidation(()=>{
				_inWork = true;

				if(UpdateAfterStopStart){
					// Offset is follower minus target, e.g. follower (0,2,-10) and a target at the
					// origin give (0,2,-10), so the follower holds that spacing.
					_followDelta = cacheComponent.position - _target.position;
					_previousTargetPosition = _target.position;
				}
				else{
					// Without UpdateAfterStopStart the first offset is kept, so restarting after a
					// stop pulls the follower back to its original spacing.
					if(!_initialized){
						_followDelta = cacheComponent.position - _target.position;
						_previousTargetPosition = _target.position;
						_initialized = true;
					}
				}
			});
		}

		private void StopFollowHandler(){
			_inWork = false;
		}

		private void FollowByAxis(ref float valueAxis, float targetAxisValue, float smoothValue){
			if(smoothValue > 0){
				// Smoothing moves a fraction smoothValue*deltaTime of the gap: smooth 5 at 0.02 s
				// covers 0.1, so 0 toward 10 gives 1; a factor over 1 is clamped by Lerp and
				// snaps.
				valueAxis = Mathf.Lerp(valueAxis, targetAxisValue, smoothValue * Time.deltaTime);
			}
			else{
				valueAxis = targetAxisValue;
			}
		}

		private void CheckBoard(){
			if(Board.Left != 0 || Board.Right != 0){
				_clampedX = true;
			}
			if(Board.Up != 0 || Board.Down != 0){
				_clampedY = true;
			}
			if(Board.Forward != 0 || Board.Back != 0){
				_clampedZ = true;
			}
		}

		protected override void DoActionAfterValidation(Action action, Action failedValidationHandler = null){
			// Unity's null check also catches a destroyed target, which triggers one re-read of
			// the Target variable before giving up.
			if(_target == null){
				_target = Target.Value.Get<Transform>();
				if(_target == null){
					Debug.LogWarningFormat("[Evrofen VS]: Target object is null or was destroyed. [Element: {0}]", name);
					if(failedValidationHandler != null){
						failedValidationHandler();
					}
					return;
				}
			}
			base.DoActionAfterValidation(action, failedValidationHandler);
		}
	}
}
