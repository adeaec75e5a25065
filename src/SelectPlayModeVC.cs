using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Play mode choice, prefab "Subview/Title/SelectPlayModeVC", opened by Login on a paid account's
/// "login_ok" reply. The chosen mode is saved on the server and the login starts again in it.
/// </summary>
public class SelectPlayModeVC : NetworkObject
{
    public Text textMultiPlay;
    public Text textSinglePlay;

    private int play_mode;

    void Awake()
    {
        textMultiPlay.text = g.sub_lang.getString("multi_mode");
        textSinglePlay.text = g.sub_lang.getString("single_mode");
    }

    /// <summary>
    /// mode: 0 multiplayer (a channel), 1 single player.
    /// </summary>
    public void OnSelectMode(int mode)
    {
        play_mode = mode;
        string req = string.Format("{0}` {1}` {2}", play_mode, g.gl.UserID, g.gl.Passwd);
        RequestToServer("login/select_play_mode.php", req);
    }

    protected override void ResponseFromServer(string content)
    {
        if (content.Equals("select_play_mode_ok"))
        {
            g.gl.PlayMode = play_mode;
            g.game_mgr.RequestLogin();
            Destroy(gameObject);
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }
}
