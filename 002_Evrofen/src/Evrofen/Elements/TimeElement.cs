/*
 * Exposes UnityEngine.Time to the diagram: each Get input emits one current reading on its
 * matching output, and SetTimeScale writes the global time scale.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "Time",
		Path = "Timers",
		Tooltip = "UnityEngine.Time",
		Color = "#FF00FFFF"
	)]
	public class TimeElement: Element{
		public INPUT_POINT GetTime = new INPUT_POINT();
		public INPUT_POINT GetRealTime =  new INPUT_POINT();
		public INPUT_POINT GetDeltaTime =  new INPUT_POINT();
		public INPUT_POINT GetFixedDeltaTime =  new INPUT_POINT();
		public INPUT_POINT<float> SetTimeScale = new INPUT_POINT<float>();

		public OUTPUT_POINT<float> Time = new OUTPUT_POINT<float>();
		public OUTPUT_POINT<float> RealTime = new OUTPUT_POINT<float>();
		public OUTPUT_POINT<float> DeltaTime = new OUTPUT_POINT<float>();
		public OUTPUT_POINT<float> FixedDeltaTime = new OUTPUT_POINT<float>();

		public override void Constructor(){
			GetTime.Handler = ()=>{GetTimeHandler();};
			GetRealTime.Handler = ()=>{GetRealTimeHandler();};
			GetDeltaTime.Handler = ()=>{GetDeltaTimeHandler();};
			GetFixedDeltaTime.Handler = ()=>{GetFixedDeltaTimeHandler();};
			SetTimeScale.Handler =(value)=>{SetTimeScaleHandler(value);};
		}

		private void GetTimeHandler(){
			// Time.time is scaled game time, while realtimeSinceStartup below ignores timeScale.
			Time.Execute(UnityEngine.Time.time);
		}
		private void GetRealTimeHandler(){
			RealTime.Execute(UnityEngine.Time.realtimeSinceStartup);
		}
		private void GetDeltaTimeHandler(){			
			DeltaTime.Execute(UnityEngine.Time.deltaTime);
		}
		private void GetFixedDeltaTimeHandler(){
			// fixedDeltaTime is the physics step interval, not the last frame's duration.
			FixedDeltaTime.Execute(UnityEngine.Time.fixedDeltaTime);
		}
		private void SetTimeScaleHandler(float value){
			// The scale is global: 0 freezes Time.time and deltaTime for everything, which stalls
			// ChangeValueTimer but not the real-time Delay, LinearTimer or TickTimer elements.
			UnityEngine.Time.timeScale = value;
		}
	}
}
