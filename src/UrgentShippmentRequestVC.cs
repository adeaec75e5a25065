using UnityEngine;

/// <summary>
/// Urgent shipment request window. MessageVC shows its character image, "Image/Character/ch_{n}"
/// with n = character_img_type, on the messages it opens.
/// </summary>
public class UrgentShippmentRequestVC : MonoBehaviour
{
    public int character_img_type;

    void Awake()
    {
        g.urgent_shippment_request_vc = this;
    }

    public void OnClose()
    {
        g.urgent_shippment_request_vc = null;
        Destroy(gameObject);
    }
}
