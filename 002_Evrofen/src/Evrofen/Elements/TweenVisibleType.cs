/*
 * Two tween targets, Hide then Show; Hide is the default zero value.
 */
namespace Evrofen.Elements
{
    public enum TweenVisibleType
    {
        Hide,
        Show,
    }
}
