/*
 * Shows one row of a scrollable long-term contract list. UpdateUnit maps the row index through the
 * list controller's per-ship-type table to an index into g.gl.UserLongContract. updateView then
 * fills the item, port, assigned-ship and progress widgets from that contract's record. It counts
 * the regularly operating ships whose type and route match the contract, and switches widgets and
 * texts on the contract's status. The select and delete handlers store the mapped index in the
 * controller before calling it with the row index, while UpdateUnitOfArrayIdx skips the mapping
 * and shows a record as a non-interactive row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongTermContractListUnit : ScrollViewUnit
{
	public Image 		imageBackground;
	public Image		frameItem;
	public Image		imageItem;
	public Text		 	textItem;
	public Image		imageFromPort;
	public Text			textFromPort;
	public Image		imageToPort;
	public Text			textToPort;
	public Image 		imageShipIcon;
	public Text		 	textShipNum;
	public Text		 	textContractTime;
	public Text			textWeight;
	public Text			textTotalWeight;
	public Slider 		sliderTime;
	public Image		imageSliderTime;
	public Slider 		sliderShipmentWeight;
	public Image		imageSliderShipmentWeight;
	public Slider 		sliderWeight;
	public Image		imageSliderWeight;
	public Text			textYearText;

	public Text			textOneTimeWeight;


	public GameObject	imageWeight;
	public GameObject	contractState;
	public GameObject	imageWarning;			// 배송경고
	public GameObject	imagePause;

	public Button		buttonUnit;
	public Button		buttonDelete;
	public Text			textButtonDelete;

	public Sprite[]		spriteBackground;

	/// <summary>
	/// Index into g.gl.UserLongContract for the contract this row shows; updateView reads every
	/// contract field through it, so it must be set before updateView runs.
	/// </summary>
	int					array_idx;

	public override void UpdateUnit(int _main_idx)
	{
		main_idx = _main_idx;
		// Row index main_idx is not the contract index: the controller's table, keyed by the
		// currently selected ship type and the row, gives the actual position in UserLongContract.
		array_idx = g.long_term_contract_list_vc.userLongContractListByShipType[g.long_term_contract_list_vc.defaultSelectedShipType, main_idx];
		updateView();

		if(g.long_term_contract_list_vc != null) {
			// Any non-zero sort_by forces the first background sprite; only with sort_by 0 does
			// the controller's per-row spriteScrollUnit flag choose between the first and second
			// sprite.
			if(g.long_term_contract_list_vc.sort_by != 0) {
				imageBackground.sprite = spriteBackground[0];
			} else if(g.long_term_contract_list_vc.spriteScrollUnit[_main_idx]) {
				imageBackground.sprite = spriteBackground[0];
			} else {
				imageBackground.sprite = spriteBackground[1];
			}
		}
	}

	private void updateView()
	{
		// Integer division of the item id gives the type, and ids of 70 or more get one extra
		// step, so item 45 gives 45/30 = 1 while item 75 gives 2 + 1 = 3; this type picks the
		// frame colour, filters ships by ShipInfo type and feeds the one-time weight.
		int type = g.gl.UserLongContract[array_idx].item/30;

		if(g.gl.UserLongContract[array_idx].item >= 70) {
			type++;
		}
			
		frameItem.color = g.gl.Color_Wharfs[type];
		imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[array_idx].item];
		textItem.text = g.sub_lang.getString("item_" + g.gl.UserLongContract[array_idx].item);


		imageFromPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].country_idx);
		textFromPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_from].name;
		imageToPort.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].country_idx);
		textToPort.text = g.gl.PortInfo[g.gl.UserLongContract[array_idx].port_to].name;

		// Port names with a branch count above zero are drawn cyan, others white, and each end of
		// the route is checked on its own.
		if( g.gl.UserPort[ g.gl.UserLongContract[array_idx].port_from ].branch > 0 ) {	// Check if from port is branched.
			textFromPort.color = Color.cyan;
		} else {
			textFromPort.color = Color.white;
		}
		if( g.gl.UserPort[ g.gl.UserLongContract[array_idx].port_to ].branch > 0 ) {	// Check if to port is branched.
			textToPort.color = Color.cyan;
		} else {
			textToPort.color = Color.white;
		}

		int serve_transport_num = 0;
		// Counts ships with regular_operation == 1 whose model type equals the contract type, that
		// meet any upgrade the item requires, and whose route contains the contract's from-to leg
		// in that direction.
		for(int i=0; i<g.gl.User.ship_num; i++) {
			if(g.gl.UserShip[i].regular_operation == 1 && g.gl.ShipInfo[ g.gl.UserShip[i].model ].type == type) {

				bool bUpgraded = false;
				// Items that pass IsBlockingRadiationItem or IsRefrigerationItem need the matching
				// ship upgrade; every other item accepts any ship of the right type.
				if ( Function.IsBlockingRadiationItem( g.gl.UserLongContract[array_idx].item ) ) {
					if(g.gl.UserShip[i].IsBlockingRadiationUpgraded() == true) {
						bUpgraded = true;
					}
				} else if ( Function.IsRefrigerationItem( g.gl.UserLongContract[array_idx].item ) ) {
					if(g.gl.UserShip[i].IsRefrigerationUpgraded() == true) {
						bUpgraded = true;
					}
				} else {
					bUpgraded = true;
				}

				// Route stops sit in port slots 2 to 5, and a non-negative slot 5 or slot 4
				// decides whether the route has four or three stops, otherwise two. Legs are
				// consecutive slots plus a wrap back to slot 2, so a three-stop route A, B, C
				// serves A→B, B→C and C→A, and a contract from C to A is counted.
				if(g.gl.UserShip[i].port[5] >= 0) {		//  4 port ship
					if(bUpgraded == true) {
						if(
							(g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to) ||
							(g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_to) ||
							(g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[5] == g.gl.UserLongContract[array_idx].port_to) ||
							(g.gl.UserShip[i].port[5] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)
							)
							serve_transport_num++;
					}
				} else if(g.gl.UserShip[i].port[4] >= 0) {		//  3 port ship
					if(bUpgraded == true) {
						if(
							(g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to) ||
							(g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_to) ||
							(g.gl.UserShip[i].port[4] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)
							)
							serve_transport_num++;
					}
				} else {										// 2 port ship
					if(bUpgraded == true) {
						if(
							(g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_to) ||
							(g.gl.UserShip[i].port[3] == g.gl.UserLongContract[array_idx].port_from && g.gl.UserShip[i].port[2] == g.gl.UserLongContract[array_idx].port_to)
							)
							serve_transport_num++;
					}
				}
			}
		}

		// With no serving ship the icon and count turn red, flagging a contract that nothing is
		// carrying.
		if(serve_transport_num > 0) {
			imageShipIcon.color = Color.white;
			textShipNum.color = Color.white;
		} else {
			imageShipIcon.color = Color.red;
			textShipNum.color = Color.red;
		}

		textShipNum.text = string.Format("{0}", serve_transport_num);


		// The per-trip weight comes from the type, the yearly weight and the route's destination
		// and origin ports, formatted through Currency.currency with a tonne suffix.
		textOneTimeWeight.text = string.Format("{0} t", Currency.currency( Function.OneTimeWeightByLongContract(type, g.gl.UserLongContract[array_idx].weight_year, g.gl.UserLongContract[array_idx].port_to, g.gl.UserLongContract[array_idx].port_from) ) );




		// 완료 전
		if(g.gl.UserLongContract[array_idx].status == 0) {
			imageWeight.SetActive(false);
			contractState.SetActive(true);
			imageWarning.SetActive(true);
			if(g.gl.UserLongContract[array_idx].hold == 1) {
				imagePause.SetActive(true);
			} else {
				imagePause.SetActive(false);
			}


			// A contract with a positive alliance_id shows the pass text instead of the wait text;
			// both show current period over total years.
			if(g.gl.UserLongContract[array_idx].alliance_id > 0) {
				textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_pass"));
			} else {
				textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_wait"));
			}
			buttonDelete.gameObject.SetActive(false);

			// The time bar shows elapsed days since contract_time as a fraction of a year, so
			// 182.5 days gives 0.5, while both weight bars are reset to zero.
			long contract_time = g.gl.UserLongContract[array_idx].contract_time;
			float day = DateFunc.getDayInterval(contract_time, g.gl.CurrentTime);
			float year = day/365.0f;
			sliderTime.value = year;
			sliderShipmentWeight.value = 0.0f;
			sliderWeight.value = 0.0f;
			imageSliderTime.color = new Color(1.0f, 0.19215688109397888f, 0.19215688109397888f, 0.6f);

			textYearText.text = string.Format("{0}", g.sub_lang.getString("year"));
		}
		// 완료
		else if(g.gl.UserLongContract[array_idx].status == 2) {
			imageWeight.SetActive(false);
			contractState.SetActive(false);
			imageWarning.SetActive(false);
			imagePause.SetActive(false);

			textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_complete"));
			buttonDelete.gameObject.SetActive(true);
			textButtonDelete.text = g.sub_lang.getString("delete");
		}
		// 1년미납상태
		else if(g.gl.UserLongContract[array_idx].status == 3) {
			imageWeight.SetActive(false);
			contractState.SetActive(false);
			imageWarning.SetActive(true);
			imagePause.SetActive(false);

			if(g.gl.UserLongContract[array_idx].current_period == 0) {
				textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_fail_non_start"));
			} else {
				textContractTime.text = string.Format("{0} / {1} {2}  -  {3}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"), g.sub_lang.getString("long_term_contract_fail_non_complete"));
			}
			buttonDelete.gameObject.SetActive(true);
			textButtonDelete.text = g.sub_lang.getString("delete");
		}
		else {
			buttonDelete.gameObject.SetActive(false);
			imageWeight.SetActive(true);
			contractState.SetActive(true);
			imageWarning.SetActive(false);
			if(g.gl.UserLongContract[array_idx].hold == 1) {
				imagePause.SetActive(true);
			} else {
				imagePause.SetActive(false);
			}

			textContractTime.text = string.Format("{0} / {1} {2}", g.gl.UserLongContract[array_idx].current_period, g.gl.UserLongContract[array_idx].period, g.sub_lang.getString("year"));

			textWeight.text = string.Format("{0}", Currency.currency(g.gl.UserLongContract[array_idx].complete_weight));
			textTotalWeight.text = string.Format(" / {0}t", Currency.currency(g.gl.UserLongContract[array_idx].weight_year));
			// Moves the total text right by the rendered width of the completed-weight text, so "
			// / total t" follows the number directly whatever its length.
			textTotalWeight.rectTransform.anchoredPosition = new Vector3(textWeight.preferredWidth, 0);

			// The current contract year starts 365 days times (current_period - 1) after
			// start_time, so period 1 starts at start_time and period 2 starts 365 days later; the
			// time bar is the fraction of that year already gone.
			long current_year_start = DateFunc.getDateSince(g.gl.UserLongContract[array_idx].start_time, (365)*(g.gl.UserLongContract[array_idx].current_period-1));
			float day = DateFunc.getDayInterval(current_year_start, g.gl.CurrentTime);
			float year = day/365.0f;
			sliderTime.value = year;

			// Both bars are fractions of the yearly weight: 300 t shipped of 1,000 t gives 0.3,
			// and complete_weight is set the same way.
			sliderShipmentWeight.value = (float)g.gl.UserLongContract[array_idx].shipment_weight/(float)g.gl.UserLongContract[array_idx].weight_year;
			sliderWeight.value = (float)g.gl.UserLongContract[array_idx].complete_weight/(float)g.gl.UserLongContract[array_idx].weight_year;
			imageSliderTime.color = new Color(84.0f/255.0f, 174.0f/255.0f, 1.0f, 0.6f);
			// A bar at 1.0 or more is green. Otherwise, if the year's time fraction has run ahead
			// of the completed fraction, as with 0.6 against 0.4, both bars turn red, and if not
			// they use the other green.
			if(sliderWeight.value >= 1.0f) {
				imageSliderShipmentWeight.color = new Color(0.19607843137254901960784313725490f, 1.0f, 0.0f, 0.3f);
				imageSliderWeight.color = new Color(0.6666667f, 1.0f, 0.6666667f, 1.0f);

			} else {
				if(sliderTime.value > sliderWeight.value) {
					imageSliderShipmentWeight.color = new Color(1.0f, 0.19607843137254901960784313725490f, 0.0f, 0.3f);
					imageSliderWeight.color = new Color(1.0f, 0.19607843137254901960784313725490f, 0.0f, 1.0f);
				} else {
					imageSliderShipmentWeight.color = new Color(0.19607843137254901960784313725490f, 0.82352941176470588235294117647059f, 0.0f, 0.3f);
					imageSliderWeight.color = new Color(0.19607843137254901960784313725490f, 0.82352941176470588235294117647059f, 0.0f, 1.0f);
				}
			}
				
			textYearText.text = string.Format("{0}", g.sub_lang.getString("year"));
		}
	}

	/// <summary>
	/// Stores the contract's array index in the controller as selectedContractIdx, then passes the
	/// row index to SelectContractUnit; OnDeleteUnit follows the same order with
	/// DeleteContractUnit.
	/// </summary>
	public void OnSelectUnit()
	{
		g.long_term_contract_list_vc.selectedContractIdx = g.long_term_contract_list_vc.userLongContractListByShipType[g.long_term_contract_list_vc.defaultSelectedShipType, main_idx];
		(unit_controller as LongTermContractListVC).SelectContractUnit(main_idx);
	}

	public void OnDeleteUnit()
	{
		g.long_term_contract_list_vc.selectedContractIdx = g.long_term_contract_list_vc.userLongContractListByShipType[g.long_term_contract_list_vc.defaultSelectedShipType, main_idx];
		(unit_controller as LongTermContractListVC).DeleteContractUnit(main_idx);
	}

	public override void Selected(bool selected)
	{
		base.Selected(selected);
	}


	/// <summary>
	/// Takes a UserLongContract index directly, bypassing the ship-type table, and leaves main_idx
	/// and the background sprite as they were.
	/// </summary>
	public void UpdateUnitOfArrayIdx(int array_idx)
	{
		this.array_idx = array_idx;
		updateView();

		// These settings run after updateView so they override its status-based choices: the row
		// cannot be pressed, the delete button and warning are hidden whatever the status, and
		// only the hold flag still drives the pause icon.
		buttonUnit.interactable = false;
		buttonDelete.gameObject.SetActive(false);
		imageWarning.SetActive(false);
		if(g.gl.UserLongContract[array_idx].hold == 1) {
			imagePause.SetActive(true);
		} else {
			imagePause.SetActive(false);
		}
	}
}
