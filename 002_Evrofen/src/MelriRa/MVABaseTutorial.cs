/*
 * Base for a two-phase interactive tutorial built on BaseInteractiveTutorial. Phase 0 highlights
 * the forward button, and phase 1 highlights the interactive button. The phase numbers follow the
 * order of the PreparePhase calls. If the save says the tutorial was not shown, the forward button
 * starts disabled and the element listens for events. InteractiveTutorial enables it and opens
 * phase 0, and forward movement closes phase 0. Subclasses call InteractiveMode(true) to move into
 * phase 1 and DoInteractive to finish, which records the tutorial as shown.
 */
using System;
using Evrofen;
using DorvoRix;
using static GameApp;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static GameApp.MessageInterface.GamePlay;

namespace MelriRa
{
    public abstract class MVABaseTutorial : BaseInteractiveTutorial
    {
        [ViewInDiagram]
        public VSObject ForwardButtonContainer;

        [ViewInDiagram]
        public VSObject InteractiveButtonContainer;

        private Button _forwardButton;
        private EventTrigger _forwardEventTrigger;

        protected MVABaseTutorial()
        {
        }

        public override void Constructor()
        {
            this._forwardButton = this.GetButton(this.ForwardButtonContainer);
            this._forwardEventTrigger = this.ForwardButtonContainer.Get<GameObject>().GetComponentInChildren<EventTrigger>();

            this.PreparePhase(new System.Collections.Generic.List<GameObject> { this._forwardButton.gameObject });
            this.PreparePhase(new System.Collections.Generic.List<GameObject> { this.GetButton(this.InteractiveButtonContainer).gameObject });

            // Only a first-time player waits for the tutorial events. Otherwise the forward button
            // is usable at once and nothing is subscribed.
            if (Singleton<GameApp>.Instance.GameSave.InteractiveTutorialWasShowed == false)
            {
                this._forwardButton.interactable = false;
                GlobalEvent.Instance.Subscribe(this);
            }
            else
            {
                this._forwardButton.interactable = true;
            }
        }

        [GlobalEvent.HandlerEvent]
        protected void OnInteractiveTutorial(InteractiveTutorial ev)
        {
            this._forwardButton.interactable = true;
            this.ActivatePhase(0);
        }

        [GlobalEvent.HandlerEvent]
        protected void OnMovement(Movemenent ev)
        {
            // Only direction 1 closes phase 0, so a stop (0) sent by InteractiveMode leaves phase
            // 1 untouched.
            if (ev.Direction == 1)
            {
                if (this.currentPhase == 0)
                {
                    this.DeactivatePhase(0);
                }
            }
        }

        protected virtual void InteractiveMode(bool state)
        {
            if (state == true)
            {
                if (this.currentPhase == 0)
                {
                    // Movemenent(0) stops the runner, and the forward button and its EventTrigger
                    // are locked, so the player must use the interactive button in phase 1.
                    GlobalEvent.BaseEvent<Movemenent>.Call(new Movemenent(0));
                    this._forwardButton.interactable = false;
                    this._forwardEventTrigger.enabled = false;
                    this.ActivatePhase(1);
                }
            }
        }

        protected virtual void DoInteractive()
        {
            if (this.currentPhase == 1)
            {
                this.DeactivatePhase(1);
            }

            // The flag is saved before any unsubscribe, so later levels skip this tutorial in
            // Constructor.
            Singleton<GameApp>.Instance.GameSave.InteractiveTutorialWasShowed = true;
            Singleton<GameApp>.Instance.GameSave.Save();

            // The element stays subscribed unless the action tutorial has also been shown.
            if (Singleton<GameApp>.Instance.GameSave.ActionTutorialWasShowed == true)
            {
                GlobalEvent.Instance.Unsubscribe(this);
            }
        }
    }
}
