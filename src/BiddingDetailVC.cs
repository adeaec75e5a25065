/*
 * Shows one long-term contract auction, picked through the selection indices in g.gl, and lets the
 * player place, change or cancel a bid, or pay for a special bid. Start looks for an existing bid
 * by the player, sets the starting price and calls updateView. updateView fills every label, works
 * out shipments per year and lays out the buttons from the bid state and the remaining time. The
 * minus, plus and slider controls only change set_price locally. OnBidding, OnSpecialBidding and
 * the confirm handler CloseMessage_Ok send the requests, and each stores its kind in request_idx
 * so ResponseFromServer knows how to read the reply. A successful reply updates the shared g.gl
 * bid arrays, refreshes the list and main views and closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Every contract field is read from g.gl.PortLongContract[SelectedLongContractShipType,
/// SelectedBiddingIdx] each time, so the selection must not change while this window is open.
/// </summary>
public class BiddingDetailVC : NetworkObject {
	public Text textTitle;

	public Image imageItem;

	public Text textItem;

	public Text textUpgradeShip;
	public Image imageUpgradeShip;
	public Sprite[] spriteUpgradeShip;

	// Route
	public Image imageFromPort;

	public Text textFromPort;

	public Image imageToPort;

	public Text textToPort;

	public Text textDistance;

	// Contract
	public Text textContractTermText;

	public Text textContractTerm;

	public Text textContractShipmentText;

	public Text textContractShipment;

	public Text textContractShipmentInfo;

	// bidding info
	public Text textSuccessfulBiddersText;

	public Text textSuccessfulBidders;

	public Text textExperienceText;

	public Text textExperience;

	public Text textBidderText;

	public Text textBidder;

	public Text textMaximumBiddingPriceText;

	public Text textMaximumBiddingPrice;

	// remain time
	public Text textRemainTimeText;

	public Text textRemainTime;

	// slide price
	public Text textPrice;

	public Text textPricePer;

	public Slider sliderPrice;

	public Button buttonMinus;

	public Button buttonPlus;

	public Button buttonCancelBidding;

	public Text textButtonCancelBidding;

	public Button buttonBidding;

	public Text textButtonBidding;

	public Button buttonSpecialBidding;

	public Text textButtonSpecialBidding;

	/// <summary>
	/// Price step for the minus and plus buttons and for one slider unit. The slider value times
	/// this gives the price.
	/// </summary>
	int change_price = 10000;

	/// <summary>
	/// Price currently shown and edited. It is sent as the bid or the changed bid.
	/// </summary>
	int set_price;

	/// <summary>
	/// Server id of the contract. Every bid, change, cancel and special-bid request sends it.
	/// </summary>
	int bidding_contract_idx;

	/// <summary>
	/// True when the player already has a bid on this contract. The bidding button then sends a
	/// change request instead of opening the new-bid confirmation.
	/// </summary>
	bool check_requested_bid = false;

	/// <summary>
	/// Final window in seconds: with 60 seconds or less left, bidding and cancelling are refused
	/// and their buttons are hidden.
	/// </summary>
	const long request_limit_time = 60;
	const int limitMinPrice = 10000;
	/// <summary>
	/// 3 * 60 * 60 = 10800 seconds. A new bidder sees the special-bidding button only when the
	/// remaining time is at most this, and above request_limit_time.
	/// </summary>
	const long special_bidding_start_time = 3 * 60 * 60;
	/// <summary>
	/// Position of the player's bid in g.gl.ContractBid. It is set only when Start finds a matching
	/// bid in the port list, and it is left at 0 otherwise.
	/// </summary>
	int contract_bid_array_idx;

	/// <summary>
	/// Indexed by the ship type that updateView derives from the item. Start fills indices 1 to 4,
	/// and index 0 keeps its default of 0.
	/// </summary>
	float[] speed_by_ship_type = new float[5];

	int item_idx;

	/// <summary>
	/// Rounded tonnage per voyage from updateView. It is passed as the argument of the new-bid
	/// confirmation message.
	/// </summary>
	int weight_per_one_shipping;

	/// <summary>
	/// Price of the player's submitted bid, or 0 for a new bid. The bidding button is disabled
	/// while set_price equals it, so an unchanged price cannot be resubmitted.
	/// </summary>
	int current_price;

	/// <summary>
	/// Kind of request last sent. Only one field exists, so a reply is always read as the answer to
	/// the most recent request.
	/// </summary>
	REQUEST request_idx;

	private void Start ()
	{
        // Opens tip 123 only in the port list, when the player has no bids and no long contracts,
        // and only until the GAME_TIP_123 preference is set. A new tip window is created only if
        // g.game_tip is null.
        if (g.gl.BiddingListByPort && g.gl.ContractBidNum == 0 && g.gl.UserLongContractNum == 0 && PlayerPrefs.GetInt("GAME_TIP_123", 0) == 0)
        {
            g.gl.GameTipIdx = 123;
            if (g.game_tip == null)
            {
                Instantiate(Resources.Load<GameObject>("Subview/Misc/GameTipVC"));
            }
        }

		g.gl.PlayEffect (SFX.OPEN_WINDOW);

		speed_by_ship_type [1] = 21;
		speed_by_ship_type [2] = 13;
		speed_by_ship_type [3] = 19;
		speed_by_ship_type [4] = 22;

		// Publishes this window globally. OnClose clears the reference before the object is
		// destroyed.
		g.bidding_detail_vc = this;

		sliderPrice.minValue = 1;
		// Integer division, so the slider covers whole steps. For example, a max_bid_price of
		// 255000 gives a maximum of 25, which is 250000. Together with the minimum of 1 this keeps
		// the slider between limitMinPrice and the maximum bid.
		sliderPrice.maxValue = (float)(g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price / limitMinPrice);

		current_price = 0;

		// In the port list the contract may or may not already carry a bid by the player.
		// Otherwise the selection comes from the player's own bids, so a bid always exists and its
		// price is read from PortLongContract.
		if (g.gl.BiddingListByPort) { 
			// Defaults to the maximum allowed price when the player has no bid yet.
			set_price = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price;
			bidding_contract_idx = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx;
			// Linear search of the player's bids by contract id. On a match, the submitted price
			// becomes both the shown and the current price, and the array position is kept for the
			// cancelled check in updateView.
			for (int i = 0; i < g.gl.ContractBidNum; i++) {
				if (g.gl.ContractBid [i].idx == g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx) { 
					bidding_contract_idx = g.gl.ContractBid [i].idx;
					contract_bid_array_idx = i;
					set_price = g.gl.ContractBid [i].bid_price;
					current_price = g.gl.ContractBid [i].bid_price;
					check_requested_bid = true;
					break;
				}
			}

			if (!check_requested_bid) { 
				// For a new bid, the notice window opens unless the BIDDING_NOTICE_SHOW preference
				// has been set to something other than 1.
				int show_notice = PlayerPrefs.GetInt ("BIDDING_NOTICE_SHOW", 1);
				if (show_notice == 1)
				{
					GameObject bidding_notice = Instantiate (Resources.Load<GameObject> ("Subview/Port/BiddingNoticeVC"));
				}
			}
		} else { 
			check_requested_bid = true;
			set_price = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_price;
			current_price = set_price;
			bidding_contract_idx = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx;
		}

		updateView ();
	}

	/// <summary>
	/// Redraws the whole window from g.gl and the local price fields. Start calls it, and it can be
	/// called again while the window is open.
	/// </summary>
	public void updateView ()
	{
		textTitle.text = g.sub_lang.getString ("bidding_detail");

		item_idx = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].item;
		imageItem.sprite = g.gl.ContractItem [item_idx];
        textItem.text = g.sub_lang.getString(string.Format("item_{0}", item_idx));

        // The radiation check comes before the refrigeration check, so an item that passes both
        // shows spriteUpgradeShip[1]. Other items hide the upgrade label.
        if (Function.IsBlockingRadiationItem(item_idx))
        {
            textUpgradeShip.text = g.sub_lang.getString("need_upgrade");
            imageUpgradeShip.sprite = spriteUpgradeShip[1];
        }
        else if (Function.IsRefrigerationItem(item_idx))
        {
            textUpgradeShip.text = g.sub_lang.getString("need_upgrade");
            imageUpgradeShip.sprite = spriteUpgradeShip[0];
        }
        else
        {
            textUpgradeShip.gameObject.SetActive(false);
        }

		textContractTermText.text = g.sub_lang.getString ("contract_period");

		textContractShipmentText.text = g.sub_lang.getString ("contract_weight_year");

		textSuccessfulBiddersText.text = g.sub_lang.getString ("successful_bidders");

		textExperienceText.text = g.sub_lang.getString ("exp");

		textBidderText.text = g.sub_lang.getString ("bidders_num");

		textMaximumBiddingPriceText.text = g.sub_lang.getString ("max_bidding_price");

		textRemainTimeText.text = g.sub_lang.getString ("remain_time");

		// route
		imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo [g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from].country_idx);
		textFromPort.text = g.gl.PortInfo [g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from].name;
		imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo [g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to].country_idx);
		textToPort.text = g.gl.PortInfo [g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to].name;
		float distance = 0;

		// RouteDistance is always read with the smaller port index first, so only one ordering of
		// each port pair has to be filled.
		if (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to > g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from) {
			distance = g.gl.RouteDistance [g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to];
		} else {
			distance = g.gl.RouteDistance [g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from];
		}

		textDistance.text = string.Format ("{0} nm", Currency.currency ((int)distance));

		// contract info
		textContractTerm.text = string.Format ("{0} {1}", g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].period, g.sub_lang.getString ("year"));
		textContractShipment.text = string.Format ("{0} t / {1}", Currency.currency (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].weight_year), g.sub_lang.getString ("year"));

		// The item number selects the ship type: item / 30, plus one from item 70 up. For example,
		// item 45 gives 1, item 65 gives 2, item 75 gives 3 and item 95 gives 4. This type picks
		// the speed.
		int ship_type = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].item / 30;
		if (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].item >= 70)
			ship_type++;

		float speed = speed_by_ship_type [ship_type];

		// go and back distance
		float load_distance = distance * 2.0f;

		// one trip hours - days
		float oneTripDay = load_distance / speed / 24.0f * 1.1f;

		// calculate shipping count
		int shippingCount = (int)(Mathf.Floor (365.0f / oneTripDay));

		// Worked example: a 3000 nm route at speed 21 is 6000 round trip. That is 285.7 hours,
		// 11.9 days, and 13.1 days with the 1.1 factor, so floor(365 / 13.1) = 27 shipments. A
		// weight_year of 100000 then gives 3703 t per shipment.
		int Weight = (int)((float)g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].weight_year / (float)shippingCount);

		// Rounds up to the next hundred by adding 100 before the integer division: 3703 becomes
		// 3800. An exact multiple also goes up, so 3700 becomes 3800.
		Weight = (Weight + 100) / 100 * 100;

		weight_per_one_shipping = Weight;

		textContractShipmentInfo.text = string.Format ("{0} ton x {1} {2}", Currency.currency (Weight), shippingCount, g.sub_lang.getString ("sail_count"));

		// bidding info
		textSuccessfulBidders.text = string.Format ("{0}", g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].win_company_num);
		textExperience.text = string.Format ("{0}", Currency.currency (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].earn_experience));
		textBidder.text = string.Format ("{0}", g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_count);
		textMaximumBiddingPrice.text = string.Format ("{0}", Currency.currencyS (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price));

		// remain time
		long remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);
		// Three states. More than request_limit_time left shows the clock. One to 60 seconds keeps
		// the clock, marks the heading as finishing and hides the bid, cancel and special buttons.
		// Zero or less shows the ended text and also hides the price buttons. For example, 3725
		// seconds shows 01:02:05.
		if (remain_time > request_limit_time) {
			textRemainTime.text = string.Format ("{0:00}:{1:00}:{2:00}", remain_time / 3600, remain_time % 3600 / 60, remain_time % 3600 % 60);
		} else if (remain_time <= request_limit_time && remain_time > 0) {
			textRemainTime.text = string.Format ("{0:00}:{1:00}:{2:00}", remain_time / 3600, remain_time % 3600 / 60, remain_time % 3600 % 60);
			textRemainTimeText.text = string.Format ("{0} ({1})", g.sub_lang.getString ("remain_time"), g.sub_lang.getString ("bidding_finish"));
			buttonCancelBidding.gameObject.SetActive (false);
			buttonBidding.gameObject.SetActive (false);
			buttonSpecialBidding.gameObject.SetActive(false);
		} else {
			textRemainTime.text = g.sub_lang.getString ("bidding_ned");
			textRemainTime.color = Color.white;

			buttonMinus.gameObject.SetActive (false);
			buttonPlus.gameObject.SetActive (false);
			buttonCancelBidding.gameObject.SetActive (false);
			buttonBidding.gameObject.SetActive (false);
			buttonSpecialBidding.gameObject.SetActive(false);
		}

		// slide price
		textPrice.text = string.Format ("{0}", Currency.currencyS (set_price));

		// Shown as a share of max_bid_price: 150000 of 300000 gives 50.00%, and only an exact
		// match shows 100%.
		float percent = (float)set_price / (float)g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price;

		if (percent == 1.0f) {
			textPricePer.text = "100%";
		} else { 
			textPricePer.text = string.Format ("{0:f2}%", percent * 100.0f);
		}

		// Integer division before the cast, so a price that is not a whole step puts the slider on
		// the step below. For example, 255000 puts it at 25.
		sliderPrice.value = (float)(set_price / change_price);

		// button
		textButtonCancelBidding.text = g.sub_lang.getString ("cancel_bidding");

		// A bid_price of 0 marks a cancelled bid, because the cancel reply sets it to 0 without
		// removing the entry. In that case every price control and the bid and cancel buttons are
		// hidden. In the port list the price is read at contract_bid_array_idx.
		if (check_requested_bid) {
			bool bid_cancelled = false;
			if (g.gl.BiddingListByPort) {
				if (g.gl.ContractBid [contract_bid_array_idx].bid_price == 0) {
					bid_cancelled = true;
				}
			} else if (g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_price == 0) {
				bid_cancelled = true;
			}

			if (bid_cancelled) {
				buttonMinus.gameObject.SetActive(false);
				buttonPlus.gameObject.SetActive(false);
				buttonBidding.gameObject.SetActive(false);
				buttonCancelBidding.gameObject.SetActive(false);
				sliderPrice.gameObject.SetActive(false);
			} else {
				textButtonBidding.text = g.sub_lang.getString ("bidding_change");
				buttonCancelBidding.gameObject.SetActive (true);
				// With an existing bid, the change button sits on the right at x = 130 beside the
				// cancel button. The special-bidding button is hidden either way.
				buttonBidding.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (130.0f, 54.0f);

				if (current_price == set_price) {
					SetGui.SetButtonDisable(buttonBidding);
				} else { 
					SetGui.SetButtonEnable(buttonBidding);
				}
			}
            buttonSpecialBidding.gameObject.SetActive(false);
		} else {
			buttonCancelBidding.gameObject.SetActive (false);

			remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);

			// For a new bid with more than the final window left, the bid and special buttons sit
			// side by side at x = -130 and x = 130 once three hours or less remain. Before that,
			// the bid button alone is centred at x = 0. Inside the final window both are hidden.
			if (remain_time > request_limit_time) {
                if(remain_time <= special_bidding_start_time)
                {
                    textButtonBidding.text = g.sub_lang.getString("bidding");
                    buttonBidding.GetComponent<RectTransform>().anchoredPosition = new Vector2(-130.0f, 54.0f);

                    textButtonSpecialBidding.text = g.sub_lang.getString("special_bidding");
                    buttonSpecialBidding.GetComponent<RectTransform>().anchoredPosition = new Vector2(130.0f, 54.0f);
                }
                else
                {
                    textButtonBidding.text = g.sub_lang.getString("bidding");
                    buttonBidding.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 54.0f);

                    buttonSpecialBidding.gameObject.SetActive(false);
                }

				if (current_price == set_price) {
					SetGui.SetButtonDisable(buttonBidding);
				} else { 
					SetGui.SetButtonEnable(buttonBidding);
				}
			} else {
				buttonBidding.gameObject.SetActive(false);
                buttonSpecialBidding.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Refreshes only the remaining-time label and the button visibility, using the same thresholds
	/// as updateView. It does not hide the special button once the time is over.
	/// </summary>
	public void updateTimer ()
	{
		long remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);
		if (remain_time > request_limit_time) {
			textRemainTime.text = string.Format ("{0:00}:{1:00}:{2:00}", remain_time / 3600, remain_time % 3600 / 60, remain_time % 3600 % 60);
		} else if (remain_time <= request_limit_time && remain_time > 0) {
			textRemainTime.text = string.Format ("{0:00}:{1:00}:{2:00}", remain_time / 3600, remain_time % 3600 / 60, remain_time % 3600 % 60);
			textRemainTimeText.text = string.Format ("{0} ({1})", g.sub_lang.getString ("remain_time"), g.sub_lang.getString ("bidding_finish"));
			buttonCancelBidding.gameObject.SetActive (false);
			buttonBidding.gameObject.SetActive (false);
			buttonSpecialBidding.gameObject.SetActive(false);
		} else {
			textRemainTime.text = g.sub_lang.getString ("bidding_end");
			textRemainTime.color = Color.white;

			buttonMinus.gameObject.SetActive (false);
			buttonPlus.gameObject.SetActive (false);
			buttonCancelBidding.gameObject.SetActive (false);
			buttonBidding.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Redraws the price label, the percentage, the slider position and the bidding button's
	/// enabled state from set_price after a minus or plus step.
	/// </summary>
	public void updatePrice ()
	{
		textPrice.text = string.Format ("{0}", Currency.currencyS (set_price));

		float percent = (float)set_price / (float)g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price;

		if (percent == 1.0f) {
			textPricePer.text = "100%";
		} else { 
			textPricePer.text = string.Format ("{0:f2}%", percent * 100.0f);
		}

		sliderPrice.value = (float)(set_price / change_price);

		if (current_price == set_price) {
			SetGui.SetButtonDisable(buttonBidding);
		} else { 
			SetGui.SetButtonEnable(buttonBidding);
		}
	}

	public void OnMinus ()
	{
		// Lowers the price one step only if it stays at or above limitMinPrice. Otherwise the
		// press is silent and changes nothing.
		if (set_price - change_price >= limitMinPrice) {
			g.gl.PlayEffect (SFX.NUMBER);
			set_price -= change_price;

			updatePrice ();
		}
	}

	public void OnPlus ()
	{
		// Raises the price one step only if it stays at or below the contract's max_bid_price.
		if (set_price + change_price <= g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price) {
			g.gl.PlayEffect (SFX.NUMBER);
			set_price += change_price;

			updatePrice ();
		}
	}

	/// <summary>
	/// Sets the price to slider value times change_price. For example, slider value 12 gives
	/// 120000. It updates the labels and the bidding button but does not move the slider.
	/// </summary>
	public void OnSliderSetPrice ()
	{
		set_price = (int)(sliderPrice.value * change_price);

		float percent = (float)set_price / (float)g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price;

		if (percent == 1.0f) {
			textPricePer.text = "100%";
		} else { 
			textPricePer.text = string.Format ("{0:f2}%", percent * 100.0f);
		}

		textPrice.text = string.Format ("{0}", Currency.currencyS (set_price));

		if (current_price == set_price) {
			SetGui.SetButtonDisable(buttonBidding);
		} else { 
			SetGui.SetButtonEnable(buttonBidding);
		}
	}

	/// <summary>
	/// Only asks for confirmation. The cancel request is sent from CloseMessage_Ok when message 125
	/// is confirmed.
	/// </summary>
	public void OnCancelBidding ()
	{
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);
		ShowMessageBox (MSG_BOX.YESNO, 125);
	}

	public void OnBidding ()
	{
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);

        // Counts the player's open bids, meaning not won and with an end time still ahead of
        // server time. Together with the held long contracts this must stay below
        // Global.MaxLongContractNum.
        int total_contract_num = 0;
        for (int i = 0; i < g.gl.ContractBidNum; i++)
        {
            if(g.gl.ContractBid[i].win == 0 && g.gl.ContractBid[i].bid_end_time > g.gl.CurrentServerTime)
            {
                total_contract_num++;
            }
        }
        if (g.gl.UserLongContractNum + total_contract_num >= Global.MaxLongContractNum)
        {
            ShowMessageBox(MSG_BOX.OK, 122, Global.MaxLongContractNum.ToString());
            return;
        }

		int license_idx = -1;
		// Required license level: item / 30 + 1, plus one more from item 70 up. Item 45 needs 2
		// and item 75 needs 4.
		license_idx = item_idx / 30 + 1;
		if (item_idx >= 70)
			license_idx++;
		
		if (g.gl.User.license < license_idx) {
			ShowMessageBox (MSG_BOX.OK, (int)Global.MESSAGE.LACK_LICENSE_LEVEL);

			return;
		}

		// In the port list a new bid goes through the block-time, bid-count and confirmation
		// steps. An existing bid sends the price change straight away. The other list only sends
		// changes, after the time check.
		if(g.gl.BiddingListByPort){
			long remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);
			if (remain_time > request_limit_time) {
				// 입찰 변경이 아니고 신규 입찰인 경우
				if (!check_requested_bid) {
                    // While the bid block time is still ahead of the current time, the player is
                    // offered to clear it for g.gl.ResetBidBlockTimeCredit credits through message
                    // 161.
                    if (g.gl.User.bid_block_time > g.gl.CurrentTime)
                    {
                        ShowMessageBox(MSG_BOX.YESNO, 161, g.gl.ResetBidBlockTimeCredit.ToString());
                        return;
                    }

					if (!Function.CheckMaxBiddingNum ()) {
						// The message argument is half the ship count, truncated, plus 5. For
						// example, 7 ships give 3 + 5 = 8.
						ShowMessageBox (MSG_BOX.OK, 123, ((int)(g.gl.User.ship_num * 0.5f) + 5).ToString());
						return;
					}

                    // This step only asks for confirmation. The bid itself is sent from
                    // CloseMessage_Ok, with the tonnage per shipment shown in the message.
                    if (Function.IsRefrigerationItem(item_idx))
                    {
                        ShowMessageBox(MSG_BOX.YESNO, 127, Currency.currency(weight_per_one_shipping));
                    }
                    else
                    {
                        ShowMessageBox(MSG_BOX.YESNO, 121, Currency.currency(weight_per_one_shipping));
                    }
				} else {
					request_idx = REQUEST.BIDDING_CHANGE;
					string contents = string.Format ("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID (), bidding_contract_idx, set_price, g.gl.UserID, g.gl.Passwd);
					RequestToServer ("port/change_bid_price.php", contents, true);
				}
			} else {
				ShowMessageBox (MSG_BOX.OK, 124);
			}
		} else {
			// 포트별 향후 입찰 목록에서는 최대 입찰수, 계약수에 대한 통제 불필요함
			long remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);
			if (remain_time > request_limit_time) {
				request_idx = REQUEST.BIDDING_CHANGE;
				string contents = string.Format ("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID (), bidding_contract_idx, set_price, g.gl.UserID, g.gl.Passwd);
				RequestToServer ("port/change_bid_price.php", contents, true);
			} else {
				ShowMessageBox (MSG_BOX.OK, 124);
			}
		}
	}

    /// <summary>
    /// Applies the same contract-count, license and block-time checks as a new bid, then asks for
    /// confirmation with the special-bid credit cost. The request is sent from CloseMessage_Ok when
    /// message 162 is confirmed.
    /// </summary>
    public void OnSpecialBidding()
    {
        g.gl.PlayEffect(SFX.NORMAL_BUTTON);

        int total_contract_num = 0;
        for (int i = 0; i < g.gl.ContractBidNum; i++)
        {
            if (g.gl.ContractBid[i].win == 0 && g.gl.ContractBid[i].bid_end_time > g.gl.CurrentServerTime)
            {
                total_contract_num++;
            }
        }
        if (g.gl.UserLongContractNum + total_contract_num >= Global.MaxLongContractNum)
        {
            ShowMessageBox(MSG_BOX.OK, 122, Global.MaxLongContractNum.ToString());
            return;
        }

        // The license comes from the selected ship-type row plus 2, capped at 5, not from the item
        // as in OnBidding. For example, row 4 gives 6, which is capped to 5.
        int license_idx = g.gl.SelectedLongContractShipType + 2;
        if(license_idx > 5)
        {
            license_idx = 5;
        }

        if (g.gl.User.license < license_idx)
        {
            ShowMessageBox(MSG_BOX.OK, (int)Global.MESSAGE.LACK_LICENSE_LEVEL);
            return;
        }

        if (g.gl.User.bid_block_time > g.gl.CurrentTime)
        {
            ShowMessageBox(MSG_BOX.YESNO, 161, g.gl.ResetBidBlockTimeCredit.ToString());
            return;
        }

        ShowMessageBox(MSG_BOX.YESNO, 162, g.gl.SpecialBidCredit.ToString());
    }

	/// <summary>
	/// Runs the action behind each confirmed message box. The remaining time is checked again
	/// because the box may have stayed open into the final window.
	/// </summary>
	protected override void CloseMessage_Ok (int message_index)
	{
		base.CloseMessage_Ok (message_index);
		if (message_index == 121 || message_index == 122 || message_index == 127 || message_index == 128) {
			long remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);
			if (remain_time > request_limit_time) {
				request_idx = REQUEST.BIDDING;
				// Request fields are joined with a backtick and a space: request id, contract id,
				// price, user id and password.
				string contents = string.Format ("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID (), bidding_contract_idx, set_price, g.gl.UserID, g.gl.Passwd);
				RequestToServer ("port/bid_contract_1.php", contents, true);
			} else {
				ShowMessageBox (MSG_BOX.OK, 124);
			}
		} else if (message_index == 125) {
			long remain_time = DateFunc.getTimeInterval (g.gl.CurrentServerTime, g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time);
			if (remain_time > request_limit_time) {
				request_idx = REQUEST.CANCEL_BIDDING;
				// The cancel request puts the current time in the third field, where the bid
				// request puts the price.
				string contents = string.Format ("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID (), bidding_contract_idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
				RequestToServer ("port/cancel_bid.php", contents, true);
			} else {
				ShowMessageBox (MSG_BOX.OK, 124);
			}
        } else if (message_index == 161) {
            // Credits are checked locally before sending. When there are too few, message 31 is
            // shown, and confirming it opens the purchase window below.
            if (g.gl.User.credit >= g.gl.ResetBidBlockTimeCredit)
            {
                request_idx = REQUEST.RESET_BID_BLOCK_TIME;
                string contents = string.Format("{0}` {1}` {2}` {3}",
                    Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                RequestToServer("company/reset_bid_block_time.php", contents, true);
            }
            else
            {
                ShowMessageBox(MSG_BOX.YESNO, 31);
            }
        }
        else if (message_index == 162)
        {
            if (g.gl.User.credit >= g.gl.SpecialBidCredit)
            {
                request_idx = REQUEST.SPECIAL_BIDDING;
                string contents = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), bidding_contract_idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                RequestToServer("port/bid_contract_special_1.php", contents, true);
            }
            else
            {
                ShowMessageBox(MSG_BOX.YESNO, 31);
            }
        }
        else if (message_index == 31)
        {
            // 크레딧 충전 창 로드
            g.game_mgr.LoadInAppVC();
        }
	}

	/// <summary>
	/// Tags the request in flight so ResponseFromServer can parse the reply correctly.
	/// </summary>
	enum REQUEST
	{
		BIDDING,
		BIDDING_CHANGE,
		CANCEL_BIDDING,
        RESET_BID_BLOCK_TIME,
        SPECIAL_BIDDING
	}

	/// <summary>
	/// Replies are plain tags, or backtick-space lists ending in a tag. Anything unexpected is
	/// passed to ShowNetworkErrorMessage and the window stays open.
	/// </summary>
	protected override void ResponseFromServer (string content)
	{
		if (request_idx == REQUEST.BIDDING) {
			if (content.Equals ("bid_contract_ok")) {
				// The new bid is appended at ContractBidNum. bid_count on the contract is
				// incremented first, so the copied entry carries the updated count.
				int idx = g.gl.ContractBidNum;

				g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_count++;

				g.gl.ContractBid [idx].idx = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx;
				g.gl.ContractBid [idx].port_from = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from;
				g.gl.ContractBid [idx].port_to = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to;
				g.gl.ContractBid [idx].item = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].item;
				g.gl.ContractBid [idx].bid_price = set_price;
				g.gl.ContractBid [idx].period = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].period;
				g.gl.ContractBid [idx].weight_year = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].weight_year;
				g.gl.ContractBid [idx].max_bid_price = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price;
				g.gl.ContractBid [idx].bid_end_time = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time;
				g.gl.ContractBid [idx].bid_end_play_time = g.gl.CurrentTime;
				g.gl.ContractBid [idx].win_company_num = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].win_company_num;
				g.gl.ContractBid [idx].earn_experience = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].earn_experience;
				g.gl.ContractBid [idx].bid_count = g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_count;
				g.gl.ContractBid [idx].win = 0;

				g.gl.ContractBidNum += 1;

				g.bidding_list_vc.UpdateScrollView ();

				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateBiddingAndLongContractNum ();
				}

				OnClose ();

			} else if (content.Equals ("cancelled_bid")) {
				ShowMessageBox (MSG_BOX.OK, 126);
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == REQUEST.BIDDING_CHANGE) {
			if (content.Equals ("change_bid_price_ok")) {
				// Only the local price is updated. The count of bids and contracts does not change
				// when a bid is changed.
				for (int i = 0; i < g.gl.ContractBidNum; i++) {
					if (g.gl.ContractBid [i].idx == g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx) {
						g.gl.ContractBid [i].bid_price = set_price;
						break;
					}
				}

				// The player's own list keeps its own copy of the bid data, so it has to be
				// rebuilt from ContractBid before the scroll view is redrawn.
				if (!g.gl.BiddingListByPort) {
					g.bidding_list_vc.updateUserBiddingContractData ();
				}
				g.bidding_list_vc.UpdateScrollView ();

				OnClose ();
			} else if (content.Equals ("already_finished")) {
				ShowMessageBox (MSG_BOX.OK, 129);

				// The server reports the auction as over. The local entry's end time is moved to
				// DateFunc.getTimeSince(CurrentServerTime, 1), so the lists stop treating it as
				// open.
				long end_time = DateFunc.getTimeSince (g.gl.CurrentServerTime, 1);
				for (int i = 0; i < g.gl.ContractBidNum; i++) {
					if (g.gl.ContractBid [i].idx == g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx) {
						g.gl.ContractBid [i].bid_end_time = end_time;
						break;
					}
				}

				if (!g.gl.BiddingListByPort) {
					g.bidding_list_vc.updateUserBiddingContractData ();
				}
				g.bidding_list_vc.UpdateScrollView ();

				OnClose ();
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == REQUEST.CANCEL_BIDDING) {
			if (content.Equals ("cancel_bid_ok")) {
				for (int i = 0; i < g.gl.ContractBidNum; i++) {
					if (g.gl.ContractBid [i].idx == g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx) {
						// The entry is kept and its price is set to 0. updateView reads that as
						// cancelled and hides the controls.
						g.gl.ContractBid [i].bid_price = 0;
						g.gl.ContractBid [i].bid_count--;
						break;
					}
				}

				if (g.gl.BiddingListByPort) {
					// In the port list the contract's own bid count is decremented as well. The
					// player's list rebuilds its data instead.
					g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_count--;
				} else {
					g.bidding_list_vc.updateUserBiddingContractData ();
				}

				if (g.game_main_vc != null) {
					g.game_main_vc.UpdateBiddingAndLongContractNum ();
				}

				g.bidding_list_vc.UpdateScrollView ();

				OnClose ();
			} else if (content.Equals ("already_finished")) {
				ShowMessageBox (MSG_BOX.OK, 129);

				long end_time = DateFunc.getTimeSince (g.gl.CurrentServerTime, 1);
				for (int i = 0; i < g.gl.ContractBidNum; i++) {
					if (g.gl.ContractBid [i].idx == g.gl.PortLongContract [g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx) {
						g.gl.ContractBid [i].bid_end_time = end_time;
						break;
					}
				}

				if (!g.gl.BiddingListByPort) {
					g.bidding_list_vc.updateUserBiddingContractData ();
				}
				g.bidding_list_vc.UpdateScrollView ();

				OnClose ();
			} else {
				ShowNetworkErrorMessage (content);
			}
		}
        else if(request_idx == REQUEST.RESET_BID_BLOCK_TIME)
        {
            // The reply is split on a backtick and a space. The last token is the status, and
            // tokens 0 and 1 are the new credit and reward credit.
            string[] parsed = Regex.Split(content, "` ");
            if (parsed[parsed.Length - 1].Equals("reset_bid_block_time_ok"))
            {
                g.gl.User.credit = int.Parse(parsed[0]);
                g.gl.User.reward_credit = int.Parse(parsed[1]);
                // Clearing the block time lets the next OnBidding or OnSpecialBidding pass the
                // block check without a new reply.
                g.gl.User.bid_block_time = 0;

                g.money_vc.UpdateValue();

                g.money_vc.UpdateViewAtEveryDay();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }

        // The reply carries the new credit, the final bid price and the reward credit, then the
        // status tag.
        if (request_idx == REQUEST.SPECIAL_BIDDING)
        {
            string[] parsed = Regex.Split(content, "` ");
            if (parsed[parsed.Length - 1].Equals("bid_contract_special_ok"))
            {
                g.gl.User.credit = int.Parse(parsed[0]);
                int final_bid_price = int.Parse(parsed[1]);
                g.gl.User.reward_credit = int.Parse(parsed[2]);

                g.money_vc.UpdateValue();

                int idx = g.gl.ContractBidNum;

                g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_count++;
                // The contract's end time is moved to DateFunc.getTimeSince(CurrentServerTime, 30)
                // before the copy below, so the player's new bid entry gets the same end time.
                g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time = DateFunc.getTimeSince(g.gl.CurrentServerTime, 30);

                g.gl.ContractBid[idx].idx = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].idx;
                g.gl.ContractBid[idx].port_from = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_from;
                g.gl.ContractBid[idx].port_to = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].port_to;
                g.gl.ContractBid[idx].item = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].item;
                // The price the server settled on is stored, not set_price.
                g.gl.ContractBid[idx].bid_price = final_bid_price;
                g.gl.ContractBid[idx].period = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].period;
                g.gl.ContractBid[idx].weight_year = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].weight_year;
                g.gl.ContractBid[idx].max_bid_price = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].max_bid_price;
                g.gl.ContractBid[idx].bid_end_time = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_end_time;
                g.gl.ContractBid[idx].bid_end_play_time = g.gl.CurrentTime;
                g.gl.ContractBid[idx].win_company_num = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].win_company_num;
                g.gl.ContractBid[idx].earn_experience = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].earn_experience;
                g.gl.ContractBid[idx].bid_count = g.gl.PortLongContract[g.gl.SelectedLongContractShipType, g.gl.SelectedBiddingIdx].bid_count;
                g.gl.ContractBid[idx].win = 0;

                g.gl.ContractBidNum += 1;

                g.bidding_list_vc.UpdateScrollView();

                if (g.game_main_vc != null)
                {
                    g.game_main_vc.UpdateBiddingAndLongContractNum();
                }

                OnClose();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
	}

	/// <summary>
	/// Clears the global reference before destroying the object, so other code checking
	/// g.bidding_detail_vc sees null afterwards.
	/// </summary>
	public void OnClose ()
	{
		g.bidding_detail_vc = null;
		Destroy (this.gameObject);
	}

	public void OnHelp ()
	{
		// Selects help page 4 before the help window is loaded.
		g.gl.HelpIdx = 4;
		g.game_mgr.LoadHelpVC ();
	}
}
