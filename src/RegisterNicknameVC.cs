using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Name entry window, prefab "Subview/Title/RegisterNicknameVC", shared by every case that asks
/// the player for a name. Listeners added with AddRegisterDoneListener receive the new name.
/// </summary>
public class RegisterNicknameVC : NetworkObject
{
    /// <summary>
    /// Plain int constants, because ShipStatusVC passes the value through SendMessage("InitView", 3).
    /// </summary>
    public static class USE_CASE
    {
        public const int NEW_USER = 0;
        public const int NEW_SOCIAL_USER = 1;
        public const int DRILL_SHIP_NAME = 2;
        public const int NICKNAME_MODIFY = 3;
        public const int USER_NICKNAME = 4;
        public const int AllianceName = 5;
    }

    private class RegisterDoneEvent : UnityEvent<string> { }

    public Text textTitle;
    public InputField inputFieldName;

    private int use_case;
    private string new_name;
    private RegisterDoneEvent register_done_event = new RegisterDoneEvent();

    public void InitView(int _use_case)
    {
        use_case = _use_case;
        if (use_case == USE_CASE.DRILL_SHIP_NAME || use_case == USE_CASE.NICKNAME_MODIFY)
            textTitle.text = g.sub_lang.getString("ship_name_text");
        else if (use_case == USE_CASE.AllianceName)
            textTitle.text = g.sub_lang.getString("enter_alliance_name");
        else
            textTitle.text = g.sub_lang.getString("enter_nickname");
    }

    public void AddRegisterDoneListener(UnityAction<string> func)
    {
        register_done_event.AddListener(func);
    }

    void OnDestroy()
    {
        register_done_event.RemoveAllListeners();
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Sends the typed name with the request of this window's use case. An empty name is refused
    /// here (box 4); the server refuses a name already taken (box 5).
    /// </summary>
    public void OnRegister()
    {
        new_name = inputFieldName.text.Trim();
        if (new_name.Length == 0)
        {
            ShowMessageBox(1, 4);
            return;
        }

        if (use_case == USE_CASE.NEW_USER || use_case == USE_CASE.NEW_SOCIAL_USER)
        {
            string social_id = use_case == USE_CASE.NEW_SOCIAL_USER ? Global.SocialID : string.Empty;
            RequestToServer("account/register_user.php", string.Format("{0}` {1}", new_name, social_id));
        }
        else if (use_case == USE_CASE.DRILL_SHIP_NAME || use_case == USE_CASE.NICKNAME_MODIFY)
        {
            string req = string.Format("{0}` {1}` {2}` {3}` {4}",
                                        Global.GetRequestID(),
                                        g.gl.UserShip[g.gl.SelectedShipIdx].idx,
                                        new_name,
                                        g.gl.UserID, g.gl.Passwd);
            RequestToServer("ship/change_ship_name.php", req);
        }
        else if (use_case == USE_CASE.USER_NICKNAME)
        {
            string req = string.Format("{0}` {1}` {2}` {3}",
                                        Global.GetRequestID(), new_name, g.gl.UserID, g.gl.Passwd);
            RequestToServer("change_user_info/change_nickname.php", req);
        }
        else if (use_case == USE_CASE.AllianceName)
        {
            string req = string.Format("{0}` {1}` {2}` {3}` {4}",
                                        Global.GetRequestID(), g.gl.User.alliance_id, new_name, g.gl.UserID, g.gl.Passwd);
            RequestToServer("alliance/change_alliance_name.php", req);
        }
    }

    protected override void ResponseFromServer(string content)
    {
        string[] split = Regex.Split(content, "` ");
        string result = split[split.Length - 1];
        if (result.Equals("register_user_ok"))
        {
            // A new account: its ID and password are kept on the device, then the login starts again.
            g.gl.UserID = split[0];
            g.gl.Passwd = split[1];
            PlayerPrefs.SetString("CHECK_USER_ID", g.gl.UserID);
            PlayerPrefs.SetString("CHECK_USER_PW", g.gl.Passwd);
            PlayerPrefs.Save();
            GameObject go = GameObject.Find("TitleVC");
            if (go != null)
                go.SendMessage("UpdateView", SendMessageOptions.DontRequireReceiver);
            g.game_mgr.RequestLogin();
        }
        else if (result.Equals("change_ship_name_ok"))
        {
            g.gl.UserShip[g.gl.SelectedShipIdx].name = new_name;
            // Named, a new ship goes to work: anchored, or a drill ship exploring until arrival_time.
            if (g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.ORDER_DONE)
            {
                g.gl.UserShip[g.gl.SelectedShipIdx].status = int.Parse(split[0]);
                g.gl.UserShip[g.gl.SelectedShipIdx].depart_time = long.Parse(split[1]);
                g.gl.UserShip[g.gl.SelectedShipIdx].arrival_time = long.Parse(split[2]);
            }
            // In port, the ship status window (named by ShipInfo) and the ship panel show the new name.
            GameObject status = GameObject.Find("ShipStatusVC");
            if (status != null)
                status.SendMessage("updateView", SendMessageOptions.DontRequireReceiver);
            if (g.port_vc != null)
                g.port_vc._ShipInfo.updateView();
            if (g.game_main_vc != null)
                g.game_main_vc.UpdateShipList();
        }
        else if (result.Equals("change_nickname_ok"))
        {
            g.gl.User.nickname = new_name;
        }
        else if (result.Equals("change_alliance_name_ok"))
        {
            // AllianceVC passes no listener, so its shown name is set here.
            if (g.alliance_vc != null)
            {
                g.alliance_vc.alliance_name = new_name;
                g.alliance_vc.updateView();
            }
        }
        else if (result.Equals("exist_name"))
        {
            ShowMessageBox(1, 5);
            return;
        }
        else
        {
            ShowNetworkErrorMessage(content);
            return;
        }

        register_done_event.Invoke(new_name);
        Destroy(gameObject);
    }
}
