using UnityEngine.UI;

/// <summary>
/// One row of the mailbox. It reads its mail from g.mail_vc, so that window must still be open.
/// </summary>
public class MailListUnit : ScrollViewUnit
{
    public Text textName;
    public Text textDate;
    public Text textMessage;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        MailVC.mail_info mail = g.mail_vc.MailList[main_idx];

        textName.text = $"{mail.company_name} ({mail.nickname})";
        textMessage.text = mail.message;

        // The date is packed as yyyyMMddHHmm; language 0 shows year first.
        long year = mail.date / 100000000L;
        long month = mail.date / 1000000L % 100;
        long day = mail.date / 10000L % 100;
        if (g.gl.Language == 0)
        {
            textDate.text = string.Format("{0}/{1:00}/{2:00} {3:00}:{4:00}", year, month, day, mail.date / 100 % 100, mail.date % 100);
        }
        else
        {
            textDate.text = string.Format("{0:00}/{1:00}/{2} {3:00}:{4:00}", month, day, year, mail.date / 100 % 100, mail.date % 100);
        }
    }
}
