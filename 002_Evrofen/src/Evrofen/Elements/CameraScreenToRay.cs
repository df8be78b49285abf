/*
 * Turns a screen position received on ScreenPosition into a world ray from the targeted Camera and
 * sends the ray to WorldRay, all inside DoActionAfterValidation.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraScreenToRay",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Convert a screen position to a ray",
		Color = "#00FF86FF"
	)]
	public class CameraScreenToRay : VSObjectAbstract<Camera> {

		#region Field
		[ViewInDiagram, Tooltip("if value < 0f, then use near clip plane from camera")]
		public float Plane = -1f;
		#endregion
        
		#region INPUT POINT
		public INPUT_POINT<Vector3> ScreenPosition = new INPUT_POINT<Vector3>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<Ray> WorldRay = new OUTPUT_POINT<Ray>();
		#endregion

		#region Events

		public override void Constructor() {
			ScreenPosition.Handler = ScreenPositionHandler;
		}

		private void ScreenPositionHandler(Vector3 value) {
			DoActionAfterValidation(() => {
				// A negative Plane, including the default -1, falls back to the camera's near clip
				// plane. The chosen value replaces the input's z, so any z sent in is discarded.
				var plane = Plane < 0f ? unityObject.nearClipPlane : Plane; 
				WorldRay.Execute(unityObject.ScreenPointToRay(new Vector3(value.x, value.y, plane)));				
			});
		}
		#endregion
	}
}
