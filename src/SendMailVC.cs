/*
 * Composes a mail to one ranked company, or to every company when the toggle is on, and sends it
 * to message/send_mail.php. Start reads the receiver from RankVC's table at its current sort_by
 * and selected_unit_idx, so that window must still hold the chosen row when this one opens. OnSend
 * checks the text and, for a mail to all, the credit before sending. On a send_mail_ok reply the
 * returned credit replaces the local balance, the money display is refreshed and the window
 * closes; any other reply goes to the network error message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Window writing a mail, prefab "SubView/Mail/SendMailVC", opened by RankVC.OnResendMail to the
/// ranked company in selected_unit_idx. With toggleToAll on, the mail goes to every company for
/// MailToAllCredit credits.
/// </summary>
public class SendMailVC : NetworkObject
{
    public Text textTitle;
    public Text textReceiver;
    public InputField inputMessage;
    public Toggle toggleToAll;
    public Text textToAll;
    public Text textButtonSend;
    public Text textButtonCancel;

    /// <summary>
    /// user_idx of the ranked company, fixed once in Start; OnSend sends 0 in its place when the
    /// toggle is on.
    /// </summary>
    int receiver_idx;

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        RankVC.rank_info receiver = g.rank_vc.rankInfo[g.rank_vc.sort_by, g.rank_vc.selected_unit_idx];
        receiver_idx = receiver.user_idx;

        textTitle.text = g.sub_lang.getString("send_mail");
        textReceiver.text = $"{receiver.company_name} ({receiver.nickname})";
        textToAll.text = string.Format(g.sub_lang.getString("mail_to_all"), Currency.currency(g.gl.MailToAllCredit));
        textButtonSend.text = g.sub_lang.getString("send_mail");
        textButtonCancel.text = g.sub_lang.getString("close");
    }

    public void OnSend()
    {
        // A message that is empty or only whitespace is dropped with no sound and no message box.
        if (inputMessage.text.Trim().Length == 0)
        {
            return;
        }
        // Only a mail to all is checked against credit here; a mail to one receiver sends without
        // a local cost check.
        if (toggleToAll.isOn && g.gl.User.credit < g.gl.MailToAllCredit)
        {
            // Group 3 box with message 31; its OK reaches CloseMessage_Ok, which then calls
            // LoadInAppVC.
            ShowMessageBox(3, 31);
            return;
        }

        g.gl.PlayEffect(SFX.NORMAL_BUTTON);
        // Fields are joined by a backtick and a space, the separator the reply is split on too;
        // the second field is the receiver, 0 when the toggle is on.
        string st = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
            Global.GetRequestID(),
            toggleToAll.isOn ? 0 : receiver_idx,
            inputMessage.text.Trim(),
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd);
        RequestToServer("message/send_mail.php", st);
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        if (message_index == 31)
        {
            g.game_mgr.LoadInAppVC();
        }
    }

    protected override void ResponseFromServer(string content)
    {
        // credit` send_mail_ok
        string[] st_input = Regex.Split(content, "` ");
        // Success is judged by the last field alone; the first field is the new credit balance,
        // which replaces the local value rather than being subtracted from it.
        if (st_input[st_input.Length - 1].Equals("send_mail_ok"))
        {
            g.gl.User.credit = int.Parse(st_input[0]);
            // money_vc may be null, so the display is refreshed only where one exists.
            if (g.money_vc != null)
            {
                g.money_vc.UpdateValue();
            }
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
