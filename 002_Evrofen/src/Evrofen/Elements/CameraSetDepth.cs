/*
 * Feeds Depth to the base setter element and writes the int it hands back into the camera's depth;
 * cameras with higher depth draw later.
 */
using DorvoRix;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "CameraSetDepth",
		Path = "Unity Subsystem/Camera",
		Tooltip = "Set the depth for a camera",
		Color = "#00FF86FF"
	)]
	public class CameraSetDepth : VSObjectSetAbstract<UnityEngine.Camera, int> {
		
		#region Field

		public int Depth;

		#endregion

		protected override int GetInternalValue() {
			return Depth;
		}

		protected override void SetValueToParam(int value) {
			unityObject.depth = value;	
		}
	}
}
