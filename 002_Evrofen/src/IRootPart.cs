/// <summary>
/// The base of a building that the player rotates.
/// </summary>
public interface IRootPart
{
}
