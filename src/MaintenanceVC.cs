/*
 * A Unity window that shows the selected ship's maintenance level, computes a maintenance cap,
 * duration and cost from the global ship, port and user data, and asks the server to start
 * maintenance. updateView does all the calculation and drawing, and the coupon toggle changes a
 * cost multiplier and redraws. If the ship has an active contract, starting first shows
 * confirmation message 150. A successful server reply charges the user, marks the ship as under
 * maintenance, refreshes the other views and destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class MaintenanceVC : NetworkObject {
	public Text textTitle;
	public Text textSubTitle;
	public Slider sliderCurrent;
	public Slider sliderMax;
	public Text textCurrent;
	public Text textMax;
	public Text textTimeText;
	public Text textCostText;
	public Text textTime;
	public Text textCost;
	public Text textSale;
	public Text textButtonStart;

	public GameObject imageCoupon;
	public Toggle toggleCoupon;
	public Text textCouponNum;
	
	/// <summary>
	/// Set by updateView and read again by OnStartMaintenance as the level the ship must be below.
	/// </summary>
	float max_maintenance;
	float maintenance_time;
	int maintenance_cost;
	/// <summary>
	/// Cost multiplier from the coupon toggle, where 1.0 means no discount.
	/// </summary>
	float coupon_sail_per = 1.0f;

	//network
	enum REQUEST {
		MAINTENANCE,
	}
	REQUEST request_idx;
	
	void Start () {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		updateView();
	}
	void updateView() {
		textTitle.text = g.sub_lang.getString ("maintenance_title");
		textSubTitle.text = g.sub_lang.getString ("maintenance_sub_title");

		textCurrent.text = string.Format ("{0} ({1:f1})", g.sub_lang.getString ("current"), g.gl.UserShip[g.gl.SelectedShipIdx].maintenance);
		sliderCurrent.value = g.gl.UserShip[g.gl.SelectedShipIdx].maintenance / 100.0f;

		// Below lifetime 80 the cap drops by 0.25 per point, so lifetime 60 gives 100 - 20 * 0.25
		// = 95.
		if (g.gl.UserShip [g.gl.SelectedShipIdx].lifetime >= 80.0f) {
			max_maintenance = 100.0f;
		} else {
			max_maintenance = 100.0f - (80.0f - g.gl.UserShip[g.gl.SelectedShipIdx].lifetime) * 0.25f;
		}
		textMax.text = string.Format ("{0} ({1:f1})", g.sub_lang.getString ("max"), max_maintenance);
		sliderMax.value = max_maintenance / 100.0f;

		textTimeText.text = g.sub_lang.getString ("maintenance_time");
		textCostText.text = g.sub_lang.getString ("maintenance_cost");

		// The duration is 0.3 days per missing point, so current 50 with cap 95 gives 45 * 0.3 =
		// 13.5.
		maintenance_time = (max_maintenance - g.gl.UserShip[g.gl.SelectedShipIdx].maintenance) * 0.3f;
		textTime.text = string.Format ("{0:f1}{1}", maintenance_time, g.sub_lang.getString ("day"));

		float upgrade = coupon_sail_per;
		// This takes the hundreds digit of upgrade, so an upgrade of 123 gives 1.
		int upgrade_unsink = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade / 100) % 10;
		if (upgrade_unsink == 1) {
			if (g.gl.ChannelVersion == 0 || g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == 0) {
				upgrade += 0.2f;
			} else {
				upgrade += 0.15f;
			}

		}
		// A port workshop takes 0.5 off the multiplier. With price 1000000, cap 95, current 50 and
		// multiplier 1.0 the cost is 1000000 * 0.02 * 45 * 0.01 * 0.5 = 4500, against 9000 without
		// a workshop. The cast truncates after 0.01 is added.
		if (g.gl.UserPort[g.gl.SelectedPortIdx].workshop > 0) {
			textSale.text = string.Format ("({0}% {1})", 50, g.sub_lang.getString ("sale"));
			maintenance_cost = (int)(g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].price * 0.02f * (max_maintenance - g.gl.UserShip[g.gl.SelectedShipIdx].maintenance) * 0.01f * (upgrade - 0.5f) + 0.01f);

		} else {
			textSale.text = string.Empty;
			maintenance_cost = (int)(g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].price * 0.02f * (max_maintenance - g.gl.UserShip[g.gl.SelectedShipIdx].maintenance) * 0.01f * upgrade + 0.01f);
		}
		textCost.text = Currency.currencyS (maintenance_cost);

		textButtonStart.text = g.sub_lang.getString ("start");

		// The coupon option appears only for a ship with regular_operation 0 when the user holds
		// coupons.
		if (g.gl.UserShip [g.gl.SelectedShipIdx].regular_operation == 0 && g.gl.User.maintenance_cost_discount_coupon > 0) {
			imageCoupon.SetActive (true);
			textCouponNum.text = string.Format ("{0}", g.gl.User.maintenance_cost_discount_coupon);
		} else {
			imageCoupon.SetActive (false);
		}
	}
	public void OnSetCoupon()
	{
		if (toggleCoupon.isOn) {
			// A discount rate of 20 gives a multiplier of 0.8.
			coupon_sail_per = 1.0f - g.gl.DiscountRateOfMaintenanceCostCoupon * 0.01f;
		} else {
			coupon_sail_per = 1.0f;
		}
		updateView ();
	}
	public void OnStartMaintenance()
	{
		g.gl.PlayEffect(SFX.NORMAL_BUTTON);

		bool found_contract = false;
		// Any slot with a positive deadline counts as an active contract.
		for (int i=0; i<g.gl.UserShip[g.gl.SelectedShipIdx].contract_num; i++) {
			if (g.gl.UserShip [g.gl.SelectedShipIdx].contract_deadline [i] > 0) {
				found_contract = true;
			}
		}
		if (found_contract) {
			ShowMessageBox(3, 150, null, false);
		}else if ((g.gl.UserShip[g.gl.SelectedShipIdx].maintenance < max_maintenance) && (g.gl.UserShip[g.gl.SelectedShipIdx].lifetime > 0.0f)) {
			int coupon = toggleCoupon.isOn?1:0;
			//request to server
			request_idx = REQUEST.MAINTENANCE;
			// The fields are separated by a backtick and a space: request id, ship idx,
			// int_lifetime, coupon flag, then the credentials.
			string get_data = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID (), g.gl.UserShip [g.gl.SelectedShipIdx].idx, g.gl.UserShip [g.gl.SelectedShipIdx].int_lifetime, coupon, g.gl.UserID, g.gl.Passwd);
			RequestToServer("ship/start_maintenance_2.php", get_data, true, -1);
		}
	}
	/// <summary>
	/// Message 150 comes from OnStartMaintenance. Choosing OK sends the same request without the
	/// cap and lifetime check.
	/// </summary>
	protected override void CloseMessage_Ok (int message_index)
	{
		base.CloseMessage_Ok (message_index);
		if (message_index == 150) {
			int coupon = toggleCoupon.isOn?1:0;
			//request to server
			request_idx = REQUEST.MAINTENANCE;
			string get_data = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID (), g.gl.UserShip [g.gl.SelectedShipIdx].idx, g.gl.UserShip [g.gl.SelectedShipIdx].int_lifetime, coupon, g.gl.UserID, g.gl.Passwd);
			RequestToServer("ship/start_maintenance_2.php", get_data, true, -1);
		}
	}
	protected override void ResponseFromServer(string content) {
		if (request_idx == REQUEST.MAINTENANCE) {
			int idx = 0;
			// Success requires the last field to be "start_maintenance_ok". The first two fields
			// are the cost and the end time.
			string[] recv_str = Regex.Split (content, "` ");
			if (recv_str [recv_str.Length - 1].Equals ("start_maintenance_ok")) {
				int cost = int.Parse (recv_str [idx++]);
				g.gl.UserShip[g.gl.SelectedShipIdx].maintenance_end_time = long.Parse (recv_str [idx++]);

				// The amount charged is the cost from the server, not the locally computed
				// maintenance_cost.
				g.gl.User.company_cash -= cost;
				g.gl.User.company_value -= cost;
				// The coupon count follows the toggle's state when the reply arrives.
				if (toggleCoupon.isOn) {
					g.gl.User.maintenance_cost_discount_coupon--;
				}

				g.gl.UserShip[g.gl.SelectedShipIdx].status = (int)Global.SHIP_STATUS.UNDER_MAINTENANCE;
				// This records the maintenance level at departure.
				g.gl.UserShip[g.gl.SelectedShipIdx].int_depart_maintenance = g.gl.UserShip[g.gl.SelectedShipIdx].int_maintenance;
				g.gl.UserShip[g.gl.SelectedShipIdx].depart_time = g.gl.CurrentTime;
				g.money_vc.UpdateValue ();
				g.port_vc._ShipInfo.updateView ();
				g.gl.PlayEffect(SFX.MAINTENANCE);
				if(g.port_vc.show_cast_off){
					g.port_vc.showCastOff(false);
				}
				// The window closes only on success. After an error it stays open.
				OnClose();
			} else {
				ShowNetworkErrorMessage(content);
			}
		}
	}
	public void OnClose()
	{
		//destroy self
		Destroy (gameObject);
	}
}
