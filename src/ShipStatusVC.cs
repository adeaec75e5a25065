/*
 * Shows the selected ship's status window: its name, upgrade slots, remaining lifetime, value, and
 * the sell and used-market options. updateView unpacks the ship's decimal-packed upgrade field and
 * decides which buttons apply from the ship type, operating status and play mode. Upgrade, sell
 * and rename open their own prefabs. Market registration is a two-step flow: OnRegisterMarket asks
 * for confirmation, CloseMessage_Ok sends the request, and ResponseFromServer applies the result
 * to local state and closes the window. request_idx records which request is in flight so the
 * response handler knows how to read the reply.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ShipStatusVC : NetworkObject {
	public Text textTitle;
    public Text textShipNameText;
    public Text textShipName;
    public Text textUpgradeText;
    public Button[] buttonUpgrade;
    public Image[] imageUpgradeIcon;
    public Text[] textUpgrade;
    public Text textLifeText;
    public Slider sliderLife;
    public Text textLife;
    public Text textValueText;
    public Text textValue;
    public Text textSellText;
    public Text textSellPriceText;
    public Text textSellPrice;
    public Button buttonSell;
    public Text textButtonSell;
    public Button buttonMarket;
    public Text textButtonMarket;
    public Button buttonHelp;
    public Sprite[] spriteUpgradeState;

    private int[] current_upgrade = new int[5];
    private REQUEST request_idx;

    private void Start() {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		updateView();
	}

	public void updateView() {
        // Each decimal digit of upgrade is one slot's flag. For example, 10101 unpacks to
        // [1,0,1,0,1]. Slot 4 is not reduced modulo 10, so any higher digits fold into it.
        current_upgrade[0] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 10;
        current_upgrade[1] = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 100) / 10;
        current_upgrade[2] = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 1000) / 100;
        current_upgrade[3] = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 10000) / 1000;
        current_upgrade[4] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade / 10000;

	    //update label
	    textTitle.text = g.sub_lang.getString("ship_status_title");
	    textShipNameText.text = g.sub_lang.getString("ship_name_text");
	    textShipName.text = g.gl.UserShip[g.gl.SelectedShipIdx].name;
	    textUpgradeText.text = g.sub_lang.getString("upgrade");
	    // All five buttons are hidden first so that the optional slots stay hidden when the ship
	    // type does not qualify.
	    for (int i = 0; i < 5; i++)
		    buttonUpgrade[i].gameObject.SetActive(false);

	    for (int i = 0; i < 5; i++) {
		    // Slots 0 to 2 (speed, fuel, load) apply to every ship. Slot 3 is shown only for
		    // container ships and slot 4 only for bulk ships.
		    if (i < 3) {
			    buttonUpgrade[i].gameObject.SetActive(true);
			    if (current_upgrade[i] == 0) {
				    imageUpgradeIcon[i].enabled = true;
				    textUpgrade[i].color = Color.white;

				    // Sprite 0 marks an empty slot and sprite 1 marks an upgraded one. The icon is
				    // shown only while the slot is not yet upgraded.
				    buttonUpgrade[i].image.sprite = spriteUpgradeState[0];
			    }
			    else {
				    imageUpgradeIcon[i].enabled = false;
				    textUpgrade[i].color = new Color(255f / 255, 220f / 255, 0);

				    buttonUpgrade[i].image.sprite = spriteUpgradeState[1];
			    }
		    }
		    else {
			    if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == ShipType.BULK && i == 4 ||
			        g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == ShipType.CONTAINER && i == 3) {
				    buttonUpgrade[i].gameObject.SetActive(true);
				    if (current_upgrade[i] == 0) {
					    imageUpgradeIcon[i].enabled = true;
					    textUpgrade[i].color = Color.white;

					    buttonUpgrade[i].image.sprite = spriteUpgradeState[0];
				    }
				    else {
					    imageUpgradeIcon[i].enabled = false;
					    textUpgrade[i].color = new Color(255f / 255, 220f / 255, 0);

					    buttonUpgrade[i].image.sprite = spriteUpgradeState[1];
				    }
			    }
		    }
	    }

	    textUpgrade[0].text = g.sub_lang.getString("speed");
	    textUpgrade[1].text = g.sub_lang.getString("fuel_efficiency");
	    textUpgrade[2].text = g.sub_lang.getString("load");
	    textUpgrade[3].text = g.sub_lang.getString("refrigeration");
	    textUpgrade[4].text = g.sub_lang.getString("blocking_radiation");
	    textLifeText.text = g.sub_lang.getString("lifetime");
	    // The slider gets lifetime divided by 100, while the label shows the raw lifetime with one
	    // decimal.
	    sliderLife.value = g.gl.UserShip[g.gl.SelectedShipIdx].lifetime / 100f;
	    textLife.text = string.Format("{0:f1}", g.gl.UserShip[g.gl.SelectedShipIdx].lifetime);
	    textValueText.text = g.sub_lang.getString("value");
	    textValue.text = Currency.currencyS(g.gl.UserShip[g.gl.SelectedShipIdx].value);
	    textSellText.text = g.sub_lang.getString("sell");
	    textSellPriceText.text = g.sub_lang.getString("sell_price");
	    // The sell price is 80% of value, truncated. For example, 1000 becomes 800.
	    textSellPrice.text = Currency.currencyS((int) (g.gl.UserShip[g.gl.SelectedShipIdx].value * 0.8f));

		// Ships on a regular operation or under maintenance can be neither sold nor listed, so
		// both buttons are hidden.
		if (g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 1) {
            buttonSell.gameObject.SetActive(false);
			buttonMarket.gameObject.SetActive(false);
		}
        else if (g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) {
            buttonSell.gameObject.SetActive(false);
		    buttonMarket.gameObject.SetActive(false);
        } else {
            buttonSell.gameObject.SetActive(true);
		    textButtonSell.text = g.sub_lang.getString("sell");

            //현재는 서버에서 선박 인수대수의 제한이 있기 때문에
		    if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
			    buttonHelp.gameObject.SetActive(true);
			    buttonMarket.gameObject.SetActive(true);
			    textButtonMarket.text = g.sub_lang.getString("register_market");

				// Listing is allowed only while int_lifetime is at least 4,000,000 and below
				// 8,000,000. Outside that range the button stays visible but disabled.
				if (g.gl.UserShip[g.gl.SelectedShipIdx].int_lifetime < 8000000 &&
					g.gl.UserShip[g.gl.SelectedShipIdx].int_lifetime >= 4000000)
					SetGui.SetButtonEnable(buttonMarket);
				else
					SetGui.SetButtonDisable(buttonMarket);
			} else {
			    buttonHelp.gameObject.SetActive(false);
			    buttonMarket.gameObject.SetActive(false);
			    // With the market button hidden, the sell button is moved to x = 0 and keeps its
			    // y.
			    buttonSell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonSell.GetComponent<RectTransform>().anchoredPosition.y);
			}
	    }
	}

	public void OnSetName() {
		g.gl.PlayEffect(SFX.NORMAL_BUTTON);
		GameObject prefab = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC"));
		// The mode value 3 is passed to InitView; the inline note calls it nickname modify.
		prefab.SendMessage("InitView", 3, SendMessageOptions.DontRequireReceiver); //NICKNAME_MODIFY = 3
	}
	
	public void OnUpgrade() {
		if (g.gl.IsGameEnd)
			return;
		
		// A ship with no lifetime left gets message 33 instead of the upgrade window.
		if (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime <= 0f) {
			ShowMessageBox(MESSAGEBOX.OK, 33);
		}
		else {
			GameObject prefab = Instantiate(Resources.Load<GameObject>("Subview/Port/ShipUpgradeVC"));
			ShipUpgradeVC shipUpgrade_VC = prefab.GetComponent<ShipUpgradeVC>();
			// The back-reference lets the upgrade window reach this status view.
			shipUpgrade_VC._ShipStatusVC = this;
		}
	}

	public void OnSellShip() {
		if (g.gl.IsGameEnd)
			return;

		g.gl.PlayEffect(SFX.NORMAL_BUTTON);
		GameObject prefab = Instantiate(Resources.Load<GameObject>("Subview/Port/SellShipConfirmVC"));
		// The confirm dialog is told which window opened it.
		prefab.GetComponent<SellShipConfirmVC>()._FromView = gameObject;
	}

	public void OnRegisterMarket() {
		if (g.gl.IsGameEnd)
			return;

		// Counts the user's ships that already have status 6 among the first ship_num entries. Ten
		// or more blocks a new listing with message 96.
		int residual_ship_num = 0;
		for (int i = 0; i < g.gl.User.ship_num; i++)	{
			if (g.gl.UserShip[i].status == 6) //STATUS_IN_MARKET
				residual_ship_num++;
		}

		if (residual_ship_num < 10) {
			ShowMessageBox(MESSAGEBOX.OKCANCEL, 95);
		}
		else {
			ShowMessageBox(MESSAGEBOX.OK, 96);
		}
	}

    protected override void CloseMessage_Ok(int message_index) {
        base.CloseMessage_Ok(message_index);

        if (message_index == 95) {
			request_idx = REQUEST.REGISTER_USED_SHIP;
			// Fields are joined with "` " in this order: request id, ship idx, int_lifetime,
			// current time, user id and password. The response is split on the same separator.
			string data = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, g.gl.UserShip[g.gl.SelectedShipIdx].int_lifetime,
			    g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
			RequestToServer("ship/register_used_ship.php", data, true, -1);
		}
    }

    protected override void ResponseFromServer(string content) {
        if (request_idx == REQUEST.REGISTER_USED_SHIP) {
			string[] value = Regex.Split(content, "` ");

			// The last field carries the status word. On success, field 0 is the fee, which is
			// subtracted from both cash and company value, and field 1 is the bid end time, which
			// is scaled by 100.
			if (value[value.Length - 1].Equals("register_used_ship_ok")) {
				int money = int.Parse(value[0]);
				long bid_end_time = long.Parse(value[1]) * 100;
						
				g.gl.User.company_cash -= money;
				g.gl.User.company_value -= money;
				g.money_vc.UpdateValue();
				
				g.gl.UserShip[g.gl.SelectedShipIdx].status = 6; //STATUS_IN_MARKET
				g.gl.UserShip[g.gl.SelectedShipIdx].bid_end_time = bid_end_time;

				//no route and no contract can regist market
				g.port_vc._PortManager.CastOffSelectedShip(g.gl.SelectedShipIdx);
				g.port_vc.updateCurrentPortData();

				g.gl.SelectedShipIdx = -1;

				g.port_vc._ShipInfo.gameObject.SetActive(false);
				g.port_vc.ContractObjects.SetActive(false);

				// When the port has no ships left, the world-map button's animator is switched on.
				if (g.port_vc.totalShipNum == 0)
					g.port_vc.aniButtonWorldMap.enabled = true;
				
				OnClose();
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
    }

    public void OnHelp() {
		g.gl.HelpIdx = 7;
		g.game_mgr.LoadHelpVC(-1);
	}

    public void OnClose() {
        Destroy(gameObject);
    }

    enum REQUEST {
        REGISTER_USED_SHIP,
    }
}
