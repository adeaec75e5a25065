/*
 * Shows the contract at main_idx in g.gl.SelectedContractList: small item image, item name,
 * destination, weight, fare and a mark for its selected flag. A tap passes main_idx to
 * unit_controller, which must be a ContractListVC.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the port's contract list (ContractListVC): a contract of g.gl.SelectedContractList.
/// </summary>
public class ContractListUnit : ScrollViewUnit
{
    public Image imageItem;
    public Text textItem;
    public Text textToPort;
    public Text textWeight;
    public Text textFare;
    public GameObject imageSelected;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        imageItem.sprite = g.gl.ContractItemSmall[g.gl.SelectedContractList[main_idx].item];
        textItem.text = g.sub_lang.getString("item_" + g.gl.SelectedContractList[main_idx].item);
        textToPort.text = g.gl.PortInfo[g.gl.SelectedContractList[main_idx].port_to].name;
        textWeight.text = string.Format("{0} t", Currency.currency(g.gl.SelectedContractList[main_idx].weight));
        textFare.text = Currency.currencyS(g.gl.SelectedContractList[main_idx].fare);
        // The mark is set on every update, so a reused row shows the current contract's state.
        imageSelected.SetActive(g.gl.SelectedContractList[main_idx].selected);
    }

    public void OnSelectUnit()
    {
        ((ContractListVC)unit_controller).OnSelectContract(main_idx);
    }
}
