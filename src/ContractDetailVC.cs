using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one contract box tapped in the port, prefab "Subview/Port/ContractDetailVC": a
/// contract loaded on a ship.
/// </summary>
public class ContractDetailVC : MonoBehaviour
{
    public Text textItem;
    public Text textToPort;
    public Text textWeight;
    public Text textFare;

    /// <summary>
    /// id is the cargo slot of the selected ship, tapped while the contract list is open.
    /// </summary>
    public void updateView(int id)
    {
        updateView(g.gl.SelectedShipIdx, id);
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
