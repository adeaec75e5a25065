/*
 * Loads an alliance's memo board from the server, keeps it newest first in AllianceMemo, and lets
 * permitted members delete checked memos or a single memo. Start registers the view in
 * g.alliance_board_vc before the scroll view units read it, sets up the view, then requests the
 * posts. Responses rebuild or trim the list; each change re-sorts it through GetOrder and gives
 * the scroll view a fresh order. Deletion takes two steps: a confirmation box, then
 * CloseMessage_Ok builds the request, and the success response removes the same memos locally.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class AllianceBoardVC : NetworkObject
{
    public class alliance_memo
    {
        public long idx;
        public int user_idx;
        public string nickname;
        public string company_name;
        public string memo;
        public long date;
        public bool check;
        public int type;
    }
    /// <summary>
    /// Positions in this list serve as each row's main_idx and as selected_memo_idx, and GetOrder
    /// sorts the list in place, so an index holds only until the next re-sort.
    /// </summary>
    public List<alliance_memo> AllianceMemo = new List<alliance_memo>();

    [HideInInspector]
    public int selected_memo_idx = -1;

    public Text textTitle;

    public Text textContentsText;
    public Text textCompanyText;
    public Text textDateText;

    public Toggle toggleAllCheck;
    public Button buttonDeleteCheckedMemo;

    public Button buttonWrite;

    public Text textButtonWrite;

    public ScrollViewController scrollView;

    enum REQUEST
    {
        GET_ALLIANCE_BOARD,
        DELETE_CHECKED_MEMO,
        DELETE_SELECTED_MEMO,
    }

    void Start()
    {
        g.alliance_board_vc = this;

        setLang();

        // The list is still empty here, so the view starts with no rows; the GET response fills it
        // and calls SetItemOrder.
        this.scrollView.Init(this, 14, this.AllianceMemo.Count, GetOrder());

        this.updateView();

        this.requestAlliancePosts();
    }

    private void setLang()
    {
        this.textTitle.text = g.sub_lang.getString("alliance_board");

        this.textContentsText.text = g.sub_lang.getString("board_contents");
        this.textCompanyText.text = g.sub_lang.getString("company_name");
        this.textDateText.text = g.sub_lang.getString("write_date");

        this.textButtonWrite.text = g.sub_lang.getString("write_memo");
    }

    public void updateView()
    {
        if(g.alliance_vc.user_position == 3)
        {
            this.toggleAllCheck.gameObject.SetActive(true);
            this.buttonDeleteCheckedMemo.gameObject.SetActive(true);

            // The delete-checked button starts disabled and is enabled as soon as one checked memo
            // is found; an empty list keeps it disabled.
            SetGui.SetButtonDisable(this.buttonDeleteCheckedMemo);

            for (int i = 0; i < this.AllianceMemo.Count; i++)
            {
                if(this.AllianceMemo[i].check)
                {
                    SetGui.SetButtonEnable(this.buttonDeleteCheckedMemo);
                    break;
                }
            }
        }
        else if(g.alliance_vc.user_position == 2 && g.alliance_vc.sub_master_permission[5] > 0)
        {
            // Same handling as position 3, allowed for position 2 only when permission slot 5 is
            // positive.
            this.toggleAllCheck.gameObject.SetActive(true);
            this.buttonDeleteCheckedMemo.gameObject.SetActive(true);

            SetGui.SetButtonDisable(this.buttonDeleteCheckedMemo);

            for (int i = 0; i < this.AllianceMemo.Count; i++)
            {
                if (this.AllianceMemo[i].check)
                {
                    SetGui.SetButtonEnable(this.buttonDeleteCheckedMemo);
                    break;
                }
            }
        }
        else
        {
            this.toggleAllCheck.gameObject.SetActive(false);
            this.buttonDeleteCheckedMemo.gameObject.SetActive(false);
        }
    }

    private int[] GetOrder()
    {
        // The array is sized before the sort, which does not change the count.
        int[] temp = new int[this.AllianceMemo.Count];

        // Sorts the list itself by date, descending, so index 0 is the newest memo; equal dates
        // compare as 0, and List.Sort does not keep their relative order.
        this.AllianceMemo.Sort(delegate (alliance_memo x, alliance_memo y)
        {
            if (x.date > y.date)
            {
                return -1;
            }
            else if (x.date < y.date)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        });

        // Because the list is already in display order, the returned order is just 0..n-1; for 3
        // memos it is [0,1,2].
        for (int i = 0; i < temp.Length; i++)
        {
            temp[i] = i;
        }
        return temp;
    }
    
    public void OnCheckAllMemo()
    {
        for (int i = 0; i < this.AllianceMemo.Count; i++)
        {
            // Every memo takes the toggle's state, including memos not currently visible.
            this.AllianceMemo[i].check = this.toggleAllCheck.isOn;
        }

        if(this.toggleAllCheck.isOn)
        {
            SetGui.SetButtonEnable(this.buttonDeleteCheckedMemo);
        }
        else
        {
            SetGui.SetButtonDisable(this.buttonDeleteCheckedMemo);
        }

        // Redraws the units so each row's toggle shows the new flags.
        this.scrollView.UpdateScrollView();
    }

    public void OnBoardSetting()
    {
    }

    public void OnWrite()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // Clears the selection before opening the same memo window prefab that OnShowMemo opens
        // with a row index.
        this.selected_memo_idx = -1;
        GameObject obj = Resources.Load<GameObject>("Subview/Alliance/AllianceMemoVC");
        GameObject.Instantiate(obj);
    }

    public void OnDeleteCheckedMemo()
    {
        // CloseMessage_Ok matches 229 to send the checked-memo deletion.
        this.ShowMessageBox(3, 229);
    }

    public void OnDeleteSelectedMemo()
    {
        // CloseMessage_Ok matches 230 to delete the memo at selected_memo_idx.
        this.ShowMessageBox(3, 230);
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);
        if(message_index == 229)
        {
            // The id list starts with "0", and each checked memo adds ",idx"; with checked ids 17
            // and 42 it becomes "0,17,42" and check_memo_num is 2.
            StringBuilder sb = new StringBuilder("0");
            int check_memo_num = 0;
            for (int i = 0; i < this.AllianceMemo.Count; i++ )
            {
                if(this.AllianceMemo[i].check)
                {
                    sb.Append(",");
                    sb.Append(this.AllianceMemo[i].idx);
                    check_memo_num++;
                }
            }
            // Fields are joined with "` ", the separator the responses are also split on: request
            // id, count, id list, time, user id and password.
            string send = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
                Global.GetRequestID(),
                check_memo_num,
                sb.ToString(),
                g.gl.CurrentTime,
                g.gl.UserID,
                g.gl.Passwd);
            RequestToServer("alliance/delete_alliance_post.php", send, true, (int)REQUEST.DELETE_CHECKED_MEMO);
        }
        else if (message_index == 230)
        {
            // A single delete uses the same endpoint with count 1 and one id, without the leading
            // "0".
            string send = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
                Global.GetRequestID(),
                1,
                this.AllianceMemo[this.selected_memo_idx].idx,
                g.gl.CurrentTime,
                g.gl.UserID,
                g.gl.Passwd);
            RequestToServer("alliance/delete_alliance_post.php", send, true, (int)REQUEST.DELETE_SELECTED_MEMO);
        }
    }

    public void requestAlliancePosts()
    {
        string send = string.Format("{0}` {1}` {2}",
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd);
        RequestToServer("alliance/get_alliance_board.php", send, true, (int)REQUEST.GET_ALLIANCE_BOARD);
    }

    protected override void ResponseFromServer(string content, int request_idx)
    {
        if (request_idx == (int)REQUEST.GET_ALLIANCE_BOARD)
        {
            int temp_idx = 0;
            // The status is the last token and the first is the memo count, followed by seven
            // fields per memo; with a count of 2, tokens 1–14 hold the memos and token 15 holds
            // the status.
            string[] Rstring = Regex.Split(content, "` ");
            if (Rstring[Rstring.Length - 1].Equals("get_alliance_board_ok"))
            {
                // The new-post flag is cleared here, and UpdateNewMark later refreshes the main
                // screen's mark from it.
                g.gl.IsNewAlliancePost = false;

                this.AllianceMemo.Clear();
                int AllianceMemoNum = int.Parse(Rstring[temp_idx++]);

                for (int i = 0; i < AllianceMemoNum; i++)
                {
                    alliance_memo tempMemo = new alliance_memo();

                    tempMemo.idx = long.Parse(Rstring[temp_idx++]);
                    tempMemo.user_idx = int.Parse(Rstring[temp_idx++]);
                    tempMemo.nickname = Rstring[temp_idx++];
                    tempMemo.company_name = Rstring[temp_idx++];
                    tempMemo.memo = Rstring[temp_idx++];
                    tempMemo.date = long.Parse(Rstring[temp_idx++]);
                    tempMemo.type = int.Parse(Rstring[temp_idx++]);
                    // Check flags start false on every reload, since the whole list is replaced.
                    tempMemo.check = false;

                    this.AllianceMemo.Add(tempMemo);
                }

                // Sorts the fresh list and gives the scroll view its row order.
                this.scrollView.SetItemOrder(GetOrder());

                g.alliance_vc.updateView();
                g.game_main_vc.UpdateNewMark();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.DELETE_CHECKED_MEMO)
        {
            string[] Rstring = Regex.Split(content, "` ");
            if (Rstring[Rstring.Length - 1].Equals("delete_alliance_post_ok"))
            {
                // Walks backward so RemoveAt does not shift memos not yet visited; these are the
                // same flags that built the request.
                for (int i = this.AllianceMemo.Count-1; i >= 0; i--)
                {
                    if(this.AllianceMemo[i].check)
                    {
                        this.AllianceMemo.RemoveAt(i);
                    }
                }

                this.scrollView.SetItemOrder(GetOrder());
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.DELETE_SELECTED_MEMO)
        {
            string[] Rstring = Regex.Split(content, "` ");
            if (Rstring[Rstring.Length - 1].Equals("delete_alliance_post_ok"))
            {
                // Relies on the list not having been re-sorted since the delete was confirmed, so
                // the index still names the same memo.
                this.AllianceMemo.RemoveAt(this.selected_memo_idx);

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
        // The global reference is cleared before the object is destroyed, so g.alliance_board_vc
        // does not keep pointing at a destroyed board.
        g.alliance_board_vc = null;
        Destroy(this.gameObject);
    }
}
