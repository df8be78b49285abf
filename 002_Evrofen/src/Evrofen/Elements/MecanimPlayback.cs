/*
 * Drives playback of an Animator's recorded buffer. Start and Stop switch playback on and off.
 * While the animator is in playback mode, each Update advances playbackTime by StepTime.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using DorvoRix;

	[ElementDefinition(Name = "MecanimPlayback", Path = "Unity Subsystem/Mecanim", Tooltip = "Playback the recorded animation", Color = "#00FF86FF")]
	public class MecanimPlayback : VSObjectAbstract<Animator>
	{
		public INPUT_POINT Start = new INPUT_POINT();
		public INPUT_POINT Stop = new INPUT_POINT();
		[ViewInDiagram]
		public float StepTime = 0;

		public override void Constructor()
		{
			Start.Handler = StartHandler;
			Stop.Handler = StopHandler;
		}

		private void StartHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.StartPlayback();
			});
		}

		private void StopHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.StopPlayback();
			});
		}

		private void Update()
		{
			DoActionAfterValidation(() =>
			{
				if (unityObject.recorderMode == AnimatorRecorderMode.Playback)
				{
					// Example: with range 0 to 2, time 1.9 and StepTime 0.5, the result is 2.4
					// clamped to 2. The default StepTime of 0 holds the current frame.
					unityObject.playbackTime = Mathf.Clamp(unityObject.playbackTime + StepTime, unityObject.recorderStartTime, unityObject.recorderStopTime);
				}
			});
		}
	}
}
