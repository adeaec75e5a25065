/*
 * Keeps a scrollable side panel listing every port where the user has a branch, sorted by region,
 * then country, then port name. It also opens the bidding list of long-term contracts for the
 * selected port. Picking a row selects that port in the game manager. The row then either reuses
 * the cached all-port contract data or asks the server for it first. When a fresh download
 * completes, the code rebuilds the cache in `g.gl.AllPortLongContract`, stamps the download time
 * and opens the bidding list. Opening that list turns on a highlight mode that makes the rows
 * redraw. Static fields keep the scroll position across instances, and PlayerPrefs keeps whether
 * the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Text.RegularExpressions;

public class BranchList : NetworkObject
{
    /// <summary>
    /// Maps each scroll row position to a port index. It is rebuilt by GetOrder, and BranchListUnit
    /// reads it to fill its row.
    /// </summary>
    [HideInInspector] public List<int> branch_ary_idx_list; // 분항 갖는 항구인덱스 리스트

    /* << Instance variables >> */
    static private float saved_scrollview_anchor_position_y = 0;
    /// <summary>
    /// Written in OnDestroy and read back in Start, so a new instance reopens at the scroll
    /// position of the previous one.
    /// </summary>
    static private int saved_scrollview_start_index;

    /* << UI elements >> */
    public Text textTitle;
    public Button buttonCloseBiddingList;
    public ScrollViewController scrollView;

    public Rect ScreenRect { get; private set; }

    /* << Flags >> */
    public bool IsSwiping { get; set; }

    private bool is_showing = true;
    public bool IsShowing { get { return is_showing; } }

    private bool is_highlighting_same_export_branch;
    public bool IsHighlightingSameExportBranch { get { return is_highlighting_same_export_branch; } }

    /* << Sub views >> */
    private BiddingListVC bidding_list_vc;

    /* << Enum >> */
    private enum REQUEST
    {
        GET_ALL_CONTRACT_INFO,
    }


    /* << Initial routine >> */
    void Awake()
    {
        // Registers this instance globally. OnDestroy sets the global back to null.
        g.branch_list = this;

        branch_ary_idx_list = new List<int>();

        buttonCloseBiddingList.gameObject.SetActive(false);

        // InitView must run before UpdateView, because GetOrder inside it fills
        // branch_ary_idx_list, whose count goes into the title.
        InitView();
        UpdateView();

        // The default of 1 means the panel is shown when nothing has been saved yet. ShowList
        // writes the same key.
        is_showing = PlayerPrefs.GetInt("SHOW_BRANCH_LIST", 1) == 1;

        var _posx = base.GetComponent<RectTransform>().anchoredPosition;
        // x = 0 is the shown position and x = 252 the hidden one. ShowList slides between the same
        // two values.
        if (is_showing)
            _posx.x = 0;
        else
            _posx.x = 252f;

        base.GetComponent<RectTransform>().anchoredPosition = _posx;
    }


    void Start()
    {
        RectTransform rect = base.GetComponent<RectTransform>();
        ScreenRect = rect.GetScreenRect(base.transform.root.GetComponent<Canvas>());

        // The restored start index and anchor only take effect once ScrollViewDidScroll is called.
        scrollView.StartMainIdx = saved_scrollview_start_index;
        scrollView.AnchorPositionY = saved_scrollview_anchor_position_y;
        scrollView.ScrollViewDidScroll();
    }


    void OnDestroy()
    {
        if (scrollView != null) {
            saved_scrollview_anchor_position_y = scrollView.AnchorPositionY;
            saved_scrollview_start_index = scrollView.StartMainIdx;
        }

        g.branch_list = null;
    }

    ///////////////// 초기 루틴 종료 ///////////////////

    void InitView()
    {
        // The order array is built before Count is read on the next line, because GetOrder
        // rebuilds the list it counts.
        int[] order = GetOrder();
        scrollView.Init(this, 20, branch_ary_idx_list.Count, order);
    }

    void UpdateView()
    {
        textTitle.text = String.Format("{0} ({1})", g.sub_lang.getString("branch_list"), branch_ary_idx_list.Count);
    }

    int[] GetOrder()
    {
        int[] order;

        branch_ary_idx_list.Clear();
        for (int i = 0; i < Global.PortNum; i++) {
            if (g.gl.UserPort[i].branch > 0) {
                branch_ary_idx_list.Add(i);
            }
        }

        // Each entry becomes a rank, meaning how many other branches sort before it. Each pairwise
        // comparison adds one to the later item. For example, ports a (region 2), b (region 1,
        // country 5) and c (region 1, country 3) give order = [2, 1, 0], so c comes first, then b,
        // then a. Equal names fall to the final else, which ranks j after i.
        order = new int[branch_ary_idx_list.Count];
        for (int i = 0; i < order.Length; i++) {
            order[i] = 0;
        }

        // 지역 > 국가 > 항구 이름순으로 정렬
        for (int i = 0; i < branch_ary_idx_list.Count - 1; i++) {
            for (int j = i + 1; j < branch_ary_idx_list.Count; j++) {
                if (g.gl.PortInfo[branch_ary_idx_list[i]].region_idx > g.gl.PortInfo[branch_ary_idx_list[j]].region_idx) {
                    order[i]++;
                } else if (g.gl.PortInfo[branch_ary_idx_list[i]].region_idx < g.gl.PortInfo[branch_ary_idx_list[j]].region_idx) {
                    order[j]++;
                } else if (g.gl.PortInfo[branch_ary_idx_list[i]].country_idx > g.gl.PortInfo[branch_ary_idx_list[j]].country_idx) {
                    order[i]++;
                } else if (g.gl.PortInfo[branch_ary_idx_list[i]].country_idx < g.gl.PortInfo[branch_ary_idx_list[j]].country_idx) {
                    order[j]++;
                } else if (string.CompareOrdinal(g.gl.PortInfo[branch_ary_idx_list[i]].name, g.gl.PortInfo[branch_ary_idx_list[j]].name) > 0) {
                    order[i]++;
                } else {
                    order[j]++;
                }
            }
        }

        return order;
    }


    /* << Action >> */
    public void ShowList(bool show)
    {
        // The slide uses the same 0 / 252 x positions as Awake. Showing clears the selection and
        // refreshes the rows. Hiding also closes the bidding list.
        g.gl.PlayEffect(SFX.SLIDING_WINDOW);

        is_showing = show;
        PlayerPrefs.SetInt("SHOW_BRANCH_LIST", is_showing ? 1 : 0);

        if (show) {
            base.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.16f);
            CancelSelection();
            UpdateScrollView();
        } else {
            base.GetComponent<RectTransform>().DOAnchorPosX(252f, 0.16f);
            OnCloseBiddingList();
        }
    }


    public void SelectBranchUnit(int main_idx)
    {
        scrollView.SelectedMainIdx = main_idx;
        // Goes from the row position to the port index via branch_ary_idx_list.
        int port_idx = branch_ary_idx_list[scrollView.SelectedMainIdx];

        g.gm_mgr.SelectPortOnBranchList(port_idx);

        if (!g.gl.IsGameEnd) {
            // Fetches from the server when nothing has been downloaded yet (time 0) or when
            // DateFunc.getTimeInterval between the last download and now exceeds 600. Otherwise,
            // including when the stored time is not earlier than the server time, the cached
            // contracts are used directly.
            if (g.gl.AllPortLongContractDownloadTime == 0 ||
                (g.gl.AllPortLongContractDownloadTime < g.gl.CurrentServerTime &&
                DateFunc.getTimeInterval(g.gl.AllPortLongContractDownloadTime, g.gl.CurrentServerTime) > 600)) {
                GetAllContractInfo();
            } else {
                LoadBiddingListVC();
            }
        }
    }


    /**
     * 스크롤 뷰의 한 항목을 강조:SelectBranchUnit()과 다르게 선택 표시 프로세스를 호출하지 않는 것에 유의.
     */
    public void HighlightBranchUnit(int main_idx)
    {
        // Sets only the selection index and scrolls so that row is in view.
        scrollView.SelectedMainIdx = main_idx;
        scrollView.SetContentOffset(main_idx, 0);
    }


    public void UpdateScrollView()
    {
        scrollView.UpdateScrollView();
    }


    public void CancelSelection()
    {
        scrollView.SelectedMainIdx = -1;
    }

    public void SelectBranchInBiddingList(int branch_idx)
    {
        // Linear search from a port index to its row position in branch_ary_idx_list.
        int main_idx = -1;

        for (int i = 0; i < branch_ary_idx_list.Count; i++) {
            if (branch_idx == branch_ary_idx_list[i]) {
                main_idx = i;
                break;
            }
        }

        HighlightBranchUnit(main_idx);
        // Highlighting first scrolls the row into view. Selecting then runs the full port
        // selection and contract loading.
        SelectBranchUnit(main_idx);
    }


    void GetAllContractInfo()
    {
        // The fields are joined with the same "` " separator that GetAllContractInfoCompletion
        // splits the reply on.
        string msg = string.Format("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("port/get_all_contract_info.php", msg, true, (int)REQUEST.GET_ALL_CONTRACT_INFO);
    }


    void LoadBiddingListVC()
    {
        // SelectedMainIdx must already point at a valid row. Both callers reach this after
        // SelectBranchUnit has set it.
        int port_idx = branch_ary_idx_list[scrollView.SelectedMainIdx];

        // Resets the per-type counters for the four contract types before they are refilled.
        for (int i = 0; i < 4; i++) {
            g.gl.PortLongContractNum[i] = 0;
        }
        for (int i = 0; i < 4; i++) {
            int k = 0;
            for (int j = 0; j < g.gl.AllPortLongContract[port_idx, i].Count; j++) {
                // Only contracts whose bid end time is later than the current server time are
                // copied. k packs them contiguously from slot 0 of each type's row in
                // PortLongContract.
                if (g.gl.AllPortLongContract[port_idx, i][j].bid_end_time > g.gl.CurrentServerTime) {
                    g.gl.PortLongContract[i, k] = g.gl.AllPortLongContract[port_idx, i][j];
                    g.gl.PortLongContractNum[i]++;
                    k++;
                }
            }
        }

        g.gl.BiddingListByPort = true;

        // The view is instantiated from Resources the first time. Later selections reuse it and
        // only refresh its list for the currently selected ship type.
        if (bidding_list_vc == null) {
            bidding_list_vc = Instantiate(Resources.Load<GameObject>("Subview/Port/BiddingListVC")).GetComponent<BiddingListVC>();
        } else {
            bidding_list_vc.updateBiddingListScroll(g.gl.SelectedLongContractShipType);
        }

        buttonCloseBiddingList.gameObject.SetActive(true);

        // Turns on highlight mode so the rows recompute whether their port exports the selected
        // contract type when the scroll view redraws.
        is_highlighting_same_export_branch = true;
        scrollView.UpdateScrollView();
    }


    public void OnPointExit()
    {
        // Clears the swipe flag when the pointer leaves the panel.
        IsSwiping = false;
    }


    public void OnCloseBiddingList()
    {
        if (bidding_list_vc != null) {
            // Destroying the view sets the reference to null as Unity sees it, so the next
            // LoadBiddingListVC instantiates it again.
            Destroy(bidding_list_vc.gameObject);
        }
        buttonCloseBiddingList.gameObject.SetActive(false);

        is_highlighting_same_export_branch = false;
        // 스크롤 뷰의 전체 유닛을 갱신하여 모든 분항을 일반 상태로 표시합니다.
        scrollView.UpdateScrollView();
    }


    /* << Network >> */
    protected override void ResponseFromServer(string content, int request_idx)
    {
        // The request index passed to RequestToServer picks the handler for the reply.
        switch (request_idx) {
            case (int)REQUEST.GET_ALL_CONTRACT_INFO:
                GetAllContractInfoCompletion(content);
                break;
        }
    }

    void GetAllContractInfoCompletion(string content)
    {
        int start_index = 0;
        string[] split_str = Regex.Split(content, "` ");

        // The reply is only treated as valid if its last token is "get_all_contract_info_ok".
        // Otherwise the whole content is shown as a network error.
        if (split_str[ split_str.Length - 1 ].Equals("get_all_contract_info_ok")) {
            for (int i = 0; i < Global.PortNum; i++) {
                for (int j = 0; j < 4; j++) {
                    // The whole cache for every port and all four types is cleared before parsing,
                    // so only the downloaded contracts remain.
                    g.gl.AllPortLongContract[i, j].Clear();
                }
            }

            // The token layout is: port count. Then, for each port: the port index and its
            // contract count. Then, for each contract: item, destination, and eight more fields.
            int loadport_num = int.Parse(split_str[start_index++]);
            for (int idx = 0; idx < loadport_num; idx++) {
                int loadport = int.Parse(split_str[start_index++]);
                int num = int.Parse(split_str[start_index++]);

                for (int i = 0; i < num; i++) {
                    int item = int.Parse(split_str[start_index++]);
                    int port_to = int.Parse(split_str[start_index++]);
                    // Maps the item code to a contract type. Codes 30–59 give 0, 60–69 give 1,
                    // 70–89 give 2 (for example 75 → 2 - 1 + 1), and 90–119 give 3.
                    int item_type = item / 30 - 1;
                    if (item >= 70) { item_type++; }

                    // Keeps a contract only if both ports exist and, for types 1 and 2, both have
                    // pier_level[2] > 0, or, for type 3, both have pier_level[3] > 0. Type 0 needs
                    // no pier check.
                    if (g.gl.PortInfo[loadport].exist == 1 && g.gl.PortInfo[port_to].exist == 1 &&
                        (item_type == 0 ||
                            ((item_type == 1 || item_type == 2) &&
                             g.gl.PortInfo[loadport].pier_level[2] > 0 && g.gl.PortInfo[port_to].pier_level[2] > 0) ||
                             item_type == 3 && g.gl.PortInfo[loadport].pier_level[3] > 0 &&
                                               g.gl.PortInfo[port_to].pier_level[3] > 0)) {
                        Global.long_contract_list long_contract = new Global.long_contract_list();

                        long_contract.idx = int.Parse(split_str[start_index++]);
                        long_contract.item = item;
                        long_contract.port_from = loadport;
                        long_contract.port_to = port_to;
                        long_contract.period = int.Parse(split_str[start_index++]);
                        long_contract.weight_year = int.Parse(split_str[start_index++]);
                        long_contract.max_bid_price = int.Parse(split_str[start_index++]);
                        // The server value is multiplied by 100 before it is compared with
                        // CurrentServerTime in LoadBiddingListVC.
                        long_contract.bid_end_time = long.Parse(split_str[start_index++]) * 100;
                        long_contract.win_company_num = int.Parse(split_str[start_index++]);
                        long_contract.bid_count = int.Parse(split_str[start_index++]);
                        long_contract.earn_experience = int.Parse(split_str[start_index++]);
                        long_contract.bid_price = 0;
                        long_contract.win = 0;
                        g.gl.AllPortLongContract[loadport, item_type].Add(long_contract);                   // 모든 항구의 모든 컨테이너 배송 계약 저장
                        // 사용자가 입찰을 제출한 계약이면 입찰자 수를 갱신
                        for (int j = 0; j < g.gl.ContractBidNum; j++) {
                            if (g.gl.ContractBid[j].idx == long_contract.idx) {
                                g.gl.ContractBid[j].bid_count = long_contract.bid_count;
                                break;
                            }
                        }
                    } else {
                        // Skips exactly the eight fields that an accepted contract would have
                        // parsed, from idx through earn_experience, so the index stays aligned
                        // with the next contract.
                        start_index += 8;
                    }
                }
            }

            // The timestamp that SelectBranchUnit uses to decide whether the cache is still fresh
            // enough.
            g.gl.AllPortLongContractDownloadTime = g.gl.CurrentServerTime;

            LoadBiddingListVC();
        } else {
            base.ShowNetworkErrorMessage(content);
        }
    }
}
