using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// The Headquarter scene's view for a new company: the player picks the main port on the world map
/// (WorldMapVC in SELECT_HEADQUARTER mode), the server saves it, and the user data load starts.
/// </summary>
public class HeadquarterVC : NetworkObject
{
    private int selected_port = -1;

    void Start()
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Subview/Misc/WorldMapVC"));
        WorldMapVC world_map_vc = go.GetComponent<WorldMapVC>();
        world_map_vc.Init(WorldMapVC.MAP_MODE.SELECT_HEADQUARTER);
        world_map_vc.AddTouchPortListener(OnSelectPort);
        world_map_vc.AddTouchConfirmListener(OnConfirm);
    }

    public void OnSelectPort(int port_idx)
    {
        selected_port = port_idx;
    }

    public void OnConfirm()
    {
        if (selected_port < 0)
            return;
        string req = string.Format("{0}` {1}` {2}` {3}",
                                    Global.GetRequestID(), selected_port, g.gl.UserID, g.gl.Passwd);
        RequestToServer("company/select_headquarter.php", req);
    }

    protected override void ResponseFromServer(string content)
    {
        string[] split = Regex.Split(content, "` ");
        if (split[split.Length - 1].Equals("select_headquarter_ok"))
        {
            g.gl.User.main_port = selected_port;
            g.game_mgr.NextFromIntroVC();
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }
}
