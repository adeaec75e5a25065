using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial overlay, prefab "Subview/Misc/TutorialManager", created by GameManager when the
/// tutorial is not done. It stays across scenes, because the tutorial steps run in GameMain, Port
/// and BuyShip. The current step is g.gl.TutorialIdx.
/// </summary>
public class TutorialManager : NetworkObject
{
    // Steps go up by 2 from 0. The steps below wait for the player's action, and the screen that
    // sees it calls updateNextTutorial; every other step is a note the player taps through.
    private static readonly int[] Action_Steps = { 10, 16, 18, 20, 22, 24, 26, 32, 38, 40, 42, 44, 52, 56, 58, 64, 66, 68, 72 };
    private const int Last_Step = 72;

    // Screen position the tutorial points at; ShippingArrow moves it onto itself.
    public Transform TouchPosition;
    public Text textMessage;
    public Button buttonNext;

    void Awake()
    {
        // Logging in again starts the tutorial with a new overlay; the one kept from before goes.
        if (g.tutorial_mgr != null)
            Destroy(g.tutorial_mgr.gameObject);
        g.tutorial_mgr = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        UpdateView();
    }

    void OnDestroy()
    {
        if (g.tutorial_mgr == this)
            g.tutorial_mgr = null;
    }

    /// <summary>
    /// Callers check g.gl.TutorialIdx for the step they finish, then call this to go to the next.
    /// Past the last step the tutorial ends and is saved as done on the server.
    /// </summary>
    public void updateNextTutorial()
    {
        if (g.gl.TutorialIdx >= Last_Step)
        {
            g.gl.TutorialOn = false;
            g.gl.TutorialDone = true;
            buttonNext.gameObject.SetActive(false);
            textMessage.text = string.Empty;
            string req = string.Format("{0}` {1}` {2}", Global.GetRequestID(), g.gl.UserID, g.gl.Passwd);
            RequestToServer("company/tutorial_done.php", req, false);
            return;
        }

        g.gl.TutorialIdx += 2;
        UpdateView();
    }

    /// <summary>
    /// The overlay's Next button: only a note step goes on by it.
    /// </summary>
    public void OnNext()
    {
        if (System.Array.IndexOf(Action_Steps, g.gl.TutorialIdx) < 0)
            updateNextTutorial();
    }

    private void UpdateView()
    {
        bool is_action = System.Array.IndexOf(Action_Steps, g.gl.TutorialIdx) >= 0;
        buttonNext.gameObject.SetActive(!is_action);
        textMessage.text = g.sub_lang.getString(is_action ? "tutorial_action" : "tutorial_next");
    }

    protected override void ResponseFromServer(string content)
    {
        if (content.Equals("tutorial_done_ok"))
            Destroy(gameObject);
        else
            ShowNetworkErrorMessage(content);
    }
}
