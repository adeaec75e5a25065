using UnityEngine;

/// <summary>
/// Confirmation before buying the port, prefab "Subview/Port/BuyPortConfirmVC", opened from the
/// port detail window.
/// </summary>
public class BuyPortConfirmVC : MonoBehaviour
{
    [System.NonSerialized]
    public PortDetailVC _PortDetailVC;

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
