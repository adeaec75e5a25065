// Stand-in for UnityEngine's TextAnchor: the alignment values the game gives a Text.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }
}
