/*
 * updateView stores the destination. Choosing the current port clears the labels and disables the
 * cast-off button; any other port shows its name, distance and days at sea. OnMap opens the world
 * map: a tapped port is held in map_port, and confirming applies it. OnCastOff checks fuel, fixes
 * arrival_time and sends the departure. A successful reply writes the route and the departure
 * snapshot into the ship record and takes the ship out of the port view. g.gl.SelectedShipIdx must
 * name the departing ship from the check until the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Departure panel of the port, PortVC._CastOff. selected_to_port_idx is the chosen destination;
/// while it equals g.gl.SelectedPortIdx no destination is chosen. The destination is picked on the
/// world map (UNREGULAR_DEPARTURE) or by tapping a cargo bound for it.
/// </summary>
public class CastOffVC : NetworkObject
{
    public Button buttonMap;
    public Button buttonCastOff;
    public Text textToPort;
    public Text textDistance;
    public Text textArrivalDay;

    [HideInInspector]
    public int selected_to_port_idx = -1;

    private WorldMapVC world_map_vc;
    private int map_port = -1;
    private long arrival_time;

    public void updateView(int port)
    {
        // The current port is stored too; holding it is how "no destination" is kept.
        selected_to_port_idx = port;
        if (port == g.gl.SelectedPortIdx)
        {
            textToPort.text = string.Empty;
            textDistance.text = string.Empty;
            textArrivalDay.text = string.Empty;
            SetGui.SetButtonDisable(buttonCastOff);
        }
        else
        {
            textToPort.text = g.gl.PortInfo[port].name;
            // RouteDistance is indexed [from, to] and truncated to int before formatting.
            textDistance.text = string.Format("{0} nm", Currency.currency((int)g.gl.RouteDistance[g.gl.SelectedPortIdx, port]));
            // The clock counts 100 units a day, so dividing by 100 gives days: 250 shows as "2.5".
            textArrivalDay.text = string.Format("{0:f1} {1}", TravelSeconds(port) / 100f, g.sub_lang.getString("day"));
            SetGui.SetButtonEnable(buttonCastOff);
        }
    }

    // Time at sea on the game clock (100 a day), as the regular-route departure reckons it (GameTimer).
    int TravelSeconds(int port)
    {
        Global.user_ship ship = g.gl.UserShip[g.gl.SelectedShipIdx];
        // This is integer arithmetic that multiplies by 10000 before dividing. For example,
        // distance 1200, regular_speed 10 and speed level 50 give 1200*10000/(10*50*24) = 1000,
        // which is 10.0 days; any remainder is truncated.
        return (int)g.gl.RouteDistance[g.gl.SelectedPortIdx, port] * 10000 / (ship.regular_speed * g.gl.ShipSpeedLevel_Int[ship.speed] * 24);
    }

    public void OnMap()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);
        world_map_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/WorldMapVC")).GetComponent<WorldMapVC>();
        world_map_vc.Init(WorldMapVC.MAP_MODE.UNREGULAR_DEPARTURE);
        // A destination equal to the current port goes to the map as -1, so no destination is
        // marked.
        world_map_vc.SetPort(g.gl.SelectedPortIdx, selected_to_port_idx == g.gl.SelectedPortIdx ? -1 : selected_to_port_idx);
        world_map_vc.AddTouchPortListener(OnSelectPort);
        world_map_vc.AddTouchConfirmListener(OnConfirmPort);
        // Resetting map_port means a confirm with no new tap changes nothing.
        map_port = -1;
    }

    public void OnSelectPort(int port)
    {
        map_port = port;
    }

    public void OnConfirmPort()
    {
        // If no port was tapped, confirming only closes the map; otherwise the destination is
        // applied and the ship info and contract pointer are shown.
        if (map_port >= 0)
        {
            updateView(map_port);
            g.port_vc._ShipInfo.ShowChangeShipStateByContract(true);
            g.port_vc._PortManager.ShowSelectedContractPointer(true);
        }
        world_map_vc.Close();
    }

    /// <summary>
    /// The ship sails with its cargo for the chosen port, if its fuel lasts the voyage (106).
    /// </summary>
    public void OnCastOff()
    {
        // Nothing happens with no destination, or when the destination is the current port.
        if (selected_to_port_idx < 0 || selected_to_port_idx == g.gl.SelectedPortIdx)
            return;

        Global.user_ship ship = g.gl.UserShip[g.gl.SelectedShipIdx];
        // This uses the float speed table ShipSpeedLevel, whereas TravelSeconds uses
        // ShipSpeedLevel_Int.
        float m_day = g.gl.RouteDistance[g.gl.SelectedPortIdx, selected_to_port_idx] / (ship.regular_speed * g.gl.ShipSpeedLevel[ship.speed]) / 24;
        // The load factor runs from 0.1 for an empty ship up to 1.0 at full dwt. For example,
        // loads 500 of dwt 1000 give 0.1 + 0.45 = 0.55 of the full burn.
        float consumed_fuel = ship.fuel_consumption * g.gl.ShipUsedFuelBySpeed[ship.speed] * (0.1f + 0.9f * ((float)ship.loads / (float)ship.dwt)) * m_day;
        if (ship.fuel_level - consumed_fuel < 0)
        {
            ShowMessageBox(1, 106, null, false);
            return;
        }

        // arrival_time is kept in a field so the reply handler stores the same time that was sent.
        arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, TravelSeconds(selected_to_port_idx));
        string contracts = string.Empty;
        // Each id gets a leading "` ", so "{6}{7}" gives the count followed by the ids. For
        // example, ids 11 and 12 give "2` 11` 12".
        for (int i = 0; i < ship.contract_num; i++)
            contracts += string.Format("` {0}", ship.contract_id[i]);
        string data = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}{7}` {8}` {9}` {10}", Global.GetRequestID(), ship.idx, selected_to_port_idx,
            ship.speed, arrival_time, ship.loads, ship.contract_num, contracts, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/depart_ship.php", data, true, -1);
    }

    protected override void ResponseFromServer(string content)
    {
        string[] value = Regex.Split(content, "` ");
        if (value[value.Length - 1].Equals("depart_ship_ok"))
        {
            // ship_idx is saved first, because SelectedShipIdx is cleared further down.
            int ship_idx = g.gl.SelectedShipIdx;
            g.gl.UserShip[ship_idx].port[0] = g.gl.SelectedPortIdx;
            g.gl.UserShip[ship_idx].port[1] = selected_to_port_idx;
            g.gl.UserShip[ship_idx].status = (int)Global.SHIP_STATUS.NAVIGATING;
            g.gl.UserShip[ship_idx].depart_time = g.gl.CurrentTime;
            g.gl.UserShip[ship_idx].arrival_time = arrival_time;
            // Lifetime, maintenance and fuel are copied as they stand at departure.
            g.gl.UserShip[ship_idx].int_depart_lifetime = g.gl.UserShip[ship_idx].int_lifetime;
            g.gl.UserShip[ship_idx].int_depart_maintenance = g.gl.UserShip[ship_idx].int_maintenance;
            g.gl.UserShip[ship_idx].int_depart_fuel_level = g.gl.UserShip[ship_idx].int_fuel_level;

            // The ship leaves the wharf as a listed or sold ship does.
            g.port_vc.showCastOff(false);
            g.port_vc._PortManager.CastOffSelectedShip(ship_idx);
            g.port_vc.updateCurrentPortData();
            g.gl.SelectedShipIdx = -1;
            g.port_vc._ShipInfo.gameObject.SetActive(false);
            g.port_vc.ContractObjects.SetActive(false);
            // Once no ships remain in the port, the world map button's animation is turned on.
            if (g.port_vc.totalShipNum == 0)
                g.port_vc.aniButtonWorldMap.enabled = true;
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }
}
