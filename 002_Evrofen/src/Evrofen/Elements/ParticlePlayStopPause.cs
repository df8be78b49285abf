/*
 * Plays, stops or pauses the target ParticleSystem, optionally with its child systems, and fires
 * Complete after each command once validation passes. Stop uses StopBehavior, which by default
 * clears existing particles as well as halting emission.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using DorvoRix;

	[ElementDefinition(Name = "ParticlePlayStopPause", Path = "Unity Subsystem/Particle System", Tooltip = "Play, stop or pause a particle system", Color = "#00FF86FF")]
	public class ParticlePlayStopPause : VSObjectAbstract<ParticleSystem>
	{
		public INPUT_POINT Play = new INPUT_POINT();
		public INPUT_POINT Stop = new INPUT_POINT();
		public INPUT_POINT Pause = new INPUT_POINT();

		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		public bool WithChildren = true;
		public ParticleSystemStopBehavior StopBehavior = ParticleSystemStopBehavior.StopEmittingAndClear;

		public override void Constructor()
		{
			Play.Handler = PlayHandler;
			Stop.Handler = StopHandler;
			Pause.Handler = PauseHandler;
		}

		private void PlayHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.Play(WithChildren);
				// Complete fires as soon as the call returns, not when the particles finish. The
				// same holds for Stop and Pause.
				Complete.Execute();
			});
		}

		private void StopHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.Stop(WithChildren, StopBehavior);
				Complete.Execute();
			});
		}

		private void PauseHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.Pause(WithChildren);
				Complete.Execute();
			});
		}
	}
}
