/*
 * Moves the cached Transform along a direction every frame while running, in local or world space
 * according to SpaceType. Direction and speed start from the Default values set in the Inspector
 * and can be replaced through inputs. StartTranslate and StopTranslate toggle _inWork, which
 * Update reads.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenTranslate",
		Path = "Tweens/Position",
		Tooltip = "Translate a gameobject by given direction",
		Color = "#C27EFFFF"
	)]
	public class TweenTranslateElement : GameObjectComponentAbstract<Transform> {
		#region Field

		[ViewInDiagram]
		public Space SpaceType;
        
		#endregion

		#region INPUT POINT
		public INPUT_POINT<Vector3> SetDirection = new INPUT_POINT<Vector3>();
		public INPUT_POINT<float> SetSpeed = new INPUT_POINT<float>();
		public INPUT_POINT StartTranslate = new INPUT_POINT();
		public INPUT_POINT StopTranslate = new INPUT_POINT();
		#endregion

		#region Inspector

		public float DefaultSpeed;
		public Vector3 DefaultDirection;
		
		#endregion

		private Vector3 _currentDirection = Vector3.zero;
		private float _currentSpeed;
		private bool _inWork;
		#region Events

		public override void Constructor() {
			base.Constructor();
			SetDirection.Handler = SetDirectionHandler;
			SetSpeed.Handler = SetSpeedHandler;
			StartTranslate.Handler = StartTranslateHandler;
			StopTranslate.Handler = StopTranslateHandler;
			_currentSpeed = DefaultSpeed;
			_currentDirection = DefaultDirection;
		}

		void Update() {
			if (_inWork) {
				DoActionAfterValidation(() => {
					// Each step is direction × speed × frame time, and the direction is not
					// normalized. So (2, 0, 0) at speed 3 over a 0.5 s frame moves 3 units, twice
					// what (1, 0, 0) would.
					cacheComponent.Translate(_currentDirection * _currentSpeed * Time.deltaTime, SpaceType);
				}, () => {
					// Stops movement when DoActionAfterValidation takes this second callback.
					_inWork = false;
				});
			}
		}
		
		private void SetDirectionHandler(Vector3 value) {
			_currentDirection = value;
		}
		
		private void SetSpeedHandler(float value) {
			_currentSpeed = value;
		}
		
		private void StartTranslateHandler() {
			_inWork = true;
		}

		private void StopTranslateHandler() {
			_inWork = false;
		}
		#endregion
	}
}
