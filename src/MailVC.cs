using UnityEngine;

/// <summary>
/// Mail window, prefab "Subview/Mail/MailVC". GameMainVC registers it as a subview and stops the
/// game timer when it opens, so closing must go through OnSubviewClose.
/// </summary>
public class MailVC : MonoBehaviour
{
    void Awake()
    {
        g.mail_vc = this;
    }

    public void OnClose()
    {
        g.mail_vc = null;
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
