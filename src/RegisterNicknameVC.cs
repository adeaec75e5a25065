using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Name entry window, prefab "Subview/Title/RegisterNicknameVC", shared by every case that asks
/// the player for a name. Listeners added with AddRegisterDoneListener receive the new name.
/// </summary>
public class RegisterNicknameVC : MonoBehaviour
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

    private int use_case;
    private RegisterDoneEvent register_done_event = new RegisterDoneEvent();

    public void InitView(int _use_case)
    {
        use_case = _use_case;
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
}
