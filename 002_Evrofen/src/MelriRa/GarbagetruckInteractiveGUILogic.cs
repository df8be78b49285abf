/*
 * Turns two pointer-down buttons into lane-change requests. Each press re-enables the opposite
 * button and broadcasts a ChangePlace with direction +1 for up or -1 for down. It passes a
 * callback that GarbagetruckInteractiveLogic invokes at the first or last place, which disables
 * the pressed button. Subscription to GlobalEvent happens in Constructor and is undone in Dispose.
 */
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using Tp = MelriRa.Tutorial.Variable.Type;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace MelriRa
{
  [ElementDefinition(Name = "Garbagetruck Interactive GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Garbagetruck", Tooltip = "Garbagetruck interactive GUI logic")]
  sealed public class GarbagetruckInteractiveGUILogic : Element, System.IDisposable
  {
    [ViewInDiagram]
    public VSObject UpButton;
    [ViewInDiagram]
    public VSObject DownButton;

    EventTrigger _upButton;
    EventTrigger _downButton;

    //-----------------------------------------------------------------------------------
    public override void Constructor()
    {
      GlobalEvent.Instance.Subscribe(this);

      // The EventTrigger components are kept so each button can be switched off through its
      // enabled flag.
      _upButton = UpButton.Get<GameObject>().GetComponentInChildren<EventTrigger>();
      _downButton = DownButton.Get<GameObject>().GetComponentInChildren<EventTrigger>();

      Utils.GUI.SubscribeEventTrigger(
        UpButton, 
        new List<EventTriggerType>() { EventTriggerType.PointerDown }, 
        new List<UnityAction<BaseEventData>>() { (UpButtonClick) });

      Utils.GUI.SubscribeEventTrigger(
        DownButton, 
        new List<EventTriggerType>() { EventTriggerType.PointerDown }, 
        new List<UnityAction<BaseEventData>>() { (DownButtonClick) });
    }

    //-----------------------------------------------------------------------------------
    void UpButtonClick (BaseEventData eventData)
    {
      // Down is made usable again before sending, because a move up leaves room to move down.
      _downButton.enabled = true;

      GlobalEvent.BaseEvent<GarbagetruckInteractiveLogic.MessageInterface.ChangePlace>.Call(
        new GarbagetruckInteractiveLogic.MessageInterface.ChangePlace(1, () =>
        {
          // The logic invokes this only when the new place is an end of its Places array.
          _upButton.enabled = false;
        }));
    }

    //-----------------------------------------------------------------------------------
    void DownButtonClick(BaseEventData eventData)
    {
      _upButton.enabled = true;

      GlobalEvent.BaseEvent<GarbagetruckInteractiveLogic.MessageInterface.ChangePlace>.Call(
        new GarbagetruckInteractiveLogic.MessageInterface.ChangePlace(-1, () =>
        {
          _downButton.enabled = false;
        }));
    }

    //-----------------------------------------------------------------------------------
    public void Dispose()
    {
      // Pairs with the Subscribe in Constructor.
      GlobalEvent.Instance.Unsubscribe(this);
    }
  }
}
