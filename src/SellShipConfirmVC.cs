using UnityEngine;

/// <summary>
/// Confirmation before selling a ship, prefab "Subview/Port/SellShipConfirmVC". _FromView is the
/// ship window that opened it.
/// </summary>
public class SellShipConfirmVC : MonoBehaviour
{
    [System.NonSerialized]
    public GameObject _FromView;

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
