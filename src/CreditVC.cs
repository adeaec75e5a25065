using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The staff credits, opened from the profile.
/// </summary>
public class CreditVC : MonoBehaviour
{
    public Text textTitle;

    void Awake()
    {
        textTitle.text = g.sub_lang.getString("credits");
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
