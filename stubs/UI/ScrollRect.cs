// Stand-in for UnityEngine.UI's ScrollRect: keeps its vertical switch and movement type; scrolls nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
    }
}
