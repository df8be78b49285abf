/*
 * Reads and writes a GameObject's own active flag for the base get/set element.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "GameObjectActive",
		Path = "Unity Subsystem/GameObject",
		Tooltip = "Set or get the active state of GameObject",
		Color = "#00FF86FF"
	)]
	public class GameObjectActive : VSObjectSetGetAbstract<GameObject, bool> {
		

		#region Events

		protected override bool VSObjectGetValue() {
			// activeSelf reports this object's own flag, even when an inactive parent keeps it
			// hidden.
			return unityObject.activeSelf;
		}

		protected override void VSObjectSetValue(bool value) {
			unityObject.SetActive(value);
		}
		#endregion
	}
}
