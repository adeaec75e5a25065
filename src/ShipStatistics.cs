/*
 * Fills a statistics panel for the currently selected user ship when it opens. The panel shows
 * this quarter's profit and shipments, draws the past 12 quarters as a line graph for profit and a
 * stick graph for tonnage, and shows lifetime distance and volume totals. Everything is read from
 * g.gl.UserShip[g.gl.SelectedShipIdx], so a ship must be selected before the panel is created.
 * Drill ships hide the shipment-related frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipStatistics : MonoBehaviour {
	public GraphManager _ProfitGraph;
	public StickGraphManager _TonGraph;

	public Text textTitle;
    public Text textCurrentText;
    public Text textProfit;
    public Text textWeight;
    public Text textQuarterText;
	public Text textProfitText;
	public Text textWeightText;
	public Text textTotalDistanceText;
	public Text textTotalDistance;
	public Text textTotalWeightText;
	public Text textTotalWeight;
	public GameObject FrameWeight;
	public GameObject FrameTotalDistance;
	public GameObject FrameTotalWeight;

	private void Start() {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		updateView();
	}

	public void updateView() {
		//update label
		textTitle.text = g.sub_lang.getString("ship_statistics_title");
		textCurrentText.text = g.sub_lang.getString("this_quarter");

		// Index 0 of profit and shipments holds the current quarter, and indices 1 to 12 hold the
		// graph history, so both arrays need at least 13 entries.
		textProfit.text = string.Format("{0}", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].profit[0]));
		// Positive profit is shown in the gold colour that is also used for the graph. Zero or a
		// loss is shown in red.
		if (g.gl.UserShip[g.gl.SelectedShipIdx].profit[0] > 0)
			textProfit.color = new Color32(255, 195, 34, 255);
		else
			textProfit.color = new Color32(255, 50, 0, 255);

		textWeight.text = string.Format("{0}", Currency.currency(g.gl.UserShip[g.gl.SelectedShipIdx].shipments[0]));

		long[] profitValue = new long[12];
		long[] shippingValue = new long[12];
		for (int i = 0; i < 12; i++) {
			profitValue[i] = g.gl.UserShip[g.gl.SelectedShipIdx].profit[i + 1];
			shippingValue[i] = g.gl.UserShip[g.gl.SelectedShipIdx].shipments[i + 1];
		}

		textProfitText.text = g.sub_lang.getString("profit");
		textWeightText.text = g.sub_lang.getString("volume");
		textQuarterText.text = g.sub_lang.getString("quarter");

		// Each graph is configured first, then its frame is drawn, then the series is drawn. The
		// arguments are 12 points with 6 as the second graph setting.
		_ProfitGraph.setDefaultGraphValue(12, 6, profitValue);
		_ProfitGraph.drawDefaultGraphFrame();
		_ProfitGraph.drawGraph(profitValue, new Color32(255, 195, 34, 255));

		_TonGraph.setDefaultGraphValue(12, 6, shippingValue);
		_TonGraph.drawDefaultGraphFrame();
		// A drill still gets an empty tonnage frame, but no series is plotted on it.
		if (g.gl.UserShip[g.gl.SelectedShipIdx].model != (int)Global.SHIP_KIND.DRILL)    //고물
			_TonGraph.drawGraph(shippingValue);

		textTotalDistanceText.text = g.sub_lang.getString("total_distance");
		// Values of 10,000,000 or more switch from currencyL to the currencyLK formatter. The same
		// threshold applies to total volume below.
		if (g.gl.UserShip[g.gl.SelectedShipIdx].total_distance < 10000000)
			textTotalDistance.text = string.Format("{0} nm", Currency.currencyL(g.gl.UserShip[g.gl.SelectedShipIdx].total_distance));
		else
			textTotalDistance.text = string.Format("{0} nm", Currency.currencyLK(g.gl.UserShip[g.gl.SelectedShipIdx].total_distance));

		textTotalWeightText.text = g.sub_lang.getString("total_volume");
		if (g.gl.UserShip[g.gl.SelectedShipIdx].total_volume < 10000000)
			textTotalWeight.text = string.Format("{0} t", Currency.currencyL(g.gl.UserShip[g.gl.SelectedShipIdx].total_volume));
		else
			textTotalWeight.text = string.Format("{0} t", Currency.currencyLK(g.gl.UserShip[g.gl.SelectedShipIdx].total_volume));

		if (g.gl.UserShip[g.gl.SelectedShipIdx].model == (int)Global.SHIP_KIND.DRILL) {
			FrameWeight.SetActive(false);
			FrameTotalDistance.SetActive(false);
			FrameTotalWeight.SetActive(false);

			// The weight caption is blanked separately because textWeightText is not inside the
			// frames hidden above.
			textWeightText.text = string.Empty;
		}
	}

	public void OnClose() {
		Destroy(gameObject);
	}
}
