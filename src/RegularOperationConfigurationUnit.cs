/*
 * Fills one scroll-list row for a long-term contract on the regular-operation route screen and
 * forwards taps on the row to that screen's controller. UpdateUnit maps the row position to a
 * contract and draws its cargo, ports and per-trip weight. It counts the user's regular-operation
 * ships whose saved loop already carries the contract, then adjusts that count for the route being
 * edited for the selected ship (temp_port_a to temp_port_d on g.regular_operation_vc). It then
 * shows status and yearly progress bars, and picks a background marking whether the contract lies
 * on, or can extend, the edited route.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class RegularOperationConfigurationUnit : ScrollViewUnit
{
	public Image imageBackground;
	public Image frameItem;
	public Image imageItem;
	public Image imageFromPort;
	public Text textFromPort;
	public Image imageToPort;
	public Text textToPort;
	public Image imageShipIcon;
	public Text textShipNum;
	public Text textContractTime;
	public Slider sliderTime;
	public Image imageSliderTime;
	public Slider sliderShipmentWeight;
	public Image imageSliderShipmentWeight;
	public Slider sliderWeight;
	public Image imageSliderWeight;
	public Text textOneTimeWeight;
	public GameObject contractState;
	public GameObject imageWarning;
	public Button buttonUnit;

	/// <summary>
	/// Index of this row's contract in g.gl.UserLongContract, looked up again on every UpdateUnit;
	/// the tap handlers pass main_idx, not this.
	/// </summary>
	int array_idx;

	/// <summary>
	/// Redraws the row for row position _main_idx and stores that position in main_idx, which
	/// OnSelectUnit and OnDetail later pass back to the controller.
	/// </summary>
	public override void UpdateUnit(int _main_idx)
	{
		main_idx = _main_idx;

		// longTermContractList maps a row position to an index into UserLongContract.
		array_idx = g.regular_operation_vc.longTermContractList[main_idx];

		// Cargo class from the item id: integer item/30, plus one from item 70 up. Item 45 gives
		// 1, item 65 gives 2, item 75 gives 2+1 = 3. The same value picks the frame colour, must
		// equal a ship's ShipInfo type for that ship to be counted below, and feeds the per-trip
		// weight.
		int color = g.gl.UserLongContract[array_idx].item / 30;
		if(g.gl.UserLongContract[array_idx].item >= 70)
			color ++;
		frameItem.color = g.gl.Color_Wharfs[color];
		imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[array_idx].item];
		imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].country_idx);
		textFromPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].name;
		imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].country_idx);
		textToPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].name;
		// Per-trip tonnage comes from cargo class, yearly weight and both ports, formatted by
		// Currency.currency with a t suffix.
		textOneTimeWeight.text = 
			string.Format("{0} t", Currency.currency(Function.OneTimeWeightByLongContract(color, g.gl.UserLongContract[array_idx].weight_year, 
			                                                                                    g.gl.UserLongContract[array_idx].port_to, g.gl.UserLongContract[array_idx].port_from)));
		// 배 수 비교 
		int bChange = 0;
		bool bOrigin = false;
		int _shipNum1 = 0;
		// Counts ships in regular operation whose model type equals the cargo class, that can
		// carry the item, and whose saved loop has a leg from port_from to port_to; bOrigin
		// records whether the selected ship is one of them.
		for(int i=0; i<g.gl.User.ship_num; i++)
		{
			if(g.gl.UserShip[i].regular_operation == 1 && g.gl.ShipInfo[g.gl.UserShip[i].model].type == color)
			{
				// True when the ship can carry this item: radiation-blocking items need the
				// radiation upgrade, refrigerated items the refrigeration upgrade, and any other
				// item fits every ship.
				bool _refridgeMode = false;
				if(Function.IsBlockingRadiationItem(g.gl.UserLongContract[array_idx].item)) {
					if(g.gl.UserShip[i].IsBlockingRadiationUpgraded()) {
						_refridgeMode = true;
					}
				}
				else if(Function.IsRefrigerationItem(g.gl.UserLongContract[array_idx].item)) {
					if(g.gl.UserShip[i].IsRefrigerationUpgraded()) {
						_refridgeMode = true;
					}
				}
				else {
					_refridgeMode = true;
				}
				
				if(_refridgeMode) {
					// port[2] to port[5] hold the loop's stops; port[5] >= 0 marks four stops,
					// port[4] >= 0 three, otherwise two. Each branch tests every consecutive leg
					// plus the closing leg back to port[2], in contract direction only. Example:
					// loop 2,7,9 matches contract 9→2 through the closing leg but not 2→9.
					if(g.gl.UserShip[i].port[5] >= 0) {					
						if((g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to) ||
						   (g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_to) ||
						   (g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[5] == g.gl.UserLongContract[array_idx].port_to) ||
						   (g.gl.UserShip[i].port[5] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)) {
							_shipNum1 ++;
							if(i == g.gl.SelectedShipIdx) {
								bOrigin = true;
							}
						}
					}
					else if(g.gl.UserShip[i].port[4] >= 0) {
						if((g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to) ||
						   (g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_to) ||
						   (g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)) {
							_shipNum1 ++;
							if(i == g.gl.SelectedShipIdx) {
								bOrigin = true;
							}
						}
					}
					else {
						if((g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to) ||
						   (g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)) {
							_shipNum1 ++;
							if(i == g.gl.SelectedShipIdx) {
								bOrigin = true;
							}
						}
					}
				}
			}
		}
		// Same directional leg test against the route being edited: temp_port_d >= 0 means four
		// stops, temp_port_c >= 0 three, otherwise two (a and b).
		bool _inFlag = false;
		if (g.regular_operation_vc.temp_port_d >= 0) {
			if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_to)	||
				(g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_to)	||
				(g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_d == g.gl.UserLongContract[array_idx].port_to)	||
				(g.regular_operation_vc.temp_port_d == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to)) {
				_inFlag = true;
			}
			else {
				_inFlag = false;
			}
		}
		else if (g.regular_operation_vc.temp_port_c >= 0) {
			if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_to)	||
				(g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_to)	||
				(g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to)) {
				_inFlag = true;
			}
			else {
				_inFlag = false;
			}
		}
		else {
			if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_to)	||
				(g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to)) {
				_inFlag = true;
			}
			else {
				_inFlag = false;
			}
		}

		
		// bChange predicts the count once the edit applies: +1 when the edited route covers the
		// contract but the selected ship is not yet counted, -1 when the ship is counted now but
		// the edited route drops the contract, 0 when nothing changes.
		if (bOrigin && _inFlag) {	bChange = 0;	}
		else if (bOrigin && !_inFlag) {	bChange = -1;	}
		else if (!bOrigin && _inFlag) {	bChange = 1;	}
		else if (!bOrigin && !_inFlag) {	bChange = 0;	}

		// A nonzero count shows white and a pending change turns the number cyan. Example: 2 ships
		// counted with the selected ship among them and the edited route no longer covering the
		// contract gives bOrigin true, _inFlag false, bChange -1, shown as a cyan 1.
		if(_shipNum1 > 0) {
			imageShipIcon.color = Color.white;
			textShipNum.color = Color.white;
			if(bChange == 1 || bChange == -1) {
				_shipNum1 += bChange; 	textShipNum.color = Color.cyan;
			}			
		}
		else {
			// With no ships the icon and number go red; bOrigin is false here, so just +1 can
			// apply, making the number a cyan 1 while the icon stays red.
			imageShipIcon.color = Color.red;
			textShipNum.color = Color.red;
			if(bChange == 1) {
				_shipNum1 += bChange; 	textShipNum.color = Color.cyan;
			}
		}
		textShipNum.text = string.Format("{0}", _shipNum1);
		// Waiting contracts tint the time bar red, others blue, both at alpha 153/255.
		if (g.gl.UserLongContract[array_idx].status == (int)eLongTermContractStatus.LTC_STATUS_WAIT) {
			imageSliderTime.color = new Color(1, (float)49/255, (float)49/255, (float)153/255);
		}
		else {
			imageSliderTime.color = new Color((float)84/255, (float)174/255, (float)1, (float)153/255);
		}

		// Wait, complete and fail replace the progress block with a localized message; wait and
		// fail also show the warning image. Any other status is drawn as running.
		if (g.gl.UserLongContract[array_idx].status == (int)eLongTermContractStatus.LTC_STATUS_WAIT) {
			contractState.SetActive(false);
			imageWarning.SetActive(true);
			textContractTime.text = g.sub_lang.getString("long_term_contract_wait");
		}
		else if (g.gl.UserLongContract[array_idx].status == (int)eLongTermContractStatus.LTC_STATUS_COMPLETE) {
			contractState.SetActive(false);
			imageWarning.SetActive(false);
			textContractTime.text = g.sub_lang.getString("long_term_contract_complete");
		}
		else if (g.gl.UserLongContract[array_idx].status == (int)eLongTermContractStatus.LTC_STATUS_FAIL) {
			contractState.SetActive(false);
			imageWarning.SetActive(true);
			textContractTime.text = g.sub_lang.getString("long_term_contract_fail");
		}
		else {
			contractState.SetActive(true);
			imageWarning.SetActive(false);
			// Shows the current contract year out of the total, for example 2/5 followed by the
			// localized word for year.
			textContractTime.text = string.Format("{0}/{1} {2}", g.gl.UserLongContract[array_idx].current_period, 
			                                      g.gl.UserLongContract[array_idx].period, 
			                                      g.sub_lang.getString("year"));

			long period_start_time;
			// Each contract year is counted as 365 days from start_time, so year 3 begins 730 days
			// after start_time and year 1 begins at start_time itself.
			if(g.gl.UserLongContract[array_idx].current_period > 1) {
				period_start_time = DateFunc.getDateSince(g.gl.UserLongContract[array_idx].start_time, 365*(g.gl.UserLongContract[array_idx].current_period-1));
			}
			else {
				period_start_time = g.gl.UserLongContract[array_idx].start_time;
			}
			// Time bar is the fraction of the current 365-day year elapsed up to g.gl.CurrentTime.
			float _interval = DateFunc.getDayInterval(period_start_time, g.gl.CurrentTime);
			float fTien1 = _interval/(float)365;
			sliderTime.value = fTien1;
			// Shipped and completed bars are each weight over weight_year.
			sliderShipmentWeight.value = (float)g.gl.UserLongContract[array_idx].shipment_weight /(float)g.gl.UserLongContract[array_idx].weight_year;
			sliderWeight.value = (float)g.gl.UserLongContract[array_idx].complete_weight / (float)g.gl.UserLongContract[array_idx].weight_year;		
			// Green once completed weight reaches the yearly amount, whatever the time.
			if (sliderWeight.value >= 1f) {
				imageSliderShipmentWeight.color = new Color((float)50/255, (float)255/255, (float)0/255, 0.3f);
				imageSliderWeight.color = new Color((float)170/255, 1, (float)170/255);
			}
			else {
				// Red when the year's elapsed fraction exceeds the delivered fraction, else green.
				// Example: 0.5 elapsed with 0.4 delivered gives red; 0.3 elapsed with 0.4
				// delivered gives green.
				if (sliderTime.value > sliderWeight.value) {
					imageSliderShipmentWeight.color = new Color((float)255/255, (float)50/255, (float)0/255, 0.3f);
					imageSliderWeight.color = new Color((float)255/255, (float)50/255, (float)0/255);
				}
				else {
					imageSliderShipmentWeight.color = new Color((float)50/255, (float)210/255, (float)0/255, 0.3f);
					imageSliderWeight.color = new Color((float)50/255, (float)210/255, (float)0/255);
				}
			}
		}
		
		if (g.regular_operation_vc != null) {
			// Any sort other than 0 uses background 0 for every row; with sort 0 the controller's
			// per-row spriteScrollUnit flag picks background 0 or 1.
			if (g.regular_operation_vc.sort_by != 0) {
				imageBackground.sprite = g.regular_operation_vc.spriteBackground[0];
			} 
			else {
				if (g.regular_operation_vc.spriteScrollUnit[_main_idx] == true)		imageBackground.sprite = g.regular_operation_vc.spriteBackground[0];
				else																imageBackground.sprite = g.regular_operation_vc.spriteBackground[1];
			}
		}
		// 상자 색상
		bool _bRefridge = false;
		// Gate for the route highlight below: refrigerated items need the selected ship's
		// refrigeration upgrade, and every other item, radiation-blocking ones included, passes.
		if(Function.IsRefrigerationItem(g.gl.UserLongContract[array_idx].item)) {
			if(g.gl.UserShip[g.gl.SelectedShipIdx].IsRefrigerationUpgraded()) {
				_bRefridge = true;
			}
		}
		else {
			_bRefridge = true;
		}
		if(_bRefridge) {
			// Two-stop route (a set, c unset). Background 2 when the contract leaves b for a port
			// other than a, or reaches a from a port other than b; background 3 when it runs along
			// a→b or b→a. Either overrides the background chosen above, and no match keeps it.
			if (g.regular_operation_vc.temp_port_a >= 0 && g.regular_operation_vc.temp_port_c < 0) {
				if ((g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a != g.gl.UserLongContract[array_idx].port_to)	||
					(g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to && g.regular_operation_vc.temp_port_b != g.gl.UserLongContract[array_idx].port_from) ) {
					imageBackground.sprite = g.regular_operation_vc.spriteBackground[2];
				}
				else if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_to)	||
						 (g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from)	) { 
					imageBackground.sprite = g.regular_operation_vc.spriteBackground[3];
				}
			}
			else if (g.regular_operation_vc.temp_port_d < 0) {
				if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_to)		||
					(g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_to)		||
					(g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to)) {
					imageBackground.sprite = g.regular_operation_vc.spriteBackground[3];
				}
				else if ((g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a != g.gl.UserLongContract[array_idx].port_to && g.regular_operation_vc.temp_port_b != g.gl.UserLongContract[array_idx].port_to)	||
						 (g.regular_operation_vc.temp_port_c != g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b != g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to)) {
					imageBackground.sprite = g.regular_operation_vc.spriteBackground[2];
				}
			}
			else {
				// Four-stop route: background 3 only when a leg of a→b→c→d→a matches; this case
				// has no background 2.
				if ((g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_to)		||
					(g.regular_operation_vc.temp_port_b == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_to)		||
					(g.regular_operation_vc.temp_port_c == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_d == g.gl.UserLongContract[array_idx].port_to)		||
					(g.regular_operation_vc.temp_port_d == g.gl.UserLongContract[array_idx].port_from && g.regular_operation_vc.temp_port_a == g.gl.UserLongContract[array_idx].port_to)) {
					imageBackground.sprite = g.regular_operation_vc.spriteBackground[3];
				}
			}
		}
	}

	/// <summary>
	/// Passes the row position, not the contract index, to the controller; unit_controller must be
	/// a RegularOperationConfigurationVC or the cast throws InvalidCastException.
	/// </summary>
	public void OnSelectUnit() {
		((RegularOperationConfigurationVC)unit_controller).SelectContractUnit(main_idx);
	}
	
	/// <summary>
	/// Opens the contract detail through the controller, with the same index and cast as
	/// OnSelectUnit.
	/// </summary>
	public void OnDetail() {
		((RegularOperationConfigurationVC)unit_controller).SelectContractDetail(main_idx);
	}
	
	/// <summary>
	/// Adds nothing to the base selection handling.
	/// </summary>
	public override void Selected(bool selected) {
		base.Selected(selected);
	}
}
