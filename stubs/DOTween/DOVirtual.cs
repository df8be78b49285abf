// Stand-in for DOTween (DG.Tweening), which cannot be had here: a small working replacement written from the project's calls.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>Tweens a virtual float from one value to another, calling onVirtualUpdate with it each update.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(from, to, duration, onVirtualUpdate);
        }
    }
}
