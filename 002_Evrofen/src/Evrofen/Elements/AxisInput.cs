/*
 * Each frame while currentState evaluates true, reads the axis named by HandleAxis through Unity's
 * Input, unsmoothed when Raw is set, and sends the value to CurrentState.
 */
using UnityEngine;

namespace Evrofen.Elements {
  [ElementDefinition(Name = nameof(AxisInput),
    Path = "Input/Classic",
    Tooltip = "Handle axis input")]
  public class AxisInput : InputAbstract {
    public VSCore.OUTPUT_POINT<float> CurrentState = new VSCore.OUTPUT_POINT<float>();

    [ViewInDiagram]
    public InputAxisDefinition HandleAxis;

    public bool Raw;

    private void Update() {
      if (!currentState) return;
      if (Raw) CurrentState.Execute(Input.GetAxisRaw(HandleAxis.Name));
      else CurrentState.Execute(Input.GetAxis(HandleAxis.Name));
    }
  }
}
