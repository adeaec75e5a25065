using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Regular route setup for the selected ship, prefab "Subview/Port/RegularOperationConfigurationVC".
/// The rows are the long-term contracts the ship's type can carry; tapping them builds the route
/// leg by leg, the world map (REGULAR_DEPARTURE) shows it, and OnConfirm makes the ship a liner.
/// </summary>
public class RegularOperationConfigurationVC : NetworkObject
{
    public ScrollViewController scrollView;
    // 0 plain, 1 striped, 2 shares one end with the route, 3 fits the route.
    public Sprite[] spriteBackground;
    public Text[] textRoutePort;
    public Button buttonConfirm;

    /// <summary>
    /// Stops of the route being edited, in order; a negative value means the stop is unused.
    /// </summary>
    [HideInInspector]
    public int temp_port_a = -1, temp_port_b = -1, temp_port_c = -1, temp_port_d = -1;
    [HideInInspector]
    public int sort_by = 0;
    // Per-row stripe flag, read when sort_by is 0.
    [HideInInspector]
    public bool[] spriteScrollUnit = new bool[400];
    /// <summary>
    /// Row index to UserLongContract index.
    /// </summary>
    [HideInInspector]
    public List<int> longTermContractList = new List<int>();

    void Awake()
    {
        g.regular_operation_vc = this;
    }

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // UserShip.port[2..5] hold the current regular route.
        temp_port_a = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
        temp_port_b = g.gl.UserShip[g.gl.SelectedShipIdx].port[3];
        temp_port_c = g.gl.UserShip[g.gl.SelectedShipIdx].port[4];
        temp_port_d = g.gl.UserShip[g.gl.SelectedShipIdx].port[5];

        // A contract's ship type is its item band of 30, moved up one from item 70.
        int ship_type = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type;
        longTermContractList.Clear();
        for (int i = 0; i < g.gl.UserLongContractNum; i++)
        {
            int type = g.gl.UserLongContract[i].item / 30;
            if (g.gl.UserLongContract[i].item >= 70)
                type++;
            if (type == ship_type)
                longTermContractList.Add(i);
        }

        scrollView.Init(this, 14, longTermContractList.Count, GetOrder());
        UpdateRoute();
    }

    int[] GetOrder()
    {
        int[] order = new int[longTermContractList.Count];
        for (int i = 0; i < order.Length; i++)
            order[i] = i;
        return order;
    }

    void UpdateRoute()
    {
        int[] route = { temp_port_a, temp_port_b, temp_port_c, temp_port_d };
        for (int i = 0; i < textRoutePort.Length; i++)
            textRoutePort[i].text = route[i] >= 0 ? g.gl.PortInfo[route[i]].name : string.Empty;
        SetGui.SetButton(buttonConfirm, temp_port_a >= 0 && temp_port_b >= 0);
        scrollView.UpdateScrollView();
    }

    /// <summary>
    /// A contract whose origin is the route's last stop adds its destination as the next stop (four
    /// at most); any other contract starts the route anew with its own leg.
    /// </summary>
    public void SelectContractUnit(int main_idx)
    {
        scrollView.SelectedMainIdx = main_idx;
        int from = g.gl.UserLongContract[longTermContractList[main_idx]].port_from;
        int to = g.gl.UserLongContract[longTermContractList[main_idx]].port_to;

        int last = temp_port_d >= 0 ? temp_port_d : (temp_port_c >= 0 ? temp_port_c : temp_port_b);
        if (temp_port_a >= 0 && from == last && to != temp_port_a && to != temp_port_b && to != temp_port_c && temp_port_d < 0)
        {
            if (temp_port_c < 0)
                temp_port_c = to;
            else
                temp_port_d = to;
        }
        else if (!(temp_port_a >= 0 && from == last && to == temp_port_a))
        {
            temp_port_a = from;
            temp_port_b = to;
            temp_port_c = -1;
            temp_port_d = -1;
        }
        g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
        UpdateRoute();
    }

    /// <summary>
    /// Opens the contract's detail window the way AlarmVC does, through LongTermContractIdxByAlarm,
    /// which the detail window resets when it closes.
    /// </summary>
    public void SelectContractDetail(int main_idx)
    {
        g.gl.LongTermContractIdxByAlarm = longTermContractList[main_idx];
        GameObject popup = Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractDetailVC"));
        popup.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
        popup.GetComponent<LongTermContractDetailVC>().Load();
    }

    /// <summary>
    /// Shows the edited route on the world map.
    /// </summary>
    public void OnMap()
    {
        if (temp_port_a < 0 || temp_port_b < 0)
            return;
        WorldMapVC world_map_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/WorldMapVC")).GetComponent<WorldMapVC>();
        world_map_vc.Init(WorldMapVC.MAP_MODE.REGULAR_DEPARTURE);
        world_map_vc.SetPort(temp_port_a, temp_port_b, temp_port_c, temp_port_d);
        world_map_vc.AddTouchConfirmListener(world_map_vc.Close);
    }

    /// <summary>
    /// Each leg must fit a full tank at the ship's speed (107), as ShipInfo checks a liner's speed.
    /// </summary>
    public void OnConfirm()
    {
        if (temp_port_a < 0 || temp_port_b < 0)
            return;
        int[] route = { temp_port_a, temp_port_b, temp_port_c, temp_port_d };
        for (int i = 0; i < 4 && route[i] >= 0; i++)
        {
            int next = (i == 3 || route[i + 1] < 0) ? route[0] : route[i + 1];
            if (!FitsFullTank(route[i], next))
            {
                ShowMessageBox(1, 107, null, false);
                return;
            }
        }

        string data = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}", Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx,
            temp_port_a, temp_port_b, temp_port_c, temp_port_d, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/set_regular_operation.php", data, true, -1);
    }

    bool FitsFullTank(int from, int to)
    {
        Global.user_ship ship = g.gl.UserShip[g.gl.SelectedShipIdx];
        float m_day = g.gl.RouteDistance[from, to] / (ship.regular_speed * g.gl.ShipSpeedLevel[ship.speed]) / 24;
        return g.gl.ShipInfo[ship.model].fuel_tank - ship.fuel_consumption * g.gl.ShipUsedFuelBySpeed[ship.speed] * m_day >= 0;
    }

    protected override void ResponseFromServer(string content)
    {
        string[] value = Regex.Split(content, "` ");
        if (value[value.Length - 1].Equals("set_regular_operation_ok"))
        {
            // The liner loop (GameTimer) takes the anchored ship from here: maintenance, cargo, departure.
            // A ship whose voyage has just ended is anchored for it.
            int ship_idx = g.gl.SelectedShipIdx;
            if (g.gl.UserShip[ship_idx].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE)
                g.gl.UserShip[ship_idx].status = (int)Global.SHIP_STATUS.ANCHOR;
            g.gl.UserShip[ship_idx].regular_operation = 1;
            g.gl.UserShip[ship_idx].port[2] = temp_port_a;
            g.gl.UserShip[ship_idx].port[3] = temp_port_b;
            g.gl.UserShip[ship_idx].port[4] = temp_port_c;
            g.gl.UserShip[ship_idx].port[5] = temp_port_d;
            g.gl.UserShip[ship_idx].maintain_ready = true;
            if (g.port_vc != null)
                g.port_vc._ShipInfo.updateView();
            OnClose();
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }

    public void OnClose()
    {
        g.regular_operation_vc = null;
        Destroy(gameObject);
    }
}
