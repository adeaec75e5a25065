// Stand-in for DOTween's callback, getter and setter delegates.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
