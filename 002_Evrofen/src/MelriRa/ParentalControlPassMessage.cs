/*
 * On Send, raises a ParentalControl.Pass event that carries a callback. Whoever handles the event
 * answers with a bool: true fires Success and false fires Failure. Neither output fires until that
 * callback is invoked.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Parental Control Pass Message", Path = "_MelriRa/Common/GameApp Messages", Tooltip = "send parental control pass request message")]
	public class ParentalControlPassMessage: Element
	{
		public INPUT_POINT Send = new INPUT_POINT();
		public OUTPUT_POINT Success = new OUTPUT_POINT();
		public OUTPUT_POINT Failure = new OUTPUT_POINT();

		public ParentalControlPassMessage()
		{
		}

		public override void Constructor()
		{
			Send.Handler = () =>
			{
				GlobalEvent.BaseEvent<ParentalControl.Pass>.Call(new ParentalControl.Pass((result) =>
					{
						if (result)
						{
							Success.Execute();
						}
						else
						{
							Failure.Execute();
						}
					}));
			};
		}
	}
}
