// Stand-in for UnityEngine.UI's Selectable: the interactable switch and the target Image of a control.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Image m_Image;

        public bool interactable = true;

        // The control's target graphic: the Image on its own object, as the Inspector sets it.
        public Image image
        {
            get
            {
                if (m_Image == null)
                {
                    m_Image = GetComponent<Image>();
                    if (m_Image == null)
                    {
                        m_Image = gameObject.AddComponent<Image>();
                    }
                }
                return m_Image;
            }
        }
    }
}
