using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Title scene view. Its GameObject must be named "TitleVC", because Login finds it by that name
/// and sends it LoadRegisterNicknameVC and UpdateView.
/// </summary>
public class TitleVC : MonoBehaviour
{
    public Text textUserID;

    /// <summary>
    /// Static so it outlives the scene: only the first Title of a session starts the login. A
    /// re-login comes back to Title with GameManager already logging in again.
    /// </summary>
    private static bool login_started = false;

    /// <summary>
    /// Waits one frame, so that GameManager's Start, which finds its Login, has run.
    /// </summary>
    IEnumerator Start()
    {
        UpdateView();
        yield return null;

        if (!login_started)
        {
            login_started = true;
            g.game_mgr.RequestLogin();
        }
    }

    /// <summary>
    /// Touch to start: logs in again after a logout has brought the player back to Title.
    /// </summary>
    public void OnTouchStart()
    {
        g.game_mgr.RequestLogin();
    }

    /// <summary>
    /// Opens nickname registration for a new player. is_social is true when the player is signed
    /// in to a social account that has no game account yet.
    /// </summary>
    public void LoadRegisterNicknameVC(bool is_social)
    {
        GameObject clone = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC"));
        RegisterNicknameVC register_nickname_vc = clone.GetComponent<RegisterNicknameVC>();
        if (is_social)
            register_nickname_vc.InitView(RegisterNicknameVC.USE_CASE.NEW_SOCIAL_USER);
        else
            register_nickname_vc.InitView(RegisterNicknameVC.USE_CASE.NEW_USER);
    }

    /// <summary>
    /// Shows the saved user ID, which Login clears when the server no longer knows it.
    /// </summary>
    public void UpdateView()
    {
        textUserID.text = PlayerPrefs.GetString("CHECK_USER_ID", string.Empty);
    }
}
