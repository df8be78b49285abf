/*
 * Interpolates Euler rotations for the base up-down tween by blending them as quaternions and
 * converting the result back.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenQuaternionUpDown",
		Path = "Tweens/Quaternion",
		Tooltip = "Tween quaternion (convert from Euler vector3) within specified limits with a peak",
		Color = "#C27EFFFF"
	)]
	public class TweenQuaternionUpDown : TweenUpDownAbstract<Vector3> {

		#region Events

		protected override Vector3 Tween(Vector3 from, Vector3 to, float t) {
			var fromQuaternion = Quaternion.Euler(from);
			var toQuaternion = Quaternion.Euler(to);
			// Quaternion.Lerp clamps t to 0..1, and the returned angles lie in 0 to 360.
			return Quaternion.Lerp(fromQuaternion, toQuaternion, t).eulerAngles;
		}
		#endregion
	}
}
