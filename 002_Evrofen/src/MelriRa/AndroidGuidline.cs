/*
 * Turns the Android back key into a HardwareBack global message instead of letting it quit the
 * app.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Android Guidline", Path = "_MelriRa/Common", Tooltip = "element for support android guidline")]
	public class AndroidGuidline: Element
	{
		public AndroidGuidline()
		{
		}

		public override void Constructor()
		{
			Input.backButtonLeavesApp = false;
		}

		private void Update()
		{
			// Unity reports the Android back key as Escape, and this check runs every frame.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				GlobalEvent.BaseEvent<GameApp.MessageInterface.HardwareBack>.Call();
			}
		}
	}
}
