/*
 * Supplies the Vector2 interpolation for the base from-to vector tween, choosing the curve from
 * MotionParameter.Motion.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenVector2FromTo",
		Path = "Tweens/Vector",
		Tooltip = "Tween Vector2 value between two values",
		Color = "#C27EFFFF"
	)]
	public class TweenVector2FromTo : TweenVectorFromToAbstract<Vector2> {

		#region Events

		protected override Vector2 Tween(Vector2 from, Vector2 to, float t) {
			switch (MotionParameter.Motion) {
				// Linear moves straight between the points. The sine and cosine cases pass the
				// inherited amplitude and peaks to TweenHelper, and any other motion type returns
				// Vector2.zero.
				case TweenMotionType.Linear: return Vector2.Lerp(from, to, t);
				case TweenMotionType.Sinusoidal: return TweenHelper.Sinusoidal(from, to, amplitude, peaks, t);
				case TweenMotionType.Cosinusoidal: return TweenHelper.Cosinusoidal(from, to, amplitude, peaks, t);
				default: return Vector2.zero;
			}
		}
		#endregion
	}
}
