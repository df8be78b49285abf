/*
 * Runs a tutorial as indexed phases, where each phase is a list of buttons that pulse in scale
 * while the phase is active. Subclasses register phases with PreparePhase in order, then call
 * ActivatePhase and DeactivatePhase by index. Both raise InteractiveTutorialPhase only when the
 * phase's state actually changes.
 */
using System.Collections;
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static GameApp.MessageInterface.GamePlay;

namespace MelriRa
{
	public abstract class BaseInteractiveTutorial : Element
	{
		protected class TutorialPhaseData
		{
			public List<GameObject> Buttons;
			/// <summary>
			/// The pulse coroutine reads this each frame, and clearing it ends the pulse.
			/// </summary>
			public bool Activated = false;
		}

		protected List<TutorialPhaseData> tutorialPhasesData = new List<TutorialPhaseData>();
		protected bool isSpecial = false;
		protected int currentPhase = 0;

		private TaskManager.Task _currentSignalTask;
		private TaskManager.Task _currentFingerTask;

		/// <summary>
		/// currentPhase changes even when the phase is already active, but a second activation
		/// starts no second pulse.
		/// </summary>
		protected virtual void ActivatePhase(int phase)
		{
			var phaseData = tutorialPhasesData[phase];
			currentPhase = phase;
			
			if (!phaseData.Activated)
			{
				phaseData.Activated = true;

				TaskManager.Task.Create(Phase(phaseData, 0.5f)).Start();

				GlobalEvent.BaseEvent<InteractiveTutorialPhase>.Call(new InteractiveTutorialPhase(phase, true));
			}
		}

		protected virtual void DeactivatePhase(int phase)
		{
			var phaseData = tutorialPhasesData[phase];

			if (phaseData.Activated)
			{
				phaseData.Activated = false;
				GlobalEvent.BaseEvent<InteractiveTutorialPhase>.Call(new InteractiveTutorialPhase(phase, false));
			}
		}

		protected Button GetButton(VSObject container)
		{
			return container.Get<GameObject>().GetComponent<Button>();
		}

		protected EventTrigger GetTrigger(VSObject container)
		{
			return container.Get<GameObject>().GetComponent<EventTrigger>();
		}

		/// <summary>
		/// A phase's index is its position in the order of PreparePhase calls.
		/// </summary>
		protected void PreparePhase(List<GameObject> buttons)
		{
			var phaseData = new TutorialPhaseData();
			phaseData.Buttons = buttons;
			tutorialPhasesData.Add(phaseData);
		}

		private IEnumerator Phase(TutorialPhaseData phaseData, float time)
		{
			float t = 0f;
			Vector3 from = Vector3.one;
			Vector3 to = 1.25f * Vector3.one;
			int direction = 1;

			// t ping-pongs between 0 and time, so with time 0.5 the buttons grow from scale 1 to
			// 1.25 and back once a second.
			while (phaseData.Activated)
			{
				t = Mathf.Clamp(t + direction * Time.deltaTime, 0f, time);

				if ((t == time && direction == 1) || (t == 0f && direction == -1))
				{
					direction = -direction;
				}

				foreach (var button in phaseData.Buttons)
				{
					button.transform.localScale = Vector3.Lerp(from, to, t / time);
				}

				yield return null;
			}

			// The return tween starts from the first button's scale, so each phase needs at least
			// one button, and all its buttons share one scale.
			from = phaseData.Buttons[0].transform.localScale;
			to = Vector3.one;

			yield return Utils.Tween.Vector(from, to, 0.25f, (value) => 
			{ 
				foreach (var button in phaseData.Buttons)
				{
					button.transform.localScale = value;
				}
			});
		}
	}
}
