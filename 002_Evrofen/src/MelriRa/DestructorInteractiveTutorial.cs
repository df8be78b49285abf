/*
 * Bridges destructor events to the tutorial base: the State of DestructionMode goes to
 * InteractiveMode, and each DoDestruction calls DoInteractive.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using MelriRa.Tutorial.Variable;
using Evrofen.VSAnim;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace MelriRa
{
  [ElementDefinition(Name = "Destructor Interactive Tutorial", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Destructor", Tooltip = "Destructor interactive tutorial logic")]
  public class DestructorInteractiveTutorial : MVABaseTutorial
  {
    //-----------------------------------------------------------------------------------
    [GlobalEvent.HandlerEvent]
    void OnDestructionMode(DestructorInteractiveLogic.MessageInterface.DestructionMode ev)
    {
      // State is true on entering a house trigger and false on leaving one.
      InteractiveMode(ev.State);
    }

    //-----------------------------------------------------------------------------------
    [GlobalEvent.HandlerEvent]
    void OnDoDestruction(DestructorInteractiveLogic.MessageInterface.DoDestruction ev)
    {
      DoInteractive();
    }
  }
}
