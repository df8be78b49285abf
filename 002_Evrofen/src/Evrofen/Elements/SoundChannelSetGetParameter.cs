/*
 * Writes or reads one exposed float parameter of an AudioMixer: SetInternal uses the Value field,
 * SetExternal uses the incoming float, and Get emits the current value. Both paths run only after
 * the base class validation, and HideFlag controls which input and output points are exposed to
 * the diagram.
 */
using UnityEngine.Audio;
using DorvoRix;
using System.Collections.Generic;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "SoundChannelSetGetParameter",
		Path = "Sound",
		Tooltip = "Set or get the mixing group parameters of the selected sound channel"
	)]
	public class SoundChannelSetGetParameter: VSObjectAbstract<AudioMixer>, IInputPointParse, IOutputPointParse{
		public HideSetGetFlags HideFlag;
		public INPUT_POINT<float> SetExternal = new INPUT_POINT<float>();
		public INPUT_POINT SetInternal = new INPUT_POINT();
		public INPUT_POINT Get = new INPUT_POINT();

		public OUTPUT_POINT CompleteSet = new OUTPUT_POINT();
		public OUTPUT_POINT<float> ReturnValue = new OUTPUT_POINT<float>();

		[ViewInDiagram] public string Parameter;
		[ViewInDiagram] public float Value;

		public override void Constructor(){
			SetExternal.Handler = (value)=>{SetValue(value);};
			SetInternal.Handler = ()=>{SetValue(Value);};
			Get.Handler = ()=>{GetHandler();};
		}

		private void SetExternalHandler(float value){
			SetValue(value);
		}
		private void SetInternalHandler(){
			SetValue(Value);
		}

		private void SetValue(float value){
			DoActionAfterValidation(()=>{
				// AudioMixer.SetFloat returns false when no exposed parameter has that name, in
				// which case CompleteSet is not fired.
				if(unityObject.SetFloat(Parameter, value)){
					CompleteSet.Execute();
				}
			});
		}
		private void GetHandler(){
			DoActionAfterValidation(()=>{
				float parameter = 0;
				// Likewise ReturnValue fires only when the parameter exists; otherwise nothing is
				// emitted.
				if(unityObject.GetFloat(Parameter, out parameter)){
					ReturnValue.Execute(parameter);
				}
			});
		}
		
		public Dictionary<string, object> GetInputPoints(){
			Dictionary<string, object> points = new Dictionary<string, object>();
			// Dictionary keys match the field names; a flag value outside these three cases yields
			// an empty dictionary.
			switch(HideFlag){
				case HideSetGetFlags.HideSet:
					points.Add("Get",  Get);
					break;
				case HideSetGetFlags.HideGet:
					points.Add("SetExternal", SetExternal);
					points.Add("SetInternal", SetInternal);
					break;
				case HideSetGetFlags.None:
					points.Add("SetExternal", SetExternal);
					points.Add("SetInternal", SetInternal);
					points.Add("Get",  Get);
					break;
			}
			return points;
		}
		
		public Dictionary<string, object> GetOutputPoints(){
			Dictionary<string, object> points = new Dictionary<string, object>();
			// Outputs mirror the inputs: hiding Set drops CompleteSet, hiding Get drops
			// ReturnValue.
			switch(HideFlag){
				case HideSetGetFlags.HideSet:
					points.Add("ReturnValue", ReturnValue);
					break;
				case HideSetGetFlags.HideGet:
					points.Add("CompleteSet",  CompleteSet);
					break;
				case HideSetGetFlags.None:
					points.Add("ReturnValue", ReturnValue);
					points.Add("CompleteSet", CompleteSet);
					break;
			}
			return points;
		}
	}
}
