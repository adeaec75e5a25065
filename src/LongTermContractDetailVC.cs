/*
 * Shows one long-term shipping contract from g.gl.UserLongContract and lets the player cancel it,
 * extend its term, pass it to an alliance or toggle its hold. Load chooses the contract index,
 * then updateView fills every label, slider and button from that record. It also collects the
 * player's regular-operation ships whose route contains the contract's leg, and the scroll view is
 * built from that list in ship idx order. Each action goes through a confirmation box.
 * CloseMessage_Ok sends a "` "-separated request through RequestToServer, and ResponseFromServer
 * applies the reply to the local contract, credit and alarm data, then refreshes or closes the
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class LongTermContractDetailVC : NetworkObject {
    public Text textTitle;
    public Image imageFromPort;
    public Text textFromPort;
    public Image imageToPort;
    public Text textToPort;
    public Text textDistance;
    public Image imageItem;
    public Text textItem;
    public Button buttonContractCancel;
    public Text textButtonContractCancel;
    public Button buttonContractTimeAdd;
    public Text textButtonContractTimeAdd;
    public Button buttonContractPass;
    public Text textButtonContractPass;
    public Toggle toggleContractPause;
    public Text textToggleContractPause;
    public Text textContractWeightText;
    public Text textContractFareText;
    public Text textContractPeriodText;
    public Text textExperienceText;
    public Text textContractWeight;
    public Text textContractShipmentInfo;
    public Text textContractFare;
    public Text textContractPeriod;
    public Text textExperience;
    public Slider sliderTime;
    public Image imageSliderTime;
    public Slider sliderShipmentWeight;
    public Image imageSliderShipmentWeight;
    public Slider sliderWeight;
    public Image imageSliderWeight;
    public Text textProcessTime;
    public Text textCompleteWeight;
    public Text textCurrentShipping;
    public Text textRemainWeight;    
    
    public Text textNoneShip;
    public ScrollViewController scrollView;

    /// <summary>
    /// Position of the shown contract in g.gl.UserLongContract, set by initData. Every handler
    /// reads the record through it, so it must stay valid until the view closes.
    /// </summary>
    private int array_idx;
    [HideInInspector]
    public int[] shipListByRoute = new int[100];
    private int ship_num;
    /// <summary>
    /// Speed per ship type, read with the type derived from the contract item. Only indices 1 to 4
    /// are filled, by initData.
    /// </summary>
    private float[] speed_by_ship_type = new float[5];

    /// <summary>
    /// Number of days used two ways: the time-add button is enabled only when more than this many
    /// days have passed, and a successful extension moves the contract's reference date this many
    /// days later.
    /// </summary>
    private const int contractChangeTime = 15;

    /// <summary>
    /// The order matters: initData sets array_idx and the speeds, updateView then fills ship_num
    /// and shipListByRoute, and only after that can the scroll view be built from them.
    /// </summary>
    public void Load() {
        gameObject.SetActive (true);

		initData ();
        updateView();

		// GetOrder ranks the collected ships by idx, so it must run after updateView.
		scrollView.Init (this, 14, ship_num, GetOrder ());
    }

	/// <summary>
	/// Registers this instance in g.long_term_contract_detail_vc and picks the contract. A
	/// non-negative g.gl.LongTermContractIdxByAlarm takes priority over the list's selection;
	/// OnClose resets it to -1.
	/// </summary>
	public void initData() {
		speed_by_ship_type [1] = 21f;
		speed_by_ship_type [2] = 13f;
		speed_by_ship_type [3] = 19f;
		speed_by_ship_type [4] = 22f;

		g.long_term_contract_detail_vc = this;

		if (g.gl.LongTermContractIdxByAlarm == -1) {
            array_idx = g.long_term_contract_list_vc.selectedContractIdx;
		} else {
			array_idx = g.gl.LongTermContractIdxByAlarm;
		}
	}

    /// <summary>
    /// Rebuilds the whole view from the contract record. It is called again after an extension, a
    /// hold change or a cancelled pass, so every control it touches must be set on every path
    /// rather than left from the previous call.
    /// </summary>
    public void updateView() {
        textTitle.text = g.sub_lang.getString ("long_term_contract_detail");
        imageFromPort.sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.UserLongContract [array_idx].port_from].country_idx);
        textFromPort.text = g.gl.PortInfo[g.gl.UserLongContract [array_idx].port_from].name;
        imageToPort.sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.UserLongContract [array_idx].port_to].country_idx);
        textToPort.text = g.gl.PortInfo[g.gl.UserLongContract [array_idx].port_to].name;

		imageItem.sprite = g.gl.ContractItem[g.gl.UserLongContract[array_idx].item];
		textItem.text = g.sub_lang.getString (string.Format ("item_{0}", g.gl.UserLongContract [array_idx].item));

		// Derives the required ship type from the item number: item / 30, plus one from item 70
		// up. Example: item 45 gives 1, item 65 gives 2, item 75 gives 2 + 1 = 3, item 95 gives 3
		// + 1 = 4.
		int ship_tyoe = g.gl.UserLongContract [array_idx].item / 30;
		if (g.gl.UserLongContract [array_idx].item >= 70) {
			ship_tyoe += 1;
		}

		ship_num = 0;
		// A ship is listed only if it is in regular operation, has the derived type, carries any
		// upgrade the item needs, and its route contains the contract's from→to leg.
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			if (g.gl.UserShip [i].regular_operation == 1 && g.gl.ShipInfo [g.gl.UserShip [i].model].type == ship_tyoe) {

				bool is_upgrade = false;
				// Radiation-blocking items need the radiation upgrade and refrigeration items need
				// the refrigeration upgrade; any other item is accepted by every ship of the right
				// type.
				if (Function.IsBlockingRadiationItem (g.gl.UserLongContract [array_idx].item)) {
					if (g.gl.UserShip [i].IsBlockingRadiationUpgraded ()) {
						is_upgrade = true;
					}
				} else if (Function.IsRefrigerationItem (g.gl.UserLongContract [array_idx].item)) {
					if (g.gl.UserShip [i].IsRefrigerationUpgraded ()) {
						is_upgrade = true;
					}
				} else {
					is_upgrade = true;
				}

				if (is_upgrade) {					
					// port[2] to port[5] hold a ship's stops, and a negative value marks an unused
					// stop. With two stops, either direction matches. With three or four stops,
					// the route is treated as a loop, so only the forward legs match, including
					// the leg from the last stop back to port[2]. Example: stops A, B, C match
					// A→B, B→C and C→A but not B→A.
					if ((g.gl.UserShip [i].port [4] < 0 
						 && ((g.gl.UserShip [i].port [2] == g.gl.UserLongContract[array_idx].port_from
							  && g.gl.UserShip [i].port [3] == g.gl.UserLongContract[array_idx].port_to)
							 || (g.gl.UserShip [i].port [3] == g.gl.UserLongContract[array_idx].port_from
								 && g.gl.UserShip [i].port [2] == g.gl.UserLongContract[array_idx].port_to))))
					{
						shipListByRoute [ship_num] = i;
						ship_num += 1;
					} else if ((g.gl.UserShip [i].port [4] >= 0)
							&& (g.gl.UserShip [i].port [5] < 0) 
							&& ((g.gl.UserShip [i].port [2] == g.gl.UserLongContract[array_idx].port_from
								 && g.gl.UserShip [i].port [3] == g.gl.UserLongContract[array_idx].port_to)
								|| (g.gl.UserShip [i].port [3] == g.gl.UserLongContract[array_idx].port_from
									&& g.gl.UserShip [i].port [4] == g.gl.UserLongContract[array_idx].port_to)
								|| (g.gl.UserShip [i].port [4] == g.gl.UserLongContract[array_idx].port_from
									&& g.gl.UserShip [i].port [2] == g.gl.UserLongContract[array_idx].port_to)))
					{
						shipListByRoute [ship_num] = i;
						ship_num += 1;
					} else if ((g.gl.UserShip [i].port [5] >= 0)
							&& ((g.gl.UserShip [i].port [2] == g.gl.UserLongContract[array_idx].port_from
								 && g.gl.UserShip [i].port [3] == g.gl.UserLongContract[array_idx].port_to)
								|| (g.gl.UserShip [i].port [3] == g.gl.UserLongContract[array_idx].port_from
									&& g.gl.UserShip [i].port [4] == g.gl.UserLongContract[array_idx].port_to)
								|| (g.gl.UserShip [i].port [4] == g.gl.UserLongContract[array_idx].port_from
									&& g.gl.UserShip [i].port [5] == g.gl.UserLongContract[array_idx].port_to)
								|| (g.gl.UserShip [i].port [5] == g.gl.UserLongContract[array_idx].port_from
									&& g.gl.UserShip [i].port [2] == g.gl.UserLongContract[array_idx].port_to)))
					{
						shipListByRoute [ship_num] = i;
						ship_num += 1;
					}
				}
			}
		}

		// Shows the "none_ship" notice only when no ship matched.
		if (ship_num > 0) {
			textNoneShip.text = string.Empty;
			textNoneShip.gameObject.SetActive (false);
		} else {
			textNoneShip.text = g.sub_lang.getString ("none_ship");   
			textNoneShip.gameObject.SetActive (true);
		}

        textContractWeightText.text = g.sub_lang.getString ("contract_weight_year");
		textContractFareText.text = g.sub_lang.getString("contract_fare_year");
		textContractPeriodText.text = g.sub_lang.getString("contract_period_year");
		textExperienceText.text = g.sub_lang.getString("exp");		

		textExperience.text = string.Format("{0}", Currency.currency(g.gl.UserLongContract[array_idx].earn_experience));

		textContractWeight.text = string.Format("{0} ton / {1}"
												, Currency.currency(g.gl.UserLongContract[array_idx].weight_year)
												, g.sub_lang.getString("year"));

		// Same item-to-type rule as above; it picks the speed used for the voyage estimate.
		int so_type = g.gl.UserLongContract [array_idx].item / 30;
		if (g.gl.UserLongContract [array_idx].item >= 70) {
			so_type += 1;
		}
			
		float distance;
		// RouteDistance is read with the smaller port number first, so a contract from 7 to 3
		// reads [3, 7].
		if (g.gl.UserLongContract [array_idx].port_to > g.gl.UserLongContract [array_idx].port_from) {
			distance = g.gl.RouteDistance [g.gl.UserLongContract [array_idx].port_from, g.gl.UserLongContract [array_idx].port_to];
		} else {
			distance = g.gl.RouteDistance [g.gl.UserLongContract [array_idx].port_to, g.gl.UserLongContract [array_idx].port_from];
		}
		textDistance.text = string.Format("{0} nm", Currency.currency((int)distance));

		// Estimated round trip: twice the distance over the type's speed, divided by 24, plus 10%.
		// The number of voyages in 365 is that figure floored. Example: 2000 nm at speed 13 gives
		// 4000 / 13 / 24 × 1.1 ≈ 14.10, and 365 / 14.10 ≈ 25.9, so 25 voyages.
		float round_time = (distance * 2) / speed_by_ship_type[so_type] / 24f * 1.1f;
		int possible_cnt = (int) Mathf.Floor (365 / round_time);
		// Yearly weight split over the voyages. The next line then adds 100 and truncates to
		// hundreds. Example: 100000 / 25 = 4000, shown as 4100; 4050 also becomes 4100.
		int shipment_weight = (int)((float)g.gl.UserLongContract [array_idx].weight_year / (float)possible_cnt);
		shipment_weight = (shipment_weight + 100) / 100 * 100;

		textContractShipmentInfo.text = string.Format("{0} ton x {1} {2}"
													, Currency.currency(shipment_weight)
													, possible_cnt
													, g.sub_lang.getString("sail_count"));


		textContractFare.text = string.Format("{0} / {1}"
												, Currency.currencyS(g.gl.UserLongContract[array_idx].fare_year)
                                                , g.sub_lang.getString("year"));

		textContractPeriod.text = string.Format("{0} / {1} {2}"
                                                , g.gl.UserLongContract[array_idx].current_period
                                                , g.gl.UserLongContract[array_idx].period
                                                , g.sub_lang.getString("year"));


		textButtonContractCancel.text = g.sub_lang.getString("contract_cancel");
		textButtonContractTimeAdd.text = g.sub_lang.getString("contract_time_add");
		textToggleContractPause.text = g.sub_lang.getString ("contract_pause");

		long time;
		float day, year;

		// Status 0 measures time from contract_time and shows empty progress. The other statuses
		// measure from start_time, moved forward 365 days for each completed period, so `year` is
		// the elapsed share of the current contract year.
		if (g.gl.UserLongContract[array_idx].status == 0) {
			time = g.gl.UserLongContract[array_idx].contract_time;
			day = DateFunc.getDayInterval (time, g.gl.CurrentTime);
			year = day / 365;

			imageSliderTime.color = new Color (255f / 255f, 49f / 255f, 49f / 255f, 0.6f);

			// Both weight sliders are zeroed here, so a status-0 contract always takes the
			// not-completed branch below.
			sliderShipmentWeight.value = 0;
			sliderWeight.value = 0;

			textCompleteWeight.text = " - ";            
			textCurrentShipping.text = string.Empty;
			textRemainWeight.text = string.Empty;

            buttonContractCancel.gameObject.SetActive(true);
            SetGui.SetButtonEnable(buttonContractCancel);

            // The pass button appears only in multiplayer for a player with an alliance. Its label
            // changes to the cancel-pass text when the contract already has an alliance_id.
            if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
                if (g.gl.User.alliance_id > 0) {
                    buttonContractPass.gameObject.SetActive(true);
                    if (g.gl.UserLongContract[array_idx].alliance_id > 0) {
                        textButtonContractPass.text = g.sub_lang.getString("cancel_contract_pass");
                    } else {
                        textButtonContractPass.text = g.sub_lang.getString("contract_pass");
                    }
                } else {                    
                    buttonContractPass.gameObject.SetActive(false);
                    // With the pass button hidden, the cancel button moves to x 0 of its anchor
                    // and keeps its height.
                    buttonContractCancel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonContractCancel.GetComponent<RectTransform>().anchoredPosition.y);
                }
            } else {
                buttonContractPass.gameObject.SetActive(false);
                buttonContractCancel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonContractCancel.GetComponent<RectTransform>().anchoredPosition.y);
            }

			buttonContractTimeAdd.gameObject.SetActive(false);
			toggleContractPause.gameObject.SetActive(true);

		} else {
			// Example: current_period 3 measures from start_time plus 730 days; period 1 measures
			// from start_time itself.
			if (g.gl.UserLongContract[array_idx].current_period > 1) {
				time = DateFunc.getDateSince (g.gl.UserLongContract[array_idx].start_time, 
		                                      365 * (g.gl.UserLongContract[array_idx].current_period - 1));
			} else {
				time = g.gl.UserLongContract[array_idx].start_time;
			}
			day = DateFunc.getDayInterval (time, g.gl.CurrentTime);
			year = day / 365;

			imageSliderTime.color = new Color (84f / 255f, 174f / 255f, 1f, 0.6f);

			// Shares of the yearly weight already shipped and already completed, used both as
			// slider values and, below, to choose colours and buttons.
			sliderShipmentWeight.value = (float) g.gl.UserLongContract[array_idx].shipment_weight / (float)g.gl.UserLongContract[array_idx].weight_year;
			sliderWeight.value = (float) g.gl.UserLongContract[array_idx].complete_weight / (float) g.gl.UserLongContract[array_idx].weight_year;
			// Between 99.9% and 100% two decimals are shown, so a value such as 0.9996 reads
			// 99.96% instead of being rounded up to 100.0%.
			if (sliderWeight.value > 0.999f && sliderWeight.value < 1f) {
				textCompleteWeight.text = 
					string.Format ("{0} ton ({1:f2}%)"
					               , Currency.currency (g.gl.UserLongContract [array_idx].complete_weight)
					               , sliderWeight.value * 100f);
			} else {
				textCompleteWeight.text = 
					string.Format ("{0} ton ({1:f1}%)"
					               , Currency.currency (g.gl.UserLongContract [array_idx].complete_weight)
					               , sliderWeight.value * 100f);
			}

			buttonContractCancel.gameObject.SetActive (false);
			buttonContractPass.gameObject.SetActive (false);
			buttonContractTimeAdd.gameObject.SetActive (true);
			// The extension shifts the reference date by contractChangeTime days. Requiring more
			// than that many elapsed days means the shift cannot move the date past the current
			// time.
			if (day > contractChangeTime) {
				SetGui.SetButtonEnable (buttonContractTimeAdd);
			} else {
				SetGui.SetButtonDisable (buttonContractTimeAdd);
			}
			toggleContractPause.gameObject.SetActive (true);
			toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
		}
			
		// Elapsed share of the current contract year, compared below with the completed share.
		sliderTime.value = year;

		// When the year's weight is fully completed, every action button is hidden and only the
		// hold toggle stays visible.
		if (sliderWeight.value >= 1f) {
			textCurrentShipping.text = string.Empty;
			textRemainWeight.text = string.Empty;
			imageSliderShipmentWeight.color = new Color (50f / 255f, 1, 0, 0.3f);
			imageSliderWeight.color = new Color (170f / 255f, 1, 170f / 255f);
			buttonContractCancel.gameObject.SetActive (false);
			buttonContractPass.gameObject.SetActive (false);
			buttonContractTimeAdd.gameObject.SetActive (false);
			toggleContractPause.gameObject.SetActive (true);
			toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
		} else {
			// In transit is shipped minus completed; remaining is the yearly weight minus shipped.
			textCurrentShipping.text = string.Format ("{0} ton", Currency.currency (g.gl.UserLongContract [array_idx].shipment_weight - g.gl.UserLongContract [array_idx].complete_weight));
			textRemainWeight.text = string.Format("{0} ton", Currency.currency(g.gl.UserLongContract[array_idx].weight_year - g.gl.UserLongContract[array_idx].shipment_weight));
            buttonContractTimeAdd.gameObject.SetActive(true);
            if (day > contractChangeTime) {
                SetGui.SetButtonEnable(buttonContractTimeAdd);
            } else {
                SetGui.SetButtonDisable(buttonContractTimeAdd);
            }

            // When more of the year has passed than of the weight has been completed, the
            // completed bar turns orange-red; otherwise it is green.
            if (sliderTime.value > sliderWeight.value) {
				imageSliderWeight.color = new Color (1, 50f / 255f, 0);
				// Once the whole yearly weight has been shipped, cancel and pass are hidden in
				// either timing case.
				if (sliderShipmentWeight.value >= 1f) {
					imageSliderShipmentWeight.color = new Color (0, 1, 1, 0.3f);
					textCurrentShipping.color = new Color (0, 1, 1, 1f);
					buttonContractCancel.gameObject.SetActive (false);
					buttonContractPass.gameObject.SetActive (false);
					toggleContractPause.gameObject.SetActive (true);
					toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
				} else {
					imageSliderShipmentWeight.color = new Color (1, 50f / 255f, 0, 0.3f);
					textCurrentShipping.color = new Color (50f / 255f, 210f / 255f, 0, 1f);
					// For a running contract (status not 0), cancel and pass are hidden. A
					// status-0 contract shows cancel, and pass if the alliance rules allow it, and
					// hides time-add, which undoes the earlier activation of time-add.
					if (g.gl.UserLongContract [array_idx].status != 0) {
						buttonContractCancel.gameObject.SetActive (false);
						buttonContractPass.gameObject.SetActive (false);
						toggleContractPause.gameObject.SetActive (true);
						toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
					} else {
						buttonContractCancel.gameObject.SetActive (true);
						SetGui.SetButtonEnable (buttonContractCancel);
                        if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
                            if (g.gl.User.alliance_id > 0) {
                                buttonContractPass.gameObject.SetActive(true);
                                if (g.gl.UserLongContract[array_idx].alliance_id > 0) {
                                    textButtonContractPass.text = g.sub_lang.getString("cancel_contract_pass");
                                } else {
                                    textButtonContractPass.text = g.sub_lang.getString("contract_pass");
                                }
                            } else {
                                buttonContractPass.gameObject.SetActive(false);
                                buttonContractCancel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonContractCancel.GetComponent<RectTransform>().anchoredPosition.y);
                            }
                        } else {
                            buttonContractPass.gameObject.SetActive(false);
                            buttonContractCancel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonContractCancel.GetComponent<RectTransform>().anchoredPosition.y);
                        }
						buttonContractTimeAdd.gameObject.SetActive (false);
						toggleContractPause.gameObject.SetActive (true);
						toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
					}
				}
			} else {
				imageSliderWeight.color = new Color (50f / 255f, 210f / 255f, 0);
				// Same choices as the branch above, using green colours for the case where
				// completion keeps pace with time.
				if (sliderShipmentWeight.value >= 1f) {
					imageSliderShipmentWeight.color = new Color (0, 1, 1, 0.3f);
					textCurrentShipping.color = new Color (0, 1, 1, 1f);
					buttonContractCancel.gameObject.SetActive (false);
					buttonContractPass.gameObject.SetActive (false);
					toggleContractPause.gameObject.SetActive (true);
					toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
				} else {
					imageSliderShipmentWeight.color = new Color (50f / 255f, 210f / 255f, 0, 0.3f);
					textCurrentShipping.color = new Color (50f / 255f, 210f / 255f, 0, 1f);
					if (g.gl.UserLongContract [array_idx].status != 0) {
						buttonContractCancel.gameObject.SetActive (false);
						buttonContractPass.gameObject.SetActive (false);
						toggleContractPause.gameObject.SetActive (true);
						toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
					} else {
						buttonContractCancel.gameObject.SetActive (true);
						SetGui.SetButtonEnable (buttonContractCancel);
                        if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY) {
                            if (g.gl.User.alliance_id > 0) {
                                buttonContractPass.gameObject.SetActive(true);
                                if (g.gl.UserLongContract[array_idx].alliance_id > 0) {
                                    textButtonContractPass.text = g.sub_lang.getString("cancel_contract_pass");
                                } else {
                                    textButtonContractPass.text = g.sub_lang.getString("contract_pass");
                                }
                            } else {
                                buttonContractPass.gameObject.SetActive(false);
                                buttonContractCancel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonContractCancel.GetComponent<RectTransform>().anchoredPosition.y);
                            }
                        } else {
                            buttonContractPass.gameObject.SetActive(false);
                            buttonContractCancel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, buttonContractCancel.GetComponent<RectTransform>().anchoredPosition.y);
                        }
						buttonContractTimeAdd.gameObject.SetActive (false);
						toggleContractPause.gameObject.SetActive (true);
						toggleContractPause.isOn = g.gl.UserLongContract [array_idx].hold == 1 ? true : false;
					}
				}			
			}
		}			
		// This last step runs after all the visibility choices above and overrides them. Status 2
		// and any status other than 0, 1 and 2 hide every action control. The label shows waiting
		// or passed for status 0, days and percent for status 1, completed or passed for status 2,
		// and otherwise one of two failure texts depending on whether any period was reached.
		if (g.gl.UserLongContract[array_idx].status == 0) {
            if (g.gl.UserLongContract[array_idx].alliance_id > 0) {
                textProcessTime.text = g.sub_lang.getString("long_term_contract_pass");
            } else {
                textProcessTime.text = g.sub_lang.getString("long_term_contract_wait");
            }
		} else if (g.gl.UserLongContract[array_idx].status == 1) {
			// Example: 73 days into the year gives "73 day (20.0%)", because year is 73 / 365 =
			// 0.2.
			textProcessTime.text = string.Format ("{0} {1} ({2:f1}%)", (int)day, g.sub_lang.getString("day"), year*100f);
		} else if (g.gl.UserLongContract[array_idx].status == 2) {
			buttonContractCancel.gameObject.SetActive (false);
			buttonContractPass.gameObject.SetActive (false);
			buttonContractTimeAdd.gameObject.SetActive (false);
			toggleContractPause.gameObject.SetActive (false);
            if (g.gl.UserLongContract[array_idx].alliance_id > 0) {
                textProcessTime.text = g.sub_lang.getString("long_term_contract_pass");
            } else {
                textProcessTime.text = g.sub_lang.getString("long_term_contract_complete");
            }
		} else {
			buttonContractCancel.gameObject.SetActive (false);
			buttonContractPass.gameObject.SetActive (false);
			buttonContractTimeAdd.gameObject.SetActive (false);
			toggleContractPause.gameObject.SetActive (false);
			if (g.gl.UserLongContract [array_idx].current_period == 0) {
				textProcessTime.text = g.sub_lang.getString ("long_term_contract_fail_non_start");
			} else {
				textProcessTime.text = g.sub_lang.getString ("long_term_contract_fail_non_complete");
			}
		}
	}

    /// <summary>
    /// Only asks for confirmation, with the credit cost as the message argument; the request is
    /// sent from CloseMessage_Ok with index 115.
    /// </summary>
    public void OnContractCancel() {
        ShowMessageBox(3, 115, g.gl.LongContractCancelCredit.ToString(), false);
    }

    public void OnContractTimeAdd() {
        ShowMessageBox(3, 116, g.gl.LongContractTimeAddCredit.ToString(), false);
    }

    /// <summary>
    /// A contract with transfer_cnt above 0 only gets message 240. A contract that has already been
    /// passed asks to withdraw the pass (241). Otherwise passing is allowed while fewer than two
    /// contracts carry an alliance_id; at two, message 242 reports the limit "2".
    /// </summary>
    public void OnContractPass() {
        if (g.gl.UserLongContract[array_idx].transfer_cnt > 0) {
            ShowMessageBox(2, 240, null, false);
        } else if (g.gl.UserLongContract[array_idx].alliance_id > 0) {
            ShowMessageBox(3, 241, null, false);
        } else {
            int cnt = 0;
			int i;
			for (i = 0; i < g.gl.UserLongContract.Length-1; i++) {
				if(g.gl.UserLongContract[i].alliance_id > 0) {
					cnt++;
					if(cnt >= 2)
						break;
				}
			}
				
			if(cnt >= 2) {            				
				ShowMessageBox(2, 242, 2.ToString(), false);
			} else {
				ShowMessageBox(3, 233, null, false);
			}            
        }
    }

    /// <summary>
    /// Asks the server for the opposite of the current hold value. The local hold value changes
    /// only when the success reply arrives in ResponseFromServer.
    /// </summary>
    public void OnContractPause() {        
        g.game_timer.StopTimer(0);
        int hold = g.gl.UserLongContract[array_idx].hold > 0 ? 0 : 1;        
        // Fields are joined with "` ", the same separator ResponseFromServer splits replies on.
        string postString = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}", 
									Global.GetRequestID ()
		                            , 0
		                            , g.gl.UserLongContract [array_idx].idx
		                            , hold
		                            , g.gl.CurrentTime
                                    , g.gl.UserID
                                    , g.gl.Passwd);
		RequestToServer ("port/hold_long_term_contract.php", postString, true, (int)REQUEST.PAUSE_LONG_TERM_CONTRACT);
    }

    /// <summary>
    /// Runs when a confirmation box is accepted and dispatches on its message index. For cancel
    /// (115) and extend (116), the local credit is checked against the cost first; if it is too
    /// low, message 31 is shown, and accepting message 31 opens the in-app screen.
    /// </summary>
    protected override void CloseMessage_Ok(int message_index) {        
        base.CloseMessage_Ok(message_index);
        if (message_index == 115) {
            if (g.gl.User.credit < g.gl.LongContractCancelCredit) {
                ShowMessageBox(3, 31, null, false);
            } else {
                // The game timer is stopped before the request; the success handlers in
                // ResponseFromServer resume it.
                g.game_timer.StopTimer(0);
                string postString = string.Format("{0}` {1}` {2}` {3}` {4}", 
										Global.GetRequestID (),
                                        g.gl.UserLongContract[array_idx].idx,
                                        g.gl.CurrentTime,
                                        g.gl.UserID,
                                        g.gl.Passwd);
				RequestToServer("port/cancel_long_term_contract.php", postString, true, (int)REQUEST.CANCEL_LONG_TERM_CONTRACT);
            }
        } else if (message_index == 116) {
            if (g.gl.User.credit < g.gl.LongContractTimeAddCredit) {
                ShowMessageBox(3, 31, null, false);
            } else {
                g.game_timer.StopTimer(0);
                string postString = string.Format("{0}` {1}` {2}` {3}` {4}", 
										Global.GetRequestID (),
                                        g.gl.UserLongContract[array_idx].idx,
                                        g.gl.CurrentTime,
                                        g.gl.UserID,
                                        g.gl.Passwd);
				RequestToServer("port/extend_long_term_contract_term.php", postString, true, (int)REQUEST.EXTEND_LONG_TERM_CONTRACT_TERM);
            }
        } else if (message_index == 233) {
            g.game_timer.StopTimer(0);
            string postString = string.Format("{0}` {1}` {2}` {3}` {4}", 
										Global.GetRequestID (),
                                        g.gl.UserLongContract[array_idx].idx,
                                        g.gl.CurrentTime,
                                        g.gl.UserID,
                                        g.gl.Passwd);
			RequestToServer("alliance/register_transfer_contract.php", postString, true, (int)REQUEST.PASS_LONG_TERM_CONTRACT);
        } else if (message_index == 241) {
            string postString = string.Format("{0}` {1}` {2}` {3}` {4}", 
										Global.GetRequestID (),
                                        g.gl.UserLongContract[array_idx].idx,
                                        g.gl.CurrentTime,
                                        g.gl.UserID,
                                        g.gl.Passwd);
			RequestToServer("alliance/cancel_transfer_contract.php", postString, true, (int)REQUEST.CANCEL_PASS_CONTRACT);
        } else if (message_index == 31) {
			g.game_mgr.LoadInAppVC(-1);
		}
    }

	/// <summary>
	/// Returns for each collected ship its rank by UserShip idx, 0 for the smallest, by counting in
	/// each pair which ship has the larger idx. Example: idx values 7, 3, 5 give ranks 2, 0, 1.
	/// With equal idx, the later ship gets the higher rank.
	/// </summary>
	private int[] GetOrder() {
		int[] order = new int[ship_num];

		int total = ship_num;
		for (int i = 0; i < order.Length; i++) {
			order [i] = 0;
		}

		for (int i = 0; i < total - 1; i++) {
			for (int j = i + 1; j < total; j++) {
				if (g.gl.UserShip [shipListByRoute [i]].idx > g.gl.UserShip [shipListByRoute [j]].idx) {
					order [i] += 1;
				} else {
					order [j] += 1;
				}
			}
		}

		return order;
	}

	/// <summary>
	/// Stores the chosen ship index in g.gl and opens the ship detail view. g.gm_mgr is told to
	/// select the ship only when g.port_vc is null.
	/// </summary>
	public void SelectShipUnit(int ship_array_idx) {
		g.gl.SelectedShipIdxInLongTermContractDetail = ship_array_idx;

		if (g.port_vc == null && g.gm_mgr != null) {
			g.gm_mgr.ForceToSelectShip (g.gl.SelectedShipIdxInLongTermContractDetail);
		}

		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		GameObject cv = Instantiate (Resources.Load ("Subview/GameMain/ShipDetail1VC")) as GameObject;
		// The new canvas is sorted one above this one so it draws over the contract detail.
		cv.GetComponent<Canvas> ().sortingOrder = GetComponent<Canvas> ().sortingOrder+1;
        ShipDetail1VC registVC = cv.GetComponent<ShipDetail1VC>();
		registVC.Load();
	}

    /// <summary>
    /// Clears the alarm-selected index so the next opening uses the list's selection, and
    /// unregisters this view before destroying it.
    /// </summary>
    public void OnClose() {
        g.gl.LongTermContractIdxByAlarm = -1;
        g.long_term_contract_detail_vc = null;

        Destroy(gameObject);
    }

    public void OnHelp() {
        g.gl.HelpIdx = 3;
        g.game_mgr.LoadHelpVC(-1);
    }

    /// <summary>
    /// Request ids passed to RequestToServer and matched again in ResponseFromServer.
    /// </summary>
    private enum REQUEST {
        CANCEL_LONG_TERM_CONTRACT = 0,
        EXTEND_LONG_TERM_CONTRACT_TERM = 1,
        PASS_LONG_TERM_CONTRACT = 2,
        PAUSE_LONG_TERM_CONTRACT = 3,
        CANCEL_PASS_CONTRACT = 4
    }

	/// <summary>
	/// Handles each reply by request id. Success is recognised by the last "` "-separated token,
	/// and for charged actions the first token is the credit spent.
	/// </summary>
	protected override void ResponseFromServer(string content, int request_idx) {
		if (request_idx == (int)REQUEST.CANCEL_LONG_TERM_CONTRACT) {
			string[] tmp = Regex.Split(content, "` ");
			if(tmp[tmp.Length - 1].Equals("cancel_long_term_contract_ok")) {
				int credit = Int32.Parse(tmp[0]);
				// The spent credit is taken from both credit and reward_credit, and reward_credit
				// is not allowed below 0. Example: spending 50 with reward_credit 30 leaves
				// reward_credit at 0.
				g.gl.User.credit -= credit;
                g.gl.User.reward_credit -= credit;
                if (g.gl.User.reward_credit < 0) {
                    g.gl.User.reward_credit = 0;
                }
				g.money_vc.UpdateValue();

				// Alarms with msg_index up to 6 whose first argument is this contract's idx are
				// removed. The loop walks backward so RemoveAt does not skip the entry after a
				// removed one.
				for(int i = g.gl.Alarm.Count - 1; i >= 0; i--) {
					if(g.gl.Alarm[i].msg_index <= 6) {
						if(g.gl.Alarm[i].arg[0] == g.gl.UserLongContract[array_idx].idx) {
							g.gl.Alarm.RemoveAt(i);
						}
					}
				}

				// The contract array is shifted left over array_idx and the count reduced. This
				// must come after the alarm loop, which still reads the contract at array_idx.
				for(int i = array_idx; i < g.gl.UserLongContractNum-1; i++) {
					g.gl.UserLongContract[i] = g.gl.UserLongContract[i+1];
				}
				g.gl.UserLongContractNum--;

                g.game_timer.ResumeTimer(false);
                if (g.game_main_vc != null) {
                    g.game_main_vc.UpdateBiddingAndLongContractNum();
                }
				if (g.long_term_contract_list_vc != null) {
                    g.long_term_contract_list_vc.checkContract();
					g.long_term_contract_list_vc.updateContractList (g.long_term_contract_list_vc.defaultSelectedShipType);
				}
				OnClose();
			} else if (content.Equals("not_exist_contract")) {
				if (g.gl.UserLongContract [array_idx].alliance_id > 0) {
					ShowMessageBox (1, 238, null, false);
					for (int i = g.gl.Alarm.Count - 1; i >= 0; i--) {
						if (g.gl.Alarm [i].msg_index <= 6) {
							if (g.gl.Alarm [i].arg [0] == g.gl.UserLongContract [array_idx].idx) {
								g.gl.Alarm.RemoveAt (i);
							}
						}
					}

					for (int i = array_idx; i < g.gl.UserLongContractNum - 1; i++) {
						g.gl.UserLongContract [i] = g.gl.UserLongContract [i + 1];
					}
					g.gl.UserLongContractNum -= 1;

					g.game_timer.ResumeTimer (false);
					if (g.game_main_vc != null) {
						g.game_main_vc.UpdateBiddingAndLongContractNum ();
					}
					if (g.long_term_contract_list_vc != null) {
						g.long_term_contract_list_vc.updateAllView ();
					}
					OnClose ();
				} else {
					ShowNetworkErrorMessage (content);
				}
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == (int)REQUEST.EXTEND_LONG_TERM_CONTRACT_TERM) {
			string[] tmp = Regex.Split(content, "` ");
			if(tmp[tmp.Length - 1].Equals("extend_long_term_contract_term_ok")) {
				int credit = Int32.Parse(tmp[0]);
				g.gl.User.credit -= credit;
                g.gl.User.reward_credit -= credit;
                if (g.gl.User.reward_credit < 0) {
                    g.gl.User.reward_credit = 0;
                }
                g.money_vc.UpdateValue();

				// A waiting contract (status 0) has its contract_time moved, and a running one
				// (status 1) its start_time, both by contractChangeTime days. This lowers the
				// elapsed days in the next updateView.
				if(g.gl.UserLongContract[array_idx].status == 0) {
					g.gl.UserLongContract[array_idx].contract_time = 
						DateFunc.getDateSince(g.gl.UserLongContract[array_idx].contract_time, contractChangeTime);
				} else if(g.gl.UserLongContract[array_idx].status == 1) {
					g.gl.UserLongContract[array_idx].start_time = 
						DateFunc.getDateSince(g.gl.UserLongContract[array_idx].start_time, contractChangeTime);
				}

				g.game_timer.ResumeTimer(false);
				updateView();
				if (g.long_term_contract_list_vc != null) {
					g.long_term_contract_list_vc.UpdateScrollView ();
				}

			} else {
				ShowNetworkErrorMessage (content);			
			}
		} else if (request_idx == (int)REQUEST.PASS_LONG_TERM_CONTRACT) {
			string[] tmp = Regex.Split(content, "` ");
			if(tmp[tmp.Length - 1].Equals("register_transfer_contract_ok")) {
				// A passed contract takes the player's alliance_id and is marked held locally, and
				// then the view closes.
				g.gl.UserLongContract[array_idx].alliance_id = g.gl.User.alliance_id;
                g.gl.UserLongContract[array_idx].hold = 1;
				g.game_timer.ResumeTimer(false);
				if (g.long_term_contract_list_vc != null) {
					g.long_term_contract_list_vc.UpdateScrollView ();
				}
				OnClose ();
			} else {
				ShowNetworkErrorMessage (content);
			}
		} else if (request_idx == (int)REQUEST.PAUSE_LONG_TERM_CONTRACT) {
			string[] tmp = Regex.Split (content, "` ");
			if (tmp [tmp.Length - 1].Equals ("hold_long_term_contract_ok")) {
				// Flips hold the same way OnContractPause computed the requested value. Resuming
				// (hold 0) also clears a pass to the alliance.
				g.gl.UserLongContract [array_idx].hold = g.gl.UserLongContract [array_idx].hold > 0 ? 0 : 1;
                if (g.gl.UserLongContract[array_idx].hold == 0 && g.gl.UserLongContract[array_idx].alliance_id > 0) {
                    g.gl.UserLongContract[array_idx].alliance_id = 0;
                }
                if (g.game_timer != null) {
                    g.game_timer.SetIsLongContractUpdated();
                }
                g.game_timer.ResumeTimer(false);
				updateView ();
                if (g.long_term_contract_list_vc != null) {
					g.long_term_contract_list_vc.UpdateScrollView ();
				}
			} else if(content.Equals("not_exist_contract")) {
				if (g.gl.UserLongContract [array_idx].alliance_id > 0) {
					ShowMessageBox (1, 238, null, false);
					for (int i = g.gl.Alarm.Count - 1; i >= 0; i--) {
						if (g.gl.Alarm [i].msg_index <= 6) {
							if (g.gl.Alarm [i].arg [0] == g.gl.UserLongContract [array_idx].idx) {
								g.gl.Alarm.RemoveAt (i);
							}
						}
					}

					for (int i = array_idx; i < g.gl.UserLongContractNum - 1; i++) {
						g.gl.UserLongContract [i] = g.gl.UserLongContract [i + 1];
					}
					g.gl.UserLongContractNum -= 1;

					g.game_timer.ResumeTimer (false);
					if (g.game_main_vc != null) {
						g.game_main_vc.UpdateBiddingAndLongContractNum ();
					}
					if (g.long_term_contract_list_vc != null) {
						g.long_term_contract_list_vc.updateAllView ();
					}
					OnClose ();
				} else {
					ShowNetworkErrorMessage (content);
				}
			} else {
				ShowNetworkErrorMessage (content);
			}
        } else if (request_idx == (int)REQUEST.CANCEL_PASS_CONTRACT) {
            if (content.Equals("cancel_transfer_contract_ok")) {
                g.gl.UserLongContract[array_idx].alliance_id = 0;
                updateView();
            } else if (content.Equals("not_exist_contract")) {
                ShowMessageBox(1, 238, null, false);
                for (int i = g.gl.Alarm.Count - 1; i >= 0; i--) {
                    if (g.gl.Alarm[i].msg_index <= 6) {
                        if (g.gl.Alarm[i].arg[0] == g.gl.UserLongContract[array_idx].idx) {
                            g.gl.Alarm.RemoveAt(i);
                        }
                    }
                }

                for (int i = array_idx; i < g.gl.UserLongContractNum - 1; i++) {
                    g.gl.UserLongContract[i] = g.gl.UserLongContract[i + 1];
                }
                g.gl.UserLongContractNum -= 1;

                g.game_timer.ResumeTimer(false);
                if (g.game_main_vc != null) {
                    g.game_main_vc.UpdateBiddingAndLongContractNum();
                }
                if (g.long_term_contract_list_vc != null) {
                    g.long_term_contract_list_vc.updateAllView();
                }
                OnClose();
            } else {
                ShowNetworkErrorMessage(content);
            }
        }
	}
}
