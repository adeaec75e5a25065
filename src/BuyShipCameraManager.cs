using UnityEngine;

/// <summary>
/// Camera of the BuyShip scene. BuyShipVC chooses the shipyard view for new ships, the market
/// view for used ships, or the drilling rig view.
/// </summary>
public class BuyShipCameraManager : MonoBehaviour
{
    public Transform _CameraObject;

    Vector3 ShipyardCameraPosition = new Vector3(0f, 40f, -250f);
    Vector3 ShipyardCameraRotation = new Vector3(8f, 0f, 0f);

    Vector3 UsedMarketCameraPosition = new Vector3(0f, 60f, -300f);
    Vector3 UsedMarketCameraRotation = new Vector3(10f, 20f, 0f);

    // The rig is placed at (100, 20, 250) by BuyShipVC.changeModel.
    Vector3 DrillingRigCameraPosition = new Vector3(100f, 90f, -50f);
    Vector3 DrillingRigCameraRotation = new Vector3(12f, 0f, 0f);

    public void setCameraMode(bool _used_market_mode)
    {
        if (_used_market_mode)
        {
            _CameraObject.position = UsedMarketCameraPosition;
            _CameraObject.eulerAngles = UsedMarketCameraRotation;
        }
        else
        {
            _CameraObject.position = ShipyardCameraPosition;
            _CameraObject.eulerAngles = ShipyardCameraRotation;
        }
    }

    public void setDrillingRigShip()
    {
        _CameraObject.position = DrillingRigCameraPosition;
        _CameraObject.eulerAngles = DrillingRigCameraRotation;
    }
}
