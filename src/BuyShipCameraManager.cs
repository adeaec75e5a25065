using UnityEngine;

/// <summary>
/// Camera of the BuyShip scene. BuyShipVC chooses the shipyard view for new ships, the market
/// view for used ships, or the drilling rig view.
/// </summary>
public class BuyShipCameraManager : MonoBehaviour
{
    private bool used_market_mode;
    private bool drilling_rig_ship;

    public void setCameraMode(bool _used_market_mode)
    {
        used_market_mode = _used_market_mode;
        drilling_rig_ship = false;
    }

    public void setDrillingRigShip()
    {
        drilling_rig_ship = true;
    }
}
