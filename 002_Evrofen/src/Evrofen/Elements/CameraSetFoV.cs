/*
 * Feeds FieldOfView to the base setter element and writes the int it hands back into the camera's
 * vertical field of view.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraSetFoV",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Set the field of view for a camera",
		Color = "#00FF86FF"
	)]
	public class CameraSetFoV : VSObjectSetAbstract<UnityEngine.Camera, int> {
		
		#region Field

		/// <summary>
		/// Range only bounds the Inspector slider, and as an int the angle moves in whole degrees.
		/// </summary>
		[Range(1f, 179f)]
		public int FieldOfView;

		#endregion

		protected override int GetInternalValue() {
			return FieldOfView;
		}

		protected override void SetValueToParam(int value) {
			unityObject.fieldOfView = value;	
		}
	}
}
