/*
 * Start shows the selected port and its credit cost. OnBuy checks the player's credits locally
 * before sending the request. A successful reply deducts the credits, makes the user the port's
 * owner, refreshes both port views, opens the completion window and closes this one. _PortDetailVC
 * must be set by the opener before a reply arrives. request_idx tells replies apart, and BUY_PORT
 * is its only value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Confirmation before buying the port, prefab "Subview/Port/BuyPortConfirmVC", opened from the
/// port detail window. Buying costs g.gl.BuyPortCredit credits.
/// </summary>
public class BuyPortConfirmVC : NetworkObject
{
    [System.NonSerialized]
    public PortDetailVC _PortDetailVC;

    public Text textTitle;
    public Text textPortName;
    public Text textCredit;
    public Text textButtonBuy;

    private enum REQUEST
    {
        BUY_PORT,
    }
    private REQUEST request_idx;

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        textTitle.text = g.sub_lang.getString("buy");
        textPortName.text = g.gl.PortInfo[g.gl.SelectedPortIdx].name;
        textCredit.text = string.Format("{0} {1}", g.gl.BuyPortCredit, g.sub_lang.getString("credits"));
        textButtonBuy.text = g.sub_lang.getString("buy");
    }

    public void OnBuy()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        // With too few credits no request is sent; message 31 is shown instead.
        if (g.gl.User.credit >= g.gl.BuyPortCredit)
        {
            request_idx = REQUEST.BUY_PORT;
            string request = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.SelectedPortIdx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("port/buy_port.php", request);
        }
        else
        {
            ShowMessageBox(3, 31);
        }
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        base.CloseMessage_Ok(message_index);

        // The base handler runs first. Then OK on message 31 opens the in-app window with -1.
        if (message_index == 31)
        {
            g.game_mgr.LoadInAppVC(-1);
        }
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.BUY_PORT)
        {
            string[] contents = Regex.Split(content, "` ");
            // The status is the reply's last field. The amount deducted is the first field as
            // reported by the server, not BuyPortCredit.
            if (contents[contents.Length - 1].Equals("buy_port_ok"))
            {
                int consumed_credit = int.Parse(contents[0]);
                g.gl.User.credit -= consumed_credit;
                // The same amount also comes off reward_credit, which is clamped at 0. For
                // example, credit 500, reward 30 and a spend of 100 give credit 400 and reward 0,
                // not -70.
                g.gl.User.reward_credit -= consumed_credit;
                if (g.gl.User.reward_credit < 0)
                {
                    g.gl.User.reward_credit = 0;
                }
                g.money_vc.UpdateValue();

                g.gl.PortInfo[g.gl.SelectedPortIdx].owner_idx = g.gl.User.user_idx;
                g.gl.PortInfo[g.gl.SelectedPortIdx].owner = g.gl.User.company_name;
                _PortDetailVC.updateView();
                g.port_vc._PortInfo.updateView();

                // A negative type makes the completion window show the port purchase.
                g.gl.CompleteWindowsType = -1;
                Instantiate(Resources.Load<GameObject>("Subview/Port/BuyPortCompleteVC"));
                OnClose();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
