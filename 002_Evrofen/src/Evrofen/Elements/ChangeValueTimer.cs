/*
 * Drives Value from From to To over Time seconds of scaled frame time, emitting one value per
 * frame, then fires Complete unless the break flag was raised.
 */
using System.Collections;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "ChangeValueTimer",
		Path = "Timers",
		Tooltip = "Change a value in specified limits by time",
		Color = "#FF00FFFF"
	)]
	public class ChangeValueTimer : TimerAbstract{
		[ViewInDiagram] public float From;
		[ViewInDiagram] public float To;
		[ViewInDiagram] public float Time;

		public OUTPUT_POINT<float> Value = new OUTPUT_POINT<float>();

		protected override IEnumerator TimerEnumerator(){
			float currentTime = 0;

			do{
				if(breakTimer){
					yield break;
				}
				currentTime += UnityEngine.Time.deltaTime;
				// Clamping makes the final frame land exactly on Time, so the last output is To
				// and the loop condition below ends.
				if(currentTime > Time){
					currentTime = Time;
				}
				// Example: From 0, To 10, Time 2, with 0.5 s elapsed gives 0.25 and an output of
				// 2.5. Time 0 outputs To at once.
				float value = Time > 0 ? Mathf.Lerp(From, To, currentTime/Time) : To;
				Value.Execute(value);

				if(currentTime < Time){
					yield return null;
				}
			}while(currentTime != Time && !breakTimer);

			if(!breakTimer){
				ResetEnumerators();
				Complete.Execute();
			}
		}
	}
}
