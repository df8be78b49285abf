/*
 * Shows a text alert when a ShowAlert global event arrives, and ignores the event while the window
 * is already visible. The event's opened and closed callbacks go into the base window's feedback
 * fields before the window opens. Both the OK and the close buttons end in one handler, which
 * fires the ButtonClick output and closes the window.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MelriRa.Utils;

using MessageInterface = GameApp.MessageInterface;

namespace MelriRa
{
	[ElementDefinition(Name = "Alert Message Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "alert message window")]
	public class AlertMessageWindow: AbstractWindowElement
	{
		#region Define widget container

		[Header("Widget Containers")]
		public VSObject InfoTextContainer;

		public VSObject CloseButtonContainer;
		public VSObject OkButtonContainer;

		#endregion

		#region Define output point

		public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();

		#endregion

		#region Event handler

		[GlobalEvent.HandlerEvent]
		private void OnShowAlert(MessageInterface.GUI.ShowAlert ev)
		{
			// An alert that arrives while another is shown is dropped, not queued, so its Opened
			// and Closed callbacks never run.
			if (isVisible)
			{
				return;
			}

			openedFeedback = ev.Opened;
			closedFeedback = ev.Closed;

			_infoText.text = ev.Information;

			OpenWindow();
		}

		#endregion

		#region Prepare widgets

		private Text _infoText;

		protected override void PrepareWidgets()
		{
			// Info text

			_infoText = InfoTextContainer.Get<GameObject>().GetComponentInChildren<Text>();

			// Buttons

			Utils.GUI.ButtonSubscribe(OkButtonContainer, OkButtonClick);
			// The close button is bound to the OK handler, so both buttons fire ButtonClick and
			// then close.
			Utils.GUI.ButtonSubscribe(CloseButtonContainer, OkButtonClick);
		}

		#endregion

		#region Button logic
        
		private void OkButtonClick()
		{
			ButtonClick.Execute();
			CloseWindow();
		}

		#endregion
	}
}
