/*
 * Shows and builds one port facility, a workshop (type 1) or fuel tank (type 2), chosen by
 * g.gl.SelectedPortSubBuildingType for the selected port. updateView caches the build cost and
 * shows either that cost with a build button or the saved amount once built. OnBuild asks for
 * confirmation or for more credit through message boxes, the OK handler sends the build request,
 * and ResponseFromServer applies the charge, marks the facility built, refreshes the port views
 * and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class PortFacilityVC : NetworkObject {

	public Text textTitle;
	public Image imageBuilding;
	public Text textBuildingName;
	public Image imageBuildCredit;
	public Image imageProfit;
	public Text textMonthlyCostText;
	public Text textMonthlyCost;
	public Text textBuildCreditText;
	public Text textBuildCredit;
	public Text textProfitText;
	public Text textProfit;
	public Text textMessage;
	public Button buttonBuild;
	public Text textButtonbuild;

	/// <summary>
	/// Cached by updateView and read by OnBuild; building types other than 1 or 2 leave it
	/// unchanged.
	/// </summary>
	private int build_credit;
	private int monthly_cost;
	public Sprite[] spriteBuilding;

	private enum REQUEST : int {PORT_FACILITY_BUILD}
	/// <summary>
	/// Set before each request so ResponseFromServer can tell which reply it is handling.
	/// </summary>
	private REQUEST request_idx;

	// Use this for initialization
	void Start () {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		updateView ();
	}

	void updateView() {
		textTitle.text = g.sub_lang.getString ("port_facility");
		textBuildingName.text = g.sub_lang.getString (string.Format("port_building_{0}", g.gl.SelectedPortSubBuildingType));
		textMonthlyCostText.text = g.sub_lang.getString ("monthly_cost");
		textBuildCreditText.text = g.sub_lang.getString ("build_credit");
		textProfitText.text = g.sub_lang.getString ("quater_reduction");
		textButtonbuild.text = g.sub_lang.getString ("build_building");

		if (g.gl.SelectedPortSubBuildingType == 1) {
			imageBuilding.sprite = spriteBuilding [0];
			build_credit = g.gl.BuyWorkshopCredit;
			monthly_cost = g.gl.MonthlyWorkshopOperationCost;

			// A workshop value above zero means it is built, so the saved amount replaces the cost
			// and the build button is hidden.
			if (g.gl.UserPort [g.gl.SelectedPortIdx].workshop > 0) {
				textProfit.text = Currency.currencyS (g.gl.UserPort [g.gl.SelectedPortIdx].workshop_save [1]);
				imageBuildCredit.gameObject.SetActive (false);
				imageProfit.gameObject.SetActive (true);

				buttonBuild.gameObject.SetActive (false);
			} else {
				textBuildCredit.text = build_credit.ToString();
				imageBuildCredit.gameObject.SetActive (true);
				imageProfit.gameObject.SetActive (false);

				buttonBuild.gameObject.SetActive (true);
			}
		} else if (g.gl.SelectedPortSubBuildingType == 2) {
			imageBuilding.sprite = spriteBuilding [1];
			build_credit = g.gl.BuyFuelTankCredit;
			monthly_cost = g.gl.MonthlyFuelTankOperationCost;

			if (g.gl.UserPort [g.gl.SelectedPortIdx].fuel_tank > 0) {
				textProfit.text = Currency.currencyS (g.gl.UserPort [g.gl.SelectedPortIdx].fuel_tank_save [1]);
				imageBuildCredit.gameObject.SetActive (false);
				imageProfit.gameObject.SetActive (true);

				buttonBuild.gameObject.SetActive (false);
			} else {
				textBuildCredit.text = build_credit.ToString();
				imageBuildCredit.gameObject.SetActive (true);
				imageProfit.gameObject.SetActive (false);

				buttonBuild.gameObject.SetActive (true);
			}
		}
		textMonthlyCost.text = Currency.currency (monthly_cost);

		textMessage.text = g.sub_lang.getString (string.Format("port_building_msg_{0}", g.gl.SelectedPortSubBuildingType));
	}

	public void OnBuild() {
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);

		// Enough credit shows confirmation 157 with the building name; otherwise message 31 shows.
		if (g.gl.User.credit >= build_credit) {
			ShowMessageBox (3, 157, g.sub_lang.getString (string.Format ("port_building_{0}", g.gl.SelectedPortSubBuildingType)), false);
		} else {
			ShowMessageBox(3, 31, null, false);
		}
	}

	// 메세지창에 OK 클릭시에 발생하는 이벤트 처리
	protected override void CloseMessage_Ok (int message_index)
	{
		base.CloseMessage_Ok(message_index);

		// 31 opens the in-app purchase screen; 157 sends the build request.
		if (message_index == 31) {
			g.game_mgr.LoadInAppVC (-1);
		} else if (message_index == 157) {
			request_idx = REQUEST.PORT_FACILITY_BUILD;
			// The request joins the request ID, port, building type, current time and the user's
			// login fields with "` ".
			string request = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID (), g.gl.SelectedPortIdx, g.gl.SelectedPortSubBuildingType, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
			RequestToServer ("port/build_facility.php", request, true, -1);
		}
	}

	// 서버로 부터 응답이 도착했을 때 발생하는 이벤트 처리
	protected override void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.PORT_FACILITY_BUILD) {
			string[] errorCheck = Regex.Split (content, "` ");
			// Success needs "build_facility_ok" as the last field; the first field is the credit
			// charged.
			if (errorCheck [errorCheck.Length - 1].Equals ("build_facility_ok")) {
				int consumed_credit = int.Parse (errorCheck [0]);
				g.gl.User.credit -= consumed_credit;
				// Reward credit drops by the same amount but not below zero, e.g. credit 100,
				// reward 30, charge 50 → credit 50, reward 0.
				g.gl.User.reward_credit -= consumed_credit;
				if (g.gl.User.reward_credit < 0) {
					g.gl.User.reward_credit = 0;
				}
				g.money_vc.UpdateValue();

				if (g.gl.SelectedPortSubBuildingType == 1) {
					g.gl.UserPort [g.gl.SelectedPortIdx].workshop = 1;
				} else if (g.gl.SelectedPortSubBuildingType == 2) {
					g.gl.UserPort [g.gl.SelectedPortIdx].fuel_tank = 1;
				}
				// Both port views are refreshed before closing so they show the new building.
				g.port_vc._PortSubBuildingInfo.updateView ();
				g.port_vc._PortManager.updatePortBuildings();
				OnClose ();
			} else {
				ShowNetworkErrorMessage (content);
			}
		}
	}

	public void OnClose() {
		Destroy (gameObject);
	}
}
