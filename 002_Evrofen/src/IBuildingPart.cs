/// <summary>
/// A part that the player drags onto its place in the building mode.
/// </summary>
public interface IBuildingPart
{
    void ChangeVisible(bool state);

    void ForceUpdatePosition();
}
