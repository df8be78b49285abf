/*
 * Names six directions, in pairs along three axes: left/right, up/down, forward/back.
 */
namespace Evrofen.Elements
{
    public enum DirectionTypeEnum
    {
        Left,
        Right,
        Up,
        Down,
        Forward,
        Back,
    }
}
