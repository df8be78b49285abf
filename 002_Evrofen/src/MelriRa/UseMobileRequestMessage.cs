/*
 * On Send, raises a UseMobileRequest message that holds a callback. An answer of true from the
 * handler fires Accept and false fires Denied, and nothing fires until that callback runs.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Use Mobile Request Message", Path = "_MelriRa/Common/GameApp Messages", Tooltip = "send request for use mobile")]
	public class UseMobileRequestMessage: Element
	{
		public INPUT_POINT Send = new INPUT_POINT();
		public OUTPUT_POINT Accept = new OUTPUT_POINT();
		public OUTPUT_POINT Denied = new OUTPUT_POINT();

		public UseMobileRequestMessage()
		{
		}

		public override void Constructor()
		{
			Send.Handler = () =>
			{
				GlobalEvent.BaseEvent<GameApp.MessageInterface.UseMobileRequest>.Call(new GameApp.MessageInterface.UseMobileRequest((result) =>
					{
						if (result)
						{
							Accept.Execute();
						}
						else
						{
							Denied.Execute();
						}
					}));
			};
		}
	}
}
