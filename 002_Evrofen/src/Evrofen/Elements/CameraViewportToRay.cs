/*
 * Turns a viewport position into a world ray from the targeted Camera and sends it to WorldRay.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraViewportToRay",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Convert a viewport position to a ray",
		Color = "#00FF86FF"
	)]
	public class CameraViewportToRay : VSObjectAbstract<Camera> {
        
		#region INPUT POINT
		public INPUT_POINT<Vector3> ViewportPosition = new INPUT_POINT<Vector3>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<Ray> WorldRay = new OUTPUT_POINT<Ray>();
		#endregion

		[ViewInDiagram, Tooltip("if value < 0f, then use near clip plane from camera")]
		public float Plane = -1f;
		
		#region Events

		public override void Constructor() {
			ViewportPosition.Handler = ViewportPositionHandler;
		}

		private void ViewportPositionHandler(Vector3 value) {
			DoActionAfterValidation(() => {
				// Viewport x and y run from 0 at bottom-left to 1 at top-right, so (0.5, 0.5) aims
				// through the view centre. The input z is replaced by Plane, or by nearClipPlane
				// when Plane is negative.
				var plane = Plane < 0f ? unityObject.nearClipPlane : Plane;               
				WorldRay.Execute(unityObject.ViewportPointToRay(new Vector3(value.x, value.y, plane)));
            });
		}
		#endregion
	}
}
