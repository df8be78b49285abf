/*
 * Reads or writes a bool parameter of the target Animator by Parameter.Name. The set/get flow
 * comes from VSObjectSetGetAbstract, and these overrides only forward to GetBool and SetBool.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "MecanimSetGetBool", Path = "Unity Subsystem/Mecanim", Tooltip = "Set or get a boolean value of Mecanim animator parameter", Color = "#00FF86FF")]
	public class MecanimSetGetBool : VSObjectSetGetAbstract<Animator, bool>
	{
		[ViewInDiagram]
		public MecanimParameterDefinition Parameter = new MecanimParameterDefinition(AnimatorControllerParameterType.Bool);

		protected override bool VSObjectGetValue()
		{
			return unityObject.GetBool(Parameter.Name);
		}

		protected override void VSObjectSetValue(bool value)
		{
			unityObject.SetBool(Parameter.Name, value);
		}
	}
}
