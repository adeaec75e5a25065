/*
 * Shows the alliance's long-term contract pair on two tabs, running and previous, with each
 * contract's route, cargo, weight progress and fare, a pause toggle, member contribution rankings
 * and the user's ships that fit the selected contract. Start draws the view from contract data
 * already held globally, then asks the server for details. ResponseFromServer rewrites
 * g.gl.AllianceContract and the member lists, then re-sorts the member scroll view. Tab switches
 * and pause replies redraw through updateView, which calls updateContractState on the running tab.
 * Choosing one of the two contracts rebuilds shipListByRoute and ship_num, which GetOrderShipList
 * reads to rank the ship scroll view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class AllianceContractStateVC : NetworkObject
{
    // Title
    public Text textTitle;
    // Tab
    public Button[] buttonTab;
    public Text[] textButtonTab;
    // Contract Pause
    public Toggle togglAllianceContractPause;
    public Text textTogglAllianceContractPause;
    public Image imageDueTimer;
    public Text textDueTimer;
    // Alliance Contract
    public RectTransform rectAllianceContract;
    public Button[] buttonAllianceContract;
    public Image[] imageItem;
    public Text[] textItem;
    public Image[] imagePort;
    public Text[] textPort;
    public Text[] textDistance;
    public Text[] textCompleteWeight;
    public Text[] textWeight;
    public Text[] textFare;
    public Slider[] sliderTime;
    public Slider[] sliderWeight;
    public Image[] imageSliderWeight;
    // Previous Alliance Contract State
    public GameObject frameResult;
    public Image imageResult;
    // Non Contract
    public GameObject frameNonContract;
    public Text textNonContract;
    // Alliance Point
    public GameObject frameAlliancePoint;
    public Image frameParticipantPoint;
    public Text textParticipantPointText;
    public Text textParticipantPoint;
    public Image iconParticipantPoint;
    public Image frameContributionPoint;
    public Text textContributionPointText;
    public Text textContributionPoint;
    public Image iconContributionPoint;
    // Ship List
    public GameObject FrameShipList;
    public ScrollViewController scrollViewShipList;
    public Text textNoneShip;
    // Member Scroll View
    public Text textCompanyNameText;
    public Text textContainerTrafficText;
    public Text textContributionText;
    public RectTransform FrameMemberScrollView;
    public ScrollViewController scrollView;
    // Sprite
    public Sprite[] spriteResult;

    /// <summary>
    /// 0 shows the running pair and 1 the finished pair; updateView reads contract slots
    /// selected_tab * 2 and selected_tab * 2 + 1.
    /// </summary>
    [HideInInspector] public int selected_tab;
    /// <summary>
    /// Indices into g.gl.UserShip of the ships that match the selected contract; only the first
    /// ship_num entries are current.
    /// </summary>
    [HideInInspector] public int[] shipListByRoute = new int[100];
    /// <summary>
    /// Used directly as a g.gl.AllianceContract index, so values 0 and 1 point into the running
    /// slots whichever tab is shown.
    /// </summary>
    [HideInInspector] public int selected_alliance_contract;
    /// <summary>
    /// Number of valid entries in shipListByRoute, recounted by updateShipListByAllianceContract.
    /// </summary>
    private int ship_num;

    /// <summary>
    /// One member's row in the contribution list; complete_weight is summed when the server lists
    /// the same user_idx under both contracts of a pair.
    /// </summary>
    public class alliance_contract_state
    {
        public int user_idx;
        public string company_name;
        public long complete_weight;
    }

    /// <summary>
    /// Member rows built from running slots 0 and 1.
    /// </summary>
    public List<alliance_contract_state> RunningContractStateList = new List<alliance_contract_state>();
    /// <summary>
    /// Member rows built from finished slots 2 and 3.
    /// </summary>
    public List<alliance_contract_state> PreviousContractStateList = new List<alliance_contract_state>();

    /// <summary>
    /// Ids passed to RequestToServer and matched in ResponseFromServer to tell the two replies
    /// apart.
    /// </summary>
    private enum REQUEST
    {
        GET_ALLIANCE_CONTRACT_DETAIL = 0,
        PAUSE_ALLIANCE_CONTRACT = 1,
    };
    // Use this for initialization
    void Start()
    {
        // Registers this view globally so other views can reach it; OnClose clears the reference
        // again.
        g.alliance_contract_state_vc = this;

        // The member scroll view is sized from the current list count before the server reply
        // arrives; the reply later re-sorts it through SetItemOrder.
        scrollView.Init(this, (int)ScrollViewItem.ALLIANCE_CONTRACT_MEMBER, RunningContractStateList.Count, GetOrder());
        setLang();
        updateView();
        // Runs before scrollViewShipList.Init so that ship_num and shipListByRoute are already
        // computed for the first contract when the ship scroll view is sized.
        OnSelectAllianceContract(0);
        scrollViewShipList.Init(this, (int)ScrollViewItem.ARRANGE_SHIP, ship_num, GetOrderShipList());
        // Request
        string parameter = string.Format("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("alliance/get_alliance_contract_detail.php", parameter, true, (int)REQUEST.GET_ALLIANCE_CONTRACT_DETAIL);
    }

    void setLang()
    {
        textTitle.text = g.sub_lang.getString("alliance_contract_detail");
        textButtonTab[0].text = g.sub_lang.getString("running_contract");
        textButtonTab[1].text = g.sub_lang.getString("previous_contract");
        textCompanyNameText.text = g.sub_lang.getString("company_name");
        textContainerTrafficText.text = g.sub_lang.getString("member_traffic");
        textContributionText.text = g.sub_lang.getString("member_contribution");
        textNonContract.text = g.sub_lang.getString("non_contract");
        textTogglAllianceContractPause.text = g.sub_lang.getString("contract_pause");
    }

    void updateView()
    {
        // Every tab button is reset to white, then the selected one is tinted yellow.
        for (int i = 0; i < 2; i++)
            buttonTab[i].image.color = Color.white;
        buttonTab[selected_tab].image.color = Color.yellow;
        // Tab에 따른 ScrollView position 수정 및 Contract Pause, Due Timer, AlliancePoint on/off
        if (selected_tab == 0)
        {
            FrameShipList.SetActive(true);
            RectTransform scroll = FrameMemberScrollView;
            // The running tab pushes the member list's top edge down to -480 to leave room for the
            // ship list; the previous tab uses -380 because the ship list is hidden there.
            scroll.offsetMax = new Vector2(scroll.offsetMax.x, -480f);
            frameAlliancePoint.SetActive(false);
            // An idx of 0 marks an empty contract slot, which is how ResponseFromServer leaves a
            // slot when the server sends 0.
            if (g.gl.AllianceContract[(int)Alliance_Contract.LONG].idx > 0)
            {
                rectAllianceContract.gameObject.SetActive(true);
                rectAllianceContract.anchoredPosition = new Vector2(0f, -140f);
                imageDueTimer.gameObject.SetActive(true);
                updateContractState();
                frameResult.SetActive(false);
                frameNonContract.SetActive(false);
                togglAllianceContractPause.gameObject.SetActive(true);
                // The toggle is on only when the long contract's hold flag is exactly 1.
                togglAllianceContractPause.isOn = g.gl.UserAllianceContract[(int)Alliance_Contract.LONG].hold == 1 ? true : false;
            }
            else
            {
                rectAllianceContract.gameObject.SetActive(false);
                imageDueTimer.gameObject.SetActive(false);
                frameNonContract.SetActive(true);
                togglAllianceContractPause.gameObject.SetActive(false);
            }
        }
        else
        {
            FrameShipList.SetActive(false);
            RectTransform scroll = FrameMemberScrollView;
            scroll.offsetMax = new Vector2(scroll.offsetMax.x, -380f);
            togglAllianceContractPause.gameObject.SetActive(false);
            imageDueTimer.gameObject.SetActive(false);
            if (g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].idx > 0)
            {
                rectAllianceContract.gameObject.SetActive(true);
                rectAllianceContract.anchoredPosition = new Vector2(0f, -100f);
                frameResult.SetActive(true);
                // Finished contracts have no time left, so the time slider is zeroed and the
                // weight slider shows the final fraction; red marks a contract that ended short of
                // its weight.
                for (int i = 0; i < 2; i++)
                {
                    sliderTime[i].value = 0f;
                    sliderWeight[i].value = (float)g.gl.AllianceContract[i + (int)Alliance_Contract.FINISH_LONG].complete_weight / (float)g.gl.AllianceContract[i + (int)Alliance_Contract.FINISH_LONG].weight;
                    if (g.gl.AllianceContract[i + (int)Alliance_Contract.FINISH_LONG].complete_weight < g.gl.AllianceContract[i + (int)Alliance_Contract.FINISH_LONG].weight)
                        imageSliderWeight[i].color = Color.red;
                    else
                        imageSliderWeight[i].color = Color.cyan;
                }
                // Result
                if (g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].complete_weight + g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG + 1].complete_weight < 
                    g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].weight + g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG + 1].weight)
                    imageResult.sprite = spriteResult[1];
                else
                    imageResult.sprite = spriteResult[0];

                frameAlliancePoint.SetActive(true);
                // Status 3 counts as success; any other status shows the failure labels. On
                // success data1 and data0 are shown as plain point counts; on failure data0 is
                // formatted with Currency.currencyLS as a fare amount, and the contribution icon
                // is hidden.
                if (g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].status == 3)
                {   // 성공
                    textParticipantPointText.text = g.sub_lang.getString("participant_point");
                    textContributionPointText.text = g.sub_lang.getString("contribution_point");
                    frameParticipantPoint.color = new Color(0f, 150 / 255f, 180 / 255f);
                    frameContributionPoint.color = new Color(0f, 150 / 255f, 180 / 255f);
                    textParticipantPoint.text = g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].data1.ToString();
                    textContributionPoint.text = g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].data0.ToString();
                    iconContributionPoint.gameObject.SetActive(true);
                }
                else
                {   // 실패
                    textParticipantPointText.text = g.sub_lang.getString("deducted_point");
                    textContributionPointText.text = g.sub_lang.getString("panalty_fare");
                    frameParticipantPoint.color = Color.red;
                    frameContributionPoint.color = Color.red;
                    textParticipantPoint.text = g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].data1.ToString();
                    textContributionPoint.text = Currency.currencyLS(g.gl.AllianceContract[(int)Alliance_Contract.FINISH_LONG].data0);
                    iconContributionPoint.gameObject.SetActive(false);
                }
                // Each icon is moved left of its number by the number's preferred width plus 5
                // units, keeping its y; a value 60 units wide puts the icon at x = -65.
                iconParticipantPoint.rectTransform.anchoredPosition = new Vector2(-(textParticipantPoint.preferredWidth + 5f), iconParticipantPoint.rectTransform.anchoredPosition.y);
                iconContributionPoint.rectTransform.anchoredPosition = new Vector2(-(textContributionPoint.preferredWidth + 5f), iconContributionPoint.rectTransform.anchoredPosition.y);

                frameNonContract.SetActive(false);
            }
            else
            {
                rectAllianceContract.gameObject.SetActive(false);
                frameNonContract.SetActive(true);
                frameAlliancePoint.SetActive(false);
            }
        }

        // Fills both contract cards for the shown tab from slot selected_tab * 2 + i, that is
        // slots 0–1 when running and 2–3 when finished, the order ResponseFromServer fills them
        // in. This loop runs even when the cards are hidden.
        for (int i = 0; i < 2; i++)
        {
            // The item number indexes the ContractItem sprite array and also builds the localized
            // name key "item_" plus the number.
            imageItem[i].sprite = g.gl.ContractItem[g.gl.AllianceContract[selected_tab * 2 + i].item];
            textItem[i].text = g.sub_lang.getString("item_" + g.gl.AllianceContract[selected_tab * 2 + i].item);
            int port_from = g.gl.AllianceContract[selected_tab * 2 + i].port_from;
            int port_to = g.gl.AllianceContract[selected_tab * 2 + i].port_to;
            imagePort[i * 2].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_from].country_idx);
            textPort[i * 2].text = g.gl.PortInfo[port_from].name;
            imagePort[i * 2 + 1].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port_to].country_idx);
            textPort[i * 2 + 1].text = g.gl.PortInfo[port_to].name;
            float distance;
            // RouteDistance is always read with the lower port index first, so ports 7 → 3 and 3 →
            // 7 both read RouteDistance[3, 7].
            if (port_to > port_from)
                distance = g.gl.RouteDistance[port_from, port_to];
            else
                distance = g.gl.RouteDistance[port_to, port_from];
            // The distance is cast to int before formatting, so any fraction is dropped.
            textDistance[i].text = string.Format("{0} nm", Currency.currency((int)distance));
            textCompleteWeight[i].text = Currency.currencyL(g.gl.AllianceContract[selected_tab * 2 + i].complete_weight);
            textWeight[i].text = string.Format("/ {0} t", Currency.currencyL(g.gl.AllianceContract[selected_tab * 2 + i].weight));
            // Places the "/ target t" text 5 units past the completed weight's preferred width so
            // the two read as one figure.
            textWeight[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(textCompleteWeight[i].preferredWidth + 5f, textWeight[i].GetComponent<RectTransform>().anchoredPosition.y);
            textFare[i].text = Currency.currencyLS(g.gl.AllianceContract[selected_tab * 2 + i].fare);
        }
        // Re-sorts the member list for the current tab, then refreshes the scroll view.
        scrollView.SetItemOrder(GetOrder());
        scrollView.UpdateScrollView();
    }

    public void OnSelectAllianceContract(int btn_idx)
    {
        selected_alliance_contract = btn_idx;
        // The chosen card's button is disabled to mark it as selected; any value other than 0
        // selects the second card.
        if (selected_alliance_contract == 0)
        {
            buttonAllianceContract[0].interactable = false;
            buttonAllianceContract[1].interactable = true;
        }
        else
        {
            buttonAllianceContract[1].interactable = false;
            buttonAllianceContract[0].interactable = true;
        }
        updateShipListByAllianceContract();
    }

    public void updateShipListByAllianceContract()
    {
        int item = g.gl.AllianceContract[selected_alliance_contract].item;
        int port = g.gl.AllianceContract[selected_alliance_contract].port_from;
        int next_port = g.gl.AllianceContract[selected_alliance_contract].port_to;
        // The ship type comes from the item's band of 30, and items from 70 up move one type
        // higher. Item 45 gives 1, item 65 gives 2, and item 75 gives 2 + 1 = 3.
        int ship_type = item / 30;
        if (item >= 70) // ship type 3 item
            ship_type++;

        // Rebuilt from zero on each call; stale entries beyond the new ship_num remain in the
        // array but are ignored.
        ship_num = 0;
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            // Only ships in regular operation whose model type equals the contract's ship type are
            // considered.
            if (g.gl.UserShip[i].regular_operation == 1 && g.gl.ShipInfo[g.gl.UserShip[i].model].type == ship_type)
            {
                bool flag = false;
                // Radiation-blocking and refrigeration cargo also need the matching ship upgrade;
                // any other item accepts each ship that passed the type check.
                if (Function.IsBlockingRadiationItem(item))
                {
                    if (g.gl.UserShip[i].IsBlockingRadiationUpgraded())
                        flag = true;
                }
                else if (Function.IsRefrigerationItem(item))
                {
                    if (g.gl.UserShip[i].IsRefrigerationUpgraded())
                        flag = true;
                }
                else
                {
                    flag = true;
                }
                // 선박에 설정된 항로와 계약 항로 선택/비교
                if (flag &&
                    (((g.gl.UserShip[i].port[4] < 0) &&
                    // From 출발항-도착항
                    (((g.gl.UserShip[i].port[2] == port) && (g.gl.UserShip[i].port[3] == next_port)) ||
                    // 도착항-출발항
                    ((g.gl.UserShip[i].port[3] == port) && (g.gl.UserShip[i].port[2] == next_port)))) ||
                    ((g.gl.UserShip[i].port[4] >= 0) && (g.gl.UserShip[i].port[5] < 0) &&
                    // From 출발항1-출발항2
                    (((g.gl.UserShip[i].port[2] == port) && (g.gl.UserShip[i].port[3] == next_port)) ||
                    // 출발항1-경유항
                    ((g.gl.UserShip[i].port[3] == port) && (g.gl.UserShip[i].port[4] == next_port)) ||
                    // 경유항-출발항1
                    ((g.gl.UserShip[i].port[4] == port) && (g.gl.UserShip[i].port[2] == next_port)))) ||
                    ((g.gl.UserShip[i].port[5] >= 0) &&
                    // From 출발항1-출발항2
                    (((g.gl.UserShip[i].port[2] == port) && (g.gl.UserShip[i].port[3] == next_port)) ||
                    // 출발항1-경유항1
                    ((g.gl.UserShip[i].port[3] == port) && (g.gl.UserShip[i].port[4] == next_port)) ||
                    // 경유항1-경유항2
                    ((g.gl.UserShip[i].port[4] == port) && (g.gl.UserShip[i].port[5] == next_port)) ||
                    // 경유항2-출발항1
                    ((g.gl.UserShip[i].port[5] == port) && (g.gl.UserShip[i].port[2] == next_port))))))
                {
                    // port[2] to port[5] hold the ship's route, with a negative value marking an
                    // unused stop: two stops when port[4] < 0, three when only port[5] < 0, four
                    // otherwise. The contract matches when port → next_port is one leg in slot
                    // order, wrapping from the last stop back to port[2]; two-stop routes match in
                    // either direction. For route 3, 8, 5 a contract 8 → 5 or 5 → 3 matches, but 5
                    // → 8 does not.
                    shipListByRoute[ship_num] = i;
                    ship_num++;
                }
            }
        }
        // The "none_ship" message shows only when no ship matched.
        if (ship_num > 0)
        {
            textNoneShip.text = string.Empty;
            textNoneShip.gameObject.SetActive(false);
        }
        else
        {
            textNoneShip.text = g.sub_lang.getString("none_ship");
            textNoneShip.gameObject.SetActive(true);
        }
        // Re-ranks the ship scroll view from the rebuilt list.
        scrollViewShipList.SetItemOrder(GetOrderShipList());
    }

    public void SelectShipUnit(int ship_array_idx)
    {
        // Stored globally so other views can read which ship was picked from this list.
        g.gl.SelectedShipIdxInLongTermContractDetail = ship_array_idx;
        // Outside the port view, when the game-main manager exists, its ship selection is moved to
        // the same ship.
        if (g.port_vc == null && g.gm_mgr != null)
        {
            g.gm_mgr.ForceToSelectShip(g.gl.SelectedShipIdxInLongTermContractDetail);
        }
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        GameObject newsub = Instantiate(Resources.Load("Subview/GameMain/ShipDetail1VC")) as GameObject;
        // The detail view is drawn one sorting order above this canvas so that it appears on top.
        newsub.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
        ShipDetail1VC sub = newsub.GetComponent<ShipDetail1VC>();
        sub.Load();
    }

    public void OnContractPause()
    {
        g.game_timer.StopTimer(0);
        int pause = 0;
        // Sends the opposite of the current hold flag: any positive hold asks to resume (0),
        // otherwise to pause (1). The local flag changes only when the server confirms.
        if (g.gl.UserAllianceContract[(int)Alliance_Contract.LONG].hold > 0)
            pause = 0;
        else
            pause = 1;

        // The contract index is taken from the long slot; the request id and the literal 1 come
        // before it in the backtick-separated list.
        string parameter = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(), 1, g.gl.AllianceContract[(int)Alliance_Contract.LONG].idx, pause, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("port/hold_long_term_contract.php", parameter, true, (int)REQUEST.PAUSE_ALLIANCE_CONTRACT);
    }

    public void OnSelectTab(int btn_idx)
    {
        selected_tab = btn_idx;
        updateView();
    }

    public void updateContractState()
    {
        // Contract Due Timer
        long due_time = DateFunc.getTimeInterval(g.gl.CurrentServerTime, g.gl.AllianceContract[(int)Alliance_Contract.LONG].end_time);
        // A day or more adds a localized day count: 90061 seconds shows 1 day 01:01:01. Under a
        // day, 3725 seconds shows 01:02:05.
        if (due_time >= 86400)
            textDueTimer.text = string.Format("{0} {1} {2:00}:{3:00}:{4:00}", due_time / 86400, g.sub_lang.getString("day"), (due_time % 86400) / 3600, (due_time % 3600) / 60, (due_time % 3600) % 60);
        else
            textDueTimer.text = string.Format("{0:00}:{1:00}:{2:00}", due_time / 3600, (due_time % 3600) / 60, (due_time % 3600) % 60);
        // Progress Bar
        for (int i = 0; i < 2; i++)
        {
            textCompleteWeight[i].text = Currency.currencyL(g.gl.AllianceContract[i].complete_weight);
            // Elapsed fraction of the period: with a period of 7 days (604800 s) and 151200 s
            // left, the slider reads 0.75.
            sliderTime[i].value = (g.gl.AllianceContract[i].period * 86400f - due_time) / (g.gl.AllianceContract[i].period * 86400f);
            sliderWeight[i].value = (float)g.gl.AllianceContract[i].complete_weight / (float)g.gl.AllianceContract[i].weight;
            // Red when the elapsed time fraction runs ahead of the delivered weight fraction,
            // meaning delivery is behind pace; cyan otherwise.
            if (sliderTime[i].value > sliderWeight[i].value)
                imageSliderWeight[i].color = Color.red;
            else
                imageSliderWeight[i].color = Color.cyan;
        }
    }
    /// <summary>
    /// Sorts the current tab's member list in place by complete_weight, largest first, then returns
    /// the identity order 0..n-1, because the list itself now holds the display order. List.Sort is
    /// not stable, so members with equal weight may swap places between calls.
    /// </summary>
    private int[] GetOrder()
    {
        int[] temp;
        if (selected_tab == 0)
        {
            temp = new int[RunningContractStateList.Count];
            RunningContractStateList.Sort(delegate (alliance_contract_state x, alliance_contract_state y)
            {
                if (x.complete_weight > y.complete_weight)
                    return -1;
                else if (x.complete_weight < y.complete_weight)
                    return 1;
                return 0;
            });
        }
        else
        {
            temp = new int[PreviousContractStateList.Count];
            PreviousContractStateList.Sort(delegate (alliance_contract_state x, alliance_contract_state y)
            {
                if (x.complete_weight > y.complete_weight)
                    return -1;
                else if (x.complete_weight < y.complete_weight)
                    return 1;
                return 0;
            });
        }
        for (int i = 0; i < temp.Length; i++)
            temp[i] = i;

        return temp;
    }
    /// <summary>
    /// Returns each ship position's rank by ship idx, smallest first, by counting pairwise
    /// comparisons; for idx values 30, 10, 20 it returns 2, 0, 1. On equal idx values the later
    /// entry gets the higher rank, so the result is always a permutation of 0..ship_num-1.
    /// </summary>
    private int[] GetOrderShipList()
    {
        int[] temp;
        int num = ship_num;
        temp = new int[num];
        for (int i = 0; i < temp.Length; i++)
            temp[i] = 0;

        for (int i = 0; i < num - 1; i++)
        {
            for (int j = i + 1; j < num; j++)
            {
                if (g.gl.UserShip[shipListByRoute[i]].idx > g.gl.UserShip[shipListByRoute[j]].idx)
                    temp[i]++;
                else
                    temp[j]++;
            }
        }
        return temp;
    }

    public void OnClose()
    {
        // The global reference is cleared before destruction so that other code finds no view
        // instead of a destroyed one.
        g.alliance_contract_state_vc = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Handles both replies. Each is split on backtick-space and counts as success only when its
    /// last token is the expected ok marker; otherwise the raw content goes to
    /// ShowNetworkErrorMessage.
    /// </summary>
    protected override void ResponseFromServer(string content, int request_idx)
    {
        if (request_idx == (int)REQUEST.GET_ALLIANCE_CONTRACT_DETAIL)
        {
            int i = 0;
            string[] strArr = Regex.Split(content, "` ");
            if ((strArr[strArr.Length - 1]).Equals("get_alliance_contract_detail_ok"))
            {
                // Skips the first token, so contract fields start at index 1.
                i++;
                // Both running counters restart at zero and are recounted from the slots below.
                g.gl.AllianceContractNum = 0;
                g.gl.UserAllianceContractNum = 0;
                // LONG, CORRENT, FINISH_LONG, FINISH_CORRENT
                for (int j = 0; j < 4; j++)
                {
                    // An idx of 0 means the server sent no further fields for this slot, so
                    // parsing moves straight to the next slot and the slot's other fields keep
                    // their old values.
                    g.gl.AllianceContract[j].idx = int.Parse(strArr[i++]);
                    if (g.gl.AllianceContract[j].idx == 0)
                        continue;
                    g.gl.AllianceContract[j].port_from = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].port_to = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].item = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].status = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].period = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].weight = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].fare = int.Parse(strArr[i++]);
                    // start_time is multiplied by 100 as read; end_time is then start_time plus
                    // the period in days, via DateFunc.getTimeSince.
                    g.gl.AllianceContract[j].start_time = long.Parse(strArr[i++]) * 100;
                    g.gl.AllianceContract[j].complete_weight = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].data0 = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].data1 = int.Parse(strArr[i++]);
                    g.gl.AllianceContract[j].end_time = DateFunc.getTimeSince(g.gl.AllianceContract[j].start_time, g.gl.AllianceContract[j].period * 86400);
                    // Only the two running slots carry the user's own idx, delivered weight and
                    // hold flag; status 2 counts the slot as running in both counters.
                    if (j < 2)
                    {
                        g.gl.UserAllianceContract[j].idx = int.Parse(strArr[i++]);
                        g.gl.UserAllianceContract[j].complete_weight = int.Parse(strArr[i++]);
                        g.gl.UserAllianceContract[j].hold = int.Parse(strArr[i++]);
                        if (g.gl.AllianceContract[j].status == 2)   // Running
                        {
                            g.gl.AllianceContractNum++;
                            g.gl.UserAllianceContractNum++;
                        }
                    }
                    // A member count follows, then one user_idx, weight and company name triple
                    // per member.
                    int member = int.Parse(strArr[i++]);
                    for (int k = 0; k < member; k++)
                    {
                        int user_idx = int.Parse(strArr[i++]);
                        int complete_weight = int.Parse(strArr[i++]);
                        string company_name = strArr[i++];
                        int array_idx = -1;
                        // Running slots merge into RunningContractStateList and finished slots
                        // into PreviousContractStateList, keyed by user_idx.
                        if (j < 2)
                        {   // RUNNING LONG
                            for (int m = 0; m < RunningContractStateList.Count; m++)
                            {
                                if (RunningContractStateList[m].user_idx == user_idx)
                                {
                                    array_idx = m;
                                    break;
                                }
                            }
                        }
                        else
                        {   // PREVIOUS LONG
                            for (int m = 0; m < PreviousContractStateList.Count; m++)
                            {
                                if (PreviousContractStateList[m].user_idx == user_idx)
                                {
                                    array_idx = m;
                                    break;
                                }
                            }
                        }
                        // A new user gets a row. For a user already present, whether from the
                        // other contract of the pair or from an earlier reply, the weight is added
                        // to the existing row.
                        if (array_idx == -1)
                        {
                            alliance_contract_state temp = new alliance_contract_state();
                            temp.user_idx = user_idx;
                            temp.complete_weight = complete_weight;
                            temp.company_name = company_name;
                            if (j < 2)
                                RunningContractStateList.Add(temp);
                            else
                                PreviousContractStateList.Add(temp);
                        }
                        else
                        {
                            if (j < 2)
                                RunningContractStateList[array_idx].complete_weight += complete_weight;
                            else
                                PreviousContractStateList[array_idx].complete_weight += complete_weight;
                        }
                    }
                }
                // Re-sorts the member list for the current tab and pushes that order to the member
                // scroll view.
                scrollView.SetItemOrder(GetOrder());
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.PAUSE_ALLIANCE_CONTRACT)
        {
            string[] strArr = Regex.Split(content, "` ");
            if (strArr[strArr.Length - 1].Equals("hold_long_term_contract_ok"))
            {
                // On confirmation both running slots flip their hold flag locally, long and
                // current together, without reading a value from the reply.
                g.gl.UserAllianceContract[(int)Alliance_Contract.LONG].hold = g.gl.UserAllianceContract[(int)Alliance_Contract.LONG].hold > 0 ? 0 : 1;
                g.gl.UserAllianceContract[(int)Alliance_Contract.CORRENT].hold = g.gl.UserAllianceContract[(int)Alliance_Contract.CORRENT].hold > 0 ? 0 : 1;
                // The game timer is told the long contract changed, this view is redrawn, and the
                // contract list view is refreshed if it is open.
                if (g.game_timer != null)
                    g.game_timer.SetIsLongContractUpdated();
                updateView();
                if (g.long_term_contract_list_vc != null)
                    g.long_term_contract_list_vc.setContractListMode();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
