/*
 * Emits Tick after every TickTime seconds of real time, TickCount times, and fires Complete right
 * after the final Tick.
 */
using System.Collections;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "TickTimer",
		Path = "Timers",
		Tooltip = "Call Tick event every TickTime seconds, TickCount times totally (real time is used)",
		Color = "#FF00FFFF"
	)]
	public class TickTimerElement: TimerAbstract{
		public OUTPUT_POINT Tick = new OUTPUT_POINT();

		[ViewInDiagram] public float TickTime;
		[ViewInDiagram] public int TickCount;

		protected override IEnumerator TimerEnumerator(){
			return TickTimer();
		}
		private IEnumerator TickTimer(){
			int currentTicks = 0;
			// With TickCount zero or below the coroutine waits one frame and ends with no Tick and
			// no Complete.
			if(TickCount > 0){
				do{
					yield return new WaitForSecondsRealtime(TickTime);
					Tick.Execute();
					currentTicks++;
					// Example: TickTime 0.5 and TickCount 3 tick at 0.5, 1.0 and 1.5 s.
					if(currentTicks == TickCount){
						ResetEnumerators();
						Complete.Execute();
					}
				}while(currentTicks != TickCount && !breakTimer);
			}
			else{
				yield return null;
			}
		}
	}
}
