/*
 * Rotates the cached Transform about an axis every frame while running, in local or world space
 * according to SpaceType. Axis and speed start from the Default values and can be replaced through
 * inputs. StartRotate and StopRotate toggle the _inWork flag that Update checks.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenRotate",
		Path = "Tweens/Rotation",
		Tooltip = "Rotate a gameobject",
		Color = "#C27EFFFF"
	)]
	public class TweenRotateElement : GameObjectComponentAbstract<Transform> {
		#region Field

		[ViewInDiagram]
		public Space SpaceType;
		public Vector3 DefaultAxis;
		public float DefaultSpeed;
        
		#endregion

		private Vector3 _axis;
		private float _speed;
		private bool _inWork;
		
		#region INPUT POINT
		public INPUT_POINT<Vector3> SetAxis = new INPUT_POINT<Vector3>();
		public INPUT_POINT<float> SetSpeed = new INPUT_POINT<float>();
		public INPUT_POINT StartRotate = new INPUT_POINT();
		public INPUT_POINT StopRotate = new INPUT_POINT();
		#endregion
        
		#region Events

		public override void Constructor() {
			SetAxis.Handler = SetAxisHandler;
			SetSpeed.Handler = SetAngleHandler;
			StartRotate.Handler = StartRotateHandler;
			StopRotate.Handler = StopRotateHandler;
			_axis = DefaultAxis;
			_speed = DefaultSpeed;
		}

		void Update() {
			if (_inWork) {
				DoActionAfterValidation(() => {
					// Speed is in degrees per second: 45 at a 0.1 s frame turns 4.5 degrees.
					cacheComponent.Rotate(_axis, _speed * Time.deltaTime, SpaceType);	
				}, () => {
					// Clears the run flag when DoActionAfterValidation takes this second callback,
					// so rotation stays off until it is restarted.
					_inWork = false;
				});	
			}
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
