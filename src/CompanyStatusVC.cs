/*
 * Shows the company status panel: experience and trust totals, progress gauges toward five
 * licenses and a trust reward, discount coupons, and any bidding block. It also lets the player
 * claim the next license or the trust reward, or pay to lift the block. Awake fills the static
 * labels once with InitView, then draws the current state with UpdateView, which runs again after
 * every successful server reply. UpdateView also chooses which slot the single claim button serves
 * and stores it in gettable_license, which OnGet and ResponseFromServer read later. Requests go
 * out through the NetworkObject base, and request_idx records which one is pending so the reply
 * can be routed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class CompanyStatusVC : NetworkObject {

	const int Item_Num = 6;
	const int License_Num = 5;

	public RectTransform[] rectTrImageHold;
	public RectTransform[] rectTrGaugeMask;
	public RectTransform[] rectTrCoupon;
	
	public Text textTitle;
	
	public Text textExperienceText;
	public Text textExperience;
	
	public Text textTrustText;
	public Text textTrust;

	public GameObject FrameBidBlock;
	public Text textBidBlockTime;
	public Text textButtonBidBlockClear;

	public Text[] textLicenseName;
	public Text[] textLicenseValue;
	public Text[] textHold;
	public Text[] textCouponNum;
	public Image[] imageLicenseBg;
	public Image[] imageLock;
	public Button buttonGet;
	public Sprite[] spriteLicenseBg;

	public GameObject objCharacter;

	/// <summary>
	/// Slot index the claim button currently serves, set in UpdateView. OnGet sends a license
	/// upgrade for 0 to 4 and a trust reward claim for 5, and a successful license reply sets the
	/// license count to this plus one.
	/// </summary>
	private int gettable_license;
	
	/// <summary>
	/// Last decimal digit of User.trust_reward. Zero means the current trust reward has not been
	/// claimed, so the slot is drawn unheld and the button may be offered.
	/// </summary>
	private int trust_reward_0;
	const int Trust_Reward_0_Idx = 5;

	/// <summary>
	/// Full width and height of a gauge mask, captured from the first mask so that every fill can
	/// be scaled from it.
	/// </summary>
	private Vector2 gauge_size;

	private enum REQUEST {
		UPDATE_LICENSE,
		RESET_BID_BLOCK_TIME,
		GET_TRUST_REWARD,
	};
	
	/// <summary>
	/// Which request is in flight. ResponseFromServer uses it to choose how to parse the reply, so
	/// it must be set before each RequestToServer call.
	/// </summary>
	private REQUEST request_idx;


	void Awake() {
		
		// Without the global game state nothing can be drawn, so the panel stays uninitialized.
		if (g.gl == null) {
			return;
		}
		else {
			// When the panel opens over the port or ship purchase views, its canvas is switched to
			// screen space overlay.
			if (g.port_vc != null || g.buy_ship_vc != null) {
				GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			}
			
			InitView();
			UpdateView();
		}
	}

	
	void InitView() {
		
		textTitle.text = g.sub_lang.getString("company_status");
		textExperienceText.text = g.sub_lang.getString("exp");
		textTrustText.text = g.sub_lang.getString("trust");
		textLicenseName[0].text = g.sub_lang.getString("container_license");
		textLicenseName[1].text = g.sub_lang.getString("regular_license");
		textLicenseName[2].text = g.sub_lang.getString("tanker_license");
		textLicenseName[3].text = g.sub_lang.getString("gas_carrier_license");
		textLicenseName[4].text = g.sub_lang.getString("car_carrier_license");
		textLicenseName[5].text = g.sub_lang.getString("trust_reward");
		
		for (int i = 0; i < Item_Num; i++) {
			textHold[i].text = g.sub_lang.getString("hold");
		}
		
		buttonGet.GetComponentInChildren<Text>().text = g.gl.GetLicenseCredit.ToString();

		// Read here, before UpdateView resizes any mask, so it holds the unfilled size.
		gauge_size = new Vector2(rectTrGaugeMask[0].sizeDelta.x, rectTrGaugeMask[0].sizeDelta.y);
	}
	
	
	void UpdateView() {

		textExperience.text = string.Format("{0}", Currency.currency(g.gl.User.experience));
		textTrust.text = string.Format("{0}", Currency.currency(g.gl.User.trust));

		for (int i = 0; i < Item_Num; i++) {
			
			float gauge_value = 0;
			
			// Slots 1 and 5 measure trust, the others experience. Example: experience 300 against
			// a threshold of 1000 gives a fill of 0.3 and the text "300 / 1000"; experience 1500
			// clamps to 1.0 and shows "1000 / 1000".
			if (i == 1 || i == 5) {
				gauge_value = Mathf.Clamp01((float)g.gl.User.trust / (float)g.gl.LicenseValue[i]);
				textLicenseValue[i].text = string.Format("{0} / {1}", 
				                                         Mathf.Min(g.gl.LicenseValue[i], g.gl.User.trust), 
				                                         g.gl.LicenseValue[i]);
			}
			else {
				gauge_value = Mathf.Clamp01((float)g.gl.User.experience / (float)g.gl.LicenseValue[i]);
				textLicenseValue[i].text = string.Format("{0} / {1}", 
				                                         Mathf.Min(g.gl.LicenseValue[i], g.gl.User.experience), 
				                                         g.gl.LicenseValue[i]);
			}
			rectTrGaugeMask[i].sizeDelta = new Vector2(gauge_value * gauge_size.x, gauge_size.y);
		}
		
		// Only the first four slots have lock icons. Lock i is hidden once the player holds more
		// than i licenses, so license 2 unlocks slots 0 and 1.
		for (int i = 0; i < License_Num - 1; i++) {
			imageLock[i].gameObject.SetActive(true);
			if (i <= g.gl.User.license - 1) {
				imageLock[i].gameObject.SetActive(false);
			}
		}
		
		// A held license (index below User.license) shows the hold label and uses background
		// sprite 2; the others use sprite 0.
		for (int i = 0; i < License_Num; i++) {
			
			if (i <= g.gl.User.license - 1) {
				textHold[i].gameObject.SetActive(true);
				rectTrImageHold[i].gameObject.SetActive(true);
				imageLicenseBg[i].sprite = spriteLicenseBg[2];
			}
			else {
				textHold[i].gameObject.SetActive(false);
				rectTrImageHold[i].gameObject.SetActive(false);
				imageLicenseBg[i].sprite = spriteLicenseBg[0];
			}
		}
		
		trust_reward_0 = g.gl.User.trust_reward % 10;
		// An unpaid account with fewer than three in-app purchases sees a character in place of
		// the trust reward slot.
		if (g.gl.User.paid_account == 0 && g.gl.User.in_app_sum < 3) {
			imageLicenseBg[5].gameObject.SetActive(false);
			objCharacter.gameObject.SetActive(true);
		}
		else {
			imageLicenseBg[5].gameObject.SetActive(true);
			objCharacter.gameObject.SetActive(false);
			if (trust_reward_0 == 0) {
				textHold[5].gameObject.SetActive(false);
				rectTrImageHold[5].gameObject.SetActive(false);
				imageLicenseBg[5].sprite = spriteLicenseBg[0];
			}
			else {
				textHold[5].gameObject.SetActive(true);
				rectTrImageHold[5].gameObject.SetActive(true);
				imageLicenseBg[5].sprite = spriteLicenseBg[2];
			}
		}
		
		// The button starts hidden and is shown for at most one slot: the next license first,
		// otherwise the trust reward.
		buttonGet.gameObject.SetActive(false);
		
		for (int i = 0; i < License_Num; i++) {
			
			// Only the slot equal to the current license count can be claimed, and only once its
			// threshold is met (trust for slot 1, experience for the others). With five or more
			// licenses, no slot matches.
			if (i == g.gl.User.license) {
				if (i != 1 && g.gl.User.experience >= g.gl.LicenseValue[i] ||
				    i == 1 && g.gl.User.trust >= g.gl.LicenseValue[i]) {
					imageLicenseBg[i].sprite = spriteLicenseBg[1];
					buttonGet.gameObject.SetActive(true);
					buttonGet.transform.position = new Vector3(imageLicenseBg[i].transform.position.x, textHold[i].transform.position.y, 0);
					buttonGet.transform.GetComponentInChildren<Text>().text = g.gl.GetLicenseCredit.ToString();
					gettable_license = i;
					break;
				}
			}
		}
		
		// The trust reward is offered only if no license is claimable, the account qualifies for
		// the slot, the reward is unclaimed, and trust reaches the slot 5 threshold.
		if (!buttonGet.gameObject.activeSelf) {
			if (g.gl.User.paid_account == 1 || g.gl.User.in_app_sum >= 3) {
				if (trust_reward_0 == 0 && g.gl.User.trust >= g.gl.LicenseValue[5]) {
					buttonGet.gameObject.SetActive(true);
					buttonGet.transform.position = new Vector3(imageLicenseBg[Trust_Reward_0_Idx].transform.position.x, textHold[5].transform.position.y, 0);
					buttonGet.transform.GetComponentInChildren<Text>().text = g.gl.TrustRewardcredit.ToString();
					gettable_license = Trust_Reward_0_Idx;
				}
			}
		}
		
		
		// The frame stays visible while the block end time is not earlier than the current time.
		if (g.gl.User.bid_block_time < g.gl.CurrentTime) {
			FrameBidBlock.SetActive(false);
		}
		else {
			FrameBidBlock.SetActive(true);
			// The block time is packed as decimal digits: the year sits above the sixth digit,
			// followed by two digits each for month and day, and the lowest two digits are ignored
			// here.
			long year = g.gl.User.bid_block_time / 1000000;
			long month = (g.gl.User.bid_block_time % 1000000) / 10000;
			long day = (g.gl.User.bid_block_time % 10000) / 100;
			textBidBlockTime.text = string.Format(g.sub_lang.getString("bid_block_end_time"), year, month, day);
			textButtonBidBlockClear.text = g.sub_lang.getString("reset");
		}

		// Coupons with a positive count are laid out left to right, 120 units apart from the
		// origin, so hidden ones leave no gap. For example, with no purchase coupon the fuel
		// coupon sits at x 0.
		Vector2 anchorPos = Vector2.zero;

		if (g.gl.User.buy_ship_cost_discount_coupon > 0) {
			textCouponNum[0].text = string.Format("x{0}", g.gl.User.buy_ship_cost_discount_coupon);
			rectTrCoupon[0].anchoredPosition = anchorPos;
			anchorPos.x += 120;
		}
		else {
			rectTrCoupon[0].gameObject.SetActive(false);
		}
		
		if (g.gl.User.fuel_price_discount_coupon > 0) {
			textCouponNum[1].text = string.Format("x{0}", g.gl.User.fuel_price_discount_coupon);
			rectTrCoupon[1].anchoredPosition = anchorPos;
			anchorPos.x += 120;
		}
		else {
			rectTrCoupon[1].gameObject.SetActive(false);
		}
		
		if (g.gl.User.maintenance_cost_discount_coupon > 0) {
			textCouponNum[2].text = string.Format("x{0}", g.gl.User.maintenance_cost_discount_coupon);
			rectTrCoupon[2].anchoredPosition = anchorPos;
		}
		else {
			rectTrCoupon[2].gameObject.SetActive(false);
		}
	}


	public void OnGet() {

		// The trust reward request sends 0 in the second field, while a license request sends the
		// license count the player will reach. Fields are joined with a backtick and a space,
		// matching the split in ResponseFromServer.
		if (gettable_license == Trust_Reward_0_Idx) {
			request_idx = REQUEST.GET_TRUST_REWARD;
			string param = string.Format("{0}` {1}` {2}` {3}", 
			                             Global.GetRequestID(), 
			                             0, 
			                             g.gl.UserID,
			                             g.gl.Passwd);
			RequestToServer("company/get_trust_reward.php", param);
		}
		else {
			request_idx = REQUEST.UPDATE_LICENSE;
			string param = string.Format("{0}` {1}` {2}` {3}", 
			                             Global.GetRequestID(), 
			                             gettable_license + 1,
			                             g.gl.UserID, 
			                             g.gl.Passwd);
			RequestToServer("company/update_license.php", param);
		}
	}


	public void OnClose(){
		// Closing during tutorial step 68 advances the tutorial before the panel is removed.
		if (g.gl.TutorialOn && g.gl.TutorialIdx == 68) {
			g.tutorial_mgr.updateNextTutorial();
		}
		
		g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
		
		Destroy(this.gameObject);
	}

	public void OnResetBidBlockTime() {
		// Message 160 asks the player to confirm spending the reset cost; the answer arrives in
		// CloseMessage_Ok.
		ShowMessageBox(MessageBoxType.YESNO, 160, g.gl.ResetBidBlockTimeCredit.ToString(), false);
	}

	protected override void CloseMessage_Ok(int message_index) {
		base.CloseMessage_Ok(message_index);

		if (message_index == 160) {	// reset bid block time
			
			// Credit is checked locally first. When it is short, message 31 is shown instead, and
			// accepting that opens the in-app view.
			if (g.gl.User.credit >= g.gl.ResetBidBlockTimeCredit) {

				request_idx = REQUEST.RESET_BID_BLOCK_TIME;
				string param = string.Format("{0}` {1}` {2}` {3}", 
				                             Global.GetRequestID(), 
				                             g.gl.CurrentTime, 
				                             g.gl.UserID, 
				                             g.gl.Passwd);
				RequestToServer("company/reset_bid_block_time.php", param);
			}
			else {
				ShowMessageBox(MessageBoxType.YESNO, 31);
			}
		}
		else if (message_index == 31) {
			g.game_mgr.LoadInAppVC(-1);
		}
	}

	/// <summary>
	/// Each reply is split on a backtick plus a space, and success is signalled only by the last
	/// field matching the expected token. Anything else is shown as a network error.
	/// </summary>
	protected override void ResponseFromServer(string content) {

		if (request_idx == REQUEST.UPDATE_LICENSE) {
			string[] field = Regex.Split(content, "` ");
			
			if (field[field.Length - 1].Equals("update_license_ok")) {

				// The license count is set here, but the bonus credits are added later by the
				// CreditBonusVC instance when its animation runs.
				g.gl.User.license = gettable_license + 1;
				UpdateView();
				
				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateView();
				}
				
				if (g.game_timer != null) {
					g.game_timer.CheckNewLicense();
				}
				
				if (g.money_vc != null) {
					g.money_vc.UpdateViewAtEveryDay();
				}
				
				// get license cut scene
				GameObject prefab_get_license = Resources.Load<GameObject>("Subview/GameMain/GetLicense");
				GameObject genObj_get_license = Instantiate(prefab_get_license);	// 새 복사본
				GetLicenseVC get_license_vc = genObj_get_license.GetComponentInChildren<GetLicenseVC>();
				get_license_vc.InitView(g.gl.User.license);

				GameObject prefab_credit_bonus = Resources.Load<GameObject>("Subview/GameMain/CreditBonusVC");
				GameObject genObj_credit_bonus = Instantiate(prefab_credit_bonus);	// 새 복사본
				CreditBonusVC credit_bonus_vc = genObj_credit_bonus.GetComponent<CreditBonusVC>();
				credit_bonus_vc.UpdateView(1);
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
		else if (request_idx == REQUEST.GET_TRUST_REWARD) {
			string[] field = Regex.Split(content, "` ");
			
			if (field[field.Length - 1].Equals("get_trust_reward_ok")) {
				
				// Incrementing moves the last digit off zero, so 10 becomes 11. UpdateView then
				// draws slot 5 as held and stops offering the reward.
				g.gl.User.trust_reward++;
				UpdateView();
				
				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateView();
				}
				
				if (g.game_timer != null) {
					g.game_timer.CheckNewLicense();
				}
				
				if (g.money_vc != null) {
					g.money_vc.UpdateViewAtEveryDay();
				}
				
				// get trust bonus cut scene
				GameObject prefab_credit_bonus = Resources.Load<GameObject>("Subview/GameMain/CreditBonusVC");
				GameObject genObj_credit_bonus = Instantiate(prefab_credit_bonus);	// 새 복사본
				CreditBonusVC credit_bonus_vc = genObj_credit_bonus.GetComponent<CreditBonusVC>();
				credit_bonus_vc.UpdateView(2);
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
		else if (request_idx == REQUEST.RESET_BID_BLOCK_TIME) {
			string[] field = Regex.Split(content, "` ");
			
			if (field[field.Length - 1].Equals("reset_bid_block_time_ok")) {

				// The reply's first two fields carry the new credit and reward credit totals.
				// Zeroing the block time hides the frame on redraw, as long as the current time is
				// positive.
				g.gl.User.credit = int.Parse(field[0]);
				g.gl.User.reward_credit = int.Parse(field[1]);
				g.gl.User.bid_block_time = (long)0;
				UpdateView();
				g.money_vc.UpdateValue();
				g.money_vc.UpdateViewAtEveryDay();
			}
			else {
				ShowNetworkErrorMessage(content);
			}
		}
	}

	public void OnHelp() {
		// Help page 0 is selected before the help view is loaded.
		g.gl.HelpIdx = 0;
		g.game_mgr.LoadHelpVC(-1);
	}
}
