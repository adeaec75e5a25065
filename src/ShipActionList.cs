/*
 * Keeps one persistent queue of ship notification cards on a shared background. AddShipAction
 * stacks each new ShipActionListUnit behind the earlier cards with a diagonal offset and lower
 * alpha, and only the front card, unit_list[0], keeps interactive buttons. Confirming or closing
 * the front card removes it, promotes the next card and refreshes the alphas, and the background
 * is hidden once the queue is empty. The object survives scene loads and destroys itself when the
 * Title scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShipActionList : NetworkObject
{
	private const float Alpha_Change = 0.1f;

	/// <summary>
	/// Static, so a copy awakened in a later scene sees the first and destroys itself.
	/// OnSceneLoaded resets it to 0 before destroying this one so that a fresh copy can take over.
	/// </summary>
	private static int awake_count = 0;
	public Transform prefabUnit;

	public Transform trBackground;

	List<ShipActionListUnit> unit_list;

	void Awake()
	{
		if (awake_count > 0) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		awake_count++;

		g.ship_action_list_vc = this;
		unit_list = new List<ShipActionListUnit> ();

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name.Equals ("Title")) {
			awake_count = 0;
			Destroy (gameObject);
		}
	}

	private void UpdateView()
	{
		for (int i = 0; i < unit_list.Count; i++) {
			// Alpha drops 0.1 per position: the front card is 1 and the fourth is 0.7. Negative
			// values from long queues are clamped by SetAlpha.
			float a = 1.0f - ((float)i) * Alpha_Change;
			unit_list [i].SetAlpha (a);
		}
	}

    #region Folding

    public void SetVisible(bool visible)
	{
        // Showing is refused while the queue is empty.
        if (visible == true && unit_list.Count > 0) {
            trBackground.gameObject.SetActive(true);
        } else {
            trBackground.gameObject.SetActive(false);
        }
	}

	public bool IsActionExist()
	{
		return unit_list.Count > 0;
	}
	#endregion

	#region Unit

	public void AddShipAction(int idx, ShipActionListUnit.ShipActionType type)
	{
        // background on (for one touch closer)
        trBackground.gameObject.SetActive(true);

		Transform trans = Instantiate (prefabUnit);
		trans.SetParent (trBackground, false);
		// As first sibling the new card draws beneath the existing ones, so the newest card sits
		// at the back.
		trans.SetAsFirstSibling ();

		ShipActionListUnit su = trans.GetComponent<ShipActionListUnit> ();
		su.Init (idx, type);

		int idx_from_zero = unit_list.Count;
		// Example: the third card (count 2) goes to (80, -40) with alpha 0.8.
		su.RectTr.anchoredPosition = new Vector2 (40.0f * idx_from_zero, -20.0f * idx_from_zero);
        float a = 1.0f - ((float)idx_from_zero) * Alpha_Change;
		su.SetAlpha (a);
		// Listeners are added after Init, which decides whether each button is active; inactive
		// buttons get no listener.
		su.AddConfirmListener (OnCofirmUnit);
		su.AddCloseListener (OnCloseUnit);

		// Only the front card is interactive, and CloseUnit re-enables the next one when the front
		// card goes.
		if (idx_from_zero > 0) {
			su.SetButtonInteractable (false);
		}
        
        unit_list.Add (su);
	}

    private void Close()
    {
        SetVisible(false);
    }

	private void CloseUnit()
	{
		// Requires at least one card. It removes the front card, the only one whose buttons were
		// interactive.
		Destroy (unit_list [0].gameObject);
		unit_list.RemoveAt (0);

		if (unit_list.Count > 0) {
			unit_list [0].SetButtonInteractable (true);
			UpdateView ();
		} else {
			Close ();
		}
	}

	public void OnCofirmUnit()
	{
        // OrderDone and UsedShip open a map view or a nickname view depending on the ship's status
        // and model. The other types, except ExploreDone, go to the ship's destination port,
        // port[1], and ExploreDone only closes the card.
        if (unit_list[0].ActionType == ShipActionListUnit.ShipActionType.OrderDone || unit_list[0].ActionType == ShipActionListUnit.ShipActionType.UsedShip) {
            int user_ship_idx = g.gl.UserShipArrayIndex[unit_list[0].ShipIdx];
            if (g.gl.UserShip[user_ship_idx].status == (int)Global.SHIP_STATUS.ORDERING || g.gl.UserShip[user_ship_idx].status == (int)Global.SHIP_STATUS.USED_SHIP) {
                Transform temp_trans = Instantiate(Resources.Load<Transform>("Subview/Misc/WorldMapVC"));
                WorldMapVC worldmap_vc = temp_trans.GetComponent<WorldMapVC>();
                if (g.gl.UserShip[user_ship_idx].model == (int)Global.SHIP_KIND.DRILL) {
                    worldmap_vc.Init(WorldMapVC.MAP_MODE.DEPLOY_DRILL_SHIP);
                } else {
                    worldmap_vc.Init(WorldMapVC.MAP_MODE.DEPLOY_NEW_SHIP);
                    g.gl.NewShipType = g.gl.ShipInfo[g.gl.UserShip[user_ship_idx].model].type;
                }
                worldmap_vc.SetSelectedShipIdx(g.gl.UserShipArrayIndex[unit_list[0].ShipIdx]);
            } else if (g.gl.UserShip[user_ship_idx].status == (int)Global.SHIP_STATUS.ORDER_DONE) {
                if (g.gl.UserShip[user_ship_idx].model == (int)Global.SHIP_KIND.DRILL) {
                    g.gl.SelectedShipIdx = g.gl.UserShipArrayIndex[unit_list[0].ShipIdx];

                    // instantiate nickname view
                    GameObject temp_trans = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC"));
                    RegisterNicknameVC nickname_vc = temp_trans.GetComponent<RegisterNicknameVC>();
                    nickname_vc.InitView(2);

                    // increase canvas order
                    int order = GetComponent<Canvas>().sortingOrder + 1;
                    temp_trans.GetComponent<Canvas>().sortingOrder = order;
                } else {
                    g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
                    g.gl.SelectedPortIdx = g.gl.UserShip[user_ship_idx].port[1];
                    g.gl.SelectedShipIdx = user_ship_idx;
                    g.game_mgr.GoPort();
                }
            }
        } else if (unit_list[0].ActionType != ShipActionListUnit.ShipActionType.ExploreDone) {
            if (g.gm_mgr != null)
            {
                g.gm_mgr.DeselectShip();
            }

            g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);

            g.gl.SelectedShipIdx = g.gl.UserShipArrayIndex[unit_list[0].ShipIdx];
            g.gl.SelectedPortIdx = g.gl.UserShip[g.gl.SelectedShipIdx].port[1];

            g.game_mgr.GoPort();
        }

        // The front card is removed in every branch, after the action has read its data.
        CloseUnit();
        trBackground.gameObject.SetActive(false);
    }

    public void OnCloseUnit()
	{
        // Only cards with an active close button, RegularDone and ExploreDone, can reach this.
        CloseUnit ();
        g.game_timer.ResumeTimer(false);
    }

	#endregion
}
