/*
 * Fills one notification card from a ship index and an action type, and exposes the card's buttons
 * to the owning list. Init reads the ship through UserShipArrayIndex and UserShip on g.gl, then
 * sets the name, tonnage, message and button label. For RegularDone it also lays out the route's
 * port names, flags and arrows. Init decides which buttons are active, and AddCloseListener,
 * AddConfirmListener and SetButtonInteractable only touch active buttons, so Init must come before
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShipActionListUnit : MonoBehaviour
{
	public enum ShipActionType
	{
		NavigationDone,
		MaintainDone,
		RegularDone,
		OrderDone,
		UsedShip,
        ExploreDone
	}

	public Text textShipName;
    public Text textMessage;

	public Text textDWT;
	public Text[] textPortName;

	public Button buttonClose;
	public Button buttonConfirm;

	public Image imageDWT;
	public Image[] imageNationalFlag;
    public Image[] imageArrow;

	public GameObject objRegularPort;

	// alpha animation
	public CanvasGroup canvas_group;

	/// <summary>
	/// Stored in the caller's numbering; Init converts it through UserShipArrayIndex before reading
	/// UserShip.
	/// </summary>
	private int ship_idx;
	private ShipActionType action_type;

    #region property

    public RectTransform RectTr
    {
        get;
        private set;
    }

    public int ShipIdx
	{
		get{ return ship_idx; }
	}

	public ShipActionType ActionType
	{
		get{ return action_type; }
	}

	#endregion

	void Awake()
	{
		RectTr = GetComponent<RectTransform> ();
	}

	void OnDestroy()
	{
		// Clears the listeners added through AddCloseListener and AddConfirmListener when the card
		// is destroyed.
		buttonClose.onClick.RemoveAllListeners ();
		buttonConfirm.onClick.RemoveAllListeners ();
	}

	public void Init(int _ship_idx, ShipActionType _action_type)
	{
		ship_idx = _ship_idx;
		action_type = _action_type;

		int user_ship_idx = g.gl.UserShipArrayIndex [ship_idx];

		// New ships show a fixed name instead of the stored one.
		if (_action_type == ShipActionType.OrderDone || _action_type == ShipActionType.UsedShip) {
			textShipName.text = "New Ship";
		} else {
			textShipName.text = g.gl.UserShip [user_ship_idx].name;
		}
		// Drill models hide tonnage, while other models show their dwt formatted by
		// Currency.currency with a t suffix.
		if (g.gl.UserShip [user_ship_idx].model == (int)Global.SHIP_KIND.DRILL) {
			imageDWT.enabled = false;
			textDWT.text = string.Empty;
		} else {
			imageDWT.enabled = true;
			textDWT.text = string.Format ("{0}t", Currency.currency (g.gl.UserShip [user_ship_idx].dwt));
		}

		g.ship_model_view.changeShipModel (g.gl.UserShip [user_ship_idx].model, 4);

		// default setting (close)
		buttonClose.gameObject.SetActive (false);

		// for each action type
		switch (action_type) {
		// The tonnage line uses the model's ShipInfo dwt rather than the ship's own value, and
		// drill orders omit it.
		case ShipActionType.OrderDone:
			string ship_type_str = g.sub_lang.getString (string.Format ("ship_type_{0}", g.gl.ShipInfo [g.gl.UserShip [user_ship_idx].model].type));
			int shipdwt;
			if (g.gl.UserShip [user_ship_idx].model == (int)Global.SHIP_KIND.DRILL) {
				textMessage.text = string.Format ("{0}\n{1}", g.sub_lang.getString ("order_done"), ship_type_str);
			} else {
				shipdwt = g.gl.ShipInfo [g.gl.UserShip [user_ship_idx].model].dwt;
				textMessage.text = string.Format("{0}\n{1} - {2} ton", g.sub_lang.getString("order_done"), ship_type_str, Currency.currency(shipdwt));
			}
            break;
		case ShipActionType.UsedShip:
			ship_type_str = g.sub_lang.getString (string.Format ("ship_type_{0}", g.gl.ShipInfo [g.gl.UserShip [user_ship_idx].model].type));
			shipdwt = g.gl.ShipInfo [g.gl.UserShip [user_ship_idx].model].dwt;
			textMessage.text = string.Format ("{0}\n{1} - {2} ton", g.sub_lang.getString("new_used_ship"), ship_type_str, Currency.currency(shipdwt));
            break;
		case ShipActionType.NavigationDone:
			// The localized formats take the ship name and then the port name, except
			// maintain_done, which takes the port first.
			textMessage.text = string.Format (g.sub_lang.getString ("navigation_done"), g.gl.UserShip [user_ship_idx].name, g.gl.PortInfo [g.gl.UserShip [user_ship_idx].port [1]].name);
            break;
		case ShipActionType.RegularDone:
			// RegularDone and ExploreDone are the only types that show the close button, so they
			// are the only ones that can be dismissed without confirming.
			buttonClose.gameObject.SetActive (true);
			textMessage.text = string.Format (g.sub_lang.getString ("regular_done"), g.gl.UserShip [user_ship_idx].name, g.gl.PortInfo [g.gl.UserShip [user_ship_idx].port [1]].name);
			break;
		case ShipActionType.MaintainDone:
			textMessage.text = string.Format (g.sub_lang.getString ("maintain_done"), g.gl.PortInfo [g.gl.UserShip [user_ship_idx].port [1]].name, g.gl.UserShip [user_ship_idx].name);
			break;
        case ShipActionType.ExploreDone:
            buttonClose.gameObject.SetActive(true);
            textMessage.text = string.Format(g.sub_lang.getString("explore_done"), g.gl.UserShip[user_ship_idx].name);
            break;
        default:
            textMessage.text = string.Empty;
            break;
        }

        // 일반 (go port, 닫기), 특수 (ok, 닫기)
        if (action_type == ShipActionType.OrderDone || action_type == ShipActionType.UsedShip || action_type == ShipActionType.ExploreDone) {
            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("ok");
        } else {
            buttonConfirm.GetComponentInChildren<Text>().text = g.sub_lang.getString("go_port");
        }

        // A regular route lists ports from port[2] onward, and port[4] and port[5] decide whether
        // 3 or 4 ports are shown. Example: port[4] = 7 and port[5] = -1 give 3 ports, port[2]
        // through port[4].
        if (action_type == ShipActionType.RegularDone) {
			objRegularPort.gameObject.SetActive (true);

			// hide unused port
			int max_port_num = 0;
			if (g.gl.UserShip [user_ship_idx].port [5] >= 0) {
				max_port_num = 4;
			} else if (g.gl.UserShip [user_ship_idx].port [4] >= 0) {
				max_port_num = 3;
			} else {
				max_port_num = 2;
			}


			for (int i = 0; i < max_port_num; i++) {
				textPortName [i].text = g.gl.PortInfo [g.gl.UserShip [user_ship_idx].port [i + 2]].name;
				imageNationalFlag [i].sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.UserShip [user_ship_idx].port [i + 2]].country_idx);
            }

            // set first arrow appearance as second arrow
            if(max_port_num > 2)
            {
                imageArrow[0].sprite = imageArrow[1].sprite;
                imageArrow[0].GetComponent<RectTransform>().sizeDelta = imageArrow[1].GetComponent<RectTransform>().sizeDelta;
                imageArrow[0].transform.localRotation = imageArrow[1].transform.localRotation;

                // With exactly 3 ports, the fourth slot and its arrow are hidden.
                if(max_port_num <= 3)
                {
                    textPortName[3].gameObject.SetActive(false);
                    imageNationalFlag[3].gameObject.SetActive(false);
                    imageArrow[2].gameObject.SetActive(false);
                }
            }
            else
            {
                // With 2 ports, every slot past the second and every arrow past the first are
                // hidden.
                for(int i=2;i<textPortName.Length;i++)
                {
                    textPortName[i].gameObject.SetActive(false);
                    imageNationalFlag[i].gameObject.SetActive(false);
                }

                for(int i=1;i<imageArrow.Length;i++)
                {
                    imageArrow[i].gameObject.SetActive(false);
                }
            }
		} else {
			objRegularPort.gameObject.SetActive (false);
		}
	}

	public void AddCloseListener(UnityAction func)
	{
		if (buttonClose.gameObject.activeSelf) {
			buttonClose.onClick.AddListener (func);
		}
	}

	public void AddConfirmListener(UnityAction func)
	{
		if (buttonConfirm.gameObject.activeSelf) {
			buttonConfirm.onClick.AddListener (func);
		}
	}

	public void SetButtonInteractable(bool interactable)
	{
		if (buttonClose.gameObject.activeSelf) {
			buttonClose.interactable = interactable;
		}
		if (buttonConfirm.gameObject.activeSelf) {
			buttonConfirm.interactable = interactable;
		}
	}

	public void SetAlpha(float alpha)
	{
		// Clamped because the list computes alpha as 1 minus 0.1 per position, which goes below 0
		// for long queues.
		alpha = Mathf.Clamp01 (alpha);
		canvas_group.alpha = alpha;
	}
}
