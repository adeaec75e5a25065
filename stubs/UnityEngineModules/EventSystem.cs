// Stand-in for UnityEngine.EventSystems' UIBehaviour, EventSystem, PointerEventData, RaycastResult and the pointer handler interfaces: no pointer is ever over anything.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class EventSystem : UIBehaviour
    {
        public GameObject currentSelectedGameObject
        {
            // Always null here; Unity returns the selected object.
            get { return null; }
        }

        public static EventSystem current
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    EventSystem event_system = go.GetComponent<EventSystem>();
                    if (event_system != null && event_system.enabled)
                    {
                        return event_system;
                    }
                }
                return null;
            }
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            // Always false, and RaycastAll below adds nothing, while Unity checks the UI raycast
            // results.
            return false;
        }

        public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults)
        {
        }
    }
}
