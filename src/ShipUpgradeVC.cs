/*
 * Presents the paid upgrade options for the selected ship and renders its 3D model through the
 * shared ShipModelView using view code 0. Start runs initData before updateView because updateView
 * relies on the cached slot names and per-model credit cost. updateView unpacks the same
 * decimal-packed upgrade field as the status window and shows the bonus percentages, which are
 * fixed for bulk ships and taken from globals for other types. It also marks the slots that are
 * already active. Picking a slot opens a confirmation dialog that gets the cost, slot index and a
 * back-reference to this view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipUpgradeVC : MonoBehaviour {
	public ShipStatusVC _ShipStatusVC;
	
	public Text textTitle;
    public Button[] buttonUpgrade;
    public Text[] textUpgradeText;
    public Image[] imageCredit;
    public Text[] textCredit;
    public Text[] textUpgradeEffect;
    public Text textUpgradeSpeed;
    public Text textUpgradeFuel;
    public Text textUpgradeDWT;
	public Text[] textActivate;
    public GameObject[] AniUpgrade;
    public Sprite spriteUpgraded;

    private int[] current_upgrade = new int[5];
    private string[] upgrade_name = new string[5];
    private int upgrade_credit;

	public RenderTexture _RenderShipModel = null;
	
	private void Start() {
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		initData();
		updateView();
	}

	private void initData() {
		// The credit cost depends only on the ship model, so every slot shows the same price.
		upgrade_credit = g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].upgrade_credit;
		upgrade_name[0] = g.sub_lang.getString("speed");
		upgrade_name[1] = g.sub_lang.getString("fuel_efficiency");
		upgrade_name[2] = g.sub_lang.getString("load");
		upgrade_name[3] = g.sub_lang.getString("refrigeration");
		upgrade_name[4] = g.sub_lang.getString("blocking_radiation");
	}

	public void updateView() {
        current_upgrade[0] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 10;
        current_upgrade[1] = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 100) / 10;
        current_upgrade[2] = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 1000) / 100;
        current_upgrade[3] = (g.gl.UserShip[g.gl.SelectedShipIdx].upgrade % 10000) / 1000;
        current_upgrade[4] = g.gl.UserShip[g.gl.SelectedShipIdx].upgrade / 10000;

	    //update label
	    textTitle.text = g.sub_lang.getString("ship_upgrade_title");

		// View 0 sends the camera's output into the _ShipUpgrade render texture.
		g.ship_model_view.changeShipModel(g.gl.UserShip[g.gl.SelectedShipIdx].model, 0);

		for (int i = 0; i < 5; i++) {
		    buttonUpgrade[i].gameObject.SetActive(false);
		    AniUpgrade[i].SetActive(false);
	    }

	    int new_upgrade_fuel;
	    int new_upgrade_speed;
	    int new_upgrade_dwt;
	    // Bulk ships always show +15% fuel, +15% speed and +20% load. Other ship types use the
	    // global ratios.
	    if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == ShipType.BULK) {
		    new_upgrade_fuel = 15;
		    new_upgrade_speed = 15;

		    new_upgrade_dwt = 20;
	    }
	    else {
		    new_upgrade_fuel = g.gl.ShipUpgradeFuelConsumptionRatio;
		    new_upgrade_speed = g.gl.ShipUpgradeSpeedRatio;
		    new_upgrade_dwt = g.gl.ShipUpgradeDwtRatio;
	    }

	    //텍스트 업데이트
	    textUpgradeFuel.text = string.Format("+{0}%", new_upgrade_fuel);
	    textUpgradeSpeed.text = string.Format("+{0}%", new_upgrade_speed);
	    textUpgradeDWT.text = string.Format("+{0}%", new_upgrade_dwt);

	    for (int i = 0; i < 5; i++) {
		    textUpgradeText[i].text = upgrade_name[i];
			// Only the speed and fuel effect strings are format templates that take a percentage.
			// Slots 2 to 4 use their text unchanged.
			if (i == 0) {
				textUpgradeEffect[i].text = string.Format(g.sub_lang.getString($"upgrade_effect_{i}"), new_upgrade_speed);
			}
			else if (i == 1) {
				textUpgradeEffect[i].text = string.Format(g.sub_lang.getString($"upgrade_effect_{i}"), new_upgrade_fuel);
			}
			else {
				textUpgradeEffect[i].text = g.sub_lang.getString($"upgrade_effect_{i}");
			}

		    if (i < 3) {
			    buttonUpgrade[i].gameObject.SetActive(true);
			    if (current_upgrade[i] == 0) {
				    imageCredit[i].gameObject.SetActive(true);
				    textCredit[i].text = upgrade_credit.ToString();
					textActivate[i].text = string.Empty;
			    }
			    else {
				    // An upgraded slot gets its button disabled, the upgraded sprite, no cost icon
				    // and the activating label. There is no branch that re-enables the button.
				    SetGui.SetButtonDisable(buttonUpgrade[i]);
				    buttonUpgrade[i].image.sprite = spriteUpgraded;
				    imageCredit[i].gameObject.SetActive(false);
				    textActivate[i].text = g.sub_lang.getString("upgrade_activating");
			    }
		    }
		    else {
			    // Slot 3 applies only to container ships and slot 4 only to bulk ships, matching
			    // ShipStatusVC.
			    if (g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == ShipType.BULK && i == 4 ||
			        g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].type == ShipType.CONTAINER && i == 3) {
				    buttonUpgrade[i].gameObject.SetActive(true);
				    if (current_upgrade[i] == 0) {
					    imageCredit[i].gameObject.SetActive(true);
					    textCredit[i].text = upgrade_credit.ToString();
					    textActivate[i].text = string.Empty;
				    }
				    else {
						SetGui.SetButtonDisable(buttonUpgrade[i]);
						buttonUpgrade[i].image.sprite = spriteUpgraded;
					    imageCredit[i].gameObject.SetActive(false);
					    textActivate[i].text = g.sub_lang.getString("upgrade_activating");
				    }
			    }
		    }
	    }
    }

	public void OnUpgrade(int upgrade_idx) {
		//정비 신용 유료강화 확인 창
		GameObject prefab = Instantiate(Resources.Load<GameObject>("Subview/Port/UpgradeShipConfirmVC"));
		UpgradeShipConfirmVC upgradeShipConfirm_VC = prefab.GetComponent<UpgradeShipConfirmVC>();
        upgradeShipConfirm_VC._ShipUpgradeVC = this;
		upgradeShipConfirm_VC.textTitle.text = g.sub_lang.getString("upgrade");
		upgradeShipConfirm_VC.textUpgrade.text = upgrade_name[upgrade_idx];
		upgradeShipConfirm_VC.textCredit.text = upgrade_credit.ToString();
        // The cost is passed both as display text and as a number, so the dialog can use the value
        // without parsing the label.
        upgradeShipConfirm_VC.upgrade_credit = upgrade_credit;
		upgradeShipConfirm_VC.textMessage.text = g.sub_lang.getString("upgrade_confirm_message");
		upgradeShipConfirm_VC.textButtonCancel.text = g.sub_lang.getString("cancel");
		upgradeShipConfirm_VC.textButtonOK.text = g.sub_lang.getString("ok");
		// The slot index is the button's position, 0 to 4, the same order as upgrade_name and the
		// packed digits.
		upgradeShipConfirm_VC.upgrade_idx = upgrade_idx;
	}

	public void OnClose() {
		Destroy(gameObject);
	}
}
