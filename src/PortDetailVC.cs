/*
 * Builds the port detail window for the port at g.gl.SelectedPortIdx from the shared g.gl.PortInfo
 * data. Start plays the open sound, fills the labels and wharf buttons through updateView, then
 * draws the three graphs once through SetGraphByPort. The wharf pass first resets and disables
 * every wharf widget, and then re-enables them only when the current user owns the port. The
 * button handlers open the upgrade, buy-confirm and fuel-graph windows, and the first two receive
 * a reference back to this window.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortDetailVC : NetworkObject {

	public Text textTitle;

	public Image imageFlag;
	public Text textPortName;
	public Text textOwner;
	public Text textEconomicIndex;

	public Image imageNewTanker;
	public Image imageNewCarCarrier;

	public Text textFuelPriceText;
	public Text textFuelPrice;

	public Text textTotalProfitText;
	public GraphManager _TotalProfitGraphMangager;
	public Text textCurrentProfit;

	public Text textContainerTrafficText;

	public Text textTotalContractText;
	public GraphManager _ContainerTrafficGraphMangager;
	public Text textWharfsContractText;
	public GraphManager _TotalTrafficGraphMangager;

	public Text textValueText;
	public Text textValue;
	public Text textValueChange;
	public Button buttonBuy;
	public Text textButtonBuy;

	/// <summary>
	/// Indexed by wharf type 0–3; every loop here runs to 4, so each array must hold four assigned
	/// entries.
	/// </summary>
	public Button[] buttonWharf = new Button[4];
	public Text[] textWharfLevel = new Text[4];
	public Image[] imageLevelUpIcon  = new Image[4];
	public Text[] textWharfName = new Text[4];

	// Use this for initialization
	void Start () {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		// updateView is public and can be rerun to refresh the labels and buttons; the graphs are
		// drawn only here.
		updateView ();
		SetGraphByPort ();
	}

	public void updateView() {
		textTitle.text = g.sub_lang.getString ("port_detail_title");

		imageFlag.sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.SelectedPortIdx].country_idx);
		textPortName.text = string.Format("{0} ({1})", g.gl.PortInfo[g.gl.SelectedPortIdx].name, g.sub_lang.getString(string.Format ("local_name_{0}", g.gl.PortInfo [g.gl.SelectedPortIdx].region_idx)));
		textOwner.text = string.Format ("Owned by {0}", g.gl.PortInfo [g.gl.SelectedPortIdx].owner);
		// The index is business_level times the region's first economy value, truncated, e.g. 1.5
		// × 80 = 120.
		textEconomicIndex.text = string.Format ("{0} : {1}", g.sub_lang.getString("economy_value"), (int)(g.gl.PortInfo [g.gl.SelectedPortIdx].business_level * g.gl.RegionEconomy[g.gl.PortInfo[g.gl.SelectedPortIdx].region_idx].value[0]));

		// First pass puts every wharf into its non-owner state: level-0 wharves hidden, level-up
		// icons and new-ship images off, all buttons disabled.
		for(int i=0; i<4; i++) {
			textWharfLevel [i].text = string.Format ("Lv {0}/{1}", g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[i], g.gl.MaxWharfLevel[i]);
			textWharfName [i].text = g.sub_lang.getString (string.Format ("wharf_type_{0}", i));

			if (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [i] == 0) {
				buttonWharf [i].gameObject.SetActive (false);
			}
			imageLevelUpIcon[i].gameObject.SetActive (false);
			imageNewTanker.gameObject.SetActive (false);
			imageNewCarCarrier.gameObject.SetActive (false);

			SetGui.SetButtonDisable (buttonWharf [i]);
		}
		// Only the owner gets all four buttons shown; a wharf below its max level gets the
		// level-up icon and an enabled button, while a wharf at max stays disabled.
		if (g.gl.PortInfo [g.gl.SelectedPortIdx].owner_idx == g.gl.User.user_idx) {
			for(int i=0; i<4; i++) {
				buttonWharf [i].gameObject.SetActive (true);
				if (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [i] < g.gl.MaxWharfLevel [i]) {
					imageLevelUpIcon [i].gameObject.SetActive (true);
					SetGui.SetButtonEnable (buttonWharf [i]);

					// Wharves 2 and 3 can be at level 0; the owner then sees "add_wharf" and the
					// tanker or car-carrier badge instead of a level-up icon.
					if (i == 2 || i == 3) {
						if (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [i] == 0) {
							imageLevelUpIcon [i].gameObject.SetActive (false);
							textWharfLevel [i].text = g.sub_lang.getString ("add_wharf");

							if (i == 2) {
								imageNewTanker.gameObject.SetActive (true);
							} else {
								imageNewCarCarrier.gameObject.SetActive (true);
							}

							// At level 0 the button is dimmed to 40% alpha but stays enabled, so
							// it can still be clicked.
							buttonWharf [i].gameObject.GetComponent<Image>().color = new Color (1f, 1f, 1f, 0.4f);
						} else {
							if (i == 2) {
								imageNewTanker.gameObject.SetActive (false);
							} else {
								imageNewCarCarrier.gameObject.SetActive (false);
							}

							buttonWharf [i].gameObject.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
						}
					}
				}
			}
		} else {
		}

		// The buy button is hidden whatever the owner, so OnBuyPort is not reachable from this
		// state.
		buttonBuy.gameObject.SetActive(false);

		textFuelPriceText.text = g.sub_lang.getString ("current_fuel_price");
		textFuelPrice.text = string.Format ("${0} /ton", Currency.currency (g.gl.PortInfo [g.gl.SelectedPortIdx].fuel_price [0]));

		textValueText.text = g.sub_lang.getString ("value");

		long portValue = g.gl.PortInfo [g.gl.SelectedPortIdx].value;
		// Value is 0.61 of the base plus, per wharf, base × level × WharfValueRatio[k,1], e.g.
		// base 1000, levels 1,1,0,0, ratios 0.1 → 610+100+100 = 810, cast to int.
		long currentValue = (int)(portValue*0.61f +
			portValue * (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [0] * g.gl.WharfValueRatio [0, 1]) +
			portValue * (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [1] * g.gl.WharfValueRatio [1, 1]) +
			portValue * (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [2] * g.gl.WharfValueRatio [2, 1]) +
			portValue * (g.gl.PortInfo [g.gl.SelectedPortIdx].pier_level [3] * g.gl.WharfValueRatio [3, 1]));
		textValue.text = Currency.currencyS (currentValue);
		textValueChange.text =  string.Empty;

		textButtonBuy.text = g.sub_lang.getString ("buy");
	}

	void SetGraphByPort()
	{
		textTotalProfitText.text = g.sub_lang.getString ("total_profit");
		// Plots total_income entries 1–4; entry 0 is not read, and the "current" label uses entry
		// 1.
		long[] yTotalProfit = new long[4];
		for (int i=0; i<4; i++) {
			yTotalProfit [i] = g.gl.PortInfo [g.gl.SelectedPortIdx].total_income [i + 1];
		}
		_TotalProfitGraphMangager.setDefaultGraphValue (4, 5, yTotalProfit);
		_TotalProfitGraphMangager.drawDefaultGraphFrame ();
		_TotalProfitGraphMangager.drawGraph (yTotalProfit, Color.yellow);
		textCurrentProfit.text = string.Format ("{0} : ${1}", g.sub_lang.getString ("current"), Currency.currency(g.gl.PortInfo [g.gl.SelectedPortIdx].total_income [1]));

		textTotalContractText.text = g.sub_lang.getString ("total_contract");
		textWharfsContractText.text = g.sub_lang.getString ("wharfs_contract");
		long[] yTotalTraffic = new long[4];
		long[] yTraffic = new long[4];
		textContainerTrafficText.text = g.sub_lang.getString ("container_traffic");
		long[,] tempData = new long[4, 4];

		// tempData[i,j] holds wharf i's volume for point j+1, and yTotalTraffic[i] sums all four
		// wharves at point i+1.
		for (int i=0; i<4; i++) {
			yTotalTraffic [i] = 0;
			for (int j=0; j<4; j++) {
				tempData [i, j] = g.gl.PortInfo [g.gl.SelectedPortIdx].pier_volume [i, j + 1];
				yTotalTraffic [i] += g.gl.PortInfo [g.gl.SelectedPortIdx].pier_volume [j, i + 1];
			}
		}

		// Min starts from a real entry and max from 0, so max is never below 0 and all-negative
		// data still yields max 0.
		long minData = tempData[0,0];
		long maxData = 0;
		for (int i=0; i<4; i++) {
			for (int j=0; j<4; j++) {
				if (minData > tempData [i, j]) {
					minData = tempData [i, j];
				}

				if (maxData < tempData [i, j]) {
					maxData = tempData [i, j];
				}
			}
		}
		_ContainerTrafficGraphMangager.setDefaultGraphMinMaxValue (4, 5, minData, maxData);
		_ContainerTrafficGraphMangager.drawDefaultGraphFrame ();

		Color graphColor = Color.white;
		// One line per wharf, each in its own fixed color, all on the container traffic graph.
		for (int i=0; i<4; i++) {
			switch (i) {
			case 0:
				graphColor = new Color (15f/255f, 29f/255f, 45f/255f);
				break;
			case 1:
				graphColor = new Color (100f/255f, 180f/255f, 60f/255f);
				break;
			case 2:
				graphColor = new Color (220f/255f, 220f/255f, 220f/255f);
				break;
			case 3:
				graphColor = new Color (90f/255f, 180f/255f, 255f/255f);
				break;
			}

			// yTraffic is reused each pass; this copies wharf i's row over the previous one before
			// drawing.
			for(int j=0; j<tempData.GetLength(0); j++) {
				yTraffic [j] = tempData [i, j];
			}
			_ContainerTrafficGraphMangager.drawGraph (yTraffic, graphColor);
		}

		_TotalTrafficGraphMangager.setDefaultGraphValue (4, 5, yTotalTraffic);
		_TotalTrafficGraphMangager.drawDefaultGraphFrame ();
		_TotalTrafficGraphMangager.drawGraph (yTotalTraffic, Color.yellow);
	}

	public void OnUpgradeWharf(int type) {
		// The reference is set before updateView so the upgrade window can reach this detail view.
		WharfUpgradeVC wvc = Instantiate(Resources.Load<GameObject>("Subview/Port/WharfUpgradeVC")).GetComponent<WharfUpgradeVC>();
		wvc._PortDetailVC = this;
		wvc.updateView (type);
	}

	public void OnBuyPort() {
		g.gl.PlayEffect (SFX.NORMAL_BUTTON);

		// The confirm window gets this view as a reference; this method does no purchase itself.
		BuyPortConfirmVC bpvc = Instantiate (Resources.Load<GameObject> ("Subview/Port/BuyPortConfirmVC")).GetComponent<BuyPortConfirmVC> ();
		bpvc._PortDetailVC = this;
	}

	public void OnFuelGraph() {
		Instantiate(Resources.Load<GameObject>("Subview/Port/FuelGraphVC"));
	}

	public void OnClose() {
		Destroy (gameObject);
	}
}
