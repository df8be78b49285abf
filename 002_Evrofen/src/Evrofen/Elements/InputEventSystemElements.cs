/*
 * Connects diagrams to Unity's EventSystem. EventSystemInputState collects raycasters once in
 * Constructor and later turns all of them on or off together, which decides whether pointer events
 * can hit anything through them. EventTriggerElement adds an EventTrigger component to its target
 * GameObject in Start, and again whenever its Update input is called. That component has one entry
 * per type in Events, each forwarding to the output point of the same name. GetOutputPoints lists
 * only the points for those types, so the diagram shows exactly the outputs that can fire.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Evrofen.Elements {
  [ElementDefinition(Name = nameof(EventSystemInputState),
    Path = "Input/EventSystem",
    Tooltip = "Enable or disable the events from EventSystem")]
  public class EventSystemInputState : VSCore.Element {
    public VSCore.INPUT_POINT<bool> SetExternal = new VSCore.INPUT_POINT<bool>();

    public VSCore.INPUT_POINT SetInternal = new VSCore.INPUT_POINT();

    public VSCore.OUTPUT_POINT Complete = new VSCore.OUTPUT_POINT();

    public bool State;

    [ViewInDiagram]
    public VSObject RayCaster;

    /// <summary>
    /// When true, every BaseRaycaster found at Constructor time is controlled. When false, only the
    /// one RayCaster resolves to is controlled.
    /// </summary>
    public bool Auto = true;

    private List<BaseRaycaster> _raycasters = new List<BaseRaycaster>();

    public override void Constructor() {
      SetExternal.Handler = SetExternalHandler;
      SetInternal.Handler = SetInternalHandler;

      // FindObjectsOfType returns only active objects present at this moment, so raycasters added
      // or activated later are not in the list and keep their own state.
      if (Auto) _raycasters.AddRange(FindObjectsOfType<BaseRaycaster>());
      else {
        BaseRaycaster raycaster = RayCaster.Get<BaseRaycaster>();
        _raycasters.Add(raycaster);
      }
    }

    private void SetExternalHandler(bool value) {
      SetInputState(value);
    }

    /// <summary>
    /// SetInternal applies the serialized State field, while SetExternal applies the bool passed
    /// in.
    /// </summary>
    private void SetInternalHandler() {
      SetInputState(State);
    }

    private void SetInputState(bool value) {
      // With an empty list nothing is toggled, but Complete still fires.
      foreach (var raycaster in _raycasters) raycaster.enabled = value;
      Complete.Execute();
    }
  }

  [ElementDefinition(Name = "EventTrigger",
    Path = "Input/EventSystem",
    Tooltip = "Trigger event from Unity event system")]
  public class EventTriggerElement : VSObjectAbstract<GameObject>, IOutputPointParse {
    /// <summary>
    /// List order sets entry order. A type listed twice gets two entries, so its output fires twice
    /// per event, even though GetOutputPoints lists it once.
    /// </summary>
    public List<EventTriggerType> Events;

    /// <summary>
    /// This is an input point, not a Unity per-frame method. Calling it rebuilds the trigger so
    /// that changes to Events take effect.
    /// </summary>
    public VSCore.INPUT_POINT Update = new VSCore.INPUT_POINT();

    public VSCore.OUTPUT_POINT PointerEnter = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT PointerExit = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT PointerDown = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT PointerUp = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT PointerClick = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Drag = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Drop = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Scroll = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT UpdateSelected = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Select = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Deselect = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Move = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT BeginDrag = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT EndDrag = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Submit = new VSCore.OUTPUT_POINT();

    public VSCore.OUTPUT_POINT Cancel = new VSCore.OUTPUT_POINT();

    private EventTrigger _trigger;

    public override void Constructor() {
      Update.Handler = UpdateHandler;
    }

    private void Start() {
      // Every run replaces the EventTrigger component added by the previous run with a fresh one.
      DoActionAfterValidation(() => {
        // Object.Destroy is deferred until the end of the frame, so the old component still exists
        // next to the new one until then.
        if (_trigger != null) UnityEngine.Object.Destroy(_trigger);
        // unityObject is the GameObject this element is bound to. The new component starts with an
        // empty triggers list, filled below.
        EventTrigger trigger = unityObject.AddComponent<EventTrigger>();
        _trigger = trigger;

        foreach (var triggerType in Events) {
          EventTrigger.Entry entry = GetEntry(triggerType);
          trigger.triggers.Add(entry);
        }
      }, null);
    }

    private void UpdateHandler() {
      // Calls Start directly, so it repeats the full rebuild on demand instead of waiting for
      // Unity.
      Start();
    }

    /// <summary>
    /// The event data argument is ignored, and each listener only fires the matching output with no
    /// payload. Types without a case, such as InitializePotentialDrag, get an entry with no
    /// listener.
    /// </summary>
    private EventTrigger.Entry GetEntry(EventTriggerType eventType) {
      var entry = new EventTrigger.Entry();
      entry.eventID = eventType;

      switch (eventType) {
        case EventTriggerType.PointerEnter:
          entry.callback.AddListener((data) => { PointerEnter.Execute(); });
          break;
        case EventTriggerType.PointerExit:
          entry.callback.AddListener((data) => { PointerExit.Execute(); });
          break;
        case EventTriggerType.PointerDown:
          entry.callback.AddListener((data) => { PointerDown.Execute(); });
          break;
        case EventTriggerType.PointerUp:
          entry.callback.AddListener((data) => { PointerUp.Execute(); });
          break;
        case EventTriggerType.PointerClick:
          entry.callback.AddListener((data) => { PointerClick.Execute(); });
          break;
        case EventTriggerType.Drag:
          entry.callback.AddListener((data) => { Drag.Execute(); });
          break;
        case EventTriggerType.Drop:
          entry.callback.AddListener((data) => { Drop.Execute(); });
          break;
        case EventTriggerType.Scroll:
          entry.callback.AddListener((data) => { Scroll.Execute(); });
          break;
        case EventTriggerType.UpdateSelected:
          entry.callback.AddListener((data) => { UpdateSelected.Execute(); });
          break;
        case EventTriggerType.Select:
          entry.callback.AddListener((data) => { Select.Execute(); });
          break;
        case EventTriggerType.Deselect:
          entry.callback.AddListener((data) => { Deselect.Execute(); });
          break;
        case EventTriggerType.Move:
          entry.callback.AddListener((data) => { Move.Execute(); });
          break;
        case EventTriggerType.BeginDrag:
          entry.callback.AddListener((data) => { BeginDrag.Execute(); });
          break;
        case EventTriggerType.EndDrag:
          entry.callback.AddListener((data) => { EndDrag.Execute(); });
          break;
        case EventTriggerType.Submit:
          entry.callback.AddListener((data) => { Submit.Execute(); });
          break;
        case EventTriggerType.Cancel:
          entry.callback.AddListener((data) => { Cancel.Execute(); });
          break;
      }

      return entry;
    }

    public Dictionary<string, object> GetOutputPoints() {
      var dic = new Dictionary<string, object>();

      // ContainsKey guards each Add, since Dictionary.Add throws on a duplicate key and Events may
      // repeat a type.
      foreach (var triggerType in Events) {
        switch (triggerType) {
          case EventTriggerType.PointerEnter:
            if (!dic.ContainsKey("PointerEnter")) dic.Add("PointerEnter", PointerEnter);
            break;
          case EventTriggerType.PointerExit:
            if (!dic.ContainsKey("PointerExit")) dic.Add("PointerExit", PointerExit);
            break;
          case EventTriggerType.PointerDown:
            if (!dic.ContainsKey("PointerDown")) dic.Add("PointerDown", PointerDown);
            break;
          case EventTriggerType.PointerUp:
            if (!dic.ContainsKey("PointerUp")) dic.Add("PointerUp", PointerUp);
            break;
          case EventTriggerType.PointerClick:
            if (!dic.ContainsKey("PointerClick")) dic.Add("PointerClick", PointerClick);
            break;
          case EventTriggerType.Drag:
            if (!dic.ContainsKey("Drag")) dic.Add("Drag", Drag);
            break;
          case EventTriggerType.Drop:
            if (!dic.ContainsKey("Drop")) dic.Add("Drop", Drop);
            break;
          case EventTriggerType.Scroll:
            if (!dic.ContainsKey("Scroll")) dic.Add("Scroll", Scroll);
            break;
          case EventTriggerType.UpdateSelected:
            if (!dic.ContainsKey("UpdateSelected")) dic.Add("UpdateSelected", UpdateSelected);
            break;
          case EventTriggerType.Select:
            if (!dic.ContainsKey("Select")) dic.Add("Select", Select);
            break;
          case EventTriggerType.Deselect:
            if (!dic.ContainsKey("Deselect")) dic.Add("Deselect", Deselect);
            break;
          case EventTriggerType.Move:
            if (!dic.ContainsKey("Move")) dic.Add("Move", Move);
            break;
          case EventTriggerType.BeginDrag:
            if (!dic.ContainsKey("BeginDrag")) dic.Add("BeginDrag", BeginDrag);
            break;
          case EventTriggerType.EndDrag:
            if (!dic.ContainsKey("EndDrag")) dic.Add("EndDrag", EndDrag);
            break;
          case EventTriggerType.Submit:
            if (!dic.ContainsKey("Submit")) dic.Add("Submit", Submit);
            break;
          case EventTriggerType.Cancel:
            if (!dic.ContainsKey("Cancel")) dic.Add("Cancel", Cancel);
            break;
        }
      }

      return dic;
    }
  }
}
