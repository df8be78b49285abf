/*
 * Each of the three inputs raises a LoadingExternalResource global event, built with no argument
 * for Start, the value for Progress and true for Stop.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Send Loading External Resource Message", Path = "_MelriRa/Common/External Resources", Tooltip = "send loading external resource message")]
	public class SendLoadingExternalResourceMessage: Element
	{
		public INPUT_POINT Start = new INPUT_POINT();
		public INPUT_POINT<float> Progress = new INPUT_POINT<float>();
		public INPUT_POINT Stop = new INPUT_POINT();

		public SendLoadingExternalResourceMessage()
		{
		}

		public override void Constructor()
		{
			// Listeners such as LoadingExternalResourceMessage read IsStart, Progress and IsDone
			// on the event to tell these three forms apart.
			Start.Handler = () => GlobalEvent.BaseEvent<ExternalResourceManager.LoadingExternalResource>.Call(new ExternalResourceManager.LoadingExternalResource());
			Progress.Handler = (float value) => GlobalEvent.BaseEvent<ExternalResourceManager.LoadingExternalResource>.Call(new ExternalResourceManager.LoadingExternalResource(value));
			Stop.Handler = () => GlobalEvent.BaseEvent<ExternalResourceManager.LoadingExternalResource>.Call(new ExternalResourceManager.LoadingExternalResource(true));
		}
	}
}
