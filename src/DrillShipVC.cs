/*
 * Shows the details of one drill ship and reacts to actions on it: name, value, quarter profit,
 * sell price, status and lifetime gauge. Start reads the selected ship, tints the water material
 * by the oil field's map height, and prepares the 3D ship model. UpdateView is public, so other
 * code can refresh the lifetime gauge and status. The selected index is kept locally, and it is
 * written back to g.gl.SelectedShipIdx before opening child views that read it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class DrillShipVC : MonoBehaviour
{
	public Text textName, textStatus, textShipValue, textLifetime, textProfitText, textProfit;

	public Text textSellShipTitle, textSellText, textSellPrice;

	public Image imageStatus;

	public Button buttonSell;

	public RectTransform rectTrLifetimeMask;

	public Sprite[] spriteStatus;
	public Canvas canvasSelf;

	public ShipSurface ship_surface;
	public Material water_material;

	/// <summary>
	/// Local copy of the selected ship index, so later changes to g.gl.SelectedShipIdx do not move
	/// this view to another ship. ResetShipIdx keeps it aligned when ships are deleted.
	/// </summary>
	int selected_ship_idx;
	/// <summary>
	/// Last status shown, so the status sprite only changes when the ship's status changes.
	/// </summary>
	int status;
	/// <summary>
	/// Full width of the lifetime mask, captured once and used as the width for 100.
	/// </summary>
	float gauge_width;
	Vector4 original_bump_direction;

	// Use this for initialization
	void Start ()
	{
		g.drill_ship_vc = this;

		selected_ship_idx = g.gl.SelectedShipIdx;

		gauge_width = rectTrLifetimeMask.sizeDelta.x;

		status = g.gl.UserShip [selected_ship_idx].status;

		textProfitText.text = g.sub_lang.getString ("this_quarter");

		textSellShipTitle.text = g.sub_lang.getString ("sell");
		textSellText.text = g.sub_lang.getString ("sell_price");

		buttonSell.GetComponentInChildren <Text>().text = g.sub_lang.getString ("sell");

		textName.text = g.gl.UserShip [selected_ship_idx].name;
		textShipValue.text = Currency.currencyS (g.gl.UserShip [selected_ship_idx].value);
		textProfit.text = Currency.currencyS (g.gl.UserShip [selected_ship_idx].profit [0]);
		// The sell price is 80% of the value, truncated. For example, a value of 1000 shows 800.
		textSellPrice.text = Currency.currencyS ((int)(g.gl.UserShip [g.gl.SelectedShipIdx].value * 0.8F));

		if (g.gl.UserShip [selected_ship_idx].status == (int)Global.SHIP_STATUS.EXPLORING) {
			imageStatus.sprite = spriteStatus [0];
		} else if (g.gl.UserShip [selected_ship_idx].status == (int)Global.SHIP_STATUS.DRILLING) {
			imageStatus.sprite = spriteStatus [1];
		}

		original_bump_direction = new Vector4 (0, 30, 0, 40);
		Color specular_color = new Color (255/255f, 255/255f, 255/255f);

		water_material.SetColor ("_SpecularColor", specular_color);
		water_material.SetVector ("_BumpDirection", original_bump_direction);

		// Maps the oil field's y position to a 267.8 scale, then darkens each color channel
		// linearly with distance from -21. For example, y = 0 gives |21|, so R1 = 36 - 15.4 ≈
		// 20.6, G1 ≈ 62.2 and B1 ≈ 66.7. The checks below set floors so the water never goes
		// darker than the clamp values.
		float y_position = g.gl.OilField [g.gl.UserShip [selected_ship_idx].port [0]].position.y / 1280 * 267.8f;
		float R1 = 36 - Mathf.Abs (y_position + 21) * 0.733333334f;
		float G1 = 114 - Mathf.Abs (y_position + 21) * 2.466666666666667f;
		float B1 = 108 - Mathf.Abs (y_position + 21) * 1.96666666666666666667f;

		float R2 = 72 - Mathf.Abs (y_position + 21) * 1.1f;
		float G2 = 141 - Mathf.Abs (y_position + 21) * 2.9f;
		float B2 = 131 - Mathf.Abs (y_position + 21) * 1.73333333333333333334f;

		if (R1 < 14) {
			R1 = 14;
		}
		if (G1 < 40) {
			G1 = 40;
		}
		if (B1 < 49) {
			B1 = 49;
		}
		if (R2 < 39) {
			R2 = 39;
		}
		if (G2 < 54) {
			G2 = 54;
		}
		if (B2 < 79) {
			B2 = 79;
		}

		water_material.SetColor ("_BaseColor", new Color (R1 / 255, G1 / 255, B1 / 255, 1));
		water_material.SetColor ("_ReflectionColor", new Color (R2 / 255, G2 / 255, B2 / 255, 1));

		ship_surface.updateShipModel ((int)Global.SHIP_KIND.DRILL);
		ship_surface.UpdateShipNameTexture (g.gl.UserShip [selected_ship_idx].idx);

		UpdateView ();
	}

	void Update () {
		// Stops the water's bump motion while game speed is 0, and restores it once time runs
		// again.
		if (GameTimer.GetGameSpeed () == 0) {
			water_material.SetVector ("_BumpDirection", new Vector4 (0, 0, 0, 0));
		} else {
			water_material.SetVector ("_BumpDirection", original_bump_direction);
		}
	}

	public void UpdateView ()
	{
		// Lifetime is scaled as a percentage of the gauge. For example, lifetime 50 with a
		// 200-wide gauge gives 100.
		float value = g.gl.UserShip [selected_ship_idx].lifetime * 0.01f * gauge_width;
		rectTrLifetimeMask.sizeDelta = new Vector2 (value,
			rectTrLifetimeMask.sizeDelta.y);
		textLifetime.text = string.Format ("{0:0.0}", g.gl.UserShip [selected_ship_idx].lifetime);

		if (g.gl.UserShip [selected_ship_idx].status == (int)Global.SHIP_STATUS.EXPLORING) {
			// Elapsed days only appear once the departure time has passed. Before that, just the
			// label is shown.
			if (g.gl.UserShip [selected_ship_idx].depart_time < g.gl.CurrentTime) {				
				textStatus.text = string.Format ("{0} - {1:0.0} days", g.sub_lang.getString ("exploring_oil"), 
					DateFunc.getDayInterval (g.gl.UserShip [selected_ship_idx].depart_time, g.gl.CurrentTime));
			} else {
				textStatus.text = g.sub_lang.getString ("exploring_oil");
			}
		} else {
			textStatus.text = g.sub_lang.getString ("drilling");
		}

		if (status != g.gl.UserShip [selected_ship_idx].status) {
			status = g.gl.UserShip [selected_ship_idx].status;

			if (g.gl.UserShip [selected_ship_idx].status == (int)Global.SHIP_STATUS.EXPLORING) {
				imageStatus.sprite = spriteStatus [0];
			} else if (g.gl.UserShip [selected_ship_idx].status == (int)Global.SHIP_STATUS.DRILLING) {
				imageStatus.sprite = spriteStatus [1];
			}
		}
	}

	void UpdateShipName (string ship_name)
	{
		textName.text = ship_name;

		if( g.game_main_vc != null )
			g.game_main_vc.UpdateShipList ();
	}

    public void ResetShipIdx(int deleted_ship_idx)
    {
        // Removing a ship at or before the selected index shifts later entries down by one. The
        // index is decremented to match.
        if(selected_ship_idx >= deleted_ship_idx)
        {
            selected_ship_idx--;
        }
    }

	public void OnChangeShipName ()
	{
		// Child views read g.gl.SelectedShipIdx, so it is written back from the local copy first.
		g.gl.SelectedShipIdx = selected_ship_idx;

		GameObject reg_vc = Instantiate <GameObject> (Resources.Load <GameObject> ("Subview/Title/RegisterNicknameVC"));
		RegisterNicknameVC register_nickname_vc = reg_vc.GetComponent <RegisterNicknameVC> ();
		// UpdateShipName receives the entered name, updating this view and the main ship list.
		register_nickname_vc.AddRegisterDoneListener (new UnityAction <string>(UpdateShipName));
		register_nickname_vc.InitView (3);

		// One above this canvas, so the child view draws on top.
		int sorting_order = canvasSelf.sortingOrder + 1;
		reg_vc.GetComponent <Canvas>().sortingOrder = sorting_order;
	}

	public void OnShowShipStatistics ()
	{
		g.gl.SelectedShipIdx = selected_ship_idx;

		GameObject vc = Instantiate <GameObject> (Resources.Load <GameObject> ("Subview/Port/ShipStatisticsVC"));
		vc.name = "ShipStatisticsVC";

		int sorting_order = canvasSelf.sortingOrder + 1;
		vc.GetComponent <Canvas>().sortingOrder = sorting_order;
	}

	public void OnSellShip() {
		// Selling is blocked once the game has ended.
		if (g.gl.IsGameEnd)
			return;

		g.gl.PlayEffect (SFX.NORMAL_BUTTON);

		GameObject vc = Instantiate (Resources.Load<GameObject> ("Subview/Port/SellShipConfirmVC"));
		// Passes this view to the confirmation view.
		vc.GetComponent <SellShipConfirmVC> ()._FromView = gameObject;
	}

	public void OnClose ()
	{
		Destroy (gameObject);
	}
}
