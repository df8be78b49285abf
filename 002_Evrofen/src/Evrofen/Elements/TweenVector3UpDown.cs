/*
 * Supplies a straight Vector3 lerp for the base up-down tween. t is clamped to 0..1, so t 0.5 from
 * (0,0,0) to (2,4,6) gives (1,2,3).
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenVector3UpDown",
		Path = "Tweens/Vector",
		Tooltip = "Tween Vector3 value between two values with a peak",
		Color = "#C27EFFFF"
	)]
	public class TweenVector3UpDown : TweenUpDownAbstract<Vector3> {

		#region Events

		protected override Vector3 Tween(Vector3 from, Vector3 to, float t) {
			return Vector3.Lerp(from, to, t);
		}
		#endregion
	}
}
