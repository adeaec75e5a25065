// Stand-in for DOTween's Ease and LoopType: easing is not applied, every tween runs linearly.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InQuad = 5,
        InQuart = 11,
        OutBack = 27
    }

    public enum LoopType
    {
        Yoyo = 1
    }
}
