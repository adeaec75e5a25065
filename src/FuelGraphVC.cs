/*
 * Shows a read-only fuel price chart for the selected port. On Start it plays the window sound,
 * sets up the graph with 12, 4 and the port's fuel_price array, draws the frame and a green price
 * line, then fills the localized labels and the current price from fuel_price[0]. OnClose destroys
 * the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuelGraphVC : MonoBehaviour
{
	public GraphManager _GraphManager;
	
	public Text textTitle;
	public Text textFuelPriceText;
	public Text textXText;
	public Text textYText;
	public Text textCurrentPriceText;
	public Text textCurrentPrice;
	
	void Start ()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		_GraphManager.setDefaultGraphValue(12, 4, g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price);
		_GraphManager.drawDefaultGraphFrame();
		_GraphManager.drawGraph(g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price, Color.green);

		updateView();
	}

	private void updateView()
	{
		textTitle.text = g.sub_lang.getString("fuel_graph");
		textFuelPriceText.text = g.sub_lang.getString("fuel_price");
		textXText.text = g.sub_lang.getString("month");
		textYText.text = g.sub_lang.getString("price");
		textCurrentPriceText.text = g.sub_lang.getString("current");
		textCurrentPrice.text = string.Format("${0} /ton", Currency.currency(g.gl.PortInfo[g.gl.SelectedPortIdx].fuel_price[0]));
	}

	public void OnClose()
	{
		Destroy(this.gameObject);
	}
}
