using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one contract box tapped in the port, prefab "Subview/Port/ContractDetailVC". It shows
/// either a contract offered at the port or a contract already loaded on a ship.
/// </summary>
public class ContractDetailVC : MonoBehaviour
{
    public Text textItem;
    public Text textToPort;
    public Text textWeight;
    public Text textFare;

    /// <summary>
    /// id indexes g.gl.SelectedContractList, the contracts offered at this port.
    /// </summary>
    public void updateView(int id)
    {
        showContract(g.gl.SelectedContractList[id].item, g.gl.SelectedContractList[id].port_to,
            g.gl.SelectedContractList[id].weight, g.gl.SelectedContractList[id].fare);
    }

    /// <summary>
    /// id is the contract slot of UserShip[ship_idx].
    /// </summary>
    public void updateView(int ship_idx, int id)
    {
        showContract(g.gl.UserShip[ship_idx].contract_item[id], g.gl.UserShip[ship_idx].contract_port_to[id],
            g.gl.UserShip[ship_idx].contract_weight[id], g.gl.UserShip[ship_idx].contract_fare[id]);
    }

    private void showContract(int item, int port_to, int weight, int fare)
    {
        textItem.text = g.sub_lang.getString("item_" + item);
        textToPort.text = g.gl.PortInfo[port_to].name;
        textWeight.text = string.Format("{0} t", Currency.currency(weight));
        textFare.text = Currency.currency(fare);
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
