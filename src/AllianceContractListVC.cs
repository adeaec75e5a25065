/*
 * Fetches the alliance contracts open for bidding, sorts them into two ship-type tabs, and lets
 * the player bid on one. The server returns each contract as two leg rows; the GET response merges
 * them into one alliance_contract and files it under the tab computed from its first item.
 * OnSelectContract stores the row index and opens a confirmation, then CloseMessage_Ok sends the
 * bid. A successful reply copies both legs into the global contract slots, refreshes the alliance
 * view and closes the window; if another alliance has taken the contract, it is dropped from the
 * list instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class AllianceContractListVC : NetworkObject
{
    public struct alliance_contract
    {
        public int idx;
        public int port_from;
        public int port_to;
        public int period;      
        /// <summary>
        /// Arrays of length 2, one entry per leg; leg 1 runs opposite to port_from → port_to.
        /// </summary>
        public int[] item;
        public int[] weight;
        public int[] fare;
    }
    /// <summary>
    /// The outer index is the ship-type tab, 0 or 1. The inner lists exist only after a successful
    /// GET response, so tab switching and GetOrder depend on it.
    /// </summary>
    public List<List<alliance_contract>> AllianceContractList = new List<List<alliance_contract>>();

    public Text textTitle;

    public Button[] buttonShipType;
    public Sprite[] spriteButtonShipType;    

    public Image[] imageContractNum;
    public Text[] textContractNum;

    public ScrollViewController scrollView;

    /// <summary>
    /// The tab that the units and the bid read from; it starts at 0 and is reset to 0 after each
    /// load.
    /// </summary>
    [HideInInspector]
    public int selected_tab;
    /// <summary>
    /// Row index, within the selected tab, of the contract awaiting confirmation.
    /// </summary>
    private int selected_contract_arr_idx;

    enum REQUEST
    {
        GET_ALLIANCE_CONTRACT,
        BIDDING_ALLIANCE_CONTRACT
    }
    REQUEST request_idx;

    void Start()
    {
        g.alliance_contract_list_vc = this;

        this.updateView();

        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        this.getAllianceContract();
    }

    public void updateView()
    {
        this.textTitle.text = string.Format("{0}", g.sub_lang.getString("bidding_list"));
    }

    private void getAllianceContract()
    {
        string send = string.Format("{0}` {1}` {2}",
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd);
        RequestToServer("alliance/get_alliance_contract.php", send, true, (int)REQUEST.GET_ALLIANCE_CONTRACT);
    }

    public void SelectedShipType(int ship_type)
    {
        g.gl.PlayEffect(SFX.TAB);

        this.selected_tab = ship_type;
        this.updateBiddingListScroll(this.selected_tab);
    }

    public void updateBiddingListScroll(int ship_type)
    {                
        this.selected_tab = ship_type;

        // Color Setting
        for (int tab = 0; tab < 2; tab++)
        {
            // A tab with contracts shows its count badge and a white button; an empty tab hides
            // the badge and greys its button but can still be selected.
            if (AllianceContractList[tab].Count > 0)
            {
                this.imageContractNum[tab].gameObject.SetActive(true);
                this.textContractNum[tab].text = AllianceContractList[tab].Count.ToString();

                this.buttonShipType[tab].image.color = Color.white;
            }
            else
            {
                this.imageContractNum[tab].gameObject.SetActive(false);
                this.buttonShipType[tab].image.color = Color.gray;
            }
        }

        // Every button gets sprite 0 first and then the selected tab gets sprite 1, so exactly one
        // looks selected.
        for (int tab = 0; tab < 2; tab++)
        {
            this.buttonShipType[tab].image.sprite = this.spriteButtonShipType[0];
        }
        this.buttonShipType[this.selected_tab].image.sprite = this.spriteButtonShipType[1];

        this.scrollView.SetItemOrder(GetOrder());        
    }

    private int[] GetOrder()
    {
        int[] temp = new int[AllianceContractList[this.selected_tab].Count];
        // Identity order, so each tab keeps the order in which the server listed its contracts.
        for (int i = 0; i < temp.Length; i++)
        {
            temp[i] = i;
        }

        return temp;
    }

    public void OnSelectContract(int _main_idx)
    {
        this.selected_contract_arr_idx = _main_idx;

        // CloseMessage_Ok matches 231 to send the bid for this row.
        this.ShowMessageBox(3, 231);
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        if (message_index == 231)
        {
            // Sends the request id, leg 0's contract idx, time, user id and password, joined by "`
            // ".
            string send = string.Format("{0}` {1}` {2}` {3}` {4}",
                Global.GetRequestID(),
                this.AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].idx,
                g.gl.CurrentTime,
                g.gl.UserID,
                g.gl.Passwd);
            RequestToServer("alliance/select_alliance_contract.php", send, true, (int)REQUEST.BIDDING_ALLIANCE_CONTRACT);
        }
    }

    protected override void ResponseFromServer(string content, int request_idx)
    {
        if (request_idx == (int)REQUEST.GET_ALLIANCE_CONTRACT)
        {
            int temp_idx = 0;
            string[] Rstring = Regex.Split(content, "` ");
            if (Rstring[Rstring.Length - 1].Equals("get_alliance_contract_ok"))
            {
                // Alliance Contract Clear                        
                for (int tab = 0; tab < AllianceContractList.Count; tab++)
                {
                    // The inner lists are cleared, then the outer list is emptied and rebuilt with
                    // two fresh tabs, so a reload replaces every contract.
                    this.AllianceContractList[tab].Clear();
                }
                this.AllianceContractList.Clear();

                for (int tab = 0; tab < 2; tab++)
                {
                    this.AllianceContractList.Add(new List<alliance_contract>());
                }

                // The count is of leg rows, two per contract, so 6 rows give 3 contracts. Each
                // contract spans 14 tokens: 4 header fields and 3 item fields on the first row,
                // then 4 skipped header fields and 3 item fields on the second.
                int alliance_contract_num = int.Parse(Rstring[temp_idx++]) / 2;
                for (int i = 0; i < alliance_contract_num; i++)
                {
                    alliance_contract alliance_contract;
                    alliance_contract = new alliance_contract();

                    alliance_contract.item = new int[2];
                    alliance_contract.weight = new int[2];
                    alliance_contract.fare = new int[2];

                    for (int j = 0; j < 2; j++)
                    {
                        if (j == 0)
                        {
                            alliance_contract.idx = int.Parse(Rstring[temp_idx++]);
                            alliance_contract.port_from = int.Parse(Rstring[temp_idx++]);
                            alliance_contract.port_to = int.Parse(Rstring[temp_idx++]);
                            alliance_contract.period = int.Parse(Rstring[temp_idx++]);
                        }
                        else
                        {
                            // The second row's idx, ports and period are skipped; only the first
                            // row's values are kept.
                            temp_idx += 4;
                        }

                        alliance_contract.item[j] = int.Parse(Rstring[temp_idx++]);
                        alliance_contract.weight[j] = int.Parse(Rstring[temp_idx++]);
                        alliance_contract.fare[j] = int.Parse(Rstring[temp_idx++]);
                    }

                    // The tab comes from the first item: items 30–59 give tab 0 and items 60–89
                    // give tab 1, so item 45 gives 45/30 − 1 = 0. Other item values fall outside
                    // the two lists.
                    int ship_idx = (alliance_contract.item[0] / 30) - 1;
                    this.AllianceContractList[ship_idx].Add(alliance_contract);
                }                                
                
                // Init uses the count of the previously selected tab; updateBiddingListScroll(0)
                // then switches to tab 0 and sets the matching order.
                scrollView.Init(this, 10, AllianceContractList[this.selected_tab].Count, GetOrder());

                this.updateBiddingListScroll(0);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.BIDDING_ALLIANCE_CONTRACT)
        {
            int temp_idx = 0;
            string[] Rstring = Regex.Split(content, "` ");
            if (Rstring[Rstring.Length - 1].Equals("select_alliance_contract_ok"))
            {
                // Both leg slots, 0 and 1, of the global contract arrays are overwritten.
                g.gl.AllianceContractNum = 2;
                for (int i = 0; i < g.gl.AllianceContractNum; i++)
                {
                    // Each leg's id is the listed idx plus the leg number.
                    g.gl.AllianceContract[i].idx = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].idx + i;
                    if (i == 0)
                    {
                        g.gl.AllianceContract[i].port_from = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].port_from;
                        g.gl.AllianceContract[i].port_to = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].port_to;
                    }
                    else
                    {
                        // Leg 1 swaps the ports, so it runs back to the origin.
                        g.gl.AllianceContract[i].port_from = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].port_to;
                        g.gl.AllianceContract[i].port_to = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].port_from;
                    }
                    g.gl.AllianceContract[i].item = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].item[i];
                    g.gl.AllianceContract[i].status = 2;
                    g.gl.AllianceContract[i].period = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].period;
                    g.gl.AllianceContract[i].weight = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].weight[i];
                    g.gl.AllianceContract[i].fare = AllianceContractList[this.selected_tab][this.selected_contract_arr_idx].fare[i];
                    g.gl.AllianceContract[i].complete_weight = 0;
                    g.gl.AllianceContract[i].start_time = g.gl.CurrentServerTime;
                    // The end time is the start plus period days at 86400 seconds each; a period
                    // of 5 adds 432000 seconds.
                    g.gl.AllianceContract[i].end_time = DateFunc.getTimeSince(g.gl.CurrentServerTime,
                        g.gl.AllianceContract[i].period * 86400);

                    // Response tokens, read from the start, give each leg's user contract idx in
                    // order, ahead of the status token.
                    g.gl.UserAllianceContract[i].idx = int.Parse(Rstring[temp_idx++]);
                    g.gl.UserAllianceContract[i].complete_weight = 0;
                    g.gl.UserAllianceContract[i].hold = 1;
                }

                g.alliance_vc.updateAllianceContract();
                g.alliance_vc.updateView();

                this.OnClose();
            }
            else if(content.Equals("other_alliance_contracted"))
            {
                // This reply is compared against the whole content, not the last token. The
                // contract is removed from the tab and the order refreshed, and the window stays
                // open.
                this.ShowMessageBox(1, 124);
                this.AllianceContractList[this.selected_tab].RemoveAt(this.selected_contract_arr_idx);
                this.scrollView.SetItemOrder(GetOrder());
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    public void OnClose()
    {
        // As with the board view, the global reference is cleared before the object is destroyed.
        g.alliance_contract_list_vc = null;
        Destroy(this.gameObject);
    }
}
