// Stand-in for UnityEngine's RectTransformUtility: world to screen points through the given camera (none: the world point itself, as for an overlay canvas).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 screen_point = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen_point.x, screen_point.y);
        }
    }
}
