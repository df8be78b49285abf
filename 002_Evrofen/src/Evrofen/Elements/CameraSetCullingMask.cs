/*
 * On each Set signal, copies the configured LayerMask onto the targeted camera's culling mask and
 * then fires Complete.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraSetCullingMask",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Set the culling mask for a camera",
		Color = "#00FF86FF"
	)]
	public class CameraSetCullingMask : VSObjectAbstract<Camera> {

		#region Field
		
		public LayerMask CullingMask;
        
		#endregion

		#region INPUT POINT
		public INPUT_POINT Set = new INPUT_POINT();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT Complete = new OUTPUT_POINT();
		#endregion

		#region Events

		public override void Constructor() {
			Set.Handler = SetHandler;
		}
		
		private void SetHandler () {
			DoActionAfterValidation(() => {
				// LayerMask.value is an int bitmask with one bit per layer, so selecting layers 0
				// and 8 gives 1 | 256 = 257.
				unityObject.cullingMask = CullingMask.value;
                        
				Complete.Execute();
			});
		}
		#endregion
	}
}
