/*
 * Sets or resets the animator trigger named by Parameter.Name, each only after validation passes.
 * Set raises the trigger for the controller's transitions. Reset clears a trigger that is still
 * set, so a pending transition no longer fires from it.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using DorvoRix;

	[ElementDefinition(Name = "MecanimTrigger", Path = "Unity Subsystem/Mecanim", Tooltip = "Set or reset a trigger of Mecanim animator parameter", Color = "#00FF86FF")]
	public class MecanimTrigger : VSObjectAbstract<Animator>
	{
		public INPUT_POINT Set = new INPUT_POINT();
		public INPUT_POINT Reset = new INPUT_POINT();

		[ViewInDiagram]
		public MecanimParameterDefinition Parameter = new MecanimParameterDefinition(AnimatorControllerParameterType.Trigger);

		public override void Constructor()
		{
			Set.Handler = SetHandler;
			Reset.Handler = ResetHandler;
		}

		private void SetHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.SetTrigger(Parameter.Name);
			});
		}

		private void ResetHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.ResetTrigger(Parameter.Name);
			});
		}
	}
}
