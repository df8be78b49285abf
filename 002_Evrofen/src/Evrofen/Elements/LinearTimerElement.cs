/*
 * Emits Step after each whole TimeStep of real time that fits inside Time, then fires Complete
 * unless the break flag is set.
 */
using System.Collections;
using DorvoRix;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "LinearTimer",
		Path = "Timers",
		Tooltip = "Call Step event every TimeStep seconds during Time interval",
		Color = "#FF00FFFF"
	)]
	public class LinearTimerElement : TimerAbstract{
		[ViewInDiagram] public float Time;
		[ViewInDiagram] public int TimeStep;
		
		public OUTPUT_POINT Step = new OUTPUT_POINT();

		protected override IEnumerator TimerEnumerator(){
			return LinearTimer();
		}

		private IEnumerator LinearTimer(){
			float currentTime = 0;
			while (currentTime != Time && !breakTimer){
				if(breakTimer){
					yield break;
				}
				if(currentTime < Time){
					yield return new UnityEngine.WaitForSecondsRealtime(TimeStep);
				}
				// Example: Time 5 and TimeStep 2 give Steps at 2 and 4; the third wait overshoots
				// to 6, is clamped to 5 without a Step, and the loop ends.
				currentTime += TimeStep;
				if (currentTime > Time){
					currentTime = Time;
				}
				else{
					Step.Execute();
				}
			}
			if(!breakTimer){
				ResetEnumerators();
				Complete.Execute();
			}
		}
	}
}
