/*
 * Supplies Color.Lerp as the interpolation for the shared from-to tween base, blending RGBA
 * channels linearly.
 */
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "TweenColorFromTo",
		Path = "Tweens/Color",
		Tooltip = "Tween color between two values",
		Color = "#C27EFFFF"
	)]
	public class TweenColorFromTo : TweenFromToAbstract<Color>{
		protected override Color Tween(Color from, Color to, float t){
			return Color.Lerp(from, to, t);
		}
	}
}
