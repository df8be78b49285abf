/*
 * Base GUI element that connects a forward button and an interactive button to global gameplay
 * messages. Constructor subscribes to GlobalEvent and finds both buttons; Dispose ends the
 * subscription. Holding the forward button broadcasts Movemenent(1) and releasing it broadcasts
 * Movemenent(0), while the Movement input turns the forward button on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Evrofen;
using DorvoRix;
using System.Collections.Generic;

using static GameApp.MessageInterface.GamePlay;

namespace MelriRa
{
    public abstract class BaseInteractiveGUILogic : Element, System.IDisposable
    {
        [ViewInDiagram]
        public VSObject ForwardButton;
        [ViewInDiagram]
        public VSObject InteractiveButton;

        protected Button forwardButton;
        protected Button interactiveButton;

        public INPUT_POINT<bool> Movement = new INPUT_POINT<bool>();

        /// <summary>
        /// Hook for subclasses; it runs after the interactive button has been disabled.
        /// </summary>
        protected abstract void InteractiveButtonSpecific();

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);

            forwardButton = ForwardButton.Get<GameObject>().GetComponentInChildren<Button>();
            interactiveButton = InteractiveButton.Get<GameObject>().GetComponentInChildren<Button>();

            Utils.GUI.ButtonSubscribe(InteractiveButton, InteractiveButtonClick);

            // The two lists pair up by position: pointer down starts movement, pointer up stops
            // it.
            Utils.GUI.SubscribeEventTrigger(ForwardButton, new List<EventTriggerType>() { EventTriggerType.PointerDown, EventTriggerType.PointerUp },
                new List<UnityEngine.Events.UnityAction<BaseEventData>>() { ForwardButtonDown, MovementButtonUp });

            Movement.Handler = MovementHandler;
        }

        protected void MovementHandler(bool value)
        {
            forwardButton.interactable = value;
            // The EventTrigger is disabled as well, because a Button that is not interactable does
            // not stop its EventTrigger from sending down and up events.
            forwardButton.GetComponent<EventTrigger>().enabled = value;
        }

        void InteractiveButtonClick()
        {
            // The button stays disabled after one click; nothing here turns it back on.
            interactiveButton.interactable = false;
            InteractiveButtonSpecific();
        }

        void MovementButtonUp(BaseEventData eventData)
        {
            GlobalEvent.BaseEvent<Movemenent>.Call(new Movemenent(0));
        }

        void ForwardButtonDown(BaseEventData eventData)
        {
            GlobalEvent.BaseEvent<Movemenent>.Call(new Movemenent(1));
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
