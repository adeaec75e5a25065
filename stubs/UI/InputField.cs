// Stand-in for UnityEngine.UI's InputField: keeps the text the player typed ("" when set to null).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
