using UnityEngine;

/// <summary>
/// Tutorial overlay, prefab "Subview/Misc/TutorialManager", created by GameManager when the
/// tutorial is not done. It stays across scenes, because the tutorial steps run in GameMain, Port
/// and BuyShip. The current step is g.gl.TutorialIdx.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    // Screen position the tutorial points at; ShippingArrow moves it onto itself.
    public Transform TouchPosition;

    void Awake()
    {
        g.tutorial_mgr = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (g.tutorial_mgr == this)
            g.tutorial_mgr = null;
    }

    /// <summary>
    /// Callers check g.gl.TutorialIdx for the step they finish, then call this to go to the next.
    /// </summary>
    public void updateNextTutorial()
    {
        g.gl.TutorialIdx++;
    }
}
