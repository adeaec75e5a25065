using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Mail window, prefab "Subview/Mail/MailVC". GameMainVC registers it as a subview and stops the
/// game timer when it opens, so closing must go through OnSubviewClose. It lists the mailbox,
/// newest first; the server clears its new-mail mark when the list is read.
/// </summary>
public class MailVC : NetworkObject
{
    public Text textTitle;
    public Text textNoMail;

    public ScrollViewController scrollView;

    /// <summary>
    /// One mail; date is yyyyMMddHHmm on the server clock.
    /// </summary>
    public struct mail_info
    {
        public string nickname;
        public string company_name;
        public long date;
        public string message;
    }

    public List<mail_info> MailList = new List<mail_info>();

    void Awake()
    {
        g.mail_vc = this;
    }

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        textTitle.text = g.sub_lang.getString("mail");
        textNoMail.text = g.sub_lang.getString("no_mail");
        textNoMail.gameObject.SetActive(false);

        string st = string.Format("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("message/get_mail_list.php", st);
    }

    protected override void ResponseFromServer(string content)
    {
        // N` N x {idx` sender_idx` nickname` company_name` date` message}` get_mail_list_ok
        string[] st_input = Regex.Split(content, "` ");
        if (st_input[st_input.Length - 1].Equals("get_mail_list_ok"))
        {
            int j = 0;
            int mail_num = int.Parse(st_input[j++]);
            for (int i = 0; i < mail_num; i++)
            {
                mail_info mail = new mail_info();
                // idx and sender_idx are not shown.
                j += 2;
                mail.nickname = st_input[j++];
                mail.company_name = st_input[j++];
                mail.date = long.Parse(st_input[j++]);
                mail.message = st_input[j++];
                MailList.Add(mail);
            }

            int[] order = new int[MailList.Count];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            scrollView.Init(this, 8, MailList.Count, order);
            textNoMail.gameObject.SetActive(MailList.Count == 0);
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }

    public void OnClose()
    {
        g.mail_vc = null;
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
