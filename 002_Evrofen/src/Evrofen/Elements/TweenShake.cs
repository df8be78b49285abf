/*
 * On Shake, records the current position and Euler angles, then each Update offsets them by random
 * amounts within per-axis intensities that shrink linearly to zero over AttenuationTime seconds of
 * scaled time. When both intensities reach zero the original pose is restored exactly and shaking
 * stops; a failed validation also stops it.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "TweenShake",
		Path = "Tweens/Complex",
		Tooltip = "Shake a gameobject",
		Color = "#C27EFFFF"
	)]
	public class TweenShake : GameObjectComponentAbstract<Transform>{
		public INPUT_POINT Shake = new INPUT_POINT();

		public Vector3 IntensityPosition = Vector3.zero;
		public Vector3 IntensityRotation = Vector3.zero;
		public float AttenuationTime;

		private bool _inWork;
		private Vector3 _originalPosition;
		private Vector3 _originalRotation;
		private Vector3 _currentIntensityPosition = Vector3.zero;
		private Vector3 _currentIntensityRotation = Vector3.zero;
		private Vector3 _attenuationPosition = Vector3.zero;
		private Vector3 _attenuationRotation = Vector3.zero;

		public override void Constructor(){
			base.Constructor();
			Shake.Handler =() => {ShakeHandler();};
		}

		private void Update(){
			if (_inWork){
				DoActionAfterValidation(()=>{
					Vector3 position = cacheComponent.position;
					Vector3 rotation = cacheComponent.eulerAngles;

					position.x = _originalPosition.x + Random.Range(-_currentIntensityPosition.x, _currentIntensityPosition.x);
					position.y = _originalPosition.y + Random.Range(-_currentIntensityPosition.y, _currentIntensityPosition.y);
					position.z = _originalPosition.z + Random.Range(-_currentIntensityPosition.z, _currentIntensityPosition.z);
					// Clamping at zero keeps the intensity from going negative, so the random
					// range never inverts and the zero test below is reachable.
					_currentIntensityPosition.x =  Mathf.Clamp(_currentIntensityPosition.x - _attenuationPosition.x * Time.deltaTime, 0, float.PositiveInfinity);
					_currentIntensityPosition.y = Mathf.Clamp(_currentIntensityPosition.y - _attenuationPosition.y * Time.deltaTime, 0, float.PositiveInfinity);
					_currentIntensityPosition.z = Mathf.Clamp(_currentIntensityPosition.z - _attenuationPosition.z * Time.deltaTime, 0, float.PositiveInfinity);

					rotation.x = _originalRotation.x + Random.Range(-_currentIntensityRotation.x, _currentIntensityRotation.x);
					rotation.y = _originalRotation.y + Random.Range(-_currentIntensityRotation.y, _currentIntensityRotation.y);
					rotation.z = _originalRotation.z + Random.Range(-_currentIntensityRotation.z, _currentIntensityRotation.z);
					_currentIntensityRotation.x =  Mathf.Clamp(_currentIntensityRotation.x - _attenuationRotation.x * Time.deltaTime, 0, float.PositiveInfinity);
					_currentIntensityRotation.y = Mathf.Clamp(_currentIntensityRotation.y - _attenuationRotation.y * Time.deltaTime, 0, float.PositiveInfinity);
					_currentIntensityRotation.z = Mathf.Clamp(_currentIntensityRotation.z - _attenuationRotation.z * Time.deltaTime, 0, float.PositiveInfinity);

					// The pose for this frame was drawn before the decrease, but once both
					// intensities hit zero it is discarded for the stored original pose.
					if(_currentIntensityPosition == Vector3.zero && _currentIntensityRotation == Vector3.zero){
						_inWork = false;
						cacheComponent.position = _originalPosition;
						cacheComponent.eulerAngles = _originalRotation;
					}
					else{
						cacheComponent.position = position;
						cacheComponent.eulerAngles  = rotation;
					}
				}, ()=>{
					_inWork = false;
				});
			}
		}

		private void ShakeHandler(){
			_inWork = true;
			_currentIntensityPosition = IntensityPosition;
			_currentIntensityRotation = IntensityRotation;
			_originalPosition = cacheComponent.position;
			_originalRotation = cacheComponent.eulerAngles;
			// Example: AttenuationTime 2 and IntensityPosition (1,0,0) give rate 0.5, so X
			// intensity falls by 0.5 per second and ends after 2 s. AttenuationTime 0 gives an
			// infinite rate.
			float rate = 1/AttenuationTime;
			// An infinite rate uses Vector3.one*infinity rather than multiplying, since a zero
			// intensity component times infinity would give NaN; the shake then ends on its first
			// frame.
			_attenuationPosition = float.IsInfinity(rate) ? Vector3.one*float.PositiveInfinity : IntensityPosition*rate;
			_attenuationRotation = float.IsInfinity(rate) ? Vector3.one*float.PositiveInfinity : IntensityRotation*rate;
		}
	}
}
