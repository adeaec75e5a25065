using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Regular route setup for the selected ship, prefab "Subview/Port/RegularOperationConfigurationVC".
/// The rows are the long-term contracts the ship's type can carry.
/// </summary>
public class RegularOperationConfigurationVC : MonoBehaviour
{
    public ScrollViewController scrollView;
    // 0 plain, 1 striped, 2 shares one end with the route, 3 fits the route.
    public Sprite[] spriteBackground;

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
    }

    int[] GetOrder()
    {
        int[] order = new int[longTermContractList.Count];
        for (int i = 0; i < order.Length; i++)
            order[i] = i;
        return order;
    }

    public void SelectContractUnit(int main_idx)
    {
        scrollView.SelectedMainIdx = main_idx;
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

    public void OnClose()
    {
        g.regular_operation_vc = null;
        Destroy(gameObject);
    }
}
