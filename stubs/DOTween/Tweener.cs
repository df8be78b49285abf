// Stand-in for DOTween (DG.Tweening), which cannot be had here: a small working replacement written from the project's calls.
namespace DG.Tweening
{
    /// <summary>A tween of one float value from a start to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly float _from;
        private readonly float _to;
        private readonly TweenCallback<float> _setter;

        internal Tweener(float from, float to, float duration, TweenCallback<float> setter) : base(duration)
        {
            _from = from;
            _to = to;
            _setter = setter;
        }

        internal override void Apply(float easedPosition)
        {
            if (active)
            {
                _setter(easedPosition >= 1f ? _to : _from + (_to - _from) * easedPosition);
            }
        }
    }
}
