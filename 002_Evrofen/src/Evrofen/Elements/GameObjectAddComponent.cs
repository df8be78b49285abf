/*
 * Adds a component, whose type comes from ComponentName, to the GameObject received on GameObj. It
 * sends the new component, wrapped in a VSObject, to ObjComponent.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "GameObjectAddComponent",
		Path = "Unity Subsystem/GameObject",
		Tooltip = "Add Component from GameObject",
		Color = "#00FF86FF"
	)]
	public class GameObjectAddComponent : Element {
		#region Field

		[ViewInDiagram]
		public ComponentNameDefinition ComponentName;

		#endregion

		#region INPUT POINT
		public INPUT_POINT<VSObject> GameObj = new INPUT_POINT<VSObject>();
		#endregion

		#region OUTPUT POINT
		public OUTPUT_POINT<VSObject> ObjComponent = new OUTPUT_POINT<VSObject>();
		#endregion

		#region Events

		public override void Constructor() {
			GameObj.Handler = GameObjHandler;
		}

		private void GameObjHandler(VSObject value) {
			var gObj = value.Get<GameObject>();
			// If the input holds no GameObject, the type cannot be resolved, or AddComponent
			// yields null, nothing is sent and nothing is logged.
			if (gObj != null) {
				var type = ComponentName.GetComponentType();
				if (type != null) {
					var objComponent = gObj.AddComponent(type);
					if (objComponent != null) {
						ObjComponent.Execute(new VSObject(objComponent));
					}
				}
			}
		}
		#endregion
	}
}
