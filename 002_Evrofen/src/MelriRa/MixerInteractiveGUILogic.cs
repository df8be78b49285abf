/*
 * Ties the mixer's fill-foundation events to the interactive button. A FillFoundationMode event
 * sets whether the button can be pressed and calls Activate when the mode turns on. Pressing the
 * button turns off movement mode, raises DoFillFoundation, then calls Run, in that order.
 */
using DG.Tweening;
using static GameApp;
using static GameApp.MessageInterface.Context;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using DorvoRix;
using static DorvoRix.GlobalEvent;
using static GameApp.MessageInterface.Popup;
using Evrofen.VSMessageInterface.Common.Application;
using Zenject;

namespace MelriRa
{
    [ElementDefinition(Name = "Mixer Interactive GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Mixer",
		Tooltip = "Mixer interactive GUI logic")]		
	public sealed class MixerInteractiveGUILogic : BaseInteractiveGUILogic
	{		
		[HandlerEvent]
		private void OnFillFoundationMode(MixerInteractiveLogic.MessageInterface.FillFoundationMode ev)
		{
			if (ev.State)
			{
				Activate.Call();
			}
			
			interactiveButton.interactable = ev.State;
		}

		protected override void InteractiveButtonSpecific()
		{
			MovementMode.Call(new MovementMode(false));
			
			MixerInteractiveLogic.MessageInterface.DoFillFoundation.Call();
			
			Run.Call();
		}
	}
}
