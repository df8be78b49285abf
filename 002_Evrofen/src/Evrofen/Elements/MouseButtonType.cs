namespace Evrofen.Elements
{
    /// <summary>
    /// Mouse button; the value is the engine's button index.
    /// </summary>
    public enum MouseButtonType
    {
        Left = 0,
        Right = 1,
        Middle = 2,
    }
}
