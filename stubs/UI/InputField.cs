// Stand-in for UnityEngine.UI's InputField: keeps the text the player typed ("" when set to null) and shows it in its textComponent, its placeholder only while empty.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private string m_Text = "";

        public Text textComponent;
        public Graphic placeholder;

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
                if (placeholder != null)
                {
                    placeholder.enabled = m_Text.Length == 0;
                }
            }
        }
    }
}
