/// <summary>
/// The base of a building that the player rotates.
/// </summary>
public interface IRootPart
{
    void Initialize();

    void RegisterRotateCallback(System.Action start, System.Action update, System.Action stop);
}
