// Stand-in for UnityEngine's CanvasGroup: keeps its alpha.
namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}
