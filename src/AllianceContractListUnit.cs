/*
 * Fills one bidding-list row for a round-trip alliance contract, taken from the list view's
 * currently selected tab. Each contract has two legs: leg 0 runs from port_from to port_to and leg
 * 1 runs back. Ports and flags are written in that crossed order, and items, weights and fares
 * come from array slots 0 and 1. Tapping the row hands its index to the list view, which asks for
 * confirmation before bidding.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceContractListUnit : ScrollViewUnit
{
    public Image[] imageItem;
    public Text[] textItem;
    public Image[] imagePort;
    public Text[] textPort;
    public Text[] textDistance;
    public Text[] textDueTime;
    public Text[] textWeight;
    public Text[] textFare;
    
    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;

        int port_from = g.alliance_contract_list_vc.AllianceContractList[g.alliance_contract_list_vc.selected_tab][main_idx].port_from;
        int port_to = g.alliance_contract_list_vc.AllianceContractList[g.alliance_contract_list_vc.selected_tab][main_idx].port_to;

        textPort[0].text = g.gl.PortInfo[port_from].name;
        textPort[1].text = g.gl.PortInfo[port_to].name;
        textPort[2].text = g.gl.PortInfo[port_to].name;
        // Slots 2 and 3 show the return leg, from port_to back to port_from.
        textPort[3].text = g.gl.PortInfo[port_from].name;

        imagePort[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_from].country_idx);
        imagePort[1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_to].country_idx);
        imagePort[2].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_to].country_idx);
        imagePort[3].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_from].country_idx);
                
        float distance;
        // The distance is read with the smaller port index as the first subscript: for ports 5 and
        // 2, in either direction, it reads RouteDistance[2, 5]. Equal ports read [to, from].
        if (port_to > port_from)
        {
            distance = g.gl.RouteDistance[port_from, port_to];
        }
        else
        {
            distance = g.gl.RouteDistance[port_to, port_from];
        }

        for (int i=0; i<2; i++)
        {
            int item_idx = g.alliance_contract_list_vc.AllianceContractList[g.alliance_contract_list_vc.selected_tab][main_idx].item[i];
            imageItem[i].sprite = g.gl.ContractItem[item_idx];
            textItem[i].text = string.Format("{0}", g.sub_lang.getString(string.Format("item_{0}", item_idx)));
            // The due time shows the fixed value 5 followed by the localized day word; the
            // contract's period is not read here.
            textDueTime[i].text = string.Format("{0} {1}", 5, g.sub_lang.getString("day"));
            textWeight[i].text = string.Format("{0} t", Currency.currency(g.alliance_contract_list_vc.AllianceContractList[g.alliance_contract_list_vc.selected_tab][main_idx].weight[i]));
            textFare[i].text = Currency.currencyLS(g.alliance_contract_list_vc.AllianceContractList[g.alliance_contract_list_vc.selected_tab][main_idx].fare[i]);
            // Both legs show the same distance, truncated to whole nautical miles.
            textDistance[i].text = string.Format("{0} nm", Currency.currency((int)distance));
        }
    }

    public void OnSelectUnit()
    {
        g.alliance_contract_list_vc.OnSelectContract(this.main_idx);
    }
}
