/*
 * Fills a short summary panel for the selected port and, on request, opens the full PortDetailVC
 * window, closing any open game tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortInfo : MonoBehaviour {

	public Image imageFlag;
	public Text textPortName;
	public Text textPortOwner;
	public Text textLocalName;
	public Text textFuelPrice;
	public Text textEconomicIndex;

	public Button buttonInfo;

	public void updateView() {
		imageFlag.sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.SelectedPortIdx].country_idx);
		textPortName.text = g.gl.PortInfo [g.gl.SelectedPortIdx].name;
		textPortOwner.text = g.gl.PortInfo [g.gl.SelectedPortIdx].owner;
		// Uses the LocalInitialName table for the region, not the localized name shown in the
		// detail window.
		textLocalName.text = g.gl.LocalInitialName [g.gl.PortInfo [g.gl.SelectedPortIdx].region_idx];
		textFuelPrice.text = string.Format ("${0}", Currency.currency(g.gl.PortInfo [g.gl.SelectedPortIdx].fuel_price [0]));
		textEconomicIndex.text = string.Format ("{0}", (int)(g.gl.PortInfo [g.gl.SelectedPortIdx].business_level * g.gl.RegionEconomy [g.gl.PortInfo [g.gl.SelectedPortIdx].region_idx].value [0]));
	}

	public void OnPortDetail() {
		// The detail window reads g.gl.SelectedPortIdx itself, so nothing is passed to it.
		Instantiate (Resources.Load<GameObject> ("Subview/Port/PortDetailVC"));
		if (g.game_tip != null) {
			g.game_tip.OnClose ();
		}
	}
}
