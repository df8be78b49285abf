/*
 * Fast-forwards the target ParticleSystem by the float received on Simulate, in seconds, then
 * fires Complete. WithChildren, Restart and FixedTimeStep are passed through unchanged, so Restart
 * set to true simulates from the beginning instead of from the current state.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using DorvoRix;

	[ElementDefinition(Name = "ParticleSimulate", Path = "Unity Subsystem/Particle System", Tooltip = "Simulate particle system over a given time value", Color = "#00FF86FF")]
	public class ParticleSimulate : VSObjectAbstract<ParticleSystem>
	{
		public INPUT_POINT<float> Simulate = new INPUT_POINT<float>();

		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		public bool WithChildren = true;
		public bool Restart = false;
		public bool FixedTimeStep = false;

		public override void Constructor()
		{
			Simulate.Handler = SimulateHandler;
		}

		private void SimulateHandler(float value)
		{
			DoActionAfterValidation(() =>
			{
				unityObject.Simulate(value, WithChildren, Restart, FixedTimeStep);
				Complete.Execute();
			});
		}
	}
}
