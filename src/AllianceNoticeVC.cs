/*
 * Start copies the current notice into the input field, and OnConfirm sends the field's text. Only
 * a "change_alliance_notice_ok" reply stores the text in g.alliance_vc, refreshes its view and
 * closes the window, so g.alliance_vc must exist while this window is open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notice editor opened by AllianceVC.OnEditAllianceNotice; it starts from and writes back
/// alliance_vc.alliance_notice.
/// </summary>
public class AllianceNoticeVC : NetworkObject
{
    public Text textTitle;
    public InputField inputNotice;
    public Text textButtonConfirm;
    public Text textButtonCancel;

    void Start()
    {
        textTitle.text = g.sub_lang.getString("announcement");
        textButtonConfirm.text = g.sub_lang.getString("confirm");
        textButtonCancel.text = g.sub_lang.getString("close");
        inputNotice.text = g.alliance_vc.alliance_notice;
    }

    public void OnConfirm()
    {
        // No check is made on the text, so an empty notice is sent as it is.
        string param = string.Format("{0}` {1}` {2}` {3}` {4}",
            Global.GetRequestID(),
            inputNotice.text,
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd);
        RequestToServer("alliance/change_alliance_notice.php", param);
    }

    protected override void ResponseFromServer(string content)
    {
        // This reply is compared whole, as change_alliance_language's is.
        if (content.Equals("change_alliance_notice_ok"))
        {
            // The notice is stored only after the server accepts it, so a failed change leaves the
            // old notice shown.
            g.alliance_vc.alliance_notice = inputNotice.text;
            g.alliance_vc.updateView();
            Destroy(gameObject);
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
