/*
 * Shows the player's finished-game history. On Start it registers itself as g.finish_history_vc,
 * localizes its column headers and asks the server for the history. The reply is parsed into
 * FinishHistoryList, sorted newest first and handed to the scroll view, whose FinishHistoryUnit
 * rows read each record back through that global reference. OnClose clears the reference before
 * destroying the panel.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class FinishHistoryVC : NetworkObject
{

    public UnityEngine.UI.Text textTitle;

    public UnityEngine.UI.Text textChannelText;
    public UnityEngine.UI.Text textModeText;
    public UnityEngine.UI.Text textCompanyText;
    public UnityEngine.UI.Text textRankText;
    public UnityEngine.UI.Text textValueText;
    public UnityEngine.UI.Text textShipsText;
    public UnityEngine.UI.Text textWeightText;
    public UnityEngine.UI.Text textStarText;
    public UnityEngine.UI.Text textDateText;

    public UnityEngine.UI.Text textNoHistory;

    public ScrollViewController scrollView;

    /// <summary>
    /// Records which request is awaiting a reply; ResponseFromServer checks it to choose the
    /// parser.
    /// </summary>
    private REQUEST request_idx;

    private enum REQUEST
    {
        GET_FINISH_HISTORY = 0,
    }

    public struct finish_history
    {
        public int channel;
        public int server;                          // #번 서버
        public string company_name;
        public int rank;
        public long value;
        public int ships;
        public long weight;
        public int star;
        public int date;
    }

    /// <summary>
    /// Filled only by ResponseFromServer and read by row units by index. Once sorted, the records
    /// run from the largest date value to the smallest.
    /// </summary>
    public System.Collections.Generic.List<finish_history> FinishHistoryList = new System.Collections.Generic.List<finish_history>();

    void Start()
    {
        g.finish_history_vc = this;
        setLang();

        // Request fields are joined with the same "` " separator that the reply is split on.
        string pWriteData = string.Format("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        request_idx = REQUEST.GET_FINISH_HISTORY;
        RequestToServer("info/get_finish_history_1.php", pWriteData, true);
    }

    void setLang()
    {
        textTitle.text = g.sub_lang.getString("finish_history_title");
        textChannelText.text = g.sub_lang.getString("channel");
        textModeText.text = g.sub_lang.getString("space");
        textCompanyText.text = g.sub_lang.getString("company_name");
        textRankText.text = g.sub_lang.getString("ranking");
        textValueText.text = g.sub_lang.getString("value");
        textShipsText.text = g.sub_lang.getString("total_ships");
        textWeightText.text = g.sub_lang.getString("total_tons");
        textStarText.text = g.sub_lang.getString("point");
        textDateText.text = g.sub_lang.getString("finish_date");

        textNoHistory.text = g.sub_lang.getString("no_history");

        // Stays hidden unless a reply arrives with zero records.
        textNoHistory.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sorts FinishHistoryList in place by date, larger values first, and returns the identity
    /// mapping 0 to n-1, so scroll row a shows entry a of the sorted list. List.Sort is not stable,
    /// so records with equal dates can appear in any order.
    /// </summary>
    int[] sortingHistory()
    {
        int[] change = new int[FinishHistoryList.Count];
        FinishHistoryList.Sort(
            (x, y) =>
            {
                if (x.date > y.date)
                    return -1;
                else if (x.date < y.date)
                    return 1;
                else
                    return 0;
            }
        );

        for (int a = 0; a < change.Length; a++)
        {
            change[a] = a;
        }
        return change;
    }

    public void OnClose()
    {
        // The global reference is cleared first so that it does not point at a destroyed panel.
        g.finish_history_vc = null;
        Destroy(gameObject);
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.GET_FINISH_HISTORY)
        {
            int start_pos = 0;

            // A successful reply is a count, then nine fields per record, then
            // get_finish_history_ok as the last element. For two records that is 1 + 18 + 1 = 20
            // elements.
            string[] data = Regex.Split(content, "` ");

            if (data[data.Length - 1].Equals("get_finish_history_ok"))
            {
                // start_pos walks the tokens in order. Fields are read with server before channel,
                // which differs from the struct's declaration order.
                int items = int.Parse(data[start_pos++]);
                for (int a = 0; a < items; a++)
                {

                    finish_history fh;
                    fh = new finish_history();

                    fh.server = int.Parse(data[start_pos++]);
                    fh.channel = int.Parse(data[start_pos++]);
                    fh.company_name = data[start_pos++];
                    fh.rank = int.Parse(data[start_pos++]);
                    fh.value = long.Parse(data[start_pos++]);
                    fh.ships = int.Parse(data[start_pos++]);
                    fh.weight = long.Parse(data[start_pos++]);
                    fh.star = int.Parse(data[start_pos++]);
                    fh.date = int.Parse(data[start_pos++]);

                    FinishHistoryList.Add(fh);
                }

                // With at least one record the list is sorted and handed to the scroll view; with
                // none, only the no-history text is shown.
                if (items > 0)
                {
                    scrollView.Init(this, 20, FinishHistoryList.Count, sortingHistory());
                }
                else
                {
                    textNoHistory.gameObject.SetActive(true);
                }
            }
            else
            {
                // Any reply that does not end in the ok token is passed whole to the shared
                // network error display.
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
