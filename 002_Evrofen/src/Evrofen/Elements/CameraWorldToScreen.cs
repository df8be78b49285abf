/*
 * Projects a world position received on WorldPosition through the targeted Camera and sends the
 * resulting screen position to ScreenPosition.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraWorldToScreen",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Convert a world position to screen position",
		Color = "#00FF86FF"
	)]
	public class CameraWorldToScreen : VSObjectAbstract<Camera> {
        
		#region INPUT POINT		
		public INPUT_POINT<Vector3> WorldPosition = new INPUT_POINT<Vector3>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<Vector3> ScreenPosition = new OUTPUT_POINT<Vector3>();
		#endregion

		#region Events

		public override void Constructor() {
			WorldPosition.Handler = WorldPositionHandler;
		}

		private void WorldPositionHandler(Vector3 value) {
			DoActionAfterValidation(() => {
				// The result's x and y are in pixels, and its z is the point's distance in world
				// units from the camera.
				ScreenPosition.Execute(unityObject.WorldToScreenPoint(value));
			});
		}
		#endregion
	}
}
