/*
 * Attaches named frame events to one clip of the target Animator's controller and fires the
 * matching output point when playback reaches each frame. Start runs only after validation passes.
 * It ensures the game object has an AnimationEventHelper, adds one clip event per frame
 * definition, and subscribes AnimationEventHandler unless SubscribeAtStart is false. Stop and
 * Resume unsubscribe and resubscribe that handler on the same helper.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using System.Collections.Generic;
	using DorvoRix;

	[ElementDefinition(Name = "AnimationEvent", Path = "Unity Subsystem/Mecanim", Tooltip = "Subscribe on an animation event", Color = "#00FF86FF")]
	public class AnimationEventElement : VSObjectAbstract<Animator>, IOutputPointParse
	{
		public INPUT_POINT Stop = new INPUT_POINT();
		public INPUT_POINT Resume = new INPUT_POINT();

		public override void Constructor()
		{
			Stop.Handler = StopHandler;
			Resume.Handler = ResumeHandler;
		}

		public AnimationEventDefinition Event;
		public bool SubscribeAtStart = true;

		private AnimationEventHelper _animationEventHelper;
		private Dictionary<string, object> _outputPoints = new Dictionary<string, object>();
		/// <summary>
		/// Unique per element instance and prefixed to every event's string parameter. Elements
		/// sharing one helper on the same object then ignore each other's events.
		/// </summary>
		private string _eventHandlerGuid = System.Guid.NewGuid().ToString();

		private void Start()
		{
			DoActionAfterValidation(() =>
			{
				_animationEventHelper = unityObject.gameObject.GetComponent<AnimationEventHelper>();
				if (_animationEventHelper == null)
				{
					_animationEventHelper = unityObject.gameObject.AddComponent<AnimationEventHelper>();
				}

				var clip = unityObject.runtimeAnimatorController.animationClips[Event.ClipIndex];
				foreach (var frame in Event.FrameEvents)
				{
					AnimationEvent animationEvent = new AnimationEvent();
					animationEvent.functionName = "AnimationEventHandler";
					animationEvent.stringParameter = _eventHandlerGuid + ";" + frame.Name;
					// Event time is in seconds. For example, frame 30 of a 60 fps clip gives 30 /
					// 60 = 0.5 s, and the float cast keeps the division from being an integer one.
					animationEvent.time = (float)frame.Frame / clip.frameRate;
					clip.AddEvent(animationEvent);
				}

				if (SubscribeAtStart)
					_animationEventHelper.RegisterEventHandler(AnimationEventHandler);
			});
		}

		private void StopHandler()
		{
			_animationEventHelper.UnregisterEventHandler(AnimationEventHandler);
		}

		private void ResumeHandler()
		{
			_animationEventHelper.RegisterEventHandler(AnimationEventHandler);
		}

		private void AnimationEventHandler(string param)
		{
			// The parameter has the form "guid;frameName", so index 0 is the owning instance and
			// index 1 is the frame name.
			var splittedParam = param.Split(';');

			var instanceId = splittedParam[0];
			if (instanceId == _eventHandlerGuid)
			{
				var frameName = splittedParam[1];

				// The lookup relies on GetOutputPoints having already filled the map with every
				// frame name.
				var outputPoint = (OUTPUT_POINT)_outputPoints[frameName];
				outputPoint.Execute();
			}
		}

		public Dictionary<string, object> GetOutputPoints()
		{
			// The map is filled only on the first call, and later calls return the same output
			// point objects. Two frames with the same name make Add throw.
			if (_outputPoints.Count == 0)
			{
				foreach (var frame in Event.FrameEvents)
				{
					_outputPoints.Add(frame.Name, new OUTPUT_POINT());
				}
			}
			return _outputPoints;
		}
	}
}
