/*
 * Shows a small info panel pinned over the selected port on the map. Awake caches its
 * RectTransform and the root canvas size, then hides the panel. UpdateView fills the flag, name,
 * fuel price, region, export markers and the go-to-port button state. Once a port is selected,
 * Update moves the panel every frame so it follows the port under the camera. OnDestroy stores the
 * panel's active state in the static saved_active.
 */
using UnityEngine;
using UnityEngine.UI;


public class PortSimpleInfo : BaseObject
{
    public CameraManager camera_mgr;
    public Image imageNationalFlag;
    public Text textPortName, textFuelPrice, textRegionName;
    public Button buttonGoPort;

    public RectTransform[] rectTrExportItemsBg;

    [HideInInspector]
    public static bool saved_active = false;

    RectTransform rect_tr;
    Vector2 canvas_size;

    int selected_port_idx = -1;

    void Awake()
    {
        rect_tr = GetComponent<RectTransform>();
        // The canvas size is read only once.
        canvas_size = transform.root.GetComponent<RectTransform>().sizeDelta;

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        saved_active = gameObject.activeSelf;
    }

    public void Update()
    {
        if (g.gl != null && selected_port_idx != -1)
        {
            UpdatePosition();
        }
    }

    public void UpdateView(int port_idx)
    {
        if (g.gl != null && port_idx >= 0)
        {
            selected_port_idx = port_idx;

            imageNationalFlag.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_idx].country_idx);
            textPortName.text = g.gl.PortInfo[port_idx].name;
            textFuelPrice.text = string.Format("${0} /ton", Currency.currency(g.gl.PortInfo[port_idx].fuel_price[0]));
            textRegionName.text = g.gl.LocalInitialName[g.gl.PortInfo[port_idx].region_idx];

            int[] export_item_num = new int[5];

            // The export list holds up to 10 entries and ends at the first value that is not
            // positive. The value divided by 30 gives the pier index, and values of 70 or more
            // move to the next slot: 25 maps to slot 0, 45 to 1, and 75 to 3.
            for (int i = 0; i < 10; i++)
            {
                if (g.gl.PortInfo[selected_port_idx].export_items[i] > 0)
                {
                    int itemIdx = g.gl.PortInfo[selected_port_idx].export_items[i] / 30;
                    int set = itemIdx;
                    if (g.gl.PortInfo[selected_port_idx].export_items[i] >= 70) { set += 1; }

                    // A marker is shown only when the port's pier for that index has a level above
                    // 0.
                    if (g.gl.PortInfo[port_idx].pier_level[itemIdx] > 0)
                    {
                        export_item_num[set] = 1;
                    }
                }
                else break;
            }

            for(int i=0;i< export_item_num.Length; i++)
            {
                rectTrExportItemsBg[i].gameObject.SetActive(export_item_num[i] == 1);
            }


            bool isPortTransfer = false;
            // The button is enabled if a user ship with port[1] at this port is anchored, finished
            // ordering or under maintenance, if the port has a branch, or under developer login.
            for(int i = 0; i < g.gl.User.ship_num; ++i)
            {
                if (g.gl.UserShip[i].port[1] == port_idx)
                {
                    if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR ||
                        g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ORDER_DONE ||
                        g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE)
                    {
                        isPortTransfer = true;
                        break;
                    }
                }
            }
            
            if (isPortTransfer ||
                g.gl.UserPort[port_idx].branch > 0 || g.gl.DeveloperLogin == 1)
            {
                SetGui.SetButtonEnable(buttonGoPort);
            }
            else
            {
                SetGui.SetButtonDisable(buttonGoPort);
            }
        }
    }

    public void UpdatePosition()
    {
        Vector3 worldPosition = g.gl.PortInfo[selected_port_idx].position;
        Vector3 cameraPosition = camera_mgr.GetPosition();
        // The map wraps horizontally with a width of 267.8, so a port more than half that width
        // away is drawn on the camera's side: camera x 0 and port x 200 give -67.8.
        if (worldPosition.x - cameraPosition.x > 133.9f) { worldPosition.x -= 267.8f; }
        else if (worldPosition.x - cameraPosition.x < -133.9f) { worldPosition.x += 267.8f; }
        worldPosition.x += 0.4f;
        worldPosition.z -= 0.2f;
        Vector3 viewportPoint = camera_mgr.MainCamera.WorldToViewportPoint(worldPosition);
        // Viewport coordinates are centered and scaled to the canvas: viewport x 0.75 on a
        // 1920-wide canvas gives 480.
        rect_tr.anchoredPosition = new Vector2((viewportPoint.x - 0.5f) * canvas_size.x, (viewportPoint.y - 0.5f) * canvas_size.y);
    }
}
