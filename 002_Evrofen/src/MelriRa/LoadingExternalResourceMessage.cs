/*
 * Turns LoadingExternalResource global events into three diagram outputs: Start, Progress with the
 * value, and Stop. It subscribes in Constructor and unsubscribes in Dispose.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Loading External Resource Message", Path = "_MelriRa/Common/External Resources", Tooltip = "receive loading external resource message")]
	public class LoadingExternalResourceMessage: Element
	{
		public OUTPUT_POINT Start = new OUTPUT_POINT();
		public OUTPUT_POINT<float> Progress = new OUTPUT_POINT<float>();
		public OUTPUT_POINT Stop = new OUTPUT_POINT();

		public LoadingExternalResourceMessage()
		{
		}

		public override void Constructor()
		{
			MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
		}
		
		public void Dispose()
		{
			MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
		}

		[GlobalEvent.HandlerEvent]
		private void OnLoadingExternalResource(ExternalResourceManager.LoadingExternalResource ev)
		{
			// IsStart is checked first. Progress is forwarded only while the load is not done and
			// the value is above 0, so an event with progress 0 fires nothing.
			if (ev.IsStart)
			{
				Start.Execute();
			}
			else if (!ev.IsDone && ev.Progress > 0.0f)
			{
				Progress.Execute(ev.Progress);
			}
			else if (ev.IsDone)
			{
				Stop.Execute();
			}
		}
	}
}
