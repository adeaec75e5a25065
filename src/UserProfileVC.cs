/*
 * Shows the player's profile: server, channel, play mode, nickname, company, star points and
 * Google Play link state. It offers nickname change, account linking, finish history, credits and
 * starting a new game. Awake fills the fixed labels once through InitView and the changeable
 * values through UpdateView, which runs again after a nickname change or a successful link. Server
 * calls go through NetworkObject: request_idx is set before each RequestToServer so that
 * ResponseFromServer knows which reply it is handling.
 */
using UnityEngine;

public class UserProfileVC : NetworkObject
{
    public UnityEngine.UI.Text textTitle;

    public UnityEngine.UI.Text textUserProfile;

    public UnityEngine.UI.Text textServer;
    public UnityEngine.UI.Text textChannel;
    public UnityEngine.UI.Text textPlayMode;
    public UnityEngine.UI.Text textNickname;
    public UnityEngine.UI.Text textCompanyname;

    public UnityEngine.UI.Text textSocial;
    public UnityEngine.UI.Text textSocialMessage;

    public UnityEngine.UI.Text textNewGame;
    public UnityEngine.UI.Text textStarPoint;
    public UnityEngine.UI.Text textFinishHistory;

    public UnityEngine.UI.Image imageSocialIcon;
    public UnityEngine.UI.Button buttonChangeNickName;
    public UnityEngine.UI.Button buttonSocialAccount;
    public UnityEngine.UI.Button buttonNewGame;

    public Sprite[] spriteSocialIcon;

    public UnityEngine.UI.Text textCredits;
    public UnityEngine.UI.Text textButtonCredits;

    private enum REQUEST
    {
        REGISTER_SOCIAL = 0,
        REMOVE_USERINFO_IN_CHANNEL = 1,
    }

    /// <summary>
    /// Holds the kind of the latest request sent, and replies are interpreted by this value alone.
    /// </summary>
    private REQUEST request_idx;

    void Awake()
    {
        InitView();
        UpdateView();
    }

    private void InitView()
    {
        textTitle.text = g.sub_lang.getString("user_profile");
        textUserProfile.text = g.sub_lang.getString("user_profile");

        // Multi play shows space and channel numbers. Any other mode blanks the server line and
        // shows the channel after a colon.
        if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY)
        {
            textServer.text = string.Format("{0} {1}", g.sub_lang.getString("space"), g.gl.SpaceNum);
            textChannel.text = string.Format("{0}  {1}", g.sub_lang.getString("channel"), g.gl.ChannelNum);
        }
        else
        {
            textServer.text = " ";
            textChannel.text = string.Format("{0} : {1}", g.sub_lang.getString("channel"), g.gl.ChannelNum);
        }

        // Any mode other than single play is labelled as multi, and SlowChannel 1 adds a "Slow - "
        // prefix.
        if (g.gl.PlayMode == (int)Global.PLAY_MODE.SINGLE_PLAY)
        {
            textPlayMode.text = g.sub_lang.getString("single_mode");
        }
        else
        {
            if (g.gl.SlowChannel == 1)
            {
                textPlayMode.text = string.Format("Slow - {0}", g.sub_lang.getString("multi_mode"));
            }
            else
            {
                textPlayMode.text = g.sub_lang.getString("multi_mode");
            }
        }

        // The social section is fixed to Google Play and uses icon index 1.
        textSocial.text = "Google Play";
        imageSocialIcon.sprite = spriteSocialIcon[1];
        textSocialMessage.text = g.sub_lang.getString("link_done");

        buttonSocialAccount.GetComponentInChildren<UnityEngine.UI.Text>().text = g.sub_lang.getString("link_device");

        textNewGame.text = g.sub_lang.getString("new_game");
        buttonNewGame.GetComponentInChildren<UnityEngine.UI.Text>().text = g.sub_lang.getString("restart_new_game");

        textCredits.text = g.sub_lang.getString("credits");
        textButtonCredits.GetComponentInChildren<UnityEngine.UI.Text>().text = g.sub_lang.getString("credits");

        textFinishHistory.text = g.sub_lang.getString("finish_history");

