/*
 * A quit confirmation dialog whose labels are localised on wake. Confirming exits at once on the
 * Title scene and elsewhere hands quitting to the game timer; closing just destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class QuitVC : MonoBehaviour
{
    public Text textOk;
    public Text textCancel;
    public Text textMessage;
    public Text textTitle;

    void Awake()
    {
        textTitle.text = g.sub_lang.getString("alarm");
        textMessage.text = g.sub_lang.getString("quit_message");
        textOk.text = g.sub_lang.getString("ok");
        textCancel.text = g.sub_lang.getString("cancel");
    }

    public void OnQuit()
    {
        if(SceneManager.GetActiveScene().name.Equals("Title")) {
            Application.Quit();
            return;
        }

        // Disabling OK keeps further taps from repeating the quit request while the timer handles
        // it.
        textOk.GetComponentInParent<Button>().interactable = false;

        if(g.game_timer != null)
            g.game_timer.UpdatePlayTimeAndQuit();
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }
}
