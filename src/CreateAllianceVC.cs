/*
 * Start labels the window and shows the cost. OnCreate checks locally for a non-blank name and
 * enough credits before sending the trimmed name. The reply carries the new credit balance and the
 * alliance id. On success it updates the user, hides the alliance list and opens the new
 * alliance's AllianceVC as a registered subview. "exist_name" keeps the window open with message
 * 5.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Window naming a new alliance, opened by AllianceListVC.OnCreateAlliance once the experience
/// and trust checks pass. Creating costs StartAllianceCredit credits; the player becomes its
/// master and its AllianceVC opens.
/// </summary>
public class CreateAllianceVC : NetworkObject
{
    public Text textTitle;
    public Text textAllianceNameText;
    public InputField inputAllianceName;
    public Text textCredit;
    public Text textButtonCreate;
    public Text textButtonCancel;

    void Start()
    {
        textTitle.text = g.sub_lang.getString("create_alliance");
        textAllianceNameText.text = g.sub_lang.getString("enter_alliance_name");
        textCredit.text = Currency.currency(g.gl.StartAllianceCredit);
        textButtonCreate.text = g.sub_lang.getString("create_alliance");
        textButtonCancel.text = g.sub_lang.getString("close");
    }

    public void OnCreate()
    {
        if (inputAllianceName.text.Trim().Length == 0)
        {
            ShowMessageBox(1, 4);
            return;
        }
        // A shortage shows message 31, and OK on that message opens the in-app window.
        if (g.gl.User.credit < g.gl.StartAllianceCredit)
        {
            ShowMessageBox(3, 31);
            return;
        }

        string param = string.Format("{0}` {1}` {2}` {3}` {4}",
            Global.GetRequestID(),
            inputAllianceName.text.Trim(),
            g.gl.CurrentTime,
            g.gl.UserID,
            g.gl.Passwd);
        RequestToServer("alliance/create_alliance.php", param);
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
        // credit` alliance_id` create_alliance_ok
        string[] tokens = Regex.Split(content, "` ");
        if (tokens[tokens.Length - 1].Equals("create_alliance_ok"))
        {
            // The server's balance replaces credit rather than the cost being subtracted locally.
            g.gl.User.credit = int.Parse(tokens[0]);
            g.gl.User.alliance_id = int.Parse(tokens[1]);
            // money_vc and alliance_list_vc are each touched only if they exist.
            if (g.money_vc != null)
            {
                g.money_vc.UpdateValue();
            }

            if (g.alliance_list_vc != null)
            {
                g.alliance_list_vc.gameObject.SetActive(false);
            }
            // SelectedAllianceIdx is set before the AllianceVC is made, so it names the new
            // alliance when that window is created.
            g.gl.SelectedAllianceIdx = g.gl.User.alliance_id;
            GameObject sub_vc_object = (GameObject)Instantiate(Resources.Load("Subview/Alliance/AllianceVC"));
            // The new window is registered with game_mgr by instance id before this one is
            // destroyed.
            g.game_mgr.AddSubviewId(sub_vc_object.GetInstanceID());
            Destroy(gameObject);
        }
        else if (tokens[tokens.Length - 1].Equals("exist_name"))
        {
            ShowMessageBox(1, 5);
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
