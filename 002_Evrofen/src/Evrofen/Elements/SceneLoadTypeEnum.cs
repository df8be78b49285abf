namespace Evrofen.Elements
{
    /// <summary>
    /// How LoadSceneElement loads its scene: at once, asynchronously, or added to the open scenes.
    /// </summary>
    public enum SceneLoadTypeEnum
    {
        Simple,
        Async,
        Additive,
    }
}
