// Stand-in for UnityEngine.UI's Toggle: keeps isOn and raises onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                // Unlike Unity's Toggle, setting isOn here updates no checkmark graphic and tells
                // no ToggleGroup; only the value changes and the event fires.
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
