/*
 * Projects a world position through the targeted Camera and sends the normalized viewport position
 * to ViewportPosition.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraWorldToViewport",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Convert a world position to viewport position",
		Color = "#00FF86FF"
	)]
	public class CameraWorldToViewport : VSObjectAbstract<Camera> {
        
		#region INPUT POINT		
		public INPUT_POINT<Vector3> WorldPosition = new INPUT_POINT<Vector3>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<Vector3> ViewportPosition = new OUTPUT_POINT<Vector3>();
		#endregion

		#region Events

		public override void Constructor() {
			WorldPosition.Handler = WorldPositionHandler;
		}

		private void WorldPositionHandler(Vector3 value) {
			DoActionAfterValidation(() => {
				// x and y fall within 0 to 1 when the point is inside the view and outside that
				// range when it is not; z is the distance in world units from the camera.
				ViewportPosition.Execute(unityObject.WorldToViewportPoint(value));
			});
		}
		#endregion
	}
}
