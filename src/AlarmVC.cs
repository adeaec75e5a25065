/*
 * Shows a window with two tabbed lists, alarms and notices, each driven by a ScrollViewController
 * over g.gl.Alarm or g.gl.Notice. Start registers the window in g.alarm_vc, which list rows read
 * for their event sprites, then sets labels, builds both scroll views and opens the notice tab
 * when a notice is newer than the date saved in PlayerPrefs. GetOrder sorts the list picked by
 * _selected_frame in place, so _selected_frame must be set before each call. Deleting a row
 * removes it at once and, for most alarm kinds, tells the server; the reply is only checked for an
 * error.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class AlarmVC : NetworkObject
{
    enum REQUEST { DELETE_ALARM = 0 }

    public Button buttonAlarm;
    public Text textButtonAlarm;
    public Button buttonNotice;
    public Text textButtonNotice;
    public Image imageNewNotice;
    public GameObject frameAlarm;
    public GameObject frameNotice;
    public ScrollViewController scrollViewAlarm;
    public ScrollViewController scrollViewNotice;
    public Sprite[] spriteEvent;
    public Sprite[] spriteButton;

    private int sort_by;
    private int _selected_frame;

    private REQUEST request_idx;

    // Use this for initialization
    void Start ()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        g.alarm_vc = this;
        setLang();
		init();
        checkNewNotice();
    }

    private void init()
    {
        // Setting the frame to 0 and then 1 makes each GetOrder call sort and size the list that
        // matches its scroll view; checkNewNotice then picks the visible tab.
        _selected_frame = 0;
        Debug.Log("msg? : " + g.gl.Alarm.Count);
        scrollViewAlarm.Init(this, 12, g.gl.Alarm.Count, GetOrder());
        _selected_frame = 1;
        scrollViewNotice.Init(this, 12, g.gl.Notice.Count, GetOrder());
    }

    // 언어 설정
    private void setLang()
    {
        textButtonAlarm.text = g.sub_lang.getString("notice");
        textButtonNotice.text = g.sub_lang.getString("announcement");
    }

    // 새로운 공시가 있는지 체크 후 text 변환
    private void checkNewNotice()
    {
        // NOTICE_DATE defaults to "0", so on first run any notice with a positive date counts as
        // new; long.Parse throws if the stored text is not a number.
        long notice_date = long.Parse(PlayerPrefs.GetString("NOTICE_DATE", "0"));
        // Notice[0] is the newest notice because init already sorted Notice by date, newest first.
        if(g.gl.Notice.Count > 0 && notice_date < g.gl.Notice[0].date)
        {
            updateList(1);
            // Saving the newest date means the badge and auto-switch happen only once for each
            // newer notice.
            PlayerPrefs.SetString("NOTICE_DATE", g.gl.Notice[0].date.ToString());
            imageNewNotice.gameObject.SetActive(true);
        }
        else
        {
            updateList(0);
            imageNewNotice.gameObject.SetActive(false);
        }
    }
    // 알람 리스트 업데이트
    public void updateList(int _selected)
    {
        _selected_frame = _selected;
        
        // Values other than 0 and 1 are stored but change nothing on screen.
        if (_selected_frame == 0)
        {
            // spriteButton[1] marks the active tab and spriteButton[0] the inactive one.
            buttonAlarm.image.sprite = spriteButton[1];
            buttonNotice.image.sprite = spriteButton[0];
            frameAlarm.SetActive(true);
            frameNotice.SetActive(false);
            scrollViewAlarm.SetItemOrder(GetOrder());
            scrollViewAlarm.UpdateScrollView();
        }
        else if (_selected_frame == 1)
        {
            buttonAlarm.image.sprite = spriteButton[0];
            buttonNotice.image.sprite = spriteButton[1];
            frameAlarm.SetActive(false);
            frameNotice.SetActive(true);
            scrollViewNotice.SetItemOrder(GetOrder());
            scrollViewNotice.UpdateScrollView();
        }
    }

    public void OnTab(int btn_idx)
    {
        // SFX 재생
        g.gl.PlayEffect(SFX.TAB);

        updateList(btn_idx);
    }

    private int[] GetOrder()
    {
        int[] order;
        if (_selected_frame == 0)
        {
            order = new int[g.gl.Alarm.Count];
            // Sorts newest first; since the list itself is reordered, the order array is just
            // 0..n-1, and List.Sort is unstable, so alarms with equal dates may swap places.
            g.gl.Alarm.Sort((Global.alarm x, Global.alarm y) => {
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
            for (int i = 0; i < order.Length; ++i)
            {
                order[i] = i;
            }
        }
        else
        {
            order = new int[g.gl.Notice.Count];
            g.gl.Notice.Sort((Global.notice x, Global.notice y) => {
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
            for (int i = 0; i < order.Length; ++i)
            {
                order[i] = i;
            }
        }
        return order;
    }

    public void DetailAlarmUnit(int detail_idx)
    {
        // The UserLongContract index is handed over through g.gl before the detail view is created
        // and loaded.
        g.gl.LongTermContractIdxByAlarm = detail_idx;
        GameObject popup = Instantiate(UnityEngine.Resources.Load<GameObject>("Subview/Port/LongTermContractDetailVC"));
        // Places the popup one sorting order above this window so it draws on top.
        popup.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
        LongTermContractDetailVC _detail = popup.GetComponent<LongTermContractDetailVC>();
        _detail.Load();
    }

    public void DeleteAlarmUnit(int main_idx)
    {
        // Alarms with msg_index 1 or 3 are removed only locally; the others send a request, with
        // no connecting view, whose fields are joined by "` ".
        if(g.gl.Alarm[main_idx].msg_index != 1
            && g.gl.Alarm[main_idx].msg_index != 3)
        {
            request_idx = REQUEST.DELETE_ALARM;
            string body = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID(), g.gl.Alarm[main_idx].idx, g.gl.Alarm[main_idx].msg_index, g.gl.Alarm[main_idx].arg[0], g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("info/delete_alarm_1.php", body, false, -1);
        }
        // The row is removed right away, whatever the server later answers, and the alarm list is
        // then re-sorted and redrawn.
        g.gl.Alarm.RemoveAt(main_idx);

        // 스크롤뷰 업데이트
        scrollViewAlarm.SetItemOrder(GetOrder());
        scrollViewAlarm.UpdateScrollView();
    }

    protected override void ResponseFromServer(string content)
    {
        switch (request_idx)
        {
            case REQUEST.DELETE_ALARM:
                {
                    // The reply counts as success only when its last "` " separated piece is
                    // "delete_alarm_ok"; success needs no further work because the row is already
                    // gone.
                    string[] responses = Regex.Split(content, @"` ");
                    if (responses[responses.Length - 1].Equals("delete_alarm_ok"))
                    {
                    }
                    else
                    {
                        ShowNetworkErrorMessage(content);
                    }
                    break;
                }
        }
    }

    public void OnClose()
    {
        // Clears the global reference before the window is destroyed, so later code does not find
        // a destroyed window there.
        g.alarm_vc = null;
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
