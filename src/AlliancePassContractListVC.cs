/*
 * Shows the alliance's contract transfer offers, split into four ship-type tabs, and lets the
 * player take another company's offer or withdraw their own. Start builds the view and asks the
 * server for the list. ResponseFromServer reads each reply according to the request_idx set just
 * before the matching request, fills PassContractList, and refreshes the tab badges and scroll
 * order. GetOrder turns the current sort settings into a rank for each item in the selected tab,
 * and it saves those settings each time it runs. Picking an item opens a confirmation box, and
 * CloseMessage_Ok then sends the take or cancel request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class AlliancePassContractListVC : NetworkObject
{
    #region Constants

    /// <summary>
    /// Tags the request now in flight so that ResponseFromServer knows how to read the reply.
    /// </summary>
    private enum REQUEST
    {
        GET_PASS_CONTRACT,
        TAKE_PASS_CONTRACT,
        CANCEL_PASS_CONTRACT
    };

    /// <summary>
    /// Points passed to the alliance screen's updateAlliancePoint after a takeover succeeds.
    /// </summary>
    private const int PASS_CONTRACT_ALLIANCE_POINT = 1;

    #endregion Constants

    #region Attributes

    public GameObject objSortByExpanded;
    public Text textTitle;

    public Button[] buttonShipType;
    public Sprite[] spriteButtonShipType;
    public Image[] imageContractNum;
    public Text[] textContractNum;

    public Text textSortBy;
    public Button[] buttonSortBy;
    public Sprite[] spriteSortBy;
    public RectTransform rectTrSortOrder;

    public ScrollViewController scrollView;

    /// <summary>
    /// 0 or 1, where 1 reverses the ranks from GetOrder and turns the sort arrow by 180 degrees.
    /// </summary>
    private int sort_order;
    /// <summary>
    /// Index 0 to 5 into string_sort_by and buttonSortBy, and it picks the comparison branch in
    /// GetOrder.
    /// </summary>
    private int sort_by;
    private bool show_sort_by;
    private string[] string_sort_by;

    /// <summary>
    /// Only the last request sent is remembered, so each reply is read by the type of the most
    /// recent request.
    /// </summary>
    private REQUEST request_idx;

    /// <summary>
    /// One transfer offer. It is filled from the server reply in the order idx, user_idx,
    /// port_from, port_to, item, period, weight_year, fare, earn_experience, company_name, which
    /// differs from the declaration order.
    /// </summary>
    public struct pass_contract
    {
        public int idx;
        public int user_idx;
        public string company_name;
        public int item;
        public int port_from;
        public int port_to;
        public int period;
        public int weight_year;
        public int fare;
        public int earn_experience;

        public bool selected;
    }

    /// <summary>
    /// Four lists, one per tab, indexed by the tab value worked out from item while parsing.
    /// </summary>
    public List<List<pass_contract>> PassContractList = new List<List<pass_contract>>();
    /// <summary>
    /// The current tab index (0 to 3). It indexes PassContractList, buttonShipType and the
    /// required-license check.
    /// </summary>
    [HideInInspector]
    public int select_tab;
    /// <summary>
    /// Position inside PassContractList[select_tab] of the item last picked. The take and cancel
    /// replies read and remove the entry at this position, using select_tab as it is when the reply
    /// arrives.
    /// </summary>
    int selected_pass_contract_idx;
    /// <summary>
    /// Indexed by item / 30, plus one when item is 70 or more, which is one more than the tab
    /// index. It has five slots so that index 4 is valid.
    /// </summary>
    float[] speed_by_ship_type = new float[5];

    #endregion Attributes

    #region Operations

    // Use this for initialization
    void Start()
    {
        // InitView must run first, because updateView reads string_sort_by, which only exists
        // after InitView.
        InitView();
        updateView();
        
        // Set before sending so that the reply is handled as the contract list.
        request_idx = REQUEST.GET_PASS_CONTRACT;
        string str_send = string.Format("{0}` " +
                                        "{1}` " +
                                        "{2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("alliance/get_transfer_contract.php", str_send);
    }

    void InitView()
    {
        // Registers this screen globally; OnClose clears the reference again.
        g.alliance_pass_contract_list_vc = this;

        speed_by_ship_type[(int)Global.SHIP_TYPE.MOTORLINER] = 21f;
        speed_by_ship_type[(int)Global.SHIP_TYPE.SUPER_LINER] = 13f;
        speed_by_ship_type[(int)Global.SHIP_TYPE.SUPER_TANKER] = 19f;
        speed_by_ship_type[(int)Global.SHIP_TYPE.CONTAINER_LINER] = 22f;

        string_sort_by = new string[6];
        string_sort_by[0] = g.sub_lang.getString("departure_city");
        string_sort_by[1] = g.sub_lang.getString("arrival_city");
        string_sort_by[2] = g.sub_lang.getString("weight");
        string_sort_by[3] = g.sub_lang.getString("shipping_fee");
        string_sort_by[4] = g.sub_lang.getString("contract_time");
        string_sort_by[5] = g.sub_lang.getString("company_name");

        for(int i=0; i<6; i++)
        {
            buttonSortBy[i].GetComponentInChildren<Text>().text = string_sort_by[i];
        }

        // The four tab lists must exist before select_tab indexes them below and in GetOrder.
        for (int i = 0; i < 4; i++)
        {
            PassContractList.Add(new List<pass_contract>());

            imageContractNum[i].gameObject.SetActive(false);
        }

        // Restores the last tab and sort settings kept in g.gl.
        select_tab = g.gl.SavePassContractShipType;
        sort_by = g.gl.SavePassContractSortType;
        sort_order = g.gl.SavePassContractSortReverse;

        // The lists are still empty here, so the scroll view starts with a count of 0 and an empty
        // order.
        scrollView.Init(this, 14, PassContractList[select_tab].Count, GetOrder());
    }

    public void updateView()
    {
        textTitle.text = string.Format("{0}", g.sub_lang.getString("alliance_pass_contract_list"));

        objSortByExpanded.SetActive(show_sort_by);

        // Arrow up for order 0, flipped for order 1.
        if (sort_order == 0)
        {
            rectTrSortOrder.localRotation = Quaternion.identity;
        }
        else
        {
            rectTrSortOrder.localRotation = Quaternion.Euler(0, 0, 180f);
        }

        textSortBy.text = string_sort_by[sort_by];

        // Marks only the active sort button with the second sprite.
        for (int i = 0; i < 6; i++)
        {
            if (i == sort_by)
            {
                buttonSortBy[i].image.sprite = spriteSortBy[1];
            }
            else
            {
                buttonSortBy[i].image.sprite = spriteSortBy[0];
            }
        }


    }

    public void SelectedShipType(int ship_type)
    {
        g.gl.PlayEffect(SFX.TAB);

        // Remembers the tab in g.gl so that InitView can restore it next time.
        g.gl.SavePassContractShipType = ship_type;

        select_tab = ship_type;
        updatePassContractListScroll(select_tab);
    }

    public void updatePassContractListScroll(int ship_type)
    {
        // Shows a count badge on each tab with offers and greys out the tabs with none.
        for (int i = 0; i < 4; i++)
        {
            if (PassContractList[i].Count > 0)
            {
                imageContractNum[i].gameObject.SetActive(true);
                textContractNum[i].text = PassContractList[i].Count.ToString();
                buttonShipType[i].image.color = Color.white;
            }
            else
            {
                imageContractNum[i].gameObject.SetActive(false);
                buttonShipType[i].image.color = Color.gray;
            }
        }

        for (int i = 0; i < 4; i++)
        {
            buttonShipType[i].image.sprite = spriteButtonShipType[0];
        }

        // All tab sprites are reset first, so only the active tab keeps the highlight.
        buttonShipType[ship_type].image.sprite = spriteButtonShipType[1];

        scrollView.SetItemOrder(GetOrder());
    }

    /// <summary>
    /// Ranks each item by counting pairwise wins. Each pair adds exactly one to one of its two
    /// items, so the ranks 0 to n-1 come out distinct, and ties go to the later index. For sort_by
    /// 0, 1 and 5 the larger string gets the higher rank (ascending). For 2, 3 and 4 the smaller
    /// value gets the higher rank (descending). An empty tab gives an empty array.
    /// </summary>
    int[] GetOrder()
    {
        int[] order = new int[PassContractList[select_tab].Count];
        int item_num = PassContractList[select_tab].Count;

        for (int i = 0; i < order.Length; i++)
        {
            order[i] = 0;
        }

        if (sort_by == 0) // 출발 항구로 정렬
        {
            // Example with departure names B, A, C: B>A gives order[0]++, B<C gives order[2]++,
            // and A<C gives order[2]++, so order is [1,0,2].
            for (int i = 0; i < item_num - 1; i++)
            {
                for (int j = i + 1; j < item_num; j++)
                {
                    int result = string.CompareOrdinal(g.gl.PortInfo[PassContractList[select_tab][i].port_from].name, g.gl.PortInfo[PassContractList[select_tab][j].port_from].name);

                    if (result > 0)
                        order[i]++;
                    else
                        order[j]++;
                }
            }
        }
        else if (sort_by == 1) // 도착 항구로 정렬
        {
            for (int i = 0; i < item_num - 1; i++)
            {
                for (int j = i + 1; j < item_num; j++)
                {
                    int result = string.CompareOrdinal(g.gl.PortInfo[PassContractList[select_tab][i].port_to].name, g.gl.PortInfo[PassContractList[select_tab][j].port_to].name);

                    if (result > 0)
                        order[i]++;
                    else
                        order[j]++;
                }
            }
        }
        else if (sort_by == 2)
        {
            // A local speed table with the same values as speed_by_ship_type, sized by the
            // ship-type count.
            float[] speed = new float[(int)Global.SHIP_TYPE.SIZE];
            speed[(int)Global.SHIP_TYPE.MOTORLINER] = 21f;
            speed[(int)Global.SHIP_TYPE.SUPER_LINER] = 13f;
            speed[(int)Global.SHIP_TYPE.SUPER_TANKER] = 19f;
            speed[(int)Global.SHIP_TYPE.CONTAINER_LINER] = 22f;

            for (int i = 0; i < item_num - 1; i++)
            {
                for (int j = i + 1; j < item_num; j++)
                {
                    float distance1;

                    // RouteDistance is read with the smaller port index first, so each route is
                    // looked up the same way whichever way it runs.
                    if (PassContractList[select_tab][i].port_to > PassContractList[select_tab][i].port_from)
                        distance1 = g.gl.RouteDistance[PassContractList[select_tab][i].port_from, PassContractList[select_tab][i].port_to];
                    else
                        distance1 = g.gl.RouteDistance[PassContractList[select_tab][i].port_to, PassContractList[select_tab][i].port_from];

                    // item / 30, plus one when item is 70 or more. Item 45 gives 1, item 65 gives
                    // 2, and item 75 gives 3.
                    int ship_type1 = PassContractList[select_tab][i].item / 30;
                    if (PassContractList[select_tab][i].item >= 70)
                        ship_type1++;

                    // Round-trip days with a 1.1 margin. For a distance of 4200 at speed 21:
                    // 4200*2/21 = 400 hours, which is 16.67 days, times 1.1 = 18.33 days. That
                    // allows floor(365/18.33) = 19 trips, so a weight_year of 19000 gives 1000 per
                    // trip.
                    float days1 = distance1 * 2 / speed[ship_type1] / 24 * 1.1f;
                    
                    int available_contract_num1 = (int)Mathf.Floor(365 / days1);
                    int fare1 = (int)(PassContractList[select_tab][i].weight_year / (float)available_contract_num1);

                    float distance2;

                    if (PassContractList[select_tab][j].port_to > PassContractList[select_tab][j].port_from)
                        distance2 = g.gl.RouteDistance[PassContractList[select_tab][j].port_from, PassContractList[select_tab][j].port_to];
                    else
                        distance2 = g.gl.RouteDistance[PassContractList[select_tab][j].port_to, PassContractList[select_tab][j].port_from];

                    int ship_type2 = PassContractList[select_tab][j].item / 30;
                    if (PassContractList[select_tab][j].item >= 70)
                        ship_type2++;

                    float days2 = distance2 * 2 / speed[ship_type2] / 24 * 1.1f;

                    int available_contract_num2 = (int)Mathf.Floor(365 / days2);
                    int fare2 = (int)(PassContractList[select_tab][j].weight_year / (float)available_contract_num2);

                    // The item with the larger per-trip weight gets the lower rank, so the
                    // heaviest comes first at sort_order 0.
                    if(fare1 < fare2)
                        order[i]++;
                    else
                        order[j]++;
                }
            }
        }
        else if (sort_by == 3)
        {
            for (int i = 0; i < item_num - 1; i++)
            {
                for (int j = i + 1; j < item_num; j++)
                {
                    // The larger fare gets the lower rank, so the highest fare comes first.
                    if (PassContractList[select_tab][i].fare < PassContractList[select_tab][j].fare)
                    {
                        order[i]++;
                    }
                    else
                    {
                        order[j]++;
                    }
                }
            }
        }
        else if (sort_by == 4)
        {
            for (int i = 0; i < item_num - 1; i++)
            {
                for (int j = i + 1; j < item_num; j++)
                {
                    // The longer period comes first.
                    if (PassContractList[select_tab][i].period < PassContractList[select_tab][j].period)
                    {
                        order[i]++;
                    }
                    else
                    {
                        order[j]++;
                    }
                }
            }
        }
        else if (sort_by == 5)
        {
            for (int i = 0; i < item_num - 1; i++)
            {
                for (int j = i + 1; j < item_num; j++)
                {
                    int result = string.CompareOrdinal(PassContractList[select_tab][i].company_name, PassContractList[select_tab][j].company_name);

                    if (result > 0)
                        order[i]++;
                    else
                        order[j]++;
                }
            }
        }

        // Mirrors the ranks. With n=3, [1,0,2] becomes [1,2,0].
        if (sort_order == 1)
        {
            int[] temp = (int[])order.Clone();

            for (int i = 0; i < order.Length; i++)
            {
                order[i] = order.Length - temp[i] - 1;
            }
        }

        // Every reorder also saves the sort settings, both in g.gl and in PlayerPrefs.
        g.gl.SavePassContractSortType = sort_by;
        g.gl.SavePassContractSortReverse = sort_order;
        PlayerPrefs.SetInt("SAVE_PASS_CONTRACT_TYPE", sort_by);
        PlayerPrefs.SetInt("SAVE_PASS_CONTRACT_REVERSE", sort_order);

        return order;
    }

    public void OnSelectUnit(int main_idx)
    {
        // Other companies' offers lead to a takeover prompt, and the player's own offers lead to a
        // cancel prompt.
        if (PassContractList[select_tab][main_idx].user_idx != g.gl.User.user_idx)
        {
            selected_pass_contract_idx = main_idx;

            // Tab 0 needs license 1, and tabs 1 to 3 need select_tab + 2, which is 3, 4 or 5.
            int required_license = -1;
            if (select_tab == 0)
                required_license = 1;
            else
                required_license = select_tab + 2;

            if (g.gl.User.license < required_license)
            {
                ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL);
            }
            else
            {
                // Same derivation as in GetOrder, so it indexes speed_by_ship_type.
                int ship_type = PassContractList[select_tab][main_idx].item / 30;
                if (PassContractList[select_tab][main_idx].item >= 70)
                    ship_type++;

                float distance;

                if (PassContractList[select_tab][main_idx].port_to > PassContractList[select_tab][main_idx].port_from)
                    distance = g.gl.RouteDistance[PassContractList[select_tab][main_idx].port_from, PassContractList[select_tab][main_idx].port_to];
                else
                    distance = g.gl.RouteDistance[PassContractList[select_tab][main_idx].port_to, PassContractList[select_tab][main_idx].port_from];

                float days = distance * 2 / speed_by_ship_type[ship_type] / 24 * 1.1f;
                int available_contract_num = (int)Mathf.Floor(365 / days);

                int fare = (int)(PassContractList[select_tab][main_idx].weight_year / (float)available_contract_num);
                // Integer division rounds up to the next hundred, and a value already on a hundred
                // still moves up: 1050 gives 1100, and 1000 also gives 1100.
                fare = (fare + 100) / 100 * 100;
                int deposit = fare;

                // Message 243 is shown for refrigeration items and 239 for all others, and both
                // carry the deposit. CloseMessage_Ok treats the two the same.
                if (Function.IsRefrigerationItem(PassContractList[select_tab][main_idx].item))
                {
                    ShowMessageBox(3, 243, Currency.currency(deposit));
                }
                else
                {
                    ShowMessageBox(3, 239, Currency.currency(deposit));
                }
            }
        }
        else
        {
            // Own offer: index 241 is the cancel confirmation.
            selected_pass_contract_idx = main_idx;
            ShowMessageBox(3, 241);
        }
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        // Confirming either takeover prompt sends the offer id in the backtick-separated format
        // the server expects.
        if (message_index == 239 || message_index == 243)
        {
            request_idx = REQUEST.TAKE_PASS_CONTRACT;
            string str_send = string.Format("{0}` " +
                                            "{1}` " +
                                            "{2}` " +
                                            "{3}` " +
                                            "{4}", Global.GetRequestID(), PassContractList[select_tab][selected_pass_contract_idx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("alliance/takeover_contract.php", str_send);
        }
        else if (message_index == 241)
        {
            // Confirming the cancel prompt sends the same fields to the cancel endpoint.
            request_idx = REQUEST.CANCEL_PASS_CONTRACT;
            string str_send = string.Format("{0}` " +
                                            "{1}` " +
                                            "{2}` " +
                                            "{3}` " +
                                            "{4}", Global.GetRequestID(), PassContractList[select_tab][selected_pass_contract_idx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("alliance/cancel_transfer_contract.php", str_send);
        }
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.GET_PASS_CONTRACT)
        {
            int index = 0;

            // Replies use the same backtick-and-space separator as the requests.
            string[] args = Regex.Split(content, "` ");

            // A successful list reply ends with its status token, and the data tokens come before
            // it.
            if (args[args.Length - 1].Equals("get_transfer_contract_ok"))
            {
                // The lists are replaced, not merged, so removed offers disappear on each refresh.
                for (int i = 0; i < 4; i++)
                {
                    PassContractList[i].Clear();
                }

                // The first token is the offer count, and each offer then takes ten tokens.
                int cnt = int.Parse(args[index++]);

                for (int i = 0; i < cnt; i++)
                {
                    pass_contract pc;
                    pc = new pass_contract();

                    pc.idx = int.Parse(args[index++]);
                    pc.user_idx = int.Parse(args[index++]);
                    pc.port_from = int.Parse(args[index++]);
                    pc.port_to = int.Parse(args[index++]);
                    pc.item = int.Parse(args[index++]);
                    pc.period = int.Parse(args[index++]);
                    pc.weight_year = int.Parse(args[index++]);
                    pc.fare = int.Parse(args[index++]);
                    pc.earn_experience = int.Parse(args[index++]);
                    pc.company_name = args[index++];

                    // Tab index is item / 30 - 1, plus one at 70 or more. Items 30 to 59 go to tab
                    // 0, 60 to 69 to tab 1, 70 to 89 to tab 2, and 90 to 119 to tab 3.
                    int ship_type = pc.item / 30 - 1;
                    if (pc.item >= 70)
                        ship_type++;

                    // Pier level is indexed by item / 30, not by the tab index.
                    int cargo_type = pc.item / 30;

                    // Offers are dropped without notice unless both ports exist and both have a
                    // pier for this cargo type.
                    if (g.gl.PortInfo[pc.port_from].exist == 1 && g.gl.PortInfo[pc.port_to].exist == 1 &&
                        g.gl.PortInfo[pc.port_from].pier_level[cargo_type] > 0 && g.gl.PortInfo[pc.port_to].pier_level[cargo_type] > 0)
                        PassContractList[ship_type].Add(pc);
                }

                updatePassContractListScroll(select_tab);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.TAKE_PASS_CONTRACT)
        {
            int index = 0;

            string[] args = Regex.Split(content, "` ");

            if (args[args.Length - 1].Equals("takeover_contract_ok"))
            {
                // Appends the taken offer at the end of the player's long-contract array, then
                // increments the count.
                int idx = g.gl.UserLongContractNum;

                g.gl.UserLongContract[idx].idx = PassContractList[select_tab][selected_pass_contract_idx].idx;
                g.gl.UserLongContract[idx].port_from = PassContractList[select_tab][selected_pass_contract_idx].port_from;
                g.gl.UserLongContract[idx].port_to = PassContractList[select_tab][selected_pass_contract_idx].port_to;
                g.gl.UserLongContract[idx].item = PassContractList[select_tab][selected_pass_contract_idx].item;
                g.gl.UserLongContract[idx].status = 0;
                g.gl.UserLongContract[idx].period = PassContractList[select_tab][selected_pass_contract_idx].period;
                g.gl.UserLongContract[idx].weight_year = PassContractList[select_tab][selected_pass_contract_idx].weight_year;
                g.gl.UserLongContract[idx].fare_year = PassContractList[select_tab][selected_pass_contract_idx].fare;
                // The only value the reply carries is the contract time, in its first token.
                g.gl.UserLongContract[idx].contract_time = long.Parse(args[index++]);
                g.gl.UserLongContract[idx].start_time = 0;
                g.gl.UserLongContract[idx].current_period = 0;
                g.gl.UserLongContract[idx].shipment_weight = 0;
                g.gl.UserLongContract[idx].complete_weight = 0;
                g.gl.UserLongContract[idx].earn_experience = PassContractList[select_tab][selected_pass_contract_idx].earn_experience;
                g.gl.UserLongContract[idx].hold = 0;
                g.gl.UserLongContract[idx].alliance_id = 0;
                // Marks the contract as transferred once; the alliance id is cleared.
                g.gl.UserLongContract[idx].transfer_cnt = 1;

                g.gl.UserLongContractNum++;

                // Removed locally only after the fields above are copied, because the copy reads
                // this entry.
                PassContractList[select_tab].RemoveAt(selected_pass_contract_idx);
                updatePassContractListScroll(select_tab);

                if (g.game_main_vc != null)
                {
                    g.game_main_vc.UpdateBiddingAndLongContractNum();
                }

                if (g.alliance_vc != null)
                {
                    // Awards the alliance points and decrements the alliance screen's offer
                    // counter if that screen is open.
                    g.alliance_vc.updateAlliancePoint(PASS_CONTRACT_ALLIANCE_POINT);
                    g.alliance_vc.pass_contract_num--;
                    g.alliance_vc.updateView();
                }

                ShowMessageBox(1, 236);
            }
            else if (content.Equals("not_exist_contract"))
            {
                // The offer is already gone on the server, so it is dropped from the local list as
                // well.
                PassContractList[select_tab].RemoveAt(selected_pass_contract_idx);
                updatePassContractListScroll(select_tab);

                if (g.alliance_vc != null)
                {
                    g.alliance_vc.pass_contract_num--;
                    g.alliance_vc.updateView();
                }

                ShowMessageBox(1, 232);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if(request_idx == REQUEST.CANCEL_PASS_CONTRACT)
        {
            // A plain status reply with no data tokens.
            if (content.Equals("cancel_transfer_contract_ok"))
            {
                int index = -1;

                // The offer's idx must be read before the RemoveAt below, since the lookup uses
                // the selected entry.
                for (int i = 0; i < g.gl.UserLongContractNum; i++)
                {
                    if (g.gl.UserLongContract[i].idx == PassContractList[select_tab][selected_pass_contract_idx].idx)
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    // The player keeps the contract; only its alliance link is cleared.
                    g.gl.UserLongContract[index].alliance_id = 0;
                }
                
                PassContractList[select_tab].RemoveAt(selected_pass_contract_idx);
                updatePassContractListScroll(select_tab);

                if (g.alliance_vc != null)
                {
                    g.alliance_vc.pass_contract_num--;
                    g.alliance_vc.updateView();
                }
            }
            else if (content.Equals("not_exist_contract"))
            {
                // The offer and the player's own contract with the same idx no longer exist, so
                // both are removed locally.
                ShowMessageBox(1, 238);

                // 위탁 계약이 하나 없어질 경우, 이에 해당하는 알림도 제거
                int index = -1;
                for (int i = 0; i < g.gl.UserLongContractNum; i++)
                {
                    if (g.gl.UserLongContract[i].idx == PassContractList[select_tab][selected_pass_contract_idx].idx)
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    // Walks backwards so that RemoveAt does not skip the next alarm.
                    for (int i = g.gl.Alarm.Count - 1; i >= 0; i--)
                    {
                        if (g.gl.Alarm[i].msg_index <= (int)Global.ALRAM.COMPLETE_LONG_CONTRACT)
                        {
                            if (g.gl.Alarm[i].arg[0] == g.gl.UserLongContract[index].idx)
                            {
                                g.gl.Alarm.RemoveAt(i);
                            }
                        }
                    }

                    // Deletes the matching contract by shifting the later entries left one slot,
                    // then shrinking the count.
                    for (int i = index; i < g.gl.UserLongContractNum - 1; i++)
                    {
                        g.gl.UserLongContract[i] = g.gl.UserLongContract[i + 1];
                    }

                    g.gl.UserLongContractNum--;

                    if (g.game_main_vc != null)
                    {
                        g.game_main_vc.UpdateBiddingAndLongContractNum();
                    }
                }

                // Dropped from the offer list once the contract cleanup above is done.
                PassContractList[select_tab].RemoveAt(selected_pass_contract_idx);
                updatePassContractListScroll(select_tab);

                if (g.alliance_vc != null)
                {
                    g.alliance_vc.pass_contract_num--;
                    g.alliance_vc.updateView();
                }
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    public void UpdateScrollView()
    {
        scrollView.UpdateScrollView();
    }

    public void OnChangeSortOrder()
    {
        g.gl.PlayEffect(SFX.SORT);

        // Toggles between 0 and 1.
        sort_order = 1 - sort_order;
        updateView();

        scrollView.SetItemOrder(GetOrder());
    }

    public void OnShowSortBy()
    {
        show_sort_by = !show_sort_by;
        updateView();
    }

    public void OnChangeSortBy(int _sort_by)
    {
        g.gl.PlayEffect(SFX.SORT);

        sort_by = _sort_by;
        // Closes the dropdown once a sort key is chosen.
        show_sort_by = false;
        updateView();

        scrollView.SetItemOrder(GetOrder());
    }

    public void OnClose()
    {
        // Clears the global reference before the object is destroyed.
        g.alliance_pass_contract_list_vc = null;
        Destroy(gameObject);
    }

    #endregion Operations

}
