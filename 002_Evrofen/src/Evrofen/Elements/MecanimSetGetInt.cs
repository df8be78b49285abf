/*
 * Reads or writes an int parameter of the target Animator by Parameter.Name. The set/get flow
 * comes from VSObjectSetGetAbstract, and these overrides only forward to GetInteger and
 * SetInteger.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "MecanimSetGetInt", Path = "Unity Subsystem/Mecanim", Tooltip = "Set or get an int value of Mecanim animator parameter", Color = "#00FF86FF")]
	public class MecanimSetGetInt : VSObjectSetGetAbstract<Animator, int>
	{
		[ViewInDiagram]
		public MecanimParameterDefinition Parameter = new MecanimParameterDefinition(AnimatorControllerParameterType.Int);

		protected override int VSObjectGetValue()
		{
			return unityObject.GetInteger(Parameter.Name);
		}

		protected override void VSObjectSetValue(int value)
		{
			unityObject.SetInteger(Parameter.Name, value);
		}
	}
}
