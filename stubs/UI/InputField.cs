// Stand-in for UnityEngine.UI's InputField: keeps the text the player typed.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text = "";
    }
}
