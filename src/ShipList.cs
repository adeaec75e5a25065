/*
 * Shows the player's ships as a sortable, slide-in scroll list and handles cancelling a ship that
 * is still on order. The sort field and direction are read from PlayerPrefs in Awake. GetOrder
 * turns them into one position per ship, and the scroll view receives that array on init, on every
 * sort change and after a ship is removed. The scroll position lives in static fields that
 * OnDestroy fills and Start restores, so it carries over to the next instance. A cancel goes from
 * a selected unit through one or two message boxes to a server request, and ResponseFromServer
 * then removes the ship locally and re-sorts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text.RegularExpressions;

public class ShipList : NetworkObject
{
    public GameMainManager gm_mgr = null;
    public CameraManager camera_mgr = null;
    public GameObject objSortByExpanded;
    public Text textTitle;
    public Text textSortBy;
    public Button[] buttonSortBy;
    public Sprite[] spriteSortBy;
    public RectTransform rectTrSortOrder;
    public ScrollViewController scrollView;

    /// <summary>
    /// Either 0 or 1; 1 mirrors the positions GetOrder computes and turns the sort arrow by 180
    /// degrees.
    /// </summary>
    private int sort_order;
    /// <summary>
    /// Index 0 to 5, shared by the string_sort_by labels and the branches of GetOrder.
    /// </summary>
    private int sort_by;
    private bool show_sort_by;
    private string[] string_sort_by;

    public Rect ScreenRect { get; private set; }

    public bool IsSwiping { get; set; }
    private bool is_showing = true;
    public bool IsShowing { get { return is_showing; } }

    enum REQUEST : int
    {
        CANCEL_ORDER_SHIP = 0,
    };

    /// <summary>
    /// Static, so the scroll position survives this object being destroyed and a new list being
    /// created; it is not written to PlayerPrefs.
    /// </summary>
    private static int saved_scrollview_start_index = 0;
    private static float saved_scrollview_anchor_position_y = 0;

    void Awake()
    {
        // Without the language table, the sort settings, labels and scroll view are not
        // initialised here.
        if (g.sub_lang == null)
            return;

        sort_order = PlayerPrefs.GetInt("SAVED_SHIP_LIST_SORT_ORDER", 0);
        sort_by = PlayerPrefs.GetInt("SAVED_SHIP_LIST_SORT_BY", 0);

        InitView();
        UpdateView();
    }

    void Start()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Screen-space rectangle of this panel, measured against the Canvas on the root transform.
        ScreenRect = rt.GetScreenRect(transform.root.GetComponent<Canvas>());

        scrollView.StartMainIdx = saved_scrollview_start_index;
        scrollView.AnchorPositionY = saved_scrollview_anchor_position_y;
        // Applies the restored index and anchor so the list reopens where the previous instance
        // left it.
        scrollView.ScrollViewDidScroll();
    }

    void OnDestroy()
    {
        if(scrollView != null)
        {
            saved_scrollview_anchor_position_y = scrollView.AnchorPositionY;
            saved_scrollview_start_index = scrollView.StartMainIdx;
        }
    }

    void InitView()
    {
        // Entry i labels sort_by value i: name, DWT, lifetime, maintenance, warning and ship type,
        // matching the branches in GetOrder.
        string_sort_by = new string[6];
        string_sort_by[0] = g.sub_lang.getString("name");
        string_sort_by[1] = g.sub_lang.getString("dwt");
        string_sort_by[2] = g.sub_lang.getString("lifetime");
        string_sort_by[3] = g.sub_lang.getString("maintenance");
        string_sort_by[4] = g.sub_lang.getString("warning");
        string_sort_by[5] = g.sub_lang.getString("ship_type");

        // Assumes buttonSortBy has no more than six entries, one per label.
        for (int i = 0; i < buttonSortBy.Length; i++)
            buttonSortBy[i].GetComponentInChildren<Text>().text = string_sort_by[i];

        scrollView.Init(this, 20, g.gl.User.ship_num, GetOrder());
    }

    void UpdateView()
    {
        textTitle.text = string.Format("{0} ({1})", g.sub_lang.getString("ship_list"), g.gl.User.ship_num);
        objSortByExpanded.SetActive(show_sort_by);
        // sort_order 0 shows the arrow unrotated, and 1 turns it upside down.
        if (sort_order == 0)
            rectTrSortOrder.localRotation = Quaternion.identity;
        else
            rectTrSortOrder.localRotation = Quaternion.Euler(0, 0, 180);
        textSortBy.text = string_sort_by[sort_by];
        // Only the button for the current sort_by gets the highlighted sprite spriteSortBy[1].
        for (int i = 0; i < buttonSortBy.Length; i++)
        {
            if (i == sort_by)
                buttonSortBy[i].image.sprite = spriteSortBy[1];
            else
                buttonSortBy[i].image.sprite = spriteSortBy[0];
        }
    }

    public void ShowList(bool show)
    {
        g.gl.PlayEffect(SFX.SLIDING_WINDOW);

        is_showing = show;

        // Slides the panel over 0.16 s with DOTween: x 0 shows it, and x -356 moves it 356 units
        // to the left.
        if (show)
            GetComponent<RectTransform>().DOAnchorPosX(0f, 0.16f);
        else
            GetComponent<RectTransform>().DOAnchorPosX(-356f, 0.16f);
    }

    /// <summary>
    /// Builds order[i], the position of ship i, by deciding for each pair which ship goes later.
    /// Every pair adds one to exactly one of the two, so in the pairwise branches the counts become
    /// positions 0 to n-1. For example, DWT values 100, 300, 200 give order 2, 0, 1, which puts the
    /// heaviest ship first.
    /// </summary>
    int[] GetOrder()
    {
        int[] order = new int[g.gl.User.ship_num];

        for (int i = 0; i < order.Length; i++)
            order[i] = 0;

        // Name sorts ascending by ordinal string comparison; on equal names the lower index goes
        // first.
        if (sort_by == 0)
        {
            for (int i = 0; i < g.gl.User.ship_num - 1; i++)
                for (int j = i + 1; j < g.gl.User.ship_num; j++)
                {
                    if (string.CompareOrdinal(g.gl.UserShip[i].name, g.gl.UserShip[j].name) > 0)
                        order[i]++;
                    else
                        order[j]++;
                }
        }
        else if (sort_by == 1)
        {
            // DWT, lifetime and maintenance sort descending because the smaller value is counted
            // later; ties keep the lower index first.
            for (int i = 0; i < g.gl.User.ship_num - 1; i++)
                for (int j = i + 1; j < g.gl.User.ship_num; j++)
                {
                    if (g.gl.UserShip[i].dwt < g.gl.UserShip[j].dwt)
                        order[i]++;
                    else
                        order[j]++;
                }
        }
        else if (sort_by == 2)
        {
            for (int i = 0; i < g.gl.User.ship_num - 1; i++)
                for (int j = i + 1; j < g.gl.User.ship_num; j++)
                {
                    if (g.gl.UserShip[i].lifetime < g.gl.UserShip[j].lifetime)
                        order[i]++;
                    else
                        order[j]++;
                }
        }
        else if (sort_by == 3)
        {
            for (int i = 0; i < g.gl.User.ship_num - 1; i++)
                for (int j = i + 1; j < g.gl.User.ship_num; j++)
                {
                    if (g.gl.UserShip[i].maintenance < g.gl.UserShip[j].maintenance)
                        order[i]++;
                    else
                        order[j]++;
                }
        }
        else if (sort_by == 4)
        {
            // Ships that meet the same warning test ShipListUnit uses for its warning icon take
            // the first positions in index order, and all others follow, also in index order. The
            // value -1 marks the second group between the two passes.
            int k = 0;
            for (int i = 0; i < g.gl.User.ship_num; i++)
                if ((g.gl.UserShip[i].int_maintenance <= 6000000 && g.gl.UserShip[i].status != (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) || g.gl.UserShip[i].int_lifetime <= 1000000)
                {
                    order[i] = k;
                    k++;
                }
                else
                {
                    order[i] = -1;
                }

            for (int i = 0; i < g.gl.User.ship_num; i++)
                if (order[i] == -1)
                {
                    order[i] = k;
                    k++;
                }
        }
        else if (sort_by == 5)
        {
            for (int i = 0; i < g.gl.User.ship_num - 1; i++)
                for (int j = i + 1; j < g.gl.User.ship_num; j++)
                {
                    // Ship type sorts descending; because the test is <=, a tie counts the lower
                    // index later, so among equal types the higher index comes first.
                    if (g.gl.ShipInfo[g.gl.UserShip[i].model].type <= g.gl.ShipInfo[g.gl.UserShip[j].model].type)
                        order[i]++;
                    else
                        order[j]++;
                }
        }

        if (sort_order == 1)
        {
            // Mirrors each position: with three ships, 2, 0, 1 becomes 0, 2, 1. The clone keeps
            // the original values readable while order is overwritten.
            int[] prev_order = (int[])order.Clone();
            for (int i = 0; i < order.Length; i++)
                order[i] = order.Length - prev_order[i] - 1;
        }

        // Every order build persists the sort settings, which Awake reads back on the next load.
        PlayerPrefs.SetInt("SAVED_SHIP_LIST_SORT_ORDER", sort_order);
        PlayerPrefs.SetInt("SAVED_SHIP_LIST_SORT_BY", sort_by);

        return order;
    }

    public void SelectShipUnit(int main_idx)
    {
        g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);

        scrollView.SelectedMainIdx = main_idx;

        // A ship on order asks whether to cancel and shows the cancellation cost. Status 6 only
        // shows message 48, other non-negative statuses hand the ship to gm_mgr, and negative
        // statuses do nothing beyond the selection.
        if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDERING)
        {
            ShowMessageBox(MessageBoxTYPE.YES_OR_NO, 155, g.gl.CancelOrderShipCredit.ToString());
        }
        else if (g.gl.UserShip[main_idx].status == 6)
        {
            ShowMessageBox(MessageBoxTYPE.OK, 48);
        }
        else if (g.gl.UserShip[main_idx].status >= 0)
        {
            gm_mgr.SelectShipOnShipList(main_idx);
        }
    }

    public void HighlightShipUnit(int main_idx)
    {
        // Marks the ship as selected and scrolls the view to it.
        scrollView.SelectedMainIdx = main_idx;
        scrollView.SetContentOffset(main_idx);
    }

    public void UpdateScrollView()
    {
        scrollView.UpdateScrollView();
    }

    public void ResetShipListUnit()
    {
        scrollView.SetItemOrder(GetOrder());
        UpdateView();
    }


    public void CancelSelection()
    {
        scrollView.SelectedMainIdx = -1;
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        // Message 155 is the cancel confirmation from SelectShipUnit; message 31 appears when
        // credit is short, and its OK calls LoadInAppVC(-1).
        if (message_index == 155)
        {
            // The ship is re-read from the scroll view's selection, so the selection must still
            // point at it when the dialog closes; its status is checked again before sending.
            int main_idx = scrollView.SelectedMainIdx;
            if (g.gl.User.credit < g.gl.CancelOrderShipCredit)
            {
                ShowMessageBox(MessageBoxTYPE.YES_OR_NO, 31);
            }
            else
            {
                if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDERING)
                {
                    // The game timer is stopped while the request is in flight and resumed only
                    // when the cancel succeeds.
                    g.game_timer.StopTimer(0);
                    // Fields are joined with a backtick and a space, the same separator that
                    // ResponseFromServer splits the reply on.
                    string req_str = string.Format("{0}` {1}` {2}` {3}` {4}",
                        Global.GetRequestID(), g.gl.UserShip[main_idx].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                    RequestToServer("ship/cancel_order_ship_1.php", req_str, true, (int)REQUEST.CANCEL_ORDER_SHIP);
                }
            }
        }
        else if (message_index == 31)
            g.game_mgr.LoadInAppVC(-1);
    }

    public void OnChangeSortOrder()
    {
        g.gl.PlayEffect(SFX.SORT);
        sort_order = 1 - sort_order;

        UpdateView();
        scrollView.SetItemOrder(GetOrder());
    }

    public void OnShowSortBy()
    {
        g.gl.PlayEffect(SFX.SORT);
        show_sort_by = !show_sort_by;
        UpdateView();
    }

    public void OnChangeSortBy(int _sort_by)
    {
        sort_by = _sort_by;
        show_sort_by = false;
        UpdateView();
        scrollView.SetItemOrder(GetOrder());
    }

    public void OnPointExit()
    {
        IsSwiping = false;
    }

    protected override void ResponseFromServer(string content, int request_idx)
    {
        // The selection made before the request is taken as the ship to remove, so it must not
        // change while the request is pending.
        int main_idx = scrollView.SelectedMainIdx;

        if (request_idx == (int)REQUEST.CANCEL_ORDER_SHIP)
        {
            string[] tokens = Regex.Split(content, "` ");

            // The last token marks success; tokens 0 and 1 then hold the cash to add and the
            // company value to subtract.
            if (tokens[tokens.Length - 1].Equals("cancel_order_ship_ok"))
            {
                long giving_cash = long.Parse(tokens[0]);
                long giving_value = long.Parse(tokens[1]);

                g.gl.User.company_cash = g.gl.User.company_cash + giving_cash;
                g.gl.User.company_value = g.gl.User.company_value - giving_value;
                g.gl.User.credit = g.gl.User.credit - g.gl.CancelOrderShipCredit;
                // reward_credit is reduced by the same cost but clamped at zero.
                g.gl.User.reward_credit -= g.gl.CancelOrderShipCredit;
                if (g.gl.User.reward_credit < 0)
                    g.gl.User.reward_credit = 0;

                g.money_vc.UpdateValue();

                int i = main_idx;
                // Calls CopyUserShipData(i, i + 1) for each slot from main_idx to ship_num - 2 to
                // close the gap, then drops the count. With four ships and main_idx 1, it runs for
                // i = 1 and i = 2.
                for (; i < g.gl.User.ship_num - 1; i++)
                {
                    g.gl.CopyUserShipData(i, i + 1);
                }
                g.gl.User.ship_num--;
                gm_mgr.RemoveShipObject(main_idx);

                // Array positions have shifted, so the map from ship idx to array position is
                // rebuilt from scratch.
                g.gl.UserShipArrayIndex.Clear();
                for (i = 0; i < g.gl.User.ship_num; i++) g.gl.UserShipArrayIndex.Add(g.gl.UserShip[i].idx, i);

                // Clears the selection, which would otherwise point at the ship that moved into
                // the freed slot.
                scrollView.SelectedMainIdx = -1;
                scrollView.SetItemOrder(GetOrder());
                UpdateView();
                g.game_timer.ResumeTimer(false);
            }
            else
                ShowNetworkErrorMessage(content);
        }
    }
}
