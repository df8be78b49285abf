/*
 * Converts a viewport position into a world position for the targeted Camera and sends it to
 * WorldPosition.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraViewportToWorld",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Convert a viewport position to world position",
		Color = "#00FF86FF"
	)]
	public class CameraViewportToWorld : VSObjectAbstract<Camera> {
        
		#region INPUT POINT
		public INPUT_POINT<Vector3> ViewportPosition = new INPUT_POINT<Vector3>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<Vector3> WorldPosition = new OUTPUT_POINT<Vector3>();
		#endregion

		[ViewInDiagram, Tooltip("if value < 0f, then use near clip plane from camera")]
		public float Plane = -1f;

		#region Events

		public override void Constructor() {
			ViewportPosition.Handler = ViewportPositionHandler;
		}

		private void ViewportPositionHandler(Vector3 value) {
			DoActionAfterValidation(() => {
				// The input z is replaced by Plane, a world-unit distance from the camera, or by
				// nearClipPlane when Plane is negative. Viewport (0.5, 0.5) with Plane 10 yields
				// the point 10 units ahead through the view centre.
				var plane = Plane < 0f ? unityObject.nearClipPlane : Plane;               
				WorldPosition.Execute(unityObject.ViewportToWorldPoint(new Vector3(value.x, value.y, plane)));
            });
		}
		#endregion
	}
}