        // After the game has ended, the nickname, account-link and new-game buttons are disabled.
        if (g.gl.IsGameEnd)
        {
            SetGui.SetButtonDisable(buttonChangeNickName);
            SetGui.SetButtonDisable(buttonSocialAccount);
            SetGui.SetButtonDisable(buttonNewGame);
        }
    }

    private void UpdateView()
    {
        textNickname.text = g.gl.User.nickname;
        textCompanyname.text = g.gl.User.company_name;
        // Exactly one of the link button and the linked message is visible, chosen by
        // g.gl.SocialRegistered.
        buttonSocialAccount.gameObject.SetActive((!g.gl.SocialRegistered));
        textSocialMessage.gameObject.SetActive(g.gl.SocialRegistered);
        textStarPoint.text = Currency.currency(g.gl.User.star);
    }

    /// <summary>
    /// Callback given to RegisterNicknameVC. It updates the shared user record and redraws both
    /// this view and the money view, so g.money_vc must be set.
    /// </summary>
    public void UpdateNickname(string nickname)
    {
        g.gl.User.nickname = nickname;

        UpdateView();
        g.money_vc.UpdateView();
    }

    public void OnChangeNickname()
    {
        GameObject changeWinNicknamePref = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC"));
        RegisterNicknameVC register = changeWinNicknamePref.GetComponent<RegisterNicknameVC>();
        register.AddRegisterDoneListener(UpdateNickname);
        register.InitView(4);
    }

    public void OnLoadFinishHistory()
    {
        Instantiate(Resources.Load("Subview/Option/FinishHistoryVC"));
    }

    public void OnSocialAccount()
    {
        // On successful sign-in the social ID is stored and message 13 is shown; pressing OK on it
        // reaches CloseMessage_Ok, which sends the registration. On failure the ID is cleared and
        // only an error message is shown.
        Social.localUser.Authenticate((bool success) =>
        {
            string msg = "GooglePlay";

            if (success)
            {
                Global.SocialID = Social.localUser.id;

                ShowMessageBox(3, 13, msg);
            }
            else
            {
                Global.SocialID = string.Empty;
                ShowMessageBox(1, 23, msg);
            }
        });
    }

    public void OnNewGame()
    {
        // Nothing is sent to the server until the dialog's confirm calls
        // OnConfirmFromDoubleConfirmMessage.
        GameObject newgame = Instantiate(Resources.Load("SubView/Misc/DoubleConfirmMessageVC")) as GameObject;
        DoubleConfirmMessageVC _newgame = newgame.GetComponent<DoubleConfirmMessageVC>();
        _newgame.UpdateView(1);
        _newgame.AddCofirmListener(OnConfirmFromDoubleConfirmMessage);
    }

    public void OnClose()
    {
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }

    public void OnConfirmFromDoubleConfirmMessage()
    {
        // Asks the server to remove the user's data in the channel, sending 0 as the first field.
        // ResponseFromServer handles success by resetting local data and logging out.
        string aWriteData = string.Format("{0}` {1}` {2}", 0, g.gl.UserID, g.gl.Passwd);
        request_idx = REQUEST.REMOVE_USERINFO_IN_CHANNEL;
        RequestToServer("change_user_info/remove_userinfo_in_channel_1.php", aWriteData, true);
    }

    public void OnCredits()
    {
        Instantiate(Resources.Load("SubView/Misc/CreditVC"));
    }

    protected override void CloseMessage_Ok(int message_index)
    {
        // Base handling runs first. Only message 13, the one shown after a successful sign-in,
        // leads to the registration request.
        base.CloseMessage_Ok(message_index);

        if (message_index == 13)
        {
            int flag = 1;   // 체크시 사용되는 Native SNS 구분, 0:Facebook, 1:Google Play;

            // Fields are the flag, the social ID, a 0, the user ID and the password, joined by "`
            // ".
            string pWriteData = string.Format("{0}` {1}` {2}` {3}` {4}", flag, Global.SocialID, 0, g.gl.UserID, g.gl.Passwd);
            request_idx = REQUEST.REGISTER_SOCIAL;
            RequestToServer("account/register_social_1.php", pWriteData, true);
        }
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.REGISTER_SOCIAL)
        {
            // A fresh registration and an already registered account both mark the account as
            // linked and redraw, which hides the link button. They differ only in the message
            // shown.
            if (content.Equals("register_social_ok"))
            {
                string msg = "GooglePlay";
                ShowMessageBox(1, 14, msg);

                g.gl.SocialRegistered = true;
                UpdateView();
            }
            else if (content.Equals("already_registered"))
            {
                string msg = "GooglePlay";
                ShowMessageBox(1, 24, msg);

                g.gl.SocialRegistered = true;
                UpdateView();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.REMOVE_USERINFO_IN_CHANNEL)
        {
            if (content.Equals("remove_userinfo_in_channel_ok"))
            {
                // Local data is cleared first, then the player is logged out with the user-info
                // removal logout type.
                g.game_mgr.ResetLocalData();
                g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.REMOVE_USREINFO);
            }
            else
            {
                // Any other reply, for either request, goes to the shared network error display.
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
