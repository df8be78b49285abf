using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part that the player drags onto its place in the building mode.
/// </summary>
public interface IBuildingPart
{
    void Initialize(List<Transform> parents, Transform targetPosition);

    void RegisterCallback(System.Func<GameObject, List<Transform>, Transform, bool> startDrag, System.Func<float, bool> checkDrag, System.Action<GameObject, bool, bool> stopDrag);

    void ChangeVisible(bool state);

    void ForceUpdatePosition();
}
