/*
 * Supplies Color.Lerp to the shared up-down tween base, so the peak curve blends all RGBA channels
 * linearly.
 */
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "TweenColorUpDown",
		Path = "Tweens/Color",
		Tooltip = "Tween a color value within specified limits with a peak",
		Color = "#C27EFFFF"
	)]
	public class TweenColorUpDown : TweenUpDownAbstract<Color>{
		protected override Color Tween(Color from, Color to, float t){
			return Color.Lerp(from, to, t);
		}
	}
}
