// Stand-in for UnityEngine's Collider and BoxCollider: only the enabled switch; nothing collides.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }
}
