/*
 * Fills the window from the board's selected post index when it opens; that index must be set on
 * g.alliance_board_vc beforehand. OnWrite sends the typed post with the time and login fields,
 * separated by "` ". A "write_alliance_post_ok" reply has the board reload its posts and then
 * closes this window. Any other reply shows an error and leaves the window open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One board post, opened by AllianceBoardVC: selected_memo_idx -1 writes a new post, otherwise
/// that post is shown.
/// </summary>
public class AllianceMemoVC : NetworkObject
{
    public Text textTitle;
    public InputField inputMemo;
    public Text textMemo;
    public Text textCompanyName;
    public Text textDate;
    public Button buttonWrite;
    public Text textButtonWrite;
    public Text textButtonClose;

    void Start()
    {
        textTitle.text = g.sub_lang.getString("alliance_board");
        textButtonWrite.text = g.sub_lang.getString("write_memo");
        textButtonClose.text = g.sub_lang.getString("close");

        // Any negative index means writing, not only -1. A non-negative index must lie within
        // AllianceMemo. Write mode shows the input field and write button; read mode shows the
        // fixed post text.
        int memo_idx = g.alliance_board_vc.selected_memo_idx;
        inputMemo.gameObject.SetActive(memo_idx < 0);
        buttonWrite.gameObject.SetActive(memo_idx < 0);
        textMemo.gameObject.SetActive(memo_idx >= 0);
        if (memo_idx >= 0)
        {
            AllianceBoardVC.alliance_memo memo = g.alliance_board_vc.AllianceMemo[memo_idx];
            textMemo.text = memo.memo;
            textCompanyName.text = memo.company_name;
            // The post's age is worded against the current server time, with both times converted
            // from their long form.
            textDate.text = DateFunc.TimeToMessage(DateFunc.LongToDateTime(g.gl.CurrentServerTime), DateFunc.LongToDateTime(memo.date));
        }
        else
        {
            textCompanyName.text = g.gl.User.company_name;
            textDate.text = "";
        }
    }

    public void OnWrite()
    {
        // A post of only spaces sends nothing and shows no message. The text that is sent is the
        // untrimmed text.
        if (inputMemo.text.Trim().Length == 0)
        {
            return;
        }

        string param = string.Format("{0}` {1}` {2}` {3}` {4}",
            Global.GetRequestID(),
            inputMemo.text,
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd);
        RequestToServer("alliance/write_alliance_post.php", param);
    }

    protected override void ResponseFromServer(string content)
    {
        if (content.Equals("write_alliance_post_ok"))
        {
            // The board reloads, so the new post comes back with its server idx and date.
            g.alliance_board_vc.requestAlliancePosts();
            Destroy(gameObject);
        }
        else
        {
            // The window stays open on failure, so the text can be sent again.
            ShowNetworkErrorMessage(content);
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
