/*
 * Converts a screen position received on ScreenPosition into a world position for the targeted
 * Camera and sends it to WorldPosition.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraScreenToWorld",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Convert a screen position to world position",
		Color = "#00FF86FF"
	)]
	public class CameraScreenToWorld : VSObjectAbstract<Camera> {

		#region Field
		[ViewInDiagram, Tooltip("if value < 0f, then use near clip plane from camera")]
		public float Plane = -1f;
		#endregion
        
		#region INPUT POINT
		public INPUT_POINT<Vector3> ScreenPosition = new INPUT_POINT<Vector3>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<Vector3> WorldPosition = new OUTPUT_POINT<Vector3>();
		#endregion

		#region Events

		public override void Constructor() {
			ScreenPosition.Handler = ScreenPositionHandler;
		}

		private void ScreenPositionHandler(Vector3 value) {
			DoActionAfterValidation(() => {
				// The z given to ScreenToWorldPoint is a distance in world units in front of the
				// camera. Plane 5 gives a point 5 units out, while the default -1 uses
				// nearClipPlane; the input's own z is ignored.
				var plane = Plane < 0f ? unityObject.nearClipPlane : Plane; 
				WorldPosition.Execute(unityObject.ScreenToWorldPoint(new Vector3(value.x, value.y, plane)));				
			});
		}
		#endregion
	}
}
