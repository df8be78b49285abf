/*
 * Starts and stops recording on the target Animator, each only after validation passes. FrameCount
 * is passed unchanged to StartRecording as the frame limit, so no recording begins if validation
 * fails.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using DorvoRix;

	[ElementDefinition(Name = "MecanimRecord", Path = "Unity Subsystem/Mecanim", Tooltip = "Control the recording of animation", Color = "#00FF86FF")]
	public class MecanimRecord : VSObjectAbstract<Animator>
	{
		public INPUT_POINT Start = new INPUT_POINT();
		public INPUT_POINT Stop = new INPUT_POINT();
		[ViewInDiagram]
		[Tooltip("if value is 0, recording will continue until calls Stop")]
		public int FrameCount = 0;

		public override void Constructor()
		{
			Start.Handler = StartHandler;
			Stop.Handler = StopHandler;
		}

		private void StartHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.StartRecording(FrameCount);
			});
		}

		private void StopHandler()
		{
			DoActionAfterValidation(() =>
			{
				unityObject.StopRecording();
			});
		}
	}
}
