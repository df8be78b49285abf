/*
 * Steers a NavMeshAgent through three inputs and reports back. SetDestination restarts the agent,
 * falls back to DefaultSpeed when its speed is zero, and sends through Success whether the path
 * request was accepted. SetState stops or resumes the agent, and SetSpeed overrides its speed.
 * Update streams the agent's velocity every frame while it is enabled and not stopped.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using UnityEngine.AI;
	using DorvoRix;

	[ElementDefinition(Name = "NavMeshAgentMoving", Path = "Unity Subsystem/Navigation", Tooltip = "Move agent to a given point", Color = "#00FF86FF")]
	public class NavMeshAgentMoving : VSObjectAbstract<NavMeshAgent>
	{
		public OUTPUT_POINT<bool> Success = new OUTPUT_POINT<bool>();
		public OUTPUT_POINT<Vector3> Velocity = new OUTPUT_POINT<Vector3>();

		public INPUT_POINT<float> SetSpeed = new INPUT_POINT<float>();
		public INPUT_POINT<Vector3> SetDestination = new INPUT_POINT<Vector3>();
		public INPUT_POINT<bool> SetState = new INPUT_POINT<bool>();

		public float DefaultSpeed = 1f;

		public override void Constructor()
		{
			SetDestination.Handler = SetDestinationHandler;
			SetState.Handler = SetStateHandler;
			SetSpeed.Handler = SetSpeedHandler;
		}

		private void SetDestinationHandler(Vector3 value)
		{
			DoActionAfterValidation(() =>
			{
				unityObject.isStopped = false;
				// Covers a speed of zero, for example after SetSpeed(0), so the new destination is
				// actually travelled. SetSpeed itself still accepts zero.
				if (unityObject.speed == 0)
					unityObject.speed = DefaultSpeed;
				var result = unityObject.SetDestination(value);
                Success.Execute(result);
			});
		}

		private void SetStateHandler(bool value)
		{
			DoActionAfterValidation(() =>
			{
				// true means running, so SetState(false) stops the agent.
				unityObject.isStopped = !value;
			});
		}

		private void SetSpeedHandler(float value)
		{
			DoActionAfterValidation(() =>
			{
				unityObject.speed = value;
			});
		}

		private void Update()
		{
			DoActionAfterValidation(() =>
			{
				if (unityObject.isActiveAndEnabled && !unityObject.isStopped)
				{
					Velocity.Execute(unityObject.velocity);
				}
			});
		}
	}
}
