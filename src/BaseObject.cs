/*
 * Shows message and toast pop-ups from prefabs under Resources "Subview/Misc". The prefabs are
 * loaded on first use into static fields, so all subclass instances share one loaded copy. Each
 * instance tracks its own open message and toast. Message buttons call virtual callbacks that by
 * default just close the message; subclasses override them, call the base first, then act on the
 * message index.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and loaded only when a group-3 message is first shown.
    /// </summary>
    static GameObject prefab_confirm_message;
    static GameObject prefab_alarm_message = null;
    static GameObject prefab_toast = null;

    MessageVC message_vc;
    ToastVC toast_vc;

    /// <summary>
    /// Does nothing while this instance already has a message open, so a second call is dropped
    /// until CloseMessageVC clears message_vc. Group 3 uses the confirm prefab and wires OK, and
    /// the listed indices also get a Cancel callback.
    /// </summary>
    protected void ShowMessageBox(int group, int index, string message_add = null, bool changeView = false)
    {
        if (message_vc == null)
        {
            GameObject go;

            if (group == 3)
            {
                if (prefab_confirm_message == null)
                {
                    prefab_confirm_message = Resources.Load<GameObject>("Subview/Misc/ConfirmMessageVC");
                }
                go = Instantiate(prefab_confirm_message);
            }
            else
            {
                if (prefab_alarm_message == null)
                {
                    prefab_alarm_message = Resources.Load<GameObject>("Subview/Misc/AlarmMessageVC");
                }
                go = Instantiate(prefab_alarm_message);
            }
            message_vc = go.GetComponent<MessageVC>();
            message_vc.Show(group, index, message_add);

            if (group == 3)
            {
                message_vc.SetOkFunction(CloseMessage_Ok);

                if (index == 12 || index == 13 || index == 18 || index == 20 || index == 185)
                {
                    message_vc.SetCancelFunction(CloseMessage_Cancel);
                }
            }

            // With changeView, closing the message also runs ChangeViewByMessageClose, which
            // subclasses can override.
            if (changeView)
            {
                message_vc.SetCloseFunction(ChangeViewByMessageClose);
            }

        }
    }

    protected virtual void CloseMessage_Ok(int message_index)
    {

        CloseMessageVC();
    }

    protected virtual void CloseMessage_Cancel(int message_index)
    {

        CloseMessageVC();
    }

    protected virtual void ChangeViewByMessageClose(int message_index)
    {

        CloseMessageVC();
    }

    /// <summary>
    /// Clearing the field is what lets the next ShowMessageBox call open a new message.
    /// </summary>
    void CloseMessageVC()
    {
        if (message_vc != null)
        {
            message_vc.Close();
            message_vc = null;
        }
    }

    /// <summary>
    /// Like ShowMessageBox, skips the call while toast_vc is set.
    /// </summary>
    protected void ShowToastBox(int index)
    {
        if (toast_vc == null)
        {
            if (prefab_toast == null)
            {
                prefab_toast = Resources.Load<GameObject>("Subview/Misc/ToastVC");
            }
            GameObject go = Instantiate(prefab_toast);
            toast_vc = go.GetComponent<ToastVC>();
            toast_vc.Show(index);
        }
    }
}
