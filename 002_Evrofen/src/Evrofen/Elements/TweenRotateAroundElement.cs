/*
 * Spins the cached Transform around a point and axis every frame while running. The center, axis
 * and speed start from the Default values copied in Constructor, and input points can replace them
 * at any time. StartRotate and StopRotate toggle _inWork, which Update checks each frame.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenRotateAround",
		Path = "Tweens/Rotation",
		Tooltip = "Rotate a gameobject around a point",
		Color = "#C27EFFFF"
	)]
	public class TweenRotateAroundElement : GameObjectComponentAbstract<Transform> {
		#region Field
		public Vector3 DefaultCenterPoint;
		public Vector3 DefaultAxis;
		public float DefaultSpeed;
        
		#endregion

		private Vector3 _centerPoint;
		private Vector3 _axis;
		private float _speed;
		private bool _inWork;
		#region INPUT POINT
		public INPUT_POINT<Vector3> SetCenterPoint = new INPUT_POINT<Vector3>();
		public INPUT_POINT<Vector3> SetAxis = new INPUT_POINT<Vector3>();
		public INPUT_POINT<float> SetSpeed = new INPUT_POINT<float>();
		public INPUT_POINT StartRotate = new INPUT_POINT();
		public INPUT_POINT StopRotate = new INPUT_POINT();
		#endregion
        
		#region Events

		public override void Constructor() {
			SetCenterPoint.Handler = SetCenterPointHandler;
			SetAxis.Handler = SetAxisHandler;
			// SetSpeed is wired to SetAngleHandler, which stores the speed in degrees per second.
			SetSpeed.Handler = SetAngleHandler;
			StartRotate.Handler = StartRotateHandler;
			StopRotate.Handler = StopRotateHandler;
			_centerPoint = DefaultCenterPoint;
			_axis = DefaultAxis;
			_speed = DefaultSpeed;
		}

		void Update() {
			if (_inWork) {
				DoActionAfterValidation(() => {
					// The angle is scaled by frame time: speed 90 at a 0.02 s frame turns 1.8
					// degrees, or about 90 per second.
					cacheComponent.RotateAround(_centerPoint, _axis, _speed * Time.deltaTime);
				}, () => {
					// Runs when DoActionAfterValidation takes its second callback, which halts
					// rotation until StartRotate fires again.
					_inWork = false;
				});
			}
		}

		private void SetCenterPointHandler(Vector3 value) {
			_centerPoint = value;
		}

		private void SetAxisHandler(Vector3 value) {
			_axis = value;
		}
		
		private void SetAngleHandler(float value) {
			_speed = value;
		}
		
		private void StartRotateHandler() {
			_inWork = true;
		}

		private void StopRotateHandler() {
			_inWork = false;
		}
		#endregion
	}
}
