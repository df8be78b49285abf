/*
 * Supplies the Vector3 interpolation for the base from-to vector tween, chosen on each call from
 * MotionParameter.Motion.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenVector3FromTo",
		Path = "Tweens/Vector",
		Tooltip = "Tween Vector3 value between two values",
		Color = "#C27EFFFF"
	)]
	public class TweenVector3FromTo : TweenVectorFromToAbstract<Vector3> {

		#region Events

		protected override Vector3 Tween(Vector3 from, Vector3 to, float t) {
			switch (MotionParameter.Motion) {
				// Unlike the Vector2 version, the sine and cosine cases also pass the inherited
				// axisFluctuation to TweenHelper. Unlisted motion types return Vector3.zero.
				case TweenMotionType.Linear: return Vector3.Lerp(from, to, t);
				case TweenMotionType.Sinusoidal: return TweenHelper.Sinusoidal(from, to, axisFluctuation, amplitude, peaks, t);
				case TweenMotionType.Cosinusoidal: return TweenHelper.Cosinusoidal(from, to, axisFluctuation, amplitude, peaks, t);
				default: return Vector3.zero;
			}
		}
		#endregion
	}
}
