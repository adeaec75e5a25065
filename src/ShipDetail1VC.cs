/*
 * Shows and edits the details of one owned ship in a Unity UI panel: name, operation kind, ports,
 * contract cargo, gauges for load, maintenance, fuel and lifetime, upgrades and speed. Load
 * registers the panel in g.ship_detail1_vc, then InitView picks the ship index, builds the layout
 * that depends on operation type and caches widths. UpdateView refreshes the values that change
 * over time and relies on the state InitView sets. Button handlers build backtick-separated
 * messages and send them with RequestToServer, tagging each with a REQUEST value.
 * ResponseFromServer matches that tag, writes the server's result into g.gl.UserShip and redraws.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ShipDetail1VC : NetworkObject
{

    /// <summary>
    /// Tags for server requests: RequestToServer receives the value and ResponseFromServer branches
    /// on it. Both stop buttons share UPDATE_NEXT_PORT_STOP.
    /// </summary>
    private enum REQUEST
    {
        UPDATE_NEXT_PORT_STOP,
        CHANGE_SPEED
    }

    public Text textName;

    public Text textOperationType;
    public Text textStopNextPort;
    public Text textStopEveryPort;
    public Text textMaintenance;
    public Text textFuel;
    public Text textWeight;
    public Text textLifetime;
    public Text textShipValue;
    public Text textUpgradeTitle;

    public Text textSpeedTitle;
    public Text textSpeed;

    public Text textRemainingDay;
    public Text textDistance;

    public Text[] textPortName;
    public Text[] textRegularPortName;

    public Image imageType;
    public Image imageOperation;
    public Image imageStatus;
    public Image imageShipWarning;
    public Image imageStopNextPortCheck;
    public Image imageStopEveryPortCheck;
    public Image[] imageNationalFlag;
    public Image[] imageRegularNationalFlag;
    public Image[] imageRegularPortLine;
    public Image[] imageUpgradeBg;
    public Image[] imageUpgradeIcon;

    public Button buttonChangeShipName;
    public Button buttonStopNextPort;
    public Button buttonStopEveryPort;

    public Sprite spriteArrow;
    public Sprite[] spriteShipType;
    public Sprite[] spriteOperation;
    public Sprite[] spriteUpgradeIconBg;
    public Sprite[] spriteStatus;

    public Slider sliderSpeed;

    public RectTransform rectTrFrame;
    public RectTransform rectTrOperationFrame;
    public RectTransform rectTrRegularPortFrame;
    public RectTransform rectTrContractFrame;
    public RectTransform rectTrMaintenanceMask;
    public RectTransform rectTrFuelMask;
    public RectTransform rectTrWeightMask;
    public RectTransform rectTrLifetimeMask;

    public ContractItemPointer[] contract_item_pointers;

    public GameObject regular_operation_group;

    public LongTermContractListUnit long_term_contract_list_unit;

    /// <summary>
    /// Image components of contract_item_pointers, filled in InitView in the same order, so index i
    /// here belongs to pointer i; OnShowContract flashes them.
    /// </summary>
    private Image[] image_contract_item_bg;

    /// <summary>
    /// Full gauge width in pixels, read once in InitView from the maintenance mask before
    /// UpdateView resizes that mask; the weight, maintenance, fuel and lifetime gauges all scale
    /// against it.
    /// </summary>
    private float gauge_width;

    /// <summary>
    /// Index into g.gl.UserShip for the shown ship. It is set in InitView and shifted by
    /// ResetShipIdx when an entry at a lower or equal index is removed.
    /// </summary>
    private int selected_ship_idx;

    /// <summary>
    /// Value sent by the last stop request, kept so ResponseFromServer knows which stop flag to set
    /// once the server accepts it.
    /// </summary>
    private long port_stop;

    /// <summary>
    /// InitView must run before UpdateView, since UpdateView reads selected_ship_idx and
    /// gauge_width, which InitView sets.
    /// </summary>
    public void Load()
    {
        gameObject.SetActive(true);

        g.ship_detail1_vc = this;

        InitView();

        UpdateView();
    }

    /// <summary>
    /// Clears the global reference set in Load; OnClose reaches here through Destroy.
    /// </summary>
    private void OnDestroy()
    {
        g.ship_detail1_vc = null;
    }

    /// <summary>
    /// Builds the parts of the panel that depend on the ship's fixed setup: operation kind, ports,
    /// contract rows, upgrades, weight gauge and speed slider. It also hides the contract popup
    /// and, once the game is over, disables renaming.
    /// </summary>
    private void InitView()
    {
        // The ship chosen in the long-term contract detail is used only when one is set there and
        // a port view exists; every other case uses the general selection g.gl.SelectedShipIdx.
        if (g.gl.SelectedShipIdxInLongTermContractDetail == -1)
        {
            selected_ship_idx = g.gl.SelectedShipIdx;
        }
        else
        {
            if (g.port_vc == null)
            {
                selected_ship_idx = g.gl.SelectedShipIdx;
            }
            else
            {
                selected_ship_idx = g.gl.SelectedShipIdxInLongTermContractDetail;
            }
        }

        int operation_type = g.gl.UserShip[selected_ship_idx].regular_operation;
        if (g.gl.UserShip[selected_ship_idx].regular_operation == 0) 
        { 
            textOperationType.text = g.sub_lang.getString("unregular_operation");
        }
        else            
        {
            textOperationType.text = g.sub_lang.getString("regular_operation");
        }
        textStopNextPort.text = g.sub_lang.getString("stop_next_port");
        textStopEveryPort.text = g.sub_lang.getString("stop_every_port");

        textUpgradeTitle.text = g.sub_lang.getString("upgrade");
        textSpeedTitle.text = g.sub_lang.getString("ship_speed");

        textName.text = g.gl.UserShip[selected_ship_idx].name;

        // check 3,4 type
        int ship_type_code = g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type;
        // Types at or above 3 shift down by one to index spriteShipType, so types 3 and 4 use
        // sprites 2 and 3.
        if (ship_type_code >= 3)
        {
            ship_type_code--;
        }
        imageType.sprite = spriteShipType[ship_type_code];
        // regular_operation doubles as the sprite index, 0 being unregular.
        imageOperation.sprite = spriteOperation[g.gl.UserShip[selected_ship_idx].regular_operation];

        // Unregular ships show only their destination port, port[1], and the frame and contract
        // list are resized and moved for the shorter layout.
        if (g.gl.UserShip[selected_ship_idx].regular_operation == 0)
        {
            textPortName[0].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[1]].name;
            textPortName[1].gameObject.SetActive(false);
            imageNationalFlag[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[1]].country_idx);
            imageNationalFlag[1].gameObject.SetActive(false);

            rectTrFrame.sizeDelta = new Vector2(rectTrFrame.sizeDelta.x, 630);
            rectTrContractFrame.anchoredPosition = new Vector2(0, -211);
            rectTrRegularPortFrame.gameObject.SetActive(false);
            regular_operation_group.SetActive(false);
        }
        else
        {
            int regular_port_num;
            // The regular route holds 2 to 4 ports in port[2] to port[5], a negative entry marking
            // an unused slot; only port[4] and port[5] are tested, so port[2] and port[3] are
            // taken as present. Example: port[4]=7 and port[5]=-1 gives 3 ports.
            if (g.gl.UserShip[selected_ship_idx].port[5] >= 0) regular_port_num = 4;
            else if (g.gl.UserShip[selected_ship_idx].port[4] >= 0) regular_port_num = 3;
            else regular_port_num = 2;

            for (int i = 0; i < regular_port_num; i++)
            {
                textRegularPortName[i].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i + 2]].name;
                imageRegularNationalFlag[i].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i + 2]].country_idx);
            }
            // Name and flag slots beyond the route length are hidden.
            for (int i = regular_port_num; i < textRegularPortName.Length; i++)
            {
                textRegularPortName[i].gameObject.SetActive(false);
                imageRegularNationalFlag[i].gameObject.SetActive(false);
            }
            // With two ports both extra connector lines are hidden and the frame moves sideways;
            // with three or more the first connector becomes a rotated arrow, and with exactly
            // three the last connector is hidden as well.
            if (g.gl.UserShip[selected_ship_idx].port[4] < 0)
            {
                imageRegularPortLine[1].gameObject.SetActive(false);
                imageRegularPortLine[2].gameObject.SetActive(false);
                rectTrRegularPortFrame.anchoredPosition = new Vector2(221, rectTrRegularPortFrame.anchoredPosition.y);
            }
            else
            {
                imageRegularPortLine[0].sprite = spriteArrow;
                imageRegularPortLine[0].rectTransform.sizeDelta = new Vector2(32, 32);
                imageRegularPortLine[0].transform.localRotation = Quaternion.Euler(0, 0, 270);
                if (g.gl.UserShip[selected_ship_idx].port[5] < 0)
                {
                    imageRegularPortLine[2].gameObject.SetActive(false);
                    rectTrRegularPortFrame.anchoredPosition = new Vector2(112, rectTrRegularPortFrame.anchoredPosition.y);
                }
            }
        }

        // The cached backgrounds line up one-to-one with contract_item_pointers.
        image_contract_item_bg = new Image[contract_item_pointers.Length];
        for (int i = 0; i < contract_item_pointers.Length; i++)
            image_contract_item_bg[i] = contract_item_pointers[i].GetComponent<Image>();


        // Six contract slots are read; an item of 0 or below marks an empty slot and hides its
        // row. Unregular rows show destination port, flag and fare here; regular rows hide flag
        // and transport-rate fields, and their weight and fare texts are filled in UpdateView.
        for (int i = 0; i < 6; i++)
        {
            if (g.gl.UserShip[selected_ship_idx].contract_item[i] <= 0)
            {
                contract_item_pointers[i].gameObject.SetActive(false);
                continue;
            }

            int item_idx = g.gl.UserShip[selected_ship_idx].contract_item[i];
            contract_item_pointers[i].imageContractItem.sprite = g.gl.ContractItemSmall[item_idx];
            contract_item_pointers[i].textContractItem.text = g.sub_lang.getString(string.Format("item_{0}", item_idx));

            bool is_warning = false;

            if (operation_type == (int)GlobalInfo.SHIP_OPERATION_TYPE.UNREGULAR)
            {
                int dest_port_idx = g.gl.UserShip[selected_ship_idx].contract_port_to[i];
                contract_item_pointers[i].imageContractItemNationalFlag.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[dest_port_idx].country_idx);
                contract_item_pointers[i].textContractDestination.text = g.gl.PortInfo[dest_port_idx].name;                
                contract_item_pointers[i].textContractFareOrRemainMonth.text = Currency.currencyLS(g.gl.UserShip[selected_ship_idx].contract_fare[i]);

                // 5년 계약 운임 판매 선박의 경우 미리 계산 불가능
                if (g.gl.UserShip[selected_ship_idx].contract_deadline[i] > 0)
                {
                    // A positive deadline earlier than the ship's arrival time raises the warning
                    // icon on that row; the remaining days for it are written by UpdateView.
                    if (g.gl.UserShip[selected_ship_idx].contract_deadline[i] < g.gl.UserShip[selected_ship_idx].arrival_time) is_warning = true;
                }
                else
                {
                    contract_item_pointers[i].textContractTransportRate.text = string.Empty;
                }
            }
            else
            {
                contract_item_pointers[i].imageContractItemNationalFlag.gameObject.SetActive(false);
                contract_item_pointers[i].textContractTransportRate.gameObject.SetActive(false);
            }

            contract_item_pointers[i].imageContractWarning.gameObject.SetActive(is_warning);
        }

        // Stop buttons exist only for regular ships, which also never show contract slots 4 and 5.
        if (operation_type == (int)GlobalInfo.SHIP_OPERATION_TYPE.UNREGULAR)
        {
            buttonStopNextPort.gameObject.SetActive(false);
            buttonStopEveryPort.gameObject.SetActive(false);
        }
        else
        {
            buttonStopNextPort.gameObject.SetActive(true);
            buttonStopEveryPort.gameObject.SetActive(true);

            for (int i = 4; i < 6; i++)
                contract_item_pointers[i].gameObject.SetActive(false);
        }

        gauge_width = rectTrMaintenanceMask.sizeDelta.x;

        // The load ratio scales the width: loads 3,000 of dwt 12,000 on a 200-pixel gauge gives
        // 50. The text shows loads in green.
        float mask_width = (float)g.gl.UserShip[selected_ship_idx].loads / (float)g.gl.UserShip[selected_ship_idx].dwt * gauge_width;
        rectTrWeightMask.sizeDelta = new Vector2(mask_width, rectTrWeightMask.sizeDelta.y);

        textWeight.text = string.Format("<color=#55DB55>{0}</color> / {1} t",
            Currency.currency(g.gl.UserShip[selected_ship_idx].loads),
            Currency.currency(g.gl.UserShip[selected_ship_idx].dwt));

        // upgrade packs five levels as decimal digits, lowest digit first; each level indexes the
        // background sprite, and a level of 0 dims the icon. Example: 120 gives levels 0, 2, 1, 0,
        // 0.
        int upgrade = g.gl.UserShip[selected_ship_idx].upgrade;
        int[] upgrade_level = new int[5];
        for (int i = 0; i < 5; i++)
        {
            upgrade_level[i] = upgrade % 10;
            upgrade /= 10;
            imageUpgradeBg[i].sprite = spriteUpgradeIconBg[upgrade_level[i]];
            if (upgrade_level[i] == 0) imageUpgradeIcon[i].color = new Color(1, 1, 1, 0.6f);
        }

        // Cargo ships move the tanker icon into the bulk icon's place and hide bulk; bulk ships
        // hide tanker; every other type hides both.
        if (g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type == (int)GlobalInfo.SHIP_TYPE.Cargo)
        {
            imageUpgradeBg[(int)GlobalInfo.UPGRADE_INDEX.TANKER].rectTransform.anchoredPosition = imageUpgradeBg[(int)GlobalInfo.UPGRADE_INDEX.BULK].rectTransform.anchoredPosition;
            imageUpgradeBg[(int)GlobalInfo.UPGRADE_INDEX.BULK].gameObject.SetActive(false);
        }
        else if (g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].type == (int)GlobalInfo.SHIP_TYPE.Bulk)
        {
            imageUpgradeBg[(int)GlobalInfo.UPGRADE_INDEX.TANKER].gameObject.SetActive(false);
        }
        else
        {
            imageUpgradeBg[(int)GlobalInfo.UPGRADE_INDEX.BULK].gameObject.SetActive(false);
            imageUpgradeBg[(int)GlobalInfo.UPGRADE_INDEX.TANKER].gameObject.SetActive(false);
        }

        // Speed in knots is the ship's regular_speed times the factor for its speed level, and the
        // slider holds the level, not the knots. Example: regular_speed 20 at a factor of 0.8
        // shows 16.0 kn.
        textSpeed.text = string.Format("{0:0.0} kn", g.gl.UserShip[selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[selected_ship_idx].speed]);
        sliderSpeed.value = (float)g.gl.UserShip[selected_ship_idx].speed;

        // 스크롤 유닛 초기화
		long_term_contract_list_unit.transform.parent.gameObject.SetActive(false);

        // After the game ends, the rename button is disabled.
        if (g.gl.IsGameEnd) SetGui.SetButtonDisable(buttonChangeShipName);
	}

    /// <summary>
    /// Refreshes the values that change during play and runs again after each accepted server
    /// response. It fills contract rows, port names, status, gauges, travel time and distance, stop
    /// checkmarks and slider availability.
    /// </summary>
    public void UpdateView()
	{
        int operation_type = g.gl.UserShip[selected_ship_idx].regular_operation;
        if (operation_type == (int)GlobalInfo.SHIP_OPERATION_TYPE.UNREGULAR)
        {
            // Unregular rows update only their remaining time to the deadline, showing 0.0 days
            // once it has passed. The loop stops at the first empty slot, so rows after it are not
            // touched.
            for (int i = 0; i < 6; i++)
            {
                if (g.gl.UserShip[selected_ship_idx].contract_item[i] <= 0) break;

                if (g.gl.UserShip[selected_ship_idx].contract_deadline[i] > 0)
                {
                    float remain_day = 0f;
                    if (g.gl.CurrentTime < g.gl.UserShip[selected_ship_idx].contract_deadline[i])
                    {
                        remain_day = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[selected_ship_idx].contract_deadline[i]);
                    }
                    contract_item_pointers[i].textContractTransportRate.text = string.Format("{0:0.0} days", remain_day);
                }
            }

            buttonStopNextPort.gameObject.SetActive(false);
            buttonStopEveryPort.gameObject.SetActive(false);
        }
        else
        {
            // Regular rows show contracted weight and fare. The weight gauge is also redrawn here,
            // whereas for unregular ships it is drawn only in InitView.
            for (int i = 0; i < 6; i++)
            {
                if (g.gl.UserShip[selected_ship_idx].contract_item[i] <= 0)
                {
                    contract_item_pointers[i].gameObject.SetActive(false);
                    continue;
                }

                int item_idx = g.gl.UserShip[selected_ship_idx].contract_item[i];
                contract_item_pointers[i].imageContractItem.sprite = g.gl.ContractItemSmall[item_idx];
                contract_item_pointers[i].textContractItem.text = g.sub_lang.getString(string.Format("item_{0}", item_idx));
                contract_item_pointers[i].textContractDestination.text = string.Format("{0} ton", Currency.currency(g.gl.UserShip[selected_ship_idx].contract_weight[i]));
                contract_item_pointers[i].textContractFareOrRemainMonth.text = Currency.currencyLS(g.gl.UserShip[selected_ship_idx].contract_fare[i]);
            }

            buttonStopNextPort.gameObject.SetActive(true);
            buttonStopEveryPort.gameObject.SetActive(true);

            float mask_width = (float)g.gl.UserShip[selected_ship_idx].loads / (float)g.gl.UserShip[selected_ship_idx].dwt * gauge_width;
            rectTrWeightMask.sizeDelta = new Vector2(mask_width, rectTrWeightMask.sizeDelta.y);

            textWeight.text = string.Format("<color=#55DB55>{0}</color> / {1} t",
                Currency.currency(g.gl.UserShip[selected_ship_idx].loads),
                Currency.currency(g.gl.UserShip[selected_ship_idx].dwt));

            // On route, the leg from port[0] to port[1] is shown with both names; in port, only
            // port[1] is shown.
            if (g.gl.UserShip[selected_ship_idx].IsOnRoute())
            {
                regular_operation_group.SetActive(true);

                textPortName[1].gameObject.SetActive(true);
                imageNationalFlag[1].gameObject.SetActive(true);
                for (int i = 0; i < 2; i++)
                {
                    textPortName[i].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i]].name;
                    imageNationalFlag[i].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[i]].country_idx);
                }
            }
            else
            {
                regular_operation_group.SetActive(false);

                textPortName[1].gameObject.SetActive(false);
                imageNationalFlag[1].gameObject.SetActive(false);

                textPortName[0].text = g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[1]].name;
                imageNationalFlag[0].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserShip[selected_ship_idx].port[1]].country_idx);
            }

            // The status value is used directly as the sprite index except for events: a storm
            // event shows the bad-weather sprite and any other event shows the unavailable sprite.
            int status_sprite_idx = g.gl.UserShip[selected_ship_idx].status;
            if (g.gl.UserShip[selected_ship_idx].status == (int)GlobalInfo.SHIP_STATUS.UNAVAILABLE)
            {
                status_sprite_idx = (int)GlobalInfo.SHIP_STATUS.UNAVAILABLE;
            }
            else if(g.gl.UserShip[selected_ship_idx].status == (int)GlobalInfo.SHIP_STATUS.EVENT)
            {
                if (g.gl.UserShip[selected_ship_idx].event_type == (int)GlobalInfo.SHIP_EVENT_TYPE.STORM)
                {
                    status_sprite_idx = (int)GlobalInfo.SHIP_STATUS.ON_BAD_WEATHER;
                }                
                else
                {
                    status_sprite_idx = (int)GlobalInfo.SHIP_STATUS.UNAVAILABLE;
                }                
            }
            imageStatus.sprite = spriteStatus[status_sprite_idx];
        }

        textShipValue.text = Currency.currencyS(g.gl.UserShip[selected_ship_idx].value);
        // The warning icon shows when maintenance is at most 60 or lifetime is at most 10.
        if (g.gl.UserShip[selected_ship_idx].maintenance <= 60 || g.gl.UserShip[selected_ship_idx].lifetime <= 10)
        {
            imageShipWarning.gameObject.SetActive(true);
        }
        else
        {
            imageShipWarning.gameObject.SetActive(false);
        }

        // Maintenance and lifetime are scaled as 0 to 100 values: maintenance 75 on a 200-pixel
        // gauge gives a 150-pixel mask.
        float mask_width2 = g.gl.UserShip[selected_ship_idx].maintenance * 0.01f * gauge_width;
        rectTrMaintenanceMask.sizeDelta = new Vector2(mask_width2, rectTrMaintenanceMask.sizeDelta.y);
        textMaintenance.text = string.Format("{0:0.0}", g.gl.UserShip[selected_ship_idx].maintenance);

        // Fuel fills the gauge by its share of the model's tank; the text drops the fraction of
        // fuel_level.
        float mask_width3 = g.gl.UserShip[selected_ship_idx].fuel_level / g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].fuel_tank * gauge_width;
        rectTrFuelMask.sizeDelta = new Vector2(mask_width3, rectTrFuelMask.sizeDelta.y);
        textFuel.text = string.Format("{0} / {1} t",
            Currency.currency((int)g.gl.UserShip[selected_ship_idx].fuel_level), Currency.currency(g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].fuel_tank));

        float mask_width4 = g.gl.UserShip[selected_ship_idx].lifetime * 0.01f * gauge_width;
        rectTrLifetimeMask.sizeDelta = new Vector2(mask_width4, rectTrLifetimeMask.sizeDelta.y);
        textLifetime.text = string.Format("{0:0.0}", g.gl.UserShip[selected_ship_idx].lifetime);

        // Remaining days count down to arrival_time and show 0 days once it has passed. Distance
        // is the full leg from port[0] to port[1], not the part left. Both are blank in port.
        if (g.gl.UserShip[selected_ship_idx].IsOnRoute())
        {
            if (g.gl.CurrentTime < g.gl.UserShip[selected_ship_idx].arrival_time)
            {
                textRemainingDay.text = string.Format("{0:0.0} days",
                    DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[selected_ship_idx].arrival_time));
            }                
            else
            {
                textRemainingDay.text = "0 days";
            }
            
            textDistance.text = string.Format("{0} nm",
                Currency.currency((int)g.gl.RouteDistance[g.gl.UserShip[selected_ship_idx].port[0], g.gl.UserShip[selected_ship_idx].port[1]]));
        }
        else
        {
            textRemainingDay.text = string.Empty;
            textDistance.text = string.Empty;
        }

        // Checkmarks update only while their buttons are active, which the operation-type branch
        // above decides.
        if (buttonStopNextPort.gameObject.activeSelf)
        {
            imageStopNextPortCheck.gameObject.SetActive(g.gl.UserShip[selected_ship_idx].next_port_stop_time > 0);
        }
        if (buttonStopEveryPort.gameObject.activeSelf)
        {
            imageStopEveryPortCheck.gameObject.SetActive(g.gl.UserShip[selected_ship_idx].every_port_stop > 0);
        }


        // Speed cannot be changed for an unregular ship that is hired and counts as an
        // urgent-contract ship.
        if (g.gl.UserShip[selected_ship_idx].regular_operation == (int)GlobalInfo.SHIP_OPERATION_TYPE.UNREGULAR && 
            g.gl.UserShip[selected_ship_idx].status == (int)GlobalInfo.SHIP_STATUS.HIRED && Function.IsUrgentContractShip(selected_ship_idx))
        {
            sliderSpeed.interactable = false;
        }
        else
        {
            sliderSpeed.interactable = true;
        }

    }

	// Update ShipName
	void UpdateShipName(string ship_name)
	{
		// Called by the rename dialog through AddRegisterDoneListener with the new name; it also
		// refreshes the main ship list when that view exists.
		textName.text = ship_name;

		if (g.game_main_vc != null) g.game_main_vc.UpdateShipList();
	}

	/// <summary>
	/// Keeps selected_ship_idx on the same ship after another entry is removed from g.gl.UserShip.
	/// Example: shown 5 and removed 3 gives 4. A removed index equal to the selection also
	/// decrements it.
	/// </summary>
	public void ResetShipIdx(int deleted_ship_idx)
	{
		if (selected_ship_idx >= deleted_ship_idx) selected_ship_idx--;
	}

	public void OnChangeShipName()
	{
		// Publishes the panel's index as the global selection before the dialog is created.
		g.gl.SelectedShipIdx = selected_ship_idx;

		// Title View 호출 후 코드 수행해야 함
		GameObject prefab = (GameObject)Resources.Load("Subview/Title/RegisterNicknameVC");
		GameObject go = Instantiate(prefab);
		go.GetComponent<RegisterNicknameVC>().AddRegisterDoneListener(UpdateShipName);
		go.GetComponent<RegisterNicknameVC>().InitView(3);
        // One sorting order above this panel's canvas, so the dialog draws on top.
        int cur_sorting_order = GetComponent<Canvas>().sortingOrder;
        go.GetComponent<Canvas>().sortingOrder = cur_sorting_order + 1;
    }

    /// <summary>
    /// Toggles the next-port stop: it sends 0 to clear an existing stop, or the current game time
    /// to set one. Fields are joined by a backtick and a space, ending with user id and password.
    /// </summary>
    public void OnStopNextPort()
    {
        port_stop = g.gl.UserShip[selected_ship_idx].next_port_stop_time > 0 ? 0 : g.gl.CurrentTime;

        // request to the server
        string message = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
                Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserShip[selected_ship_idx].idx, port_stop, g.gl.UserID, g.gl.Passwd);

        RequestToServer("ship/update_next_port_stop.php", message, true, (int)REQUEST.UPDATE_NEXT_PORT_STOP);
    }

    public void OnStopEveryPort()
    {
        // Toggles stopping at every port: 0 clears it and UNLIMITED sets it. It uses the same
        // endpoint and request tag as OnStopNextPort, so the response tells the two apart only
        // through port_stop.
        port_stop = g.gl.UserShip[selected_ship_idx].every_port_stop > 0 ? 0 : (int)GlobalInfo.SPECIAL_SHIP_EVENT_VALUE.UNLIMITED;

        // request to the server
        string message = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
                Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserShip[selected_ship_idx].idx, port_stop, g.gl.UserID, g.gl.Passwd);
        
        RequestToServer("ship/update_next_port_stop.php", message, true, (int)REQUEST.UPDATE_NEXT_PORT_STOP);
    }

    /// <summary>
    /// Preview while dragging: updates the knots text for the slider level without storing it or
    /// contacting the server; OnUpdateSliderSpeed commits the change.
    /// </summary>
    public void OnChangeSpeed()
    {
        int new_speed = (int)sliderSpeed.value;
        textSpeed.text = string.Format("{0:0.0} kn", g.gl.UserShip[selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel[new_speed]);
    }

    /// <summary>
    /// Commits a new speed level when it differs from the stored one, after checking that fuel
    /// suffices. When the check fails, the slider returns to the stored level.
    /// </summary>
    public void OnUpdateSliderSpeed() 
    {
        if ((int)sliderSpeed.value != g.gl.UserShip[selected_ship_idx].speed)
        {
            // 연료 체크
            bool can_be_changed = true;
            int new_speed = (int)sliderSpeed.value;
            if (g.gl.UserShip[selected_ship_idx].regular_operation == (int)GlobalInfo.SHIP_OPERATION_TYPE.UNREGULAR)
            {
                if (g.gl.UserShip[selected_ship_idx].IsOnRoute())
                {
                    // The remaining distance is rebuilt from the remaining days at the current
                    // speed, then divided by the daily distance at the new speed. Example: 2 days
                    // at 10 kn is 480; at 12 kn that takes 1.666 days, floored to 1.66.
                    float remain_day = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[selected_ship_idx].arrival_time);
                    if (remain_day < 0f)
                    {
                        remain_day = 0f;
                    }

                    float remain_hour = remain_day * g.gl.UserShip[selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[selected_ship_idx].speed] * 24;
                    float new_remain_day = remain_hour / (g.gl.UserShip[selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel[new_speed] * 24);
                    new_remain_day = Mathf.FloorToInt(new_remain_day * 100) / 100.0f;
                    
                    // Fuel needed scales with load: an empty ship uses 10% of the per-day rate and
                    // a full one 100%, so half-loaded gives 0.55. The current fuel_level must
                    // cover it.
                    float new_remain_fuel = g.gl.UserShip[selected_ship_idx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[new_speed] *
                        (0.1f + 0.9f * ((float)g.gl.UserShip[selected_ship_idx].loads / g.gl.UserShip[selected_ship_idx].dwt)) * new_remain_day;

                    if (g.gl.UserShip[selected_ship_idx].fuel_level < new_remain_fuel) can_be_changed = false;
                }
                else
                {
                    // An unregular ship in port keeps its speed; the slider snaps back with no
                    // message.
                    sliderSpeed.value = (float)g.gl.UserShip[selected_ship_idx].speed;
                    return;
                }
            }
            else
            {
                int max_section;
                // A regular route has one leg fewer than its ports, so 4 ports give 3 legs. Each
                // leg from port[2+i] to port[3+i] must be coverable by a full tank at the new
                // speed, with no load factor.
                if (g.gl.UserShip[selected_ship_idx].port[5] >= 0) max_section = 3;
                else if (g.gl.UserShip[selected_ship_idx].port[4] >= 0) max_section = 2;
                else max_section = 1;
                for (int i = 0; i < max_section; i++)
                {
                    float new_remain_day = g.gl.RouteDistance[g.gl.UserShip[selected_ship_idx].port[2 + i], g.gl.UserShip[selected_ship_idx].port[3 + i]] / (g.gl.UserShip[selected_ship_idx].regular_speed * g.gl.ShipSpeedLevel[new_speed] * 24);
                    float new_remain_fuel = g.gl.UserShip[selected_ship_idx].fuel_consumption * g.gl.ShipUsedFuelBySpeed[new_speed] * new_remain_day;

                    if (g.gl.ShipInfo[g.gl.UserShip[selected_ship_idx].model].fuel_tank < new_remain_fuel) can_be_changed = false;
                }
            }
            if (!can_be_changed)
            {
                // Shown when any fuel check fails, after which the stored level is restored.
                ShowMessageBox(1, 107);
                sliderSpeed.value = (float)g.gl.UserShip[selected_ship_idx].speed;
                return;
            }
            
            // The game timer stops before the request. ResponseFromServer resumes it, so
            // arrival_time cannot move while the change is in flight.
            g.game_timer.StopTimer(0);
 
            // The server gets 1 when the ship is on route.
            int is_on_route = 0;
            if (g.gl.UserShip[selected_ship_idx].IsOnRoute()) is_on_route = 1;
                        
            // request to the server
            string message = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}",
                    Global.GetRequestID(), g.gl.UserShip[selected_ship_idx].idx, new_speed, is_on_route, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            
            // Field order differs from the stop requests: the ship idx comes before the current
            // time.
            RequestToServer("ship/change_speed_1.php", message, true, (int)REQUEST.CHANGE_SPEED);                    
        }
    }

	public void OnShowShipStatistics()
	{
		// Publishes the selection globally and opens the statistics view above this panel, named
		// ShipStatisticsVC in the hierarchy.
		g.gl.SelectedShipIdx = selected_ship_idx;
		GameObject prefab = (GameObject)Resources.Load("Subview/Port/ShipStatisticsVC");
		GameObject go = Instantiate(prefab);
		go.name = "ShipStatisticsVC";
        int cur_sorting_order = GetComponent<Canvas>().sortingOrder;
        go.GetComponent<Canvas>().sortingOrder = cur_sorting_order + 1;
    }

	// ********** Contract Button ********** //
	// show Laycan
	public void OnShowContract(int item_idx)
	{
		// Only regular ships react: the tapped row turns white, then fades out over 0.1 s after a
		// 0.14 s delay. Unregular ships return at once.
		if (g.gl.UserShip[selected_ship_idx].regular_operation == (int)GlobalInfo.SHIP_OPERATION_TYPE.REGULAR)
		{
            image_contract_item_bg[item_idx].color = Color.white;
            image_contract_item_bg[item_idx].DOFade(0, 0.1f).SetDelay(0.14f);
        }
		else return;
		
		// Only long-term freight contracts have details to show.
		if (g.gl.UserShip[selected_ship_idx].contract_type[item_idx] != (int)GlobalInfo.CONTRACT_TYPE.LT_FREIGHT) return;
		
		// Finds the long-term contract whose idx matches the slot's contract_id and that is still
		// on execution. If none matches, the index stays -1 and nothing opens.
		int contract_long_idx = -1;
		for (int i = 0; i < g.gl.UserLongContractNum; i++)
		{
			if (g.gl.UserLongContract[i].idx == g.gl.UserShip[selected_ship_idx].contract_id[item_idx] && 
					g.gl.UserLongContract[i].status == (int)GlobalInfo.CONTRACT_STATUS.ON_EXECUTION)
			{
				contract_long_idx = i;
				break;
			}			
		}
		
		if (contract_long_idx >= 0)
		{
			// The popup's parent is shown, then the unit is filled from the found array index.
			long_term_contract_list_unit.transform.parent.gameObject.SetActive(true);
			long_term_contract_list_unit.UpdateUnitOfArrayIdx(contract_long_idx);

            // parent position
			long_term_contract_list_unit.transform.position = contract_item_pointers[item_idx].transform.position;

            // natually
            Vector2 anchored_position = long_term_contract_list_unit.GetComponent<RectTransform>().anchoredPosition;
            // After moving to the row's world position, the popup shifts down by half its own
            // height plus half the row's height. Example: an 80-high popup over a 40-high row
            // drops 60.
            anchored_position.y -= long_term_contract_list_unit.GetComponent<RectTransform>().sizeDelta.y * 0.5f + contract_item_pointers[item_idx].GetComponent<RectTransform>().sizeDelta.y * 0.5f;
            long_term_contract_list_unit.GetComponent<RectTransform>().anchoredPosition = anchored_position;
        }					
    }

	public void OnCloseContract()
	{
		// Hides the same parent that OnShowContract shows and InitView hides.
		long_term_contract_list_unit.transform.parent.gameObject.SetActive(false);
	}

    
	public void OnClose()
	{
		// Destroying the panel triggers OnDestroy, which clears g.ship_detail1_vc.
		Destroy(gameObject);
	}
    
    /// <summary>
    /// Dispatches on the REQUEST tag passed with the request. Successful responses update
    /// g.gl.UserShip first, then redraw this panel and the other open views.
    /// </summary>
    protected override void ResponseFromServer(string content, int request_idx)
    {
        if (request_idx == (int)REQUEST.UPDATE_NEXT_PORT_STOP)
        {
            if (content.Equals("update_next_port_stop_ok"))
            {
                // Both stop flags are cleared first. port_stop from the request then decides which
                // one, if any, is set again, and a zero value leaves both cleared.
                g.gl.UserShip[selected_ship_idx].next_port_stop_time = 0;
                g.gl.UserShip[selected_ship_idx].every_port_stop = 0;

                if (port_stop > 0)
                {
                    g.gl.UserShip[selected_ship_idx].next_port_stop_time = g.gl.CurrentTime;
                }
                else if (port_stop == (int)GlobalInfo.SPECIAL_SHIP_EVENT_VALUE.UNLIMITED)
                {
                    g.gl.UserShip[selected_ship_idx].every_port_stop = 1;
                }

                UpdateView();

                if (g.game_main_vc != null) g.game_main_vc.UpdateShipList();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.CHANGE_SPEED)
        {
            // The reply is split on backtick-space: the first field is the new arrival time and
            // the last must be change_speed_ok.
            string[] split_result = System.Text.RegularExpressions.Regex.Split(content, "` ");
            if (split_result[split_result.Length - 1].Equals("change_speed_ok"))
            {
                g.gl.UserShip[selected_ship_idx].arrival_time = long.Parse(split_result[0]);
                // The level comes from the slider as it stands when the reply arrives.
                g.gl.UserShip[selected_ship_idx].speed = (int)sliderSpeed.value;

                UpdateView();
                // Resumes the timer stopped in OnUpdateSliderSpeed only after arrival_time and
                // speed are stored.
                g.game_timer.ResumeTimer(true);
                if (g.gm_mgr != null) g.gm_mgr.ChangeShipSpeed(selected_ship_idx);

                if (g.game_main_vc != null) g.game_main_vc.UpdateShipSimple(selected_ship_idx);

                // 장기운임계약서
                if (g.long_term_contract_detail_vc != null) g.long_term_contract_detail_vc.scrollView.UpdateScrollView();
            }
            else
            {
                // On failure the slider is reset to the unchanged stored speed, and the timer that
                // was stopped before the request resumes.
                sliderSpeed.value = (float)g.gl.UserShip[selected_ship_idx].speed;
                g.game_timer.ResumeTimer(true);
                ShowNetworkErrorMessage(content);
            }
        }
    }
}
