/*
 * Runs a two-step tutorial on the up and down buttons. An InteractiveTutorial event attaches a
 * PointerDown entry to the up button and opens phase 0. Pressing up moves that step to the down
 * button and opens phase 1. Pressing down closes the tutorial and saves SpecialTutorialWasShowed.
 * Both entries are built once in Constructor and then moved between the buttons' trigger lists, so
 * a press only reaches its handler while its step is current. Once the flag is saved, the next
 * InteractiveTutorial event unsubscribes the component.
 */
namespace MelriRa
{
    using Evrofen;
    using DorvoRix;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    [ElementDefinition(Name = "Garbagetruck Interactive Tutorial", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Garbagetruck", Tooltip = "Garbagetruck interactive tutorial logic")]
    public class GarbagetruckInteractiveTutorial : BaseInteractiveTutorial
    {
        [ViewInDiagram]
        public VSObject UpButtonContainer;
       
        [ViewInDiagram]
        public VSObject DownButtonContainer;

        private EventTrigger _downButton = null;
        private EventTrigger _upButton = null;

        private EventTrigger.Entry _downEntry = null;
        private EventTrigger.Entry _upEntry = null;

        public override void Constructor()
        {
            _downButton = GetTrigger(DownButtonContainer);
            _upButton = GetTrigger(UpButtonContainer);

            // The up button is prepared before the down button, the same order in which the click
            // handlers use phases 0 and 1.
            PreparePhase(new List<GameObject> { _upButton.gameObject });
            PreparePhase(new List<GameObject> { _downButton.gameObject });

            // The entries are only built here; OnInteractiveTutorial attaches the up entry and
            // UpButtonClick attaches the down entry.
            _downEntry = new EventTrigger.Entry();
            _downEntry.eventID = EventTriggerType.PointerDown;
            _downEntry.callback.AddListener(DownButtonClick);

            _upEntry = new EventTrigger.Entry();
            _upEntry.eventID = EventTriggerType.PointerDown;
            _upEntry.callback.AddListener(UpButtonClick);

            GlobalEvent.Instance.Subscribe(this);
        }

        private void UpButtonClick(BaseEventData eventData)
        { 
            // Presses outside phase 0 are ignored, so a stray up press after the step has passed
            // changes nothing.
            if (currentPhase == 0)
            {
              
                _upButton.enabled = false;
                _downButton.enabled = true;

                // Removing the up entry stops repeated up presses from running again, and adding
                // the down entry lets the next down press reach DownButtonClick.
                _upButton.triggers.Remove(_upEntry);
                _downButton.triggers.Add(_downEntry);

                DeactivatePhase(0);
                ActivatePhase(1);
            }
        }

        private void DownButtonClick(BaseEventData eventData)
        {
            if (currentPhase == 1)
            {
                _upButton.enabled = true;
                _downButton.triggers.Remove(_downEntry);

                DeactivatePhase(1);
                GameApp.Instance.GameSave.SpecialTutorialWasShowed = true;
                GameApp.Instance.GameSave.Save();

                if (GameApp.Instance.GameSave.ActionTutorialWasShowed) GlobalEvent.Instance.Subscribe(this);
               
            }
            
        }

        [GlobalEvent.HandlerEvent]
        private void OnInteractiveTutorial(GameApp.MessageInterface.GamePlay.InteractiveTutorial ev)
        {
            // Once the tutorial has been saved as shown, it stops listening instead of starting
            // phase 0 again.
            if (GameApp.Instance.GameSave.SpecialTutorialWasShowed)
            {
                GlobalEvent.Instance.Unsubscribe(this);
                return;
            }

            _upButton.triggers.Add(_upEntry);
            ActivatePhase(0);
        }
    }
}
