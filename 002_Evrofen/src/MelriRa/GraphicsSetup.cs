/*
 * On Start, applies the frame rate target, keeps the screen from dimming and limits input to a
 * single touch.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using Input = UnityEngine.Input;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Graphics Setup", Path = "_MelriRa/Common", Tooltip = "setup graphics")]
	public class GraphicsSetup: Element
	{
		[ViewInDiagram]
		public int TargetFrameRate = 60;

		public GraphicsSetup()
		{
		}

		private void Start()
		{
			Application.targetFrameRate = TargetFrameRate;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Input.multiTouchEnabled = false;
		}
	}
}
