// Stand-in for DOTween (DG.Tweening), which cannot be had here: a small working replacement written from the project's calls.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);
}
