using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contract loading panel of the port, PortVC._ContractList, open while PortVC.show_contract_list
/// is set. The rows are g.gl.SelectedContractList, the contracts at the selected ship's wharf that
/// its type can carry and no ship carries yet; ticked ones are loaded onto the ship, which takes
/// them along at departure.
/// </summary>
public class ContractListVC : MonoBehaviour
{
    public ScrollViewController scrollView;
    public Text textTitle;

    void OnEnable()
    {
        // PortVC.OnItems sets show_contract_list before it shows the panel.
        if (g.port_vc != null && g.port_vc.show_contract_list)
            Load();
    }

    void Load()
    {
        int ship_idx = g.gl.SelectedShipIdx;
        int pier = g.port_vc.selected_ship_type;

        g.gl.SelectedContractListNum = 0;
        for (int i = 0; i < g.gl.PortContractNum[pier]; i++)
        {
            if (Function.IsValidShipment(g.gl.UserShip[ship_idx].model, g.gl.PortContract[pier, i].item) && !isAboard(g.gl.PortContract[pier, i].idx))
            {
                g.gl.SelectedContractList[g.gl.SelectedContractListNum] = g.gl.PortContract[pier, i];
                g.gl.SelectedContractList[g.gl.SelectedContractListNum].selected = false;
                g.gl.SelectedContractListNum++;
            }
        }

        g.gl.SelectedShipContractNum = g.gl.UserShip[ship_idx].contract_num;
        for (int i = 0; i < g.gl.SelectedShipContractNum; i++)
        {
            g.gl.SelectedShipContracts[i].item = g.gl.UserShip[ship_idx].contract_item[i];
            g.gl.SelectedShipContracts[i].weight = g.gl.UserShip[ship_idx].contract_weight[i];
        }
        g.gl.SelectedContractInShip = -1;
        g.gl.IsChangedContractList = false;

        textTitle.text = g.sub_lang.getString("shipping");
        int[] order = new int[g.gl.SelectedContractListNum];
        for (int i = 0; i < order.Length; i++)
            order[i] = i;
        scrollView.Init(this, 10, order.Length, order);
    }

    /// <summary>
    /// Loaded cargo stays on the device until the ship sails, so the port's list, downloaded again
    /// on entering, still holds it.
    /// </summary>
    bool isAboard(int contract_idx)
    {
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            for (int k = 0; k < g.gl.UserShip[i].contract_num; k++)
            {
                if (g.gl.UserShip[i].contract_type[k] == 0 && g.gl.UserShip[i].contract_id[k] == contract_idx)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A row tap ticks or unticks the contract; the ship panel previews the load and the fuel.
    /// </summary>
    public void OnSelectContract(int main_idx)
    {
        g.gl.SelectedContractList[main_idx].selected = !g.gl.SelectedContractList[main_idx].selected;
        g.gl.SelectedContractInShip = main_idx;
        g.gl.IsChangedContractList = true;
        g.port_vc._ShipInfo.ShowChangeShipStateByContract(true);

        bool any = false;
        for (int i = 0; i < g.gl.SelectedContractListNum; i++)
            any |= g.gl.SelectedContractList[i].selected;
        g.port_vc._PortManager._ShippingArrow.SetActive(any);
        UpdateScrollView();
    }

    /// <summary>
    /// Loads the ticked contracts into the ship's free slots (six at most, within its dwt) and
    /// takes them off the port's list.
    /// </summary>
    public void OnShipping()
    {
        int ship_idx = g.gl.SelectedShipIdx;
        int weight = g.gl.UserShip[ship_idx].loads;
        int count = g.gl.UserShip[ship_idx].contract_num;
        for (int i = 0; i < g.gl.SelectedContractListNum; i++)
        {
            if (g.gl.SelectedContractList[i].selected)
            {
                weight += g.gl.SelectedContractList[i].weight;
                count++;
            }
        }
        if (count == g.gl.UserShip[ship_idx].contract_num || count > 6 || weight > g.gl.UserShip[ship_idx].dwt)
            return;

        int before_loads = g.gl.UserShip[ship_idx].loads;
        int pier = g.port_vc.selected_ship_type;
        for (int i = 0; i < g.gl.SelectedContractListNum; i++)
        {
            if (!g.gl.SelectedContractList[i].selected)
                continue;
            int k = g.gl.UserShip[ship_idx].contract_num++;
            g.gl.UserShip[ship_idx].contract_id[k] = g.gl.SelectedContractList[i].idx;
            g.gl.UserShip[ship_idx].contract_item[k] = g.gl.SelectedContractList[i].item;
            g.gl.UserShip[ship_idx].contract_weight[k] = g.gl.SelectedContractList[i].weight;
            g.gl.UserShip[ship_idx].contract_fare[k] = g.gl.SelectedContractList[i].fare;
            g.gl.UserShip[ship_idx].contract_port_from[k] = g.gl.SelectedPortIdx;
            g.gl.UserShip[ship_idx].contract_port_to[k] = g.gl.SelectedContractList[i].port_to;
            g.gl.UserShip[ship_idx].contract_deadline[k] = g.gl.SelectedContractList[i].deadline;
            g.gl.UserShip[ship_idx].contract_earn_trust[k] = g.gl.SelectedContractList[i].earn_trust;
            g.gl.UserShip[ship_idx].contract_earn_exp[k] = g.gl.SelectedContractList[i].earn_exp;
            g.gl.UserShip[ship_idx].contract_type[k] = 0;
            g.gl.UserShip[ship_idx].loads += g.gl.SelectedContractList[i].weight;

            for (int j = 0; j < g.gl.PortContractNum[pier]; j++)
            {
                if (g.gl.PortContract[pier, j].idx == g.gl.SelectedContractList[i].idx)
                {
                    for (int m = j; m < g.gl.PortContractNum[pier] - 1; m++)
                        g.gl.PortContract[pier, m] = g.gl.PortContract[pier, m + 1];
                    g.gl.PortContractNum[pier]--;
                    break;
                }
            }
        }

        g.gl.PlayEffect(SFX.LOADING);
        Function.ShippingAnimation(g.port_vc._PortManager._Ships[pier].transform, before_loads, g.gl.UserShip[ship_idx].loads);
        g.port_vc._PortManager.updateContractObject(ship_idx, g.gl.UserShip[ship_idx].contract_item);
        g.port_vc._PortManager._ShippingArrow.SetActive(false);

        g.gl.IsChangedContractList = false;
        g.port_vc.OnCloseContractList();
        g.port_vc._ShipInfo.ShowChangeShipStateByContract(false);
        g.port_vc._ShipInfo.updateView();
    }

    public void UpdateScrollView()
    {
        scrollView.UpdateScrollView();
    }
}
