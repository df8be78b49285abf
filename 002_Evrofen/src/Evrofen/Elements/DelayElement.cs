/*
 * Fires Complete once a delay in unscaled real time has passed, using either the configured Delay
 * or a value pushed into StartExternalTime; Break cancels a pending delay and Dispose does the
 * same.
 */
using System;
using System.Collections;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "Delay",
		Path = "Timers",
		Tooltip = "Call Complete event after the delay time (real time is used)",
		Color = "#FF00FFFF"
	)]
	public class DelayElement: Element, IDisposable{
		public INPUT_POINT Start = new INPUT_POINT();
		public INPUT_POINT<float> StartExternalTime = new INPUT_POINT<float>();
		public INPUT_POINT Break = new INPUT_POINT();

		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		[ViewInDiagram] public float Delay;
		private IEnumerator _delayEnumerator;

		public override void Constructor(){
			Start.Handler = ()=>{StartHandler();};
			Break.Handler =()=>{BreakHandler();};
			StartExternalTime.Handler = (time)=>{StartExternalTimeHandler(time);};
		}

		private void StartHandler(){
			StartExternalTimeHandler(Delay);
		}

		private void StartExternalTimeHandler(float time){
			// Only one delay runs at a time: a start while one is pending is ignored rather than
			// restarting it.
			if(_delayEnumerator != null){
				return;
			}

			// Zero or negative time completes synchronously without starting a coroutine.
			if(time > 0){
				CoroutineHost.StartCoroutine(_delayEnumerator = DelayEnumerator(time));
			}
			else{
				Complete.Execute();
			}
		}

		private IEnumerator DelayEnumerator( float time){
			yield return new WaitForSecondsRealtime(time);
			// Cleared before Complete so a handler on Complete can start the next delay without
			// being rejected by the pending check.
			_delayEnumerator = null;
			Complete.Execute();
		}

		private void BreakHandler(){
			BreakDelay();
		}

		private void BreakDelay(){
			if(_delayEnumerator != null){
				CoroutineHost.StopCoroutine(_delayEnumerator);
				_delayEnumerator = null;
			}
		}

		public virtual void Dispose(){
			BreakDelay();
		}
	}
}
