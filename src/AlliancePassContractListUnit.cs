/*
 * Fills one row from a contract in the list of the currently shown tab: the item picture and name,
 * both ports' flags and names, yearly weight, fare, period and company. A tap hands main_idx back
 * to the list window. UpdateUnit must run before OnSelectUnit, because main_idx is set there.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row in the handed-over contract list; main_idx indexes the shown tab's list of
/// alliance_pass_contract_list_vc.PassContractList.
/// </summary>
public class AlliancePassContractListUnit : ScrollViewUnit
{
    public Image imageItem;
    public Text textItem;
    public Image[] imagePort;
    public Text[] textPort;
    public Text textWeight;
    public Text textFare;
    public Text textPeriod;
    public Text textCompanyName;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        // select_tab chooses the list; main_idx must be within that list's range.
        AlliancePassContractListVC.pass_contract pc = g.alliance_pass_contract_list_vc.PassContractList[g.alliance_pass_contract_list_vc.select_tab][main_idx];

        imageItem.sprite = g.gl.ContractItem[pc.item];
        textItem.text = g.sub_lang.getString(string.Format("item_{0}", pc.item));
        imagePort[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[pc.port_from].country_idx);
        textPort[0].text = g.gl.PortInfo[pc.port_from].name;
        imagePort[1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[pc.port_to].country_idx);
        textPort[1].text = g.gl.PortInfo[pc.port_to].name;
        // The yearly weight is formatted by Currency.currency and shown with a " t" suffix. The
        // fare uses Currency.currencyLS instead.
        textWeight.text = string.Format("{0} t", Currency.currency(pc.weight_year));
        textFare.text = Currency.currencyLS(pc.fare);
        textPeriod.text = string.Format("{0} {1}", pc.period, g.sub_lang.getString("year"));
        textCompanyName.text = pc.company_name;
    }

    public void OnSelectUnit()
    {
        g.alliance_pass_contract_list_vc.OnSelectUnit(main_idx);
    }
}
