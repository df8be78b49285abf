namespace Evrofen.Elements
{
    /// <summary>
    /// The input events a key or button reports; InputEventsDefinition maps bit i to value i.
    /// </summary>
    public enum InputEventType
    {
        Down,
        Up,
        Hold,
    }
}
