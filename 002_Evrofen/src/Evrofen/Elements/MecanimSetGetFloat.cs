/*
 * Reads or writes a float parameter of the target Animator by Parameter.Name. The set/get flow
 * comes from VSObjectSetGetAbstract, and these overrides only forward to GetFloat and SetFloat.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "MecanimSetGetFloat", Path = "Unity Subsystem/Mecanim", Tooltip = "Set or get a float value of Mecanim animator parameter", Color = "#00FF86FF")]
	public class MecanimSetGetFloat : VSObjectSetGetAbstract<Animator, float>
	{
		[ViewInDiagram]
		public MecanimParameterDefinition Parameter = new MecanimParameterDefinition(AnimatorControllerParameterType.Float);

		protected override float VSObjectGetValue()
		{
			return unityObject.GetFloat(Parameter.Name);
		}

		protected override void VSObjectSetValue(float value)
		{
			unityObject.SetFloat(Parameter.Name, value);
		}
	}
}
