/*
 * Supplies a straight Vector2 lerp for the base up-down tween. Vector2.Lerp clamps t to 0..1, so t
 * 0.25 from (0,0) to (4,8) gives (1,2).
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenVector2UpDown",
		Path = "Tweens/Vector",
		Tooltip = "Tween Vector2 value between two values with a peak",
		Color = "#C27EFFFF"
	)]
	public class TweenVector2UpDown : TweenUpDownAbstract<Vector2> {

		#region Events

		protected override Vector2 Tween(Vector2 from, Vector2 to, float t) {
			return Vector2.Lerp(from, to, t);
		}
		#endregion
	}
}
