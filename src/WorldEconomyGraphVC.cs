using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Draws 40 economy values for each of 8 regions, with the chosen region drawn last and thicker.
/// updateView sets localized labels and scans all 320 values, scaled by 100, for the minimum and
/// maximum that size the graph frame. It then draws the other regions and finally the selected one.
/// </summary>
public class WorldEconomyGraphVC : MonoBehaviour {
	
	public	GraphManager					_EconomyGraph;
	public	Text							textTitle;
	public	Text							textMonthText;
	public	Text							textEconomyText;

	public	Image[]							imageLocalLines;
	public	Text[]							textLocalNames;

	/// <summary>
	/// colorLines[i] colors region i; the colors are filled in Awake through initData.
	/// </summary>
	private Color32[]						colorLines = new Color32[8];
	
	void Awake(){
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		initData ();
	}

	void initData(){
		colorLines [0] = new Color32 (0xff, 0xff, 0xff, 0xff);
		colorLines [1] = new Color32 (0xcc, 0xab, 0x08, 0xff);
		colorLines [2] = new Color32 (0x2d, 0xad, 0x19, 0xff);
		colorLines [3] = new Color32 (0xff, 0x94, 0x4c, 0xff);
		colorLines [4] = new Color32 (0x06, 0x45, 0x78, 0xff);
		colorLines [5] = new Color32 (0xb0, 0x38, 0x37, 0xff);
		colorLines [6] = new Color32 (0x5b, 0xd0, 0xe4, 0xff);
		colorLines [7] = new Color32 (0x78, 0x68, 0x46, 0xff);
	}

	public	void	updateView(int _local_idx){
		//Title setting
		textTitle.text = g.sub_lang.getString ("economy_graph");
		textEconomyText.text=g.sub_lang.getString ("economy_value");
		textMonthText.text=g.sub_lang.getString ("month");		

		// Region 0 shows its name alone; regions 1–7 add their initial in parentheses.
		textLocalNames [0].text = g.sub_lang.getString(string.Format("local_name_{0}",0));
		for (int i = 1; i < 8; i++) {
			textLocalNames[i].text=string.Format("{0}({1})",g.sub_lang.getString(string.Format("local_name_{0}",i)),g.gl.LocalInitialName[i]);
		}

		long[]	d_point_list = new long[40];

		// Values are scaled by 100 and truncated, e.g. 1.237 becomes 123. The minimum starts from
		// the first value and the maximum from 0, so the maximum never goes below 0.
		long	d_min_value = (long)(g.gl.RegionEconomy [0].value [0] * 100F);
		long	d_max_value = 0;
		for (int i = 0; i < 8; i++) {
			for (int j = 0; j < 40; j++) {
				long value = (long)(g.gl.RegionEconomy [i].value [j] * 100F);
				if (d_min_value > value) {
					d_min_value = value;
				}
				if (d_max_value < value) {
					d_max_value = value;
				}
			}
		}

		_EconomyGraph.setDefaultGraphMinMaxValue (40, 6, d_min_value, d_max_value);
		_EconomyGraph.drawDefaultGraphFrame ();

		for (int i = 0; i < 8; i++) {
			// The selected region is skipped here so it is drawn over the others afterwards;
			// _local_idx must be 0–7.
			if (_local_idx != i) {
				for (int j = 0; j < 40; j++) {
					d_point_list [j] = (long)(g.gl.RegionEconomy [i].value [j] * 100F);
				}
				_EconomyGraph.drawGraph (d_point_list, colorLines [i]);
			}
		}

		for (int j = 0; j < 40; j++) {
			d_point_list [j] = (long)(g.gl.RegionEconomy [_local_idx].value [j] * 100F);
		}
		// The width is multiplied on the graph manager for the chosen line only, then restored.
		float saved_line_width = _EconomyGraph.line_width;
		_EconomyGraph.line_width *= 2.5F;
		_EconomyGraph.drawGraph (d_point_list, colorLines [_local_idx]);
		_EconomyGraph.line_width = saved_line_width;
	}

	public void OnClose(){
		Destroy (this.gameObject);
	}

}
