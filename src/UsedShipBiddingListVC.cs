/*
 * Holds the player's used-ship bids grouped into six tabs: tab 0 holds every bid and tabs 1 to 5
 * hold bids by ship type plus one. updateUserUsedShipBiddingData rebuilds these lists from
 * g.gl.UsedShipBid and counts the pending bids in each tab; updateView and updateBiddingListScroll
 * turn those counts into tab badges and colors. Start registers the controller in
 * g.used_ship_bidding_list_vc before building, because row units read their data through that
 * global. GetOrder sorts the current tab in place, so every main_idx used by units, OnSelectUnit
 * and OnDeleteUnit is a position in the sorted list. A delete is sent to the server and applied
 * locally at once; ResponseFromServer only reports failures.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UsedShipBiddingListVC : NetworkObject {

    // Main //
    public GameObject objSortByExpanded;
    public Text textTitle;
    public Button[] buttonShipType;
    public Sprite[] spriteButtonShipType;
    public Image[] imageShipNum;
    public Text[] textShipNum;
    public Text textSortBy;
    public Button[] buttonSortBy;
    public Sprite[] spriteSortBy;
    public RectTransform rectTrSortOrder;
    public ScrollViewController scrollView;
    public RectTransform rectFrame;
    public GameObject buttonClose;

    public Sprite[] spriteShipIcon;
    int sort_order;
    int sort_by;
    bool show_sort_by = false;
    string[] string_sort_by;

    /// <summary>
    /// Outer index is the tab (0 = all, 1–5 = ship type + 1); it is rebuilt by
    /// updateUserUsedShipBiddingData.
    /// </summary>
    public List<List<Global.used_ship>> UserUsedShipsList = new List<List<Global.used_ship>>();
    public int selected_tab_idx;
    public Global.used_ship selectedUsedShip = new Global.used_ship();
    public int selected_used_ship_idx;

    /// <summary>
    /// Records which request the next ResponseFromServer call answers.
    /// </summary>
    REQUEST request_idx;
    /// <summary>
    /// Pending-bid counts per tab, using the same six indices as UserUsedShipsList.
    /// </summary>
    int[] currentUsedShipBiddingNum = new int[6];

    void Start() {
        g.used_ship_bidding_list_vc = this;

        InitView();
        updateView();

        g.gl.PlayEffect(SFX.OPEN_WINDOW);
    }

    void InitView() {
        updateUserUsedShipBiddingData();
        // The scroll view is only initialized when the starting tab has rows; it gets the row
        // count and the sorted order.
        if(UserUsedShipsList[selected_tab_idx].Count > 0) {
            scrollView.Init(this, 14, UserUsedShipsList[selected_tab_idx].Count, GetOrder());
        }
    }

    public void updateUserUsedShipBiddingData() {
        for(int i = 0; i < UserUsedShipsList.Count; i++) {
            UserUsedShipsList[i].Clear();
        }
        UserUsedShipsList.Clear();
        // Always recreates exactly six tabs, so indices 0 to 5 stay valid even when there are no
        // bids.
        for (int i = 0; i < 6; i++) {
            UserUsedShipsList.Add(new List<Global.used_ship>());
        }

        for (int i = 0; i < 6; i++) {
            currentUsedShipBiddingNum[i] = 0;
        }

        for (int i = 0; i < g.gl.UsedShipBid.Count; i++) {
            // Each bid is copied field by field from the global list and added to its type tab and
            // to tab 0.
            Global.used_ship used_ship = new Global.used_ship();
            used_ship.idx = g.gl.UsedShipBid[i].idx;
            used_ship.value = g.gl.UsedShipBid[i].value;
            used_ship.model = g.gl.UsedShipBid[i].model;
            used_ship.lifetime = g.gl.UsedShipBid[i].lifetime;
            used_ship.color0 = g.gl.UsedShipBid[i].color0;
            used_ship.color1 = g.gl.UsedShipBid[i].color1;
            used_ship.company_name = g.gl.UsedShipBid[i].company_name;
            used_ship.bid_end_time = g.gl.UsedShipBid[i].bid_end_time;
            used_ship.bid_count = g.gl.UsedShipBid[i].bid_count;
            used_ship.avg_bid_price = g.gl.UsedShipBid[i].avg_bid_price;
            used_ship.bid_price = g.gl.UsedShipBid[i].bid_price;
            used_ship.win = g.gl.UsedShipBid[i].win;
            // A model of type 2 goes into tab 3; ShipInfo types must lie in 0–4 to fit the six
            // tabs.
            UserUsedShipsList[g.gl.ShipInfo[g.gl.UsedShipBid[i].model].type + 1].Add(used_ship);
            UserUsedShipsList[0].Add(used_ship);
        }

        // A bid counts as pending when win is 0 and bid_price is positive. Only tabs 1–5 are
        // scanned, and each hit also increments tab 0, so tab 0 equals their sum with nothing
        // counted twice; for example, two pending bids in tab 2 and one in tab 4 give counts
        // 3,0,2,0,1,0.
        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < UserUsedShipsList[i + 1].Count; j++) {
                if(UserUsedShipsList[i + 1][j].win == 0 && UserUsedShipsList[i + 1][j].bid_price > 0) {
                    currentUsedShipBiddingNum[i + 1]++;
                    currentUsedShipBiddingNum[0]++;
                }
            }
        }
    }

    public void updateView() {
        textTitle.text = string.Format("{0}", g.sub_lang.getString("used_ship_bidding_list_title"));
        for (int i = 0; i < 6; i++) {
            // Tabs with no pending bids are grayed and their badge hidden, even if they still hold
            // ended or cancelled bids.
            if (currentUsedShipBiddingNum[i] > 0) {
                imageShipNum[i].gameObject.SetActive(true);
                textShipNum[i].text = currentUsedShipBiddingNum[i].ToString();
                buttonShipType[i].image.color = Color.white;
            }
            else {
                imageShipNum[i].gameObject.SetActive(false);
                buttonShipType[i].image.color = Color.gray;
            }
        }
    }

    // 선박 타입 //
    public void SelectedShipType(int ship_type) {
        g.gl.PlayEffect(SFX.TAB);
        selected_tab_idx = ship_type;
        // An empty tab hides the scroll view instead of refreshing it.
        if(UserUsedShipsList[selected_tab_idx].Count > 0) {
            scrollView.gameObject.SetActive(true);
            updateBiddingListScroll(selected_tab_idx);
        }
        else {
            scrollView.gameObject.SetActive(false);
        }
    }

    public void updateBiddingListScroll(int ship_type) {
        for (int i = 0; i < 6; i++) {
            if (currentUsedShipBiddingNum[i] > 0) {
                imageShipNum[i].gameObject.SetActive(true);
                textShipNum[i].text = currentUsedShipBiddingNum[i].ToString();
                buttonShipType[i].image.color = Color.white;
            }
            else {
                imageShipNum[i].gameObject.SetActive(false);
                buttonShipType[i].image.color = Color.gray;
            }
        }

        // The selected tab gets spriteButtonShipType[1] and all others [0].
        for (int i = 0; i < 6; i++) {
            buttonShipType[i].image.sprite = spriteButtonShipType[0];
        }
        buttonShipType[ship_type].image.sprite = spriteButtonShipType[1];

        scrollView.SetItemOrder(GetOrder());
    }

    /// <summary>
    /// Sorts the selected tab in place with the latest bid_end_time first, then returns the
    /// identity order 0..n-1, because the order now lives in the list itself; for example, end
    /// times 100, 300, 200 become 300, 200, 100 and the result is {0,1,2}.
    /// </summary>
    int[] GetOrder() {
        int[] ret = new int[UserUsedShipsList[selected_tab_idx].Count];
        UserUsedShipsList[selected_tab_idx].Sort(delegate(Global.used_ship x, Global.used_ship y)
        {
            if (x.bid_end_time > y.bid_end_time) return -1;
            else if (x.bid_end_time < y.bid_end_time) return 1;
            else return 0;
        });
        for (int i = 0; i < ret.Length; i++) {
            ret[i] = i;
        }
        return ret;
    }

    public void OnSelectUnit(int main_idx) {
        // The flag and the selected bid are stored before the detail prefab is loaded from
        // Resources and instantiated.
        g.gl.UsedShipBidDetailByUsedShipBidList = true;
        selected_used_ship_idx = main_idx;
        selectedUsedShip = g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][main_idx];
        Object.Instantiate(Resources.Load<GameObject>("Subview/BuyShip/UsedShipBiddingDetailVC"));
    }

    public void OnDeleteUnit(int main_idx) {
        request_idx = REQUEST.DELETE_BID;
        // Fields are joined with the "` " separator: request ID, bid idx, current time, user ID
        // and password.
        string request_string = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][main_idx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/delete_usedship_bid.php", request_string);
        // The bid is removed from the global list right after sending, without waiting for the
        // server's reply.
        for(int i = 0; i < g.gl.UsedShipBid.Count; i++) {
            if(g.gl.UsedShipBid[i].idx == g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][main_idx].idx) {
                g.gl.UsedShipBid.RemoveAt(i);
                break;
            }
        }
        g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx].RemoveAt(main_idx);
        // Rebuilding from g.gl.UsedShipBid and then reselecting the tab refreshes the counts, the
        // badges and the scroll order.
        updateUserUsedShipBiddingData();
        SelectedShipType(selected_tab_idx);
        // Badge texts are rewritten from the new counts, including tabs whose badge is hidden.
        for (int i = 0; i < 6; i++) {
            textShipNum[i].text = currentUsedShipBiddingNum[i].ToString();
        }
    }

    protected override void ResponseFromServer(string content) {
        if (request_idx == REQUEST.DELETE_BID) {
            // The reply is split on the same separator; success is a last field of
            // "delete_usedship_bid_ok", and any other reply is shown as a network error.
            string[] parsed_string = Regex.Split(content, "` ");
            if (parsed_string[parsed_string.Length - 1].Equals("delete_usedship_bid_ok"))
                return;

            ShowNetworkErrorMessage(content);
        }
    } 

    /// <summary>
    /// Marks the row as selected and scrolls the view to it.
    /// </summary>
    public void HighlightContractUnit(int main_idx) {
        scrollView.SelectedMainIdx = main_idx;
        scrollView.SetContentOffset(main_idx, 0);
    }

    public void UpdateScrollView() {
        scrollView.UpdateScrollView();
    }

    public void OnChangeSortOrder() {
        g.gl.PlayEffect(SFX.SORT);
        // Flips sort_order between 0 and 1.
        sort_order = 1 - sort_order;
        updateView();
        scrollView.SetItemOrder(GetOrder());
    }

    public void OnShowSortBy() {
        show_sort_by = !show_sort_by;
        updateView();
    }

    public void OnChangeSortBy(int _sort_by) {
        g.gl.PlayEffect(SFX.SORT);
        sort_by = _sort_by;
        show_sort_by = false;
        updateView();
        scrollView.SetItemOrder(GetOrder());
    }

    public void OnClose() {
        // The global is cleared before destroying, so code that checks g.used_ship_bidding_list_vc
        // sees no open list.
        g.used_ship_bidding_list_vc = null;
        Destroy(gameObject);
    }

    enum REQUEST {
        DELETE_BID
    }
}
